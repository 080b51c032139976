using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.InvocationGrid.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using SimulationStatus = Aldator.Modules.WebService.DataLayer.EfClasses.SimulationStatus;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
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
    [Fact]
    public async Task ARecordingIsPlayedBackToItsTwinsInTheSimulationsSteps()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording();

        var worker = grid.JoinWhenDeployedAsync(p => p.AddDigitalTwinModule<PlayedPump, PlayedPumpProcessor>("Pumps"));
        // The recording client seeds one player twin per partition, each reading its partition's file of the
        // recording, starts the player's invocation grid with simulation support and tells it to play the recording.
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.StartMessagePlayback, "", grid.Connection);
        await worker;

        // Aldator.Modules.WebService.Api's controller runs the simulation over the recording's two seconds in steps of one second; each step plays the
        // messages due up to one interval ahead, read in chunks of two.
        var run = new SimulationRun(grid.Connection, [PlayerGrid.IgName], new SimulationShortParameters
        {
            StartTime = grid.Start, EndTime = grid.Start.AddSeconds(2), TimeInterval = 1, TimeUnit = SimulationTimeUnit.Seconds, TargetSpeedup = 0
        }, NullLogger.Instance);
        await run.StartAsync();
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(run.Status == SimulationStatus.Stopped)));

        // The stop commits what the twin heard.
        var pumps = new CacheBuilder<string, PlayedPump>("Pumps", grid.Connection)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<PlayedPump>).Build();
        Assert.Equal(new[] { "m0", "m1", "m2", "m3", "m4" }, (await pumps.ReadAsync("p1")).Value.Heard.Order());
    }

    [Fact]
    public async Task AChunkLeftForALaterStepKeepsItsPlaceWhileItIsNotDue()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording(0, 5000, 6000, 7000);
        using var dispenser = grid.Dispenser(MessagePlayerCommand.StartMessagePlayback);
        async Task<DateTimeOffset> StepAsync(int boundarySeconds) =>
            (await dispenser.ProcessMessagesAsync(null!, 3, "msg-0003.json", 0, grid.Start.AddSeconds(boundarySeconds), null!)).NextRequeueSimTime;

        // The first chunk's second message, due at 5 s, waits in each step before it; the chunk after it stays in the file.
        Assert.Equal(grid.Start.AddSeconds(5), await StepAsync(1));
        Assert.Equal(grid.Start.AddSeconds(5), await StepAsync(2));
        Assert.Equal(grid.Start.AddSeconds(6), await StepAsync(5));
    }

    [Fact]
    public async Task AChunkEndingAtTheStepBoundaryIsFollowedByTheNextOne()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording(0, 1000, 2000);
        using var dispenser = grid.Dispenser(MessagePlayerCommand.StartMessagePlayback);

        // The first chunk's last message is due at the boundary itself, so the chunk is played whole and the next one is read.
        var step = await dispenser.ProcessMessagesAsync(null!, 3, "msg-0003.json", 0, grid.Start.AddSeconds(1), null!);
        Assert.Equal(grid.Start.AddSeconds(2), step.NextRequeueSimTime);
    }
}
