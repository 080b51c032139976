using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Hosting.Simulation;
using RunSimulationEventFlags = Aldator.Modules.Hosting.ModulePackage.RunSimulationEventFlags;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.Simulation
{
    /// <summary>
    /// One simulation run over the workers of some invocation grids: the controller's side of the simulation merge
    /// object (DT_simulation), to which every worker adds its report after each start, step and stop. Each round
    /// writes the object afresh (no reports, no soonest time, no message totals), sends the grid's RunSimulation
    /// signal ("flags time intervalMs") and waits until every worker that got it has reported (NumIgwDone). The next
    /// step is at the soonest time the workers' twins are due (MinNextTime), or one interval on when none is; a step
    /// whose workers received fewer messages than were sent is run again without a checkpoint. The run ends after
    /// its end time, when a worker sets the stop flag, or when it is stopped.
    /// </summary>
    public sealed class SimulationRun
    {
        /// <summary>How long a round waits for every worker's report.</summary>
        private static readonly TimeSpan ReportWait = TimeSpan.FromSeconds(60);

        private const string MergeNamespace = "__aldator_simulation_merge", MergeKey = "DT_simulation";

        private readonly GridConnection _grid;
        private readonly List<string> _igNames;
        private readonly ILogger _logger;
        private readonly Cache<string, SimulationMergeObject> _merge;
        /// <summary>One round at a time: a resumed or stopping run waits for the round under way.</summary>
        private readonly SemaphoreSlim _round = new(1, 1);
        private CancellationTokenSource? _stepping;
        private DateTimeOffset _next;
        private bool _redo;
        private int _workers;

        public SimulationRun(GridConnection grid, IEnumerable<string> igNames, SimulationShortParameters parameters, ILogger logger)
        {
            _grid = grid;
            _igNames = igNames.ToList();
            Parameters = parameters;
            // A saved run (see SimulationService) goes on from its saved status and time.
            if (parameters is SimulationParameters saved) (Status, Current) = (saved.Status, saved.CurrentTime);
            _logger = logger;
            _merge = new CacheBuilder<string, SimulationMergeObject>(MergeNamespace, grid)
                .SetSerialization(SimulationMergeObject.Serialize, SimulationMergeObject.Deserialize)
                .SetClientCache("none", 0)
                .Build();
        }

        public SimulationShortParameters Parameters { get; }

        /// <summary>Called once the run has stopped and its workers have reported the stop, however it ended.</summary>
        public Action<SimulationRun>? Stopped { get; init; }

        /// <summary>The simulation time of the last step sent.</summary>
        public DateTimeOffset Current { get; private set; }

        public SimulationStatus Status { get; private set; } = SimulationStatus.Stopped;

        public TimeSpan Interval => Parameters.TimeUnit switch
        {
            SimulationTimeUnit.Milliseconds => TimeSpan.FromMilliseconds(Parameters.TimeInterval),
            SimulationTimeUnit.Minutes => TimeSpan.FromMinutes(Parameters.TimeInterval),
            SimulationTimeUnit.Hours => TimeSpan.FromHours(Parameters.TimeInterval),
            _ => TimeSpan.FromSeconds(Parameters.TimeInterval)
        };

        /// <summary>Starts the workers' runs and, once every one has reported its start, steps from the start time.</summary>
        public async Task StartAsync()
        {
            Current = _next = Parameters.StartTime;
            Status = SimulationStatus.Running;
            await _round.WaitAsync();
            try
            {
                await RoundAsync(RunSimulationEventFlags.Start, Current);
                if (_workers == 0) throw new InvalidOperationException("No worker of the deployed models is running.");
            }
            catch
            {
                await StopRoundAsync();
                throw;
            }
            finally
            {
                _round.Release();
            }
            StartStepping();
        }

        public void Pause()
        {
            _stepping?.Cancel();
            Status = SimulationStatus.Paused;
        }

        public void Resume()
        {
            Status = SimulationStatus.Running;
            StartStepping();
        }

        /// <summary>Stops the workers' runs once the round under way has ended, and waits for their reports.</summary>
        public async Task StopAsync()
        {
            _stepping?.Cancel();
            await _round.WaitAsync();
            try { await StopRoundAsync(); }
            finally { _round.Release(); }
        }

        private void StartStepping()
        {
            var paused = (_stepping = new CancellationTokenSource()).Token;
            _ = Task.Run(() => StepAsync(paused));
        }

        private async Task StepAsync(CancellationToken paused)
        {
            try
            {
                while (true)
                {
                    if (Parameters.TargetSpeedup > 0) await Task.Delay((_next - Current) / Parameters.TargetSpeedup, paused);
                    await _round.WaitAsync(paused);
                    try
                    {
                        if (paused.IsCancellationRequested || Status != SimulationStatus.Running) return;
                        var reports = await RoundAsync(_redo ? RunSimulationEventFlags.RedoTimestep | RunSimulationEventFlags.SuppressCheckpoint : RunSimulationEventFlags.None, _next);
                        Current = _next;
                        _redo = reports.NumInbound != reports.NumOutbound;
                        if (!_redo)
                            _next = reports.MinNextTime > (ulong)Current.ToUnixTimeMilliseconds() && reports.MinNextTime < ulong.MaxValue
                                ? DateTimeOffset.FromUnixTimeMilliseconds((long)reports.MinNextTime) : Current + Interval;
                        if (reports.Flags.HasFlag(SimulationMergeObjectFlags.StopRequested) || _next > Parameters.EndTime)
                        {
                            await StopRoundAsync();
                            return;
                        }
                    }
                    finally
                    {
                        _round.Release();
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                _logger.LogError(ex, "The simulation stopped stepping at {Time}.", _next);
                await StopAsync();
            }
        }

        private async Task StopRoundAsync()
        {
            if (Status == SimulationStatus.Stopped) return;
            Status = SimulationStatus.Stopped;
            try { await RoundAsync(RunSimulationEventFlags.Stop, Current); }
            catch (ApplicationException ex) { _logger.LogWarning(ex, "The simulation was stopped without every worker's report."); }
            Stopped?.Invoke(this);
        }

        /// <summary>Writes the merge object for a round, signals the workers and returns their merged reports.</summary>
        private async Task<SimulationMergeObject> RoundAsync(RunSimulationEventFlags flags, DateTimeOffset time)
        {
            ulong ms = (ulong)time.ToUnixTimeMilliseconds();
            // TotIgs: the run's invocation grids; NumHosts: the workers of each that answered the last signal.
            var fresh = new SimulationMergeObject(ms, ulong.MaxValue, 0, SimulationMergeObjectFlags.None,
                (uint)_igNames.Count, (uint)(_workers / _igNames.Count), 0, 0, 0, 0);
            var written = await _merge.AddOrUpdateAsync(MergeKey, fresh);
            if (written.Result != ServerResult.Added && written.Result != ServerResult.Updated)
                throw new ApplicationException($"The simulation merge object could not be written: {written.Result}.");
            _workers = 0;
            foreach (var ig in _igNames)
                _workers += InvocationGridManager.SignalIG(_grid, ig, "RunSimulation", $"{(uint)flags} {ms} {(uint)Interval.TotalMilliseconds}");
            var deadline = DateTime.UtcNow + ReportWait;
            while (true)
            {
                var read = await _merge.ReadAsync(MergeKey);
                if (read.Result == ServerResult.Retrieved && read.Value.NumIgwDone >= _workers) return read.Value;
                if (DateTime.UtcNow > deadline)
                    throw new ApplicationException($"Not every worker of the simulation reported the {(flags == RunSimulationEventFlags.Start ? "start" : flags == RunSimulationEventFlags.Stop ? "stop" : "step")} at {time:u} in time.");
                await Task.Delay(10);
            }
        }
    }
}
