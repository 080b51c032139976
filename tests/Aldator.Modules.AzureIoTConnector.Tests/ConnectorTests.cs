/*
 * Runs an IoT connector end to end in one process: a state server on a free port, a message module
 * named "Readings", and a folder-backed local event source in place of Event Hubs. The connector's
 * startup runs twice with the same serialized parameter. Between the two runs the listener is
 * disposed and one more event is published. This shows that events reach the module's object in
 * order, and that the restart resumes after the last checkpoint instead of delivering earlier
 * events again.
 */
using System.Text;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.Abstractions;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.AzureIoTConnector.IgWorker.Connector;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using AzureEventHubs.LocalSource;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.AzureIoTConnector.Tests;

public class Readings
{
    public List<string> Values { get; set; } = new();
}

public class ReadingsProcessor : MessageProcessor<Readings>
{
    /// <summary>
    /// Each event's body is appended as UTF-8 text, so Values keeps arrival order: events "1", "2",
    /// "3" give ["1", "2", "3"].
    /// </summary>
    public override Task<ProcessingResult> ProcessMessageAsync(MessageProcessingContext<Readings> context, Readings readings, byte[] message)
    {
        readings.Values.Add(Encoding.UTF8.GetString(message));
        return Task.FromResult(ProcessingResult.Success);
    }

    public override Readings CreateObject(string moduleName, string objectId) => new();
}

public class ConnectorTests
{
    [Fact]
    public async Task DeviceEventsReachTheirModuleOnceAndTheCheckpointSurvivesARestart()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
        var services = new ServiceCollection().AddHttpClient().AddSingleton(conn).AddSingleton(new MetricsManager(conn))
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build()).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        // "Readings" is both the name carried in each event's module-name property and the name of
        // the cache read below.
        services.GetRequiredService<ModulePackage>().AddMsgModule<Readings, ReadingsProcessor>("Readings");

        var folder = Directory.CreateTempSubdirectory("eventhub").FullName;
        try
        {
            var source = new LocalEventSource(folder);
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["LocalEventSourceFolder"] = folder }).Build();
            var parameter = new EventListenerConfigurationParameter
            {
                ConnectorId = "iot1", EventHubName = "telemetry", ConsumerGroupName = "$Default", MaxBatchSize = 10,
                EventHubConnectionString = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=local;SharedAccessKey=bG9jYWw=",
            };
            var startupParam = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(parameter, startupParam);
            string igName = Helper.CreateConnectorIGName("iot1", ConnectionType.EventHubs.ToString());

            // Each call builds a new listener and runs startup again, as a restarted worker would.
            async Task<EventListenerConfiguration> StartAsync()
            {
                var listener = new EventListenerConfiguration(NullLogger<EventListenerConfiguration>.Instance);
                new Startup(listener, config, NullLoggerFactory.Instance).Configure(conn, NullLogger.Instance, startupParam.ToArray(), igName);
                return await Task.FromResult(listener);
            }
            var readings = new CacheBuilder<string, Readings>("Readings", conn).Build();
            // If the read gives no object yet, an empty list is returned, so polling before the
            // first event sees a count of zero.
            async Task<List<string>> ValuesAsync() => (await readings.ReadAsync("dev1")).Value?.Values ?? new List<string>();

            var listener = await StartAsync();
            foreach (var value in new[] { "1", "2", "3" })
                source.Publish("0", "dev1", new Dictionary<string, string> { [EventListener.ModuleNameProperty] = "Readings" }, value);
            Assert.True(await Eventually(async () => (await ValuesAsync()).Count == 3));
            Assert.Equal(new[] { "1", "2", "3" }, await ValuesAsync());
            // Disposing before "4" is published means that event arrives while no connector is
            // reading.
            await listener.DisposeAsync();

            // Restarted, the connector goes on from its checkpoint: the events already delivered are not sent again.
            source.Publish("0", "dev1", new Dictionary<string, string> { [EventListener.ModuleNameProperty] = "Readings" }, "4");
            listener = await StartAsync();
            // Waiting for at least four entries, then checking the exact list after a pause, means
            // a redelivery of "1" to "3" would show up as extra entries instead of passing
            // unnoticed.
            Assert.True(await Eventually(async () => (await ValuesAsync()).Count >= 4));
            await Task.Delay(500);
            Assert.Equal(new[] { "1", "2", "3", "4" }, await ValuesAsync());
            await listener.DisposeAsync();
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Polls every 100 ms for up to 15 seconds and returns false on timeout, so the caller's
    /// Assert.True fails.
    /// </summary>
    private static async Task<bool> Eventually(Func<Task<bool>> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (DateTime.UtcNow < deadline)
        {
            if (await condition()) return true;
            await Task.Delay(100);
        }
        return false;
    }
}
