// Replacement for Mono.Data.SqliteClient that hands the work on to Microsoft.Data.Sqlite.
namespace Mono.Data.SqliteClient
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        // "URI=File:<path>", as the scripts write it; like the original client, nothing is pooled.
        public SqliteConnection(string connectionString)
            : base("Data Source=" + connectionString.Substring(connectionString.IndexOf(':') + 1) + ";Pooling=False") { }
    }
}
