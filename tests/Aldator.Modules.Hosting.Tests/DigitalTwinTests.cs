/*
 * Tests twin timers and simulation runs against an in-process Grid. In the first test, a Pump
 * twin's processor starts, stops or restarts timers according to the message text, and the test
 * reads the twin back to follow its counters. In the second test, an invocation grid is deployed
 * and SimulationStartup registers two simulation modules on it. A SimulationRun then moves
 * simulated time from 1000 to 7000 ms, and the test checks where the run stopped, what the walker
 * recorded, and that the self-deleting twin is gone. Finally it checks that ordinary message
 * handling works again once the run has stopped.
 */
using System.Text;
using System.Text.Json;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using SimulationStatus = Aldator.Modules.WebService.DataLayer.EfClasses.SimulationStatus;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
using GridWire;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Hosting.Tests;

/// <summary>
/// Ticks counts firings of the recurring timer, OneShots counts firings of the one-time timer, and
/// LastStart keeps the result of the latest start request.
/// </summary>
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
                // The result is saved on the twin, so a second "start" while "tick" runs shows up
                // as TimerAlreadyRunning; returning Success makes the store keep it.
                pump.LastStart = await context.StartTimerAsync("tick", TimeSpan.FromMilliseconds(300), TimerType.Recurring, OnTickAsync);
                return ProcessingResult.Success;
            case "once":
                pump.LastStart = await context.StartTimerAsync("once", TimeSpan.FromMilliseconds(300), TimerType.OneTime, OnceAsync);
                return ProcessingResult.Success;
            // Stopping the timer changes nothing on the twin, so NoUpdate skips the write.
            case "stop":
                await context.StopTimerAsync("tick");
                return ProcessingResult.NoUpdate;
            default:
                return ProcessingResult.NoUpdate;
        }
    }

    /// <summary>
    /// Runs on each firing of "tick"; Success stores the new count, which the test polls.
    /// </summary>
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
    public long LastStep { get; set; }
    public int Heard { get; set; }
}

/// <summary>Walks every step until three steps, then sleeps until a message wakes it.</summary>
public class WalkerSimulation : SimulationProcessor<Walker>
{
    public override Task<ProcessingResult> ProcessModelAsync(ProcessingContext<Walker> context, Walker walker, DateTimeOffset epoch)
    {
        walker.Steps++;
        walker.LastStep = epoch.ToUnixTimeMilliseconds();
        // For a first due time of 1000 the steps go: step 1 returns with no request, step 2 asks
        // for a 1500 ms delay, and from step 3 on the walker waits indefinitely until woken.
        if (walker.Steps == 2) context.SimulationController!.Delay(TimeSpan.FromMilliseconds(1500));
        if (walker.Steps >= 3) context.SimulationController!.DelayIndefinitely();
        return Task.FromResult(ProcessingResult.Success);
    }
}

/// <summary>Deletes its own twin at its first step.</summary>
public class LeaverSimulation : SimulationProcessor<Walker>
{
    /// <summary>
    /// Removes its own twin and returns NoUpdate, because there is no object left to store.
    /// </summary>
    public override async Task<ProcessingResult> ProcessModelAsync(ProcessingContext<Walker> context, Walker walker, DateTimeOffset epoch)
    {
        await context.SimulationController!.DeleteThisInstanceAsync();
        return ProcessingResult.NoUpdate;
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
    /// <summary>
    /// Sends one UTF-8 text message to the given twin model and id.
    /// </summary>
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
        // Read right after the send; the first start of "tick" succeeds.
        Assert.Equal(TimerActionResult.Success, (await ReadAsync()).LastStart);
        // With a 300 ms interval, two ticks take about 600 ms, well within the default 10 s wait.
        Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).Ticks >= 2));

        await SendAsync(sender, "Pumps", "p1", "start");
        Assert.Equal(TimerActionResult.TimerAlreadyRunning, (await ReadAsync()).LastStart);

        await SendAsync(sender, "Pumps", "p1", "stop");
        // The first pause lets a tick that was already in flight finish, so the count taken next
        // is final; the further 1000 ms covers more than three intervals with no change.
        await Task.Delay(500);
        int ticks = (await ReadAsync()).Ticks;
        await Task.Delay(1000);
        Assert.Equal(ticks, (await ReadAsync()).Ticks);

        await SendAsync(sender, "Pumps", "p1", "once");
        Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).OneShots == 1));
        // A one-time timer fires once: one second later, well past its 300 ms, the count is still
        // 1.
        await Task.Delay(1000);
        Assert.Equal(1, (await ReadAsync()).OneShots);
    }

    /// <summary>
    /// Runs the registration callback on a fresh package in Configure and keeps that package in
    /// Package.
    /// </summary>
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
        // The deploy must answer "Added" before the service is started for this invocation grid.
        Assert.Equal("Added", wire.Call("IG_DEPLOY", igId.ToString(), Wire.B64(igName), "2", "-", "-", "-", "-", "-", "1")[0]);

        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString());
        try
        {
            var startup = new SimulationStartup(p =>
            {
                p.AddSimulationModule<Walker, WalkerSimulation, WalkerMessages>("Walkers");
                p.AddSimulationModule<Walker, LeaverSimulation, WalkerMessages>("Leavers");
            });
            await new InvocationGridService(grid.Connection, startup, NullLogger<InvocationGridService>.Instance).StartAsync(default);
            var sender = new MessageSender(grid.Connection);
            var walkers = new CacheBuilder<string, Walker>("Walkers", grid.Connection)
                .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Walker>).Build();
            async Task<Walker> ReadAsync() => (await walkers.ReadAsync("w1")).Value;

            // Outside a run, the create verb adds the instance.
            await sender.SendDTVerbAsync("Walkers", "w1", "create", JsonSerializer.SerializeToUtf8Bytes(new Walker()), 0);
            Assert.Equal(0, (await ReadAsync()).Steps);
            // A twin that deletes itself during a step leaves the step's message counts balanced, so the run goes on.
            var leavers = grid.Cache<Walker>("Leavers");
            await sender.SendDTVerbAsync("Leavers", "l1", "create", JsonSerializer.SerializeToUtf8Bytes(new Walker()), 0);
            // Retrieved shows that the create verb stored l1 before the run starts.
            Assert.Equal(ServerResult.Retrieved, (await leavers.ReadAsync("l1")).Result);

            // Aldator.Modules.WebService.Api's controller runs the simulation from 1000 to 7000 in steps of 1000 ms as fast as the worker reports, each
            // step at the soonest time an instance is due: 1000 (walks, next due at 2000), 2000 (walks, asks for 1500 ms),
            // 3500 (walks and sleeps), then one interval on while none is due: 4500, 5500, 6500; the stop commits.
            var run = new SimulationRun(grid.Connection, [igName], new SimulationShortParameters
            {
                StartTime = DateTimeOffset.FromUnixTimeMilliseconds(1000), EndTime = DateTimeOffset.FromUnixTimeMilliseconds(7000),
                TimeInterval = 1000, TimeUnit = SimulationTimeUnit.Milliseconds, TargetSpeedup = 0
            }, NullLogger.Instance);
            await run.StartAsync();
            // Polls until the run's status is Stopped, within 10 s.
            Assert.True(await Grid.EventuallyAsync(() => Task.FromResult(run.Status == SimulationStatus.Stopped)));
            Assert.Equal(6500, run.Current.ToUnixTimeMilliseconds());
            // Steps stays at 3 because the third step asked for an indefinite delay and no message
            // woke the walker during the run.
            Assert.Equal(3, (await ReadAsync()).Steps);
            Assert.Equal(3500, (await ReadAsync()).LastStep);
            // The leaver deleted itself at its first step, so reading it now finds nothing.
            Assert.Equal(ServerResult.NotFound, (await leavers.ReadAsync("l1")).Result);

            // Once stopped, the worker handles the twin's messages outside a simulation again.
            await sender.SendToDigitalTwinModelAsync("Walkers", "w1", null, [Encoding.UTF8.GetBytes("hello")], 0);
            // Heard counts messages, so 1 shows the message processor handled this one.
            Assert.True(await Grid.EventuallyAsync(async () => (await ReadAsync()).Heard == 1));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null);
        }
    }
}
