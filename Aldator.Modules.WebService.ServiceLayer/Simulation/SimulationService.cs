using System.Collections.Concurrent;
using System.Globalization;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.Simulation
{
    public enum SimulationTimeUnit { Milliseconds, Seconds, Minutes, Hours }

    /// <summary>What a user sets when starting a simulation.</summary>
    public class SimulationShortParameters
    {
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
        public int TimeInterval { get; set; } = 1;
        public SimulationTimeUnit TimeUnit { get; set; } = SimulationTimeUnit.Seconds;
        /// <summary>How much faster than real time the steps are sent; 0 sends them as fast as the models take them.</summary>
        public double TargetSpeedup { get; set; } = 1;
    }

    public class SimulationParameters : SimulationShortParameters
    {
        public SimulationStatus Status { get; set; }
        /// <summary>The simulation time of the last step sent.</summary>
        public DateTimeOffset CurrentTime { get; set; }
        public IEnumerable<string> Models { get; set; } = Array.Empty<string>();
    }

    public interface ISimulationService
    {
        Task<SimulationParameters> GetSimulationParameters(string userId, ExternalDeploymentKey deploymentKey);
        Task<string> ProcessSimulationCommand(string userId, ExternalDeploymentKey deploymentKey, SimulationCommand commandName, SimulationShortParameters simulationParams);
    }

    /// <summary>
    /// Runs a deployment's simulation over the deployed twin models' invocation grids and, when it runs, the message
    /// recording player's (see <see cref="SimulationRun"/>): start, steps paced by the workers' reports and the target
    /// speedup until the end time or a stop, pause and resume.
    /// </summary>
    public class SimulationService : ISimulationService
    {
        /// <summary>The message recording player's invocation grid (Aldator.MessageRecording.Player, started by Aldator.MessageRecording.Client); when it runs, it plays back in the steps.</summary>
        private const string PlayerIgName = "__MessageRecordingPlayer_IG";
        /// <summary>The last run of each deployment, running or not.</summary>
        private static readonly ConcurrentDictionary<string, SimulationRun> Runs = new();
        private readonly DataContext _context;
        private readonly ILogger<SimulationService> _logger;
        private readonly IServiceScopeFactory _scopes;

        public SimulationService(DataContext context, ILogger<SimulationService> logger, IServiceScopeFactory scopes)
        {
            _context = context;
            _logger = logger;
            _scopes = scopes;
        }

        public Task<SimulationParameters> GetSimulationParameters(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            var saved = _context.Simulations.Where(s => s.DeploymentId == deployment.DeploymentId).OrderByDescending(s => s.SimulationId).FirstOrDefault();
            var models = TwinModels(deployment.DeploymentId);
            Runs.TryGetValue(RunKey(deployment), out var run);
            var p = saved == null ? new SimulationParameters() : new SimulationParameters
            {
                StartTime = saved.StartTime, EndTime = saved.EndTime, TimeInterval = saved.TimeInterval,
                TimeUnit = (SimulationTimeUnit)saved.TimeUnit, TargetSpeedup = saved.TargetSpeedup,
                Status = (SimulationStatus)saved.Status, CurrentTime = saved.StopTime
            };
            if (run != null) { p.Status = run.Status; p.CurrentTime = run.Current; }
            p.Models = models;
            return Task.FromResult(p);
        }

        public async Task<string> ProcessSimulationCommand(string userId, ExternalDeploymentKey deploymentKey, SimulationCommand commandName, SimulationShortParameters simulationParams)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            Runs.TryGetValue(RunKey(deployment), out var run);
            switch (commandName)
            {
                case SimulationCommand.Start:
                    if (run != null && run.Status != SimulationStatus.Stopped) throw new InvalidOperationException("A simulation is already running; stop it first.");
                    if (simulationParams.EndTime <= simulationParams.StartTime || simulationParams.TimeInterval <= 0)
                        throw new InvalidOperationException("The simulation needs an end time after its start time and a positive time interval.");
                    var igNames = IgNames(deployment.DeploymentId, grid);
                    // A run that ends by itself (its end time, a worker's stop flag) is saved then, outside this request.
                    var deploymentId = deployment.DeploymentId;
                    run = Runs[RunKey(deployment)] = new SimulationRun(grid, igNames, simulationParams, _logger)
                    {
                        Stopped = stopped => { using var scope = _scopes.CreateScope(); Save(scope.ServiceProvider.GetRequiredService<DataContext>(), deploymentId, stopped); }
                    };
                    await run.StartAsync();
                    break;
                case SimulationCommand.Pause:
                    if (run?.Status != SimulationStatus.Running) throw new InvalidOperationException("No simulation is running.");
                    run.Pause();
                    break;
                case SimulationCommand.Resume:
                    if (run?.Status != SimulationStatus.Paused) throw new InvalidOperationException("No simulation is paused.");
                    run.Resume();
                    break;
                case SimulationCommand.Stop:
                    // A run that an earlier Aldator.Modules.WebService.Api process saved Running or Paused still holds the deployment's workers: they are sent the stop.
                    if (run == null && await GetSimulationParameters(userId, deploymentKey) is { Status: not SimulationStatus.Stopped } saved)
                        run = new SimulationRun(grid, IgNames(deployment.DeploymentId, grid), saved, _logger);
                    if (run == null || run.Status == SimulationStatus.Stopped) throw new InvalidOperationException("No simulation is running.");
                    await run.StopAsync();
                    break;
            }
            Save(_context, deployment.DeploymentId, run!);
            return $"Simulation {commandName}: {run!.Status} at {run.Current.ToString("u", CultureInfo.InvariantCulture)}";
        }

        private static string RunKey(DataLayer.EfClasses.Deployment d) => d.AldatorConnectionString + "|" + d.DeploymentId;

        private List<string> TwinModels(int deploymentId) =>
            _context.Modules.Where(m => m.DeploymentId == deploymentId && m.ModuleType == ModuleKinds.DigitalTwin && m.Status == ModuleStatus.Deployed)
                .OrderBy(m => m.Name).Select(m => m.Name).ToList();

        /// <summary>The invocation grids of a run: the deployed twin models' and, when it runs, the message recording player's.</summary>
        private List<string> IgNames(int deploymentId, GridConnection grid)
        {
            var igNames = TwinModels(deploymentId).Select(Constants.CreateModuleIGName).ToList();
            if (igNames.Count == 0) throw new InvalidOperationException("No digital twin model is deployed to simulate.");
            if (IsDeployed(grid, PlayerIgName)) igNames.Add(PlayerIgName);
            return igNames;
        }

        private static bool IsDeployed(GridConnection grid, string igName)
        {
            try { InvocationGridManager.RetrieveInvocationGridObject(grid, igName.ToInvocationGridId()); return true; }
            catch (ObjectNotFoundException) { return false; }
        }

        private static void Save(DataContext context, int deploymentId, SimulationRun run)
        {
            var sim = context.Simulations.Where(s => s.DeploymentId == deploymentId).OrderByDescending(s => s.SimulationId).FirstOrDefault();
            if (sim == null) context.Simulations.Add(sim = new DataLayer.EfClasses.Simulation { DeploymentId = deploymentId });
            var p = run.Parameters;
            sim.StartTime = p.StartTime; sim.EndTime = p.EndTime; sim.TimeInterval = p.TimeInterval; sim.TimeUnit = (int)p.TimeUnit;
            sim.TargetSpeedup = p.TargetSpeedup; sim.Status = (int)run.Status; sim.StopTime = run.Current;
            context.SaveChanges();
        }
    }
}
