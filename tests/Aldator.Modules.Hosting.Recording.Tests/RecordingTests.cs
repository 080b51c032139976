/*
 * Tests that the grid's message recording captures only the messages a twin receives while
 * recording is on. The test deploys an invocation grid for a "Valves" twin module over the wire
 * protocol and registers an enabled recording connector in the connector metadata namespace. It
 * then listens for posted events on that connector's namespace. After starting the invocation grid
 * service with ValveStartup, it sends three connector messages and places StartRecording and
 * StopRecording signals around the middle one. The valve counts every message it handles, so the
 * test can check that all three were processed while only one was recorded.
 */
using System.Collections.Concurrent;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using GridWire;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Hosting.Tests;

/// <summary>
/// Twin state whose Messages count shows how many messages reached the twin, whether or not they
/// were recorded.
/// </summary>
public class Valve : DigitalTwinBase<Valve>
{
    public int Messages { get; set; }
}

public class ValveProcessor : MessageProcessor<Valve>
{
    /// <summary>
    /// Counts each message and returns Success, so the incremented count is stored; the final check
    /// reads 3 from the store.
    /// </summary>
    public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<Valve> context, Valve valve, byte[] message)
    {
        valve.Messages++;
        return Task.FromResult(ProcessingResult.Success);
    }
}

/// <summary>
/// While the grid's message recording is on, a twin's observer hands each message that a connector or a simulated
/// twin sent it to the recording connector's namespace (a test of its own: the recording signals reach every twin
/// model of the process).
/// </summary>
public class RecordingTests
{
    /// <summary>
    /// Builds a module package on the grid connection it is given and registers Valve with
    /// ValveProcessor under the name "Valves", which the sender and the valves cache below also
    /// use.
    /// </summary>
    sealed class ValveStartup : IInvocationGridStartup
    {
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) =>
            new Grid.PackageFactory(gridConnection).Create().AddDigitalTwinModule<Valve, ValveProcessor>("Valves");
    }

    [Fact]
    public async Task MessagesFromOtherSourcesAreRecordedWhileRecordingIsOn()
    {
        using var grid = new Grid();
        const string igName = "__aldator_module_IG_Valves";
        // The deploy call and both IG_SIGNAL calls take this id as text, and the environment
        // variable below uses it too.
        uint igId = igName.ToInvocationGridId();
        using var wire = new WireConnection("127.0.0.1", grid.Server.Port);
        wire.Call("IG_DEPLOY", igId.ToString(), Wire.B64(igName), "2", "-", "-", "-", "-", "-", "0");

        // The recording connector's state object names it; its namespace receives the recorded messages.
        var connectors = new CacheBuilder<string, MessageRecordingConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, grid.Connection)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>).Build();
        // The key comes from the MessageRecording connection type; the metadata marks the
        // connector Enabled, and without that no recording is expected.
        connectors.AddOrUpdate(Helper.CreateConnectorStateObjectKey(ConnectionType.MessageRecording.ToString()),
            new MessageRecordingConnectorMetadata("rec 1", ConnectorState.Enabled));
        var recorded = new ConcurrentQueue<(MessageModuleEventInfo Info, string Message)>();
        // The namespace name is built from the connector name and the recording type; its posted
        // events carry the recorded messages.
        var recording = grid.Cache<byte[]>(Helper.CreateConnectorIGName("rec1", ConnectionType.MessageRecording.ToString()));
        recording.SetPostedEventHandler((key, payload) =>
        {
            // One posted payload can hold several messages, so each one is queued with the
            // payload's event info, which gives the target module, id and timestamp checked below.
            foreach (var message in MessageList.ParsePostEventPayload(payload.Bytes).Messages)
                recorded.Enqueue((MessageModuleEventInfo.FromJsonString(payload.EventInfo)!, Encoding.UTF8.GetString(message)));
            return Task.CompletedTask;
        });

        // The try/finally clears this process-wide variable even when an assertion fails, so it
        // does not reach later tests.
        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString());
        try
        {
            await new InvocationGridService(grid.Connection, new ValveStartup(), NullLogger<InvocationGridService>.Instance).StartAsync(default);
            var sender = new MessageSender(grid.Connection);
            uint connectorAppId = 7;
            // Every message goes to twin "v1" of "Valves" as if it came from connector app 7.
            Task SendAsync(string text) => sender.SendMessagesFromConnectorAsync("Valves", "v1", [Encoding.UTF8.GetBytes(text)], connectorAppId);
            // Asserts that the second field of the wire reply is "1" for the signal.
            void Signal(string name) => Assert.Equal("1", wire.Call("IG_SIGNAL", igId.ToString(), Wire.B64(name), "-")[1]);

            await SendAsync("before");
            Signal("StartRecording");
            // The pause gives the start signal time to take effect before "during" is sent.
            await Task.Delay(300);
            await SendAsync("during");
            // Waits until "during" has been recorded before recording is stopped, so stopping
            // cannot race its capture.
            Assert.True(await Grid.EventuallyAsync(() => Task.FromResult(recorded.Count == 1)));
            Signal("StopRecording");
            await Task.Delay(300);
            await SendAsync("after");
            // This wait leaves time for a stray recording of "after" to arrive, so Assert.Single
            // would fail if one did.
            await Task.Delay(500);

            var (info, message) = Assert.Single(recorded);
            Assert.Equal(("Valves", "v1", "during"), (info.TargetModuleName, info.TargetId, message));
            Assert.True(info.Timestamp > 0);
            var valves = new CacheBuilder<string, Valve>("Valves", grid.Connection)
                .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Valve>).Build();
            // 3, for "before", "during" and "after": recording only copies messages and never
            // keeps one from its twin.
            Assert.Equal(3, (await valves.ReadAsync("v1")).Value.Messages);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null);
        }
    }
}
