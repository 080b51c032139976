using System.Collections.Concurrent;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.Common.Diagnostics;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
using Aldator.Modules.WebService.ServiceLayer.SystemStatistics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class SimulationServiceTests
{
    private sealed class NoStartup : IInvocationGridStartup
    {
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) { }
    }

    [Fact]
    public async Task A_simulation_starts_steps_pauses_resumes_and_stops_the_deployed_models_workers()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        ctx.Modules.Add(new Module { DeploymentId = ctx.Deployments.Single().DeploymentId, Name = "Walkers", ModuleType = ModuleKinds.DigitalTwin, Status = ModuleStatus.Deployed });
        ctx.SaveChanges();

        // The model's worker, joined to its invocation grid, records the signals it gets.
        string igName = Constants.CreateModuleIGName("Walkers");
        InvocationGridManager.StartPreinstalledIG(f.Grid, igName, "w", "", "w", null);
        var signals = new ConcurrentQueue<RunSimulationEventArgs>();
        EventHandler<RunSimulationEventArgs> record = (_, e) => signals.Enqueue(e);
        InvocationGridSignals.RunSimulation += record;
        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igName.ToInvocationGridId().ToString());
        try { await new InvocationGridService(f.Grid, new NoStartup(), NullLogger<InvocationGridService>.Instance).StartAsync(default); }
        finally { Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null); }

        try
        {
            var sim = new SimulationService(ctx, NullLogger<SimulationService>.Instance);
            var start = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var p = new SimulationShortParameters { StartTime = start, EndTime = start.AddMinutes(1), TimeInterval = 10, TimeUnit = SimulationTimeUnit.Seconds, TargetSpeedup = 100 };

            await sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Start, p);
            await Assert.ThrowsAsync<InvalidOperationException>(() => sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Start, p));
            await Until(() => signals.Any(s => s.SimulationFlags == 2));   // six steps, then the end of the run stops it

            var flags = signals.Select(s => s.SimulationFlags).ToList();
            Assert.Equal(new uint[] { 1, 0, 0, 0, 0, 0, 0, 2 }, flags);
            Assert.Equal((ulong)start.AddSeconds(10).ToUnixTimeMilliseconds(), signals.ElementAt(1).SimulationTime);
            Assert.All(signals, s => Assert.Equal(10000u, s.SimulationIterationSizeMS));
            var read = await sim.GetSimulationParameters(GridFixture.User, f.Key);
            Assert.Equal(SimulationStatus.Stopped, read.Status);
            Assert.Equal(start.AddMinutes(1), read.CurrentTime);
            Assert.Equal(new[] { "Walkers" }, read.Models);

            signals.Clear();
            p.TargetSpeedup = 1;
            await sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Start, p);
            await sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Pause, p);
            Assert.Equal(SimulationStatus.Paused, (await sim.GetSimulationParameters(GridFixture.User, f.Key)).Status);
            await Assert.ThrowsAsync<InvalidOperationException>(() => sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Pause, p));
            await sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Resume, p);
            await sim.ProcessSimulationCommand(GridFixture.User, f.Key, SimulationCommand.Stop, p);
            await Until(() => signals.Count == 2);
            Assert.Equal(new uint[] { 1, 2 }, signals.Select(s => s.SimulationFlags));
        }
        finally
        {
            InvocationGridSignals.RunSimulation -= record;
        }
    }

    [Fact]
    public async Task System_statistics_come_from_the_published_metrics_and_are_absent_before_any()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var svc = new SystemStatisticsService(ctx);
        Assert.Null(await svc.GetAsync(GridFixture.User, f.Key, "Default"));

        var metrics = new CacheBuilder<string, MetricsSnapshot>(Constants.MetricsNamespace, f.Grid)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MetricsSnapshot>).Build();
        await metrics.AddOrUpdateAsync("DigitalTwin:T@h1", new MetricsSnapshot { Name = "T", Kind = "DigitalTwin", Host = "h1", MessagesProcessed = 10, BytesProcessed = 1000 });
        await metrics.AddOrUpdateAsync("Module:M@h2", new MetricsSnapshot { Name = "M", Kind = "Module", Host = "h2", MessagesProcessed = 30, BytesProcessed = 1000 });
        var stats = await svc.GetAsync(GridFixture.User, f.Key, "Default");
        Assert.Equal(50, stats!.AverageMessageSize);
        Assert.Equal(0, stats.MessagesPerSecond);

        await Task.Delay(1100);
        await metrics.AddOrUpdateAsync("Module:M@h2", new MetricsSnapshot { Name = "M", Kind = "Module", Host = "h2", MessagesProcessed = 60, BytesProcessed = 2500 });
        stats = await svc.GetAsync(GridFixture.User, f.Key, "Default");
        Assert.InRange(stats!.MessagesPerSecond, 15, 30);
    }

    private static async Task Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }
}
