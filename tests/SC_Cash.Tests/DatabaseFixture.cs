using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MongoDB.Entities;
using Xunit;

namespace SC_Cash.Tests;

/// <summary>Starts the database stand-in (stubs/mongod) on a free loopback port and initialises the DB against it.</summary>
public sealed class DatabaseFixture : IDisposable
{
    private readonly Process server;

    public DatabaseFixture()
    {
        server = StartStandIn("mongod", out var port);
        Port = port;
        // A constructor cannot await, so this blocks until DB is initialised before any test runs.
        DB.InitAsync("SC_Cash", "127.0.0.1", Port).GetAwaiter().GetResult();
    }

    /// <summary>Starts stubs/{name}/server.js on a free loopback port, given as its first argument.</summary>
    public static Process StartStandIn(string name, out int port, params string[] args)
    {
        // Port 0 lets the system pick a free port. The listener is stopped before node starts so
        // that the server can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return Process.Start(new ProcessStartInfo("node", [Path.Combine(RepositoryRoot, "stubs", name, "server.js"), $"{port}", .. args]));
    }

    public int Port { get; }

    public static string RepositoryRoot
    {
        get
        {
            // Climbs parent directories from the test output folder until one holds SC_Cash.sln.
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SC_Cash.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

[CollectionDefinition("Database")]
public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
}
