using System.Text;
using System.Text.Json;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.Hosting.Simulation;
using GridWire;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Hosting.Tests;

public class Pump : DigitalTwinBase<Pump>
{
    public int Ticks { get; set; }
    public int OneShots { get; set; }
    public TimerActionResult LastStart { get; set; }
}

public class PumpProcessor : MessageProcessor<Pump>
{
    public override async Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<Pump> context, Pump pump, byte[] message)
    {
        switch (Encoding.UTF8.GetString(message))
        {
            case "start":
                pump.LastStart = await context.StartTimerAsync("tick", TimeSpan.FromMilliseconds(300), TimerType.Recurring, OnTickAsync);
                return ProcessingResult.Success;
            case "once":
                pump.LastStart = await context.StartTimerAsync("once", TimeSpan.FromMilliseconds(300), TimerType.OneTime, OnceAsync);
                return ProcessingResult.Success;
            case "stop":
                await context.StopTimerAsync("tick");
                return ProcessingResult.NoUpdate;
            default:
                return ProcessingResult.NoUpdate;
        }
    }

    public static Task<ProcessingResult> OnTickAsync(string timerName, Pump pump, ProcessingContext<Pump> context)
    {
        pump.Ticks++;
        return Task.FromResult(ProcessingResult.Success);
    }

    public static Task<ProcessingResult> OnceAsync(string timerName, Pump pump, ProcessingContext<Pump> context)
    {
        pump.OneShots++;
        return Task.FromResult(ProcessingResult.Success);
    }
}

public class Walker : DigitalTwinBase<Walker>
{
    public int Steps { get; set; }
    public int Heard { get; set; }
}

/// <summary>Walks every step until three steps, then sleeps until a message wakes it.</summary>
public class WalkerSimulation : SimulationProcessor<Walker>
{
    public override Task<ProcessingResult> ProcessModelAsync(ProcessingContext<Walker> context, Walker walker, DateTimeOffset epoch)
    {
        walker.Steps++;
        if (walker.Steps == 2) context.SimulationController!.Delay(TimeSpan.FromMilliseconds(2000));
        if (walker.Steps >= 3) context.SimulationController!.DelayIndefinitely();
        return Task.FromResult(ProcessingResult.Success);
    }
}

public class WalkerMessages : MessageProcessor<Walker>
{
    public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<Walker> context, Walker walker, byte[] message)
    {
        walker.Heard++;
        return Task.FromResult(ProcessingResult.Success);
    }
}

public class DigitalTwinTests
{
    static async Task SendAsync(MessageSender sender, string model, string id, string text) =>
        await sender.SendToDigitalTwinModelAsync(model, id, null, [Encoding.UTF8.GetBytes(text)], 0);

    [Fact]
    public async Task TwinTimersFireThroughTheGridUntilStoppedAndOneTimeTimersFireOnce()
    {
        using var grid = new Grid();
        grid.CreatePackage().AddDigitalTwinModule<Pump, PumpProcessor>("Pumps");
        var sender = new MessageSender(grid.Connection);
        var cache = new CacheBuilder<string, Pump>("Pumps", grid.Connection)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Pump>).Build();
        async Task<Pump> ReadAsync() => (await cache.ReadAsync("p1")).Value;

        await SendAsync(sender, "Pumps", "p1", "start");
        Assert.Equal(TimerActionResult.Success, (await ReadAsync()).LastStart);
        Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).Ticks >= 2));

        await SendAsync(sender, "Pumps", "p1", "start");
        Assert.Equal(TimerActionResult.TimerAlreadyRunning, (await ReadAsync()).LastStart);

        await SendAsync(sender, "Pumps", "p1", "stop");
        await Task.Delay(500);
        int ticks = (await ReadAsync()).Ticks;
        await Task.Delay(1000);
        Assert.Equal(ticks, (await ReadAsync()).Ticks);

        await SendAsync(sender, "Pumps", "p1", "once");
        Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).OneShots == 1));
        await Task.Delay(1000);
        Assert.Equal(1, (await ReadAsync()).OneShots);
    }

    sealed class SimulationStartup(Action<ModulePackage> register) : IInvocationGridStartup
    {
        public ModulePackage? Package { get; private set; }

        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
        {
            Package = new Grid.PackageFactory(gridConnection).Create();
            register(Package);
        }
    }

    [Fact]
    public async Task SimulationStepsRunDueInstancesAndCheckpointThem()
    {
        using var grid = new Grid();
        const string igName = "__test_simulation_ig";
        uint igId = Aldator.Client.GridDeployment.InvocationGridExtensions.ToInvocationGridId(igName);
        using var wire = new WireConnection("127.0.0.1", grid.Server.Port);
        Assert.Equal("Added", wire.Call("IG_DEPLOY", igId.ToString(), Wire.B64(igName), "2", "-", "-", "-", "-", "-", "1")[0]);

        // The run reports each step to the merge object that the simulation's starter creates.
        var merge = new CacheBuilder<string, SimulationMergeObject>("__aldator_simulation_merge", grid.Connection)
            .SetSerialization(SimulationMergeObject.Serialize, SimulationMergeObject.Deserialize).Build();
        await merge.AddAsync("DT_simulation", new SimulationMergeObject(0, ulong.MaxValue, 0, SimulationMergeObjectFlags.None, 1, 1, 0, 0, 0, 0));
        async Task<uint> ReportsAsync() => (await merge.ReadAsync("DT_simulation")).Value.NumIgwDone;

        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString());
        try
        {
            var startup = new SimulationStartup(p => p.AddSimulationModule<Walker, WalkerSimulation, WalkerMessages>("Walkers"));
            await new InvocationGridService(grid.Connection, startup, NullLogger<InvocationGridService>.Instance).StartAsync(default);
            var sender = new MessageSender(grid.Connection);
            var walkers = new CacheBuilder<string, Walker>("Walkers", grid.Connection)
                .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Walker>).Build();
            async Task<Walker> ReadAsync() => (await walkers.ReadAsync("w1")).Value;

            // Outside a run, the create verb adds the instance.
            await sender.SendDTVerbAsync("Walkers", "w1", "create", JsonSerializer.SerializeToUtf8Bytes(new Walker()), 0);
            Assert.Equal(0, (await ReadAsync()).Steps);

            uint reports = 0;
            async Task SignalAsync(uint flags, ulong time)
            {
                Assert.Equal("1", wire.Call("IG_SIGNAL", igId.ToString(), Wire.B64("RunSimulation"), Wire.B64($"{flags} {time} 1000"))[1]);
                reports++;
                Assert.True(await Grid.EventuallyAsync(async () => await ReportsAsync() == reports), $"flags {flags} time {time}: {await ReportsAsync()} reports, {reports} expected");
            }

            await SignalAsync(1, 1000);   // start: every instance is due at the start time
            await SignalAsync(0, 1000);   // step 1: walks, next due at 2000
            await SignalAsync(0, 2000);   // step 2 (commits step 1): walks, asks for 2000 ms, next due at 4000
            Assert.Equal(1, (await ReadAsync()).Steps);
            await SignalAsync(0, 3000);   // not due (commits step 2)
            Assert.Equal(2, (await ReadAsync()).Steps);
            await SignalAsync(0, 4000);   // step 3: walks and sleeps
            await SignalAsync(0, 5000);   // not due (commits step 3)
            await SignalAsync(0, 6000);   // asleep
            Assert.Equal(3, (await ReadAsync()).Steps);

            // A message sent during the run, stamped with the run's time, reaches the sleeping instance; the next step waits for it.
            await sender.SendToDigitalTwinModelAsync("Walkers", "w1", null, [Encoding.UTF8.GetBytes("hello")], 6000);
            await SignalAsync(0, 7000);

            Assert.Equal("1", wire.Call("IG_SIGNAL", igId.ToString(), Wire.B64("RunSimulation"), Wire.B64("2 0 0"))[1]);   // stop commits
            Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).Heard == 1));
            Assert.Equal(3, (await ReadAsync()).Steps);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null);
        }
    }
}
