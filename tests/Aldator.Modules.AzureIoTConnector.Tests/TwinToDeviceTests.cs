/*
 * Checks the path from a digital twin back to its device. A module "Valves" is registered, the
 * connector's startup runs against a local event source folder, and one event "open" from device
 * dev1 is published with the twin model name property. The processor answers through the
 * data-source channel, and the test waits for the connector to write that answer to the device's
 * file in the same folder.
 */
using System.Text;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.AzureIoTConnector.IgWorker.Connector;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.Hosting;
using AzureEventHubs.LocalSource;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.AzureIoTConnector.Tests;

public class Valve : DigitalTwinBase<Valve>
{
}

/// <summary>Answers each reading to the device it came from.</summary>
public class ValveProcessor : MessageProcessor<Valve>
{
    public override async Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<Valve> context, Valve valve, byte[] message)
    {
        // The reply goes back to the device the message came from, with a prefix: "open" becomes
        // "ack open".
        await context.SendToDataSourceAsync(Encoding.UTF8.GetBytes("ack " + Encoding.UTF8.GetString(message)));
        return ProcessingResult.Success;
    }
}

public class TwinToDeviceTests
{
    [Fact]
    public async Task ATwinsMessageToItsDataSourceReachesTheDevice()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
        var services = new ServiceCollection().AddHttpClient().AddSingleton(conn).AddSingleton(new MetricsManager(conn))
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build()).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        services.GetRequiredService<ModulePackage>().AddDigitalTwinModule<Valve, ValveProcessor>("Valves");

        var folder = Directory.CreateTempSubdirectory("eventhub").FullName;
        try
        {
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["LocalEventSourceFolder"] = folder }).Build();
            var startupParam = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(new EventListenerConfigurationParameter
            {
                ConnectorId = "iot2", EventHubName = "telemetry", ConsumerGroupName = "$Default", MaxBatchSize = 10,
                EventHubConnectionString = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=local;SharedAccessKey=bG9jYWw=",
            }, startupParam);
            var listener = new EventListenerConfiguration(NullLogger<EventListenerConfiguration>.Instance);
            new Startup(listener, config, NullLoggerFactory.Instance).Configure(conn, NullLogger.Instance, startupParam.ToArray(),
                Helper.CreateConnectorIGName("iot2", ConnectionType.EventHubs.ToString()));

            // The model-name property carries "Valves", which routes this event to the twin module
            // registered above.
            new LocalEventSource(folder).Publish("0", "dev1", new Dictionary<string, string> { [EventListener.DTModelNameProperty] = "Valves" }, "open");

            // The test expects replies for a device in a file named to-device-<device id>.jsonl in
            // the source folder.
            string toDevice = Path.Combine(folder, "to-device-dev1.jsonl");
            var deadline = DateTime.UtcNow.AddSeconds(15);
            // If the file never appears within 15 seconds, the read below throws and the test
            // fails.
            while (!File.Exists(toDevice) && DateTime.UtcNow < deadline)
                await Task.Delay(100);
            // One event yields exactly one newline-terminated reply line in the file.
            Assert.Equal("ack open\n", File.ReadAllText(toDevice));
            await listener.DisposeAsync();
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
