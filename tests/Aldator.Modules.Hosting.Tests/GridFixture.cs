/*
 * Supplies an in-process state server and helpers for the hosting tests. It starts a server,
 * connects a GridConnection to its port, builds module packages on that connection, opens plain
 * typed caches and polls conditions with a timeout. The assembly attribute turns off parallel test
 * runs, because several tests set the same process-wide environment variable.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using StateServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Aldator.Modules.Hosting.Tests;

/// <summary>A grid stand-in in this process and a module package connected to it, as a worker's startup builds one.</summary>
public sealed class Grid : IDisposable
{
    public Server Server { get; }
    public GridConnection Connection { get; }

    public Grid()
    {
        // The port actually used is read back through Server.Port, both for the connection string
        // here and for the tests' wire connections.
        Server = Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        Connection = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{Server.Port}");
    }

    public ModulePackage CreatePackage() => new PackageFactory(Connection).Create();

    public sealed class PackageFactory(GridConnection connection)
    {
        public ModulePackage Create()
        {
            // Each package gets its own service provider, used only for the HTTP client factory,
            // plus an empty configuration and null logging.
            var services = new ServiceCollection().AddHttpClient().BuildServiceProvider();
            return new(connection, services, services.GetRequiredService<IHttpClientFactory>(),
                new ConfigurationBuilder().Build(), NullLoggerFactory.Instance, new MetricsManager(connection));
        }
    }

    /// <summary>
    /// Builds a cache with the builder's default serialization, unlike the tests that set module
    /// serialization themselves.
    /// </summary>
    public Cache<string, T> Cache<T>(string name) => new CacheBuilder<string, T>(name, Connection).Build();

    /// <summary>Waits until the condition holds, for at most the given time.</summary>
    public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition, int seconds = 10)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < deadline)
        {
            if (await condition()) return true;
            await Task.Delay(100);
        }
        return await condition();
    }

    public void Dispose()
    {
        Server.Dispose();
    }
}
