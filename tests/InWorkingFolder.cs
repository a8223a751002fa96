using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

// The working folder is the process's own, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs each test in a working folder of its own, with the scene as example/ builds it.</summary>
public abstract class InWorkingFolder : IDisposable
{
    readonly string previous = Directory.GetCurrentDirectory();
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly Scene scene;

    protected InWorkingFolder()
    {
        Directory.SetCurrentDirectory(folder);
        scene = new Scene();
    }

    protected static object Scalar(string sql)
    {
        using var connection = new SqliteConnection("Data Source=DBDbase.db;Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    public virtual void Dispose()
    {
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(folder, true);
    }
}
