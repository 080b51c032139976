/*
 * End-to-end tests of message recording on an in-process grid. A Valves twin model is deployed and
 * started, the recording connector's startup runs with a serialized recording parameter, and
 * ServiceManager starts and stops the recording. Messages are sent to twin v1 during recording and
 * again after a stop or after the duration ends, and the files under the temporary base folder
 * must hold only the message sent while recording. Fixed delays between steps give the workers
 * time to act.
 */
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.InvocationGrid.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.Hosting.Tests;
using GridWire;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Xunit;

namespace Aldator.MessageRecording.IgWorker.Tests;

public class Valve : DigitalTwinBase<Valve>
{
    public int Messages { get; set; }
}

/// <summary>
/// Counts each message on the twin and always reports success, so every message sent is processed.
/// </summary>
public class ValveProcessor : MessageProcessor<Valve>
{
    public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<Valve> context, Valve valve, byte[] message)
    {
        valve.Messages++;
        return Task.FromResult(ProcessingResult.Success);
    }
}

/// <summary>
/// Aldator.MessageRecording.Client starts a recording through the recording connector's worker (its startup run in this process, as the
/// grid runs it), a twin worker records the messages it gets meanwhile, and the recording stops.
/// </summary>
public sealed class RecorderTests : IDisposable
{
    sealed class ValveStartup : IInvocationGridStartup
    {
        /// <summary>
        /// Registers Valve with ValveProcessor as the digital twin module of model Valves.
        /// </summary>
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) =>
            new Grid.PackageFactory(gridConnection).Create().AddDigitalTwinModule<Valve, ValveProcessor>("Valves");
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own grid and temp folder,
    /// and Dispose removes both.
    /// </summary>
    readonly Grid _grid = new();
    readonly string _baseFolder = Directory.CreateTempSubdirectory("msgrec").FullName;
    readonly string _igName = Helper.CreateConnectorIGName("rec1", ConnectionType.MessageRecording.ToString());

    public void Dispose()
    {
        _grid.Dispose();
        Directory.Delete(_baseFolder, true);
    }

    /// <summary>Runs the twin worker of model Valves and the recording connector's worker with the startup parameter Aldator.MessageRecording.Client deploys it with.</summary>
    async Task StartWorkersAsync(TimeSpan duration)
    {
        uint valvesIgId = Constants.CreateModuleIGName("Valves").ToInvocationGridId();
        // Registers the Valves invocation grid with the server through a wire call before its
        // service starts.
        using (var wire = new WireConnection("127.0.0.1", _grid.Server.Port))
            wire.Call("IG_DEPLOY", valvesIgId.ToString(), Wire.B64(Constants.CreateModuleIGName("Valves")), "2", "-", "-", "-", "-", "-", "0");
        // SYDAVAN_IG_ID is set only for the duration of StartAsync and cleared in finally, so the
        // connector startup that follows runs without it.
        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", valvesIgId.ToString());
        try { await new InvocationGridService(_grid.Connection, new ValveStartup(), NullLogger<InvocationGridService>.Instance).StartAsync(default); }
        finally { Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null); }

        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["PathToBaseRecordingFolderLinux"] = _baseFolder }).Build();
        using var ms = new MemoryStream();
        // The parameter is serialized as camel-case JSON and passed to the connector startup as
        // its startup bytes, with the connector's invocation grid name as the source namespace.
        CamelCaseJsonSerialization.Serialize(new MessageRecorderConfigurationParameter
        {
            RecordingId = "rec1", Name = "first", StartTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), RecordingDuration = duration,
            SourceNamespace = _igName, MaxRecordingSize = 10
        }, ms);
        new Startup(configuration).Configure(_grid.Connection, NullLogger.Instance, ms.ToArray(), _igName);
    }

    Task SendAsync(string text) =>
        new MessageSender(_grid.Connection).SendMessagesFromConnectorAsync("Valves", "v1", [Encoding.UTF8.GetBytes(text)], 7);

    /// <summary>
    /// Reads every msg-*.json file in the recording's folder and joins their entry lists into one
    /// list.
    /// </summary>
    List<MessageRecordingEntry> RecordedEntries() =>
        Directory.GetFiles(Path.Combine(_baseFolder, "rec1"), "msg-*.json")
            .SelectMany(f => JsonConvert.DeserializeObject<List<MessageRecordingEntry>>(File.ReadAllText(f))!).ToList();

    MessageRecordingHostMetadata RecordedMetadata() =>
        MessageRecordingHostMetadata.FromJson(File.ReadAllText(Path.Combine(_baseFolder, "rec1", "rec-metadata-rec1.json")));

    [Fact]
    public async Task RecordingStartsCapturesTwinMessagesAndStops()
    {
        await StartWorkersAsync(TimeSpan.FromMinutes(10));
        await ServiceManager.StartMessageRecordingConnector("rec1", "rec1", "first", DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            TimeSpan.FromMinutes(10), 10, _grid.Connection, InitialConnectorState.Enabled);
        Assert.Equal(MessageRecordingStatus.Started, ServiceManager.GetMsgRecControlObject(_grid.Connection, "rec1")!.Status);
        await Task.Delay(300);
        await SendAsync("during");

        await ServiceManager.StopMessageRecordingConnector("rec1", _grid.Connection, "rec1");
        await Task.Delay(300);
        // The message sent after the stop must not be recorded, so exactly one entry should
        // remain.
        await SendAsync("after");
        await Task.Delay(300);

        var entry = Assert.Single(RecordedEntries());
        Assert.Equal(("Valves", "v1", "during"), (entry.Model, entry.Id, entry.Message));
        // The entry's partition names its file with four digits; for example, partition 3 gives
        // msg-0003.json.
        Assert.True(File.Exists(Path.Combine(_baseFolder, "rec1", $"msg-{entry.Partition:0000}.json")));
        Assert.Equal(MessageRecordingStatus.Complete, RecordedMetadata().Status);
        // Stopping also sets StopTime on the control object.
        Assert.True(ServiceManager.GetMsgRecControlObject(_grid.Connection, "rec1")!.StopTime > 0);
    }

    [Fact]
    public async Task RecordingEndsAfterItsDuration()
    {
        await StartWorkersAsync(TimeSpan.FromSeconds(2));
        await ServiceManager.StartMessageRecordingConnector("rec1", "rec1", "first", DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            TimeSpan.FromSeconds(2), 10, _grid.Connection, InitialConnectorState.Enabled);
        await Task.Delay(300);
        await SendAsync("during");

        // EventuallyAsync polls until the two-second recording marks itself Complete, without any
        // stop call.
        Assert.True(await Grid.EventuallyAsync(() => Task.FromResult(
            ServiceManager.GetMsgRecControlObject(_grid.Connection, "rec1")!.Status == MessageRecordingStatus.Complete)));
        await Task.Delay(300);
        await SendAsync("after");
        await Task.Delay(300);

        Assert.Equal("during", Assert.Single(RecordedEntries()).Message);
        Assert.Equal(MessageRecordingStatus.Complete, RecordedMetadata().Status);
    }
}
