// Replacement for Mono.Data.SqliteClient that hands the work on to Microsoft.Data.Sqlite.
using System.Data;
using System.Data.Common;

namespace Mono.Data.SqliteClient
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        // "URI=File:<path>", as the scripts write it; like the original client, nothing is pooled.
        public SqliteConnection(string connectionString)
            : base("Data Source=" + connectionString.Substring(connectionString.IndexOf(':') + 1) + ";Pooling=False") { }

        public override Microsoft.Data.Sqlite.SqliteCommand CreateCommand() => new SqliteCommand { Connection = this };
    }

    // The original client read every row at once, so the scripts never close a reader before the
    // shared command takes new SQL; here the previous reader is closed then.
    public class SqliteCommand : Microsoft.Data.Sqlite.SqliteCommand
    {
        DbDataReader reader;

        public override string CommandText
        {
            get => base.CommandText;
            set
            {
                reader?.Close();
                base.CommandText = value;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => reader = base.ExecuteDbDataReader(behavior);
    }
}
