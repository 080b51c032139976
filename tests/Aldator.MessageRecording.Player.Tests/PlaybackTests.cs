using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.InvocationGrid.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.Hosting.Simulation;
using GridWire;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.MessageRecording.Player.Tests;

public class PlayedPump : DigitalTwinBase<PlayedPump>
{
    public List<string> Heard { get; set; } = new();
}

public class PlayedPumpProcessor : MessageProcessor<PlayedPump>
{
    public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<PlayedPump> context, PlayedPump pump, byte[] message)
    {
        pump.Heard.Add(Encoding.UTF8.GetString(message));
        return Task.FromResult(ProcessingResult.Success);
    }
}

public class PlaybackTests
{
    sealed class PlayerStartup(PlayerGrid grid) : IInvocationGridStartup
    {
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) =>
            grid.StartPlayer(p => p.AddDigitalTwinModule<PlayedPump, PlayedPumpProcessor>("Pumps"));
    }

    [Fact]
    public async Task ARecordingIsPlayedBackToItsTwinsStepByStepInChunks()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording();
        uint igId = PlayerGrid.IgName.ToInvocationGridId();
        using var wire = new WireConnection("127.0.0.1", grid.Server.Port);
        wire.Call("IG_DEPLOY", igId.ToString(), Wire.B64(PlayerGrid.IgName), "2", "-", "-", "-", "-", "-", "1");
        var merge = new CacheBuilder<string, SimulationMergeObject>("__aldator_simulation_merge", grid.Connection)
            .SetSerialization(SimulationMergeObject.Serialize, SimulationMergeObject.Deserialize).Build();
        await merge.AddAsync("DT_simulation", new SimulationMergeObject(0, ulong.MaxValue, 0, SimulationMergeObjectFlags.None, 1, 1, 0, 0, 0, 0));

        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString());
        try
        {
            await new InvocationGridService(grid.Connection, new PlayerStartup(grid), NullLogger<InvocationGridService>.Instance).StartAsync(default);
            // The client seeds one player twin per partition, each reading its partition's file of the recording.
            await ServiceManager.AddOrUpdateMessageRecordingPlayerTwins(grid.Connection, igId, "rec1");
            grid.Command(MessagePlayerCommand.StartMessagePlayback, "rec1");

            uint reports = 0;
            async Task SignalAsync(uint flags, long time)
            {
                Assert.Equal("1", wire.Call("IG_SIGNAL", igId.ToString(), Wire.B64("RunSimulation"), Wire.B64($"{flags} {time} 1000"))[1]);
                reports++;
                Assert.True(await PlayerGrid.EventuallyAsync(async () => (await merge.ReadAsync("DT_simulation")).Value.NumIgwDone == reports));
            }
            var pumps = new CacheBuilder<string, PlayedPump>("Pumps", grid.Connection)
                .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<PlayedPump>).Build();
            long t0 = grid.Start.ToUnixTimeMilliseconds();

            await SignalAsync(1, t0);          // start
            await SignalAsync(0, t0);          // plays the messages up to t0 + 1 s: m0, m1 and m2 (the second chunk is cut after m2)
            await SignalAsync(0, t0 + 1000);   // commits the first step, then plays m3 and m4
            // Messages of one step reach the twin as separate sends, in no fixed order.
            Assert.Equal(new[] { "m0", "m1", "m2" }, (await pumps.ReadAsync("p1")).Value.Heard.Order());

            wire.Call("IG_SIGNAL", igId.ToString(), Wire.B64("RunSimulation"), Wire.B64("2 0 0"));   // stop commits
            Assert.True(await PlayerGrid.EventuallyAsync(async () => (await pumps.ReadAsync("p1")).Value.Heard.Count == 5));
            Assert.Equal(new[] { "m0", "m1", "m2", "m3", "m4" }, (await pumps.ReadAsync("p1")).Value.Heard.Order());
        }
        finally
        {
            Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null);
        }
    }
}
