using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.Hosting.Simulation.WorkItems;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Aldator.Modules.Hosting.Simulation
{
    /// <summary>
    /// Implements a simulation runtime. This object is used to create and run simulation time steps
    /// for a simulation, and hold references to all objects currently in memory for the simulation.
    /// Under most circumstances there is one SimulationRuntime object per simulation instance, but
    /// if a key is rebalanced out and then back in without being flushed, there could be more than
    /// one SimulationRuntime object present for a given simulation instance on a single host.
    /// </summary>
    internal class SimulationRuntime : IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Registrations keyed by AppId. Startup, rekey and timer paths index this map directly, so
        /// an AppId with no registration throws from the indexer there, while GetLocalInstanceAsync
        /// checks with TryGetValue and throws its own error.
        /// </summary>
        private readonly IDictionary<uint, ModelRegistration> _simRegistrations;
        /// <summary>
        /// One channel per shard. Every item for a given InstanceKey lands on the same channel, and
        /// its single worker awaits each item before reading the next, so work for one instance
        /// never runs concurrently and runs in the order it was written.
        /// </summary>
        private readonly Channel<WorkItem>[] _shards;
        /// <summary>
        /// Unwrapped worker-loop tasks, one per shard. Each completes only after its channel's
        /// writer is completed and drained, which is what both dispose methods wait for.
        /// </summary>
        private readonly Task[] _workerTasks;
        private readonly int _shardCount;
        /// <summary>
        /// Work items written but not yet finished. Going from 0 to 1 adds one count to
        /// _mergeReadyEvent and falling back to 0 signals it, so queued work holds at most one
        /// count on the event however many items are in flight.
        /// </summary>
        private long _activeWorkItemCount;
        /// <summary>
        /// Same pattern as _activeWorkItemCount, but for remote sends started by
        /// SendToDigitalTwinModel and SendDTVerb. It falls when a send task ends, whether the send
        /// succeeded or faulted.
        /// </summary>
        private long _activeMessageTaskCount;

        private Cache<string, SimulationMergeObject> _simMergeObjectCache;
        private ulong _simStartTime;
        /// <summary>
        /// Timestep being run, read as Unix milliseconds where it is converted. Every
        /// counter-routing decision compares a message's stamp against this value.
        /// </summary>
        private ulong _currentSimTime;
        /// <summary>
        /// Copied into every TimestepWorkItem that is queued while this value is current.
        /// </summary>
        private uint _currentTimeIntervalMS;
        private ILogger _logger;
        private ModulePackage _modulePackage;
        private bool _disposed = false;
        /// <summary>
        /// Volatile because worker loops, send continuations and startup tasks set it while other
        /// threads read it. Nothing in this class ever sets it back to false, so once raised, every
        /// later item is skipped for the rest of this runtime's life.
        /// </summary>
        private volatile bool _stopRequested = false;

        /// <summary>
        /// Eight lowercase hex characters drawn once per object, carried in log lines so entries
        /// from separate runtime objects can be told apart.
        /// </summary>
        public string SimRunId { get; } = GenerateSimRuntimeId();
        public ulong StartTime => _simStartTime;
        public ulong CurrentTime => _currentSimTime;
        public uint CurrentTimeIntervalMS => _currentTimeIntervalMS;

#pragma warning disable CA1854
        /// <summary>
        /// Keys this host treats as local. Writers lock the set itself. RekeyAsync replaces the
        /// whole set, and StartNewSimulationAsync refuses to run unless it is empty.
        /// </summary>
        private HashSet<InstanceKey> _localInstanceKeys = [];
        /// <summary>
        /// Instances currently in memory. An entry is expected to be in a live state (Retrieved,
        /// Dirty or New); other paths learn to skip an object when it is removed from here and its
        /// State is set to Removed or MigratedAway.
        /// </summary>
        private ConcurrentDictionary<InstanceKey, CachedInstance> _localhostCachedObjects = new();
        /// <summary>
        /// Simulation instances waiting for a later step, guarded by locking the queue itself
        /// because PriorityQueue is not thread-safe. The priority is a snapshot of
        /// NextScheduledTimestep taken at enqueue time.
        /// </summary>
        private PriorityQueue<CachedInstance, ulong> _simPriorityQueue = new();
        /// <summary>
        /// Starts at zero and receives counts only from the two active counters above, one count
        /// each while that counter is non-zero.
        /// </summary>
        private Common.AsyncCountdownEvent _mergeReadyEvent = new(0);

        /// <summary>
        /// Message counters for the current timestep processing.
        /// </summary>
        private AtomicSimulationMsgCounters _currentMsgCounters = new();

        /// <summary>
        /// Message counters for the next timestep processing.
        /// </summary>
        private AtomicSimulationMsgCounters _futureMsgCounters = new();


#pragma warning restore CA1854

        /// <summary>
        /// Pulls registrations, the merge cache, the alerter and the message sender from the module
        /// package and starts every worker loop at once, so work can be queued as soon as
        /// construction returns.
        /// </summary>
        public SimulationRuntime(ModulePackage modulePackage, ILogger logger)
        {
            _modulePackage = modulePackage;
            _simRegistrations = modulePackage.SimRegistrations;
            _simMergeObjectCache = modulePackage.SimulationMergeCache;
            _logger = logger;
            // The shard count scales with cores; for example, 8 processors give 32 channels and 32
            // worker loops.
            int shardCount = Environment.ProcessorCount * 4; // 4 shards per CPU core

            _shardCount = shardCount; // Save for later use
            _shards = new Channel<WorkItem>[shardCount];
            _workerTasks = new Task[shardCount];

            // Create worker tasks immediately. Each task owns a single-reader channel,
            // so the hot loop never contends with other consumers.
            for (int i = 0; i < shardCount; i++)
            {
                // Unbounded, so TryWrite succeeds while the writer is open. SingleReader lets the
                // channel use its single-consumer path, and SingleWriter is false because worker
                // loops, send paths and inbound handlers all write concurrently.
                _shards[i] = Channel.CreateUnbounded<WorkItem>(
                    new UnboundedChannelOptions
                    {
                        SingleReader = true,
                        SingleWriter = false
                    });

                // The for-loop variable is one shared variable across iterations, so the lambda
                // needs this per-iteration copy; capturing i directly would let every loop read
                // the final value.
                int shardIndex = i;
                // StartNew with an async lambda yields a Task<Task>. Unwrap returns a task that
                // completes when WorkerLoop itself ends, not when it first awaits.
                _workerTasks[i] = Task.Factory.StartNew(
                    () =>
                        WorkerLoop(shardIndex),
                    TaskCreationOptions.LongRunning).Unwrap();
            }

            _logger.LogDebug("Started {WorkerCount} channels for simulation processing.", _shards.Length);
        }

        /// <summary>
        /// Queues an item on its shard after counting it. The increment comes before the write, so
        /// a worker that finishes the item quickly cannot drive the counter to zero first. Example:
        /// with nothing in flight, the counter goes 0→1 and the event gains one count; after three
        /// items are queued and all finish, only the last decrement reaches 0 and signals.
        /// </summary>
        public void AddWorkForThisTimestep(WorkItem workItem)
        {
            long count = System.Threading.Interlocked.Increment(ref _activeWorkItemCount);
            // First work item resets the countdown event
            if (count == 1)
            {
                // Initialize the event for the first work item
                _mergeReadyEvent.AddCount(1);
            }
            // Route to the shard that owns this instance via stable hash.
            int shardIndex = (int)(workItem.InstanceKey.GetStableHash() % (uint)_shardCount);
            // The hash must be the same on every call, or items for one instance could land on two
            // shards. Example: 64 shards and a stable hash of 130 give 130 % 64 = 2.
            _shards[shardIndex].Writer.TryWrite(workItem);
        }

        /// <summary>
        /// Drains one shard's channel until its writer is completed. ReadAllAsync ends only after
        /// the writer is completed and every queued item has been read.
        /// </summary>
        private async Task WorkerLoop(int shardIndex)
        {
            // Pin a reader for this shard's channel.
            var reader = _shards[shardIndex].Reader;

            await foreach (var workItem in reader.ReadAllAsync().ConfigureAwait(false))
            {
                // Execute the appropriate processing logic based on the work item type
                try
                {
                    // Dispatches on the concrete item type. Unknown types are logged and dropped,
                    // but they still pass through the finally block, so the active count stays
                    // balanced.
                    switch (workItem)
                    {
                        case TimestepWorkItem timestepWorkItem:
                            await ProcessTimestepWorkItemAsync(timestepWorkItem).ConfigureAwait(false);
                            break;
                        case MessageWorkItem messageWorkItem:
                            await ProcessMessageWorkItemAsync(messageWorkItem).ConfigureAwait(false);
                            break;
                        case VerbWorkItem verbWorkItem:
                            await ProcessVerbWorkItemAsync(verbWorkItem).ConfigureAwait(false);
                            break;
                        case TimerTickWorkItem timerWorkItem:
                            await ProcessTimerTickWorkItemAsync(timerWorkItem).ConfigureAwait(false);
                            break;
                        default:
                            _logger.LogWarning(
                                "Unknown work item type {WorkItemType} in worker loop. Ignoring.",
                                workItem.GetType().FullName);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex,
                        "Exception thrown while processing work item of type {WorkItemType} for instance {InstanceId} with AppId {AppId} in SimRunId {SimRunId}. Stopping simulation.",
                        workItem.GetType().FullName, workItem.InstanceKey.InstanceId, workItem.InstanceKey.AppId, SimRunId);
                    // Any failure stops the whole run. Later items return early, and the next step
                    // merge publishes StopRequested. The loop keeps going so queued items still
                    // drain and the active count can reach zero.
                    _stopRequested = true;
                    // Log, but don't rethrow. We want to continue processing other work items.
                }
                finally
                {
                    // Decrement active count after processing
                    if (System.Threading.Interlocked.Decrement(ref _activeWorkItemCount) == 0)
                    {
                        _logger.LogTrace("WorkerLoop: Last work item completed, signaling merge ready event. SimRunId {SimRunId}", SimRunId);
                        // Only the decrement that reaches zero signals, matching the single
                        // AddCount made when the counter left zero. Items skipped because of a
                        // stop also come through here.
                        _mergeReadyEvent.Signal();
                    }
                }
            }
        }

        /// <summary>
        /// Runs one timestep for an instance, then re-schedules it from the NextScheduledTimestep
        /// the model left: 0 queues it again at once, UInt64.MaxValue leaves it unscheduled, and
        /// any other value puts it back in the priority queue.
        /// </summary>
        private async Task ProcessTimestepWorkItemAsync(TimestepWorkItem workItem)
        {
            // Early exit if stop has been requested
            if (_stopRequested)
            {
                _logger.LogTrace(
                    "Skipping processing of timestep for InstanceId {InstanceId}, AppId {AppId}, SimRunId {SimRunId}. Stop was requested.",
                    workItem.InstanceKey.InstanceId, workItem.InstanceKey.AppId, SimRunId);
                return;
            }

            // Look up the cached object for the instance to process
            var simRuntimeItem = workItem.CachedInstance;
            // An instance deleted, missing or moved to another host since this item was queued is
            // skipped without being re-scheduled, so it drops out of the schedule.
            if (simRuntimeItem.State == SimulationItemState.Removed ||
                simRuntimeItem.State == SimulationItemState.MissingFromService ||
                simRuntimeItem.State == SimulationItemState.MigratedAway)
            {
                return;
            }

            try
            {
                // The registration runs the model's step. State, NextScheduledTimestep and
                // StopRequested are read again after it returns.
                await simRuntimeItem.ModelRegistration.ProcessTimestepForSimulationInstanceAsync(
                    workItem.CachedInstance, (long)workItem.SimTimestep, workItem.TimestepIntervalMS);
            }
            catch (Exception ex)
            {
                // The alert is started without awaiting it so the rethrow is not delayed. The
                // worker loop then logs the exception and raises the stop flag.
                _ = _modulePackage.UIAlerter.SendAsync(simRuntimeItem.ModelRegistration.ModelName, LogSeverity.Error,
                    $"Unhandled exception processing simulation step for instance " +
                    $"{simRuntimeItem.InstanceId} of model {simRuntimeItem.ModelRegistration.ModelName}:\r\n" +
                    ex.ToString());
                throw; // After exporting to alert provider, rethrow exception to outer loop.
            }

            // Check for removed or missing instances before re-adding to the schedule.
            // If the instance was removed or is missing from the service, don't re-add it.
            // We check here instead of at the start because the instance state might have changed during processing.
            if (simRuntimeItem.State != SimulationItemState.Removed &&
                simRuntimeItem.State != SimulationItemState.MissingFromService &&
                simRuntimeItem.NextScheduledTimestep < UInt64.MaxValue)
            {
                // Re-queues the same work item, with its original SimTimestep, straight onto its
                // shard. The increment happens before this item's own decrement in the worker's
                // finally, so the active count cannot touch zero between the two runs and the step
                // keeps waiting.
                if (simRuntimeItem.NextScheduledTimestep == 0)
                {
                    // Schedule the next timestep processing immediately.
                    // Don't add to priority queue here; the RunSimulationStepAsync loop
                    // picks up items with NextScheduledTimestep == 0 and routes them through
                    // AddWorkForThisTimestep. Adding to the priority queue here as well
                    // would cause duplicate work items for the same instance.
                    AddWorkForThisTimestep(workItem);
                }
                else if (simRuntimeItem.NextScheduledTimestep < UInt64.MaxValue)
                {
                    // Schedule for future processing by adding back to the priority queue.
                    lock (_simPriorityQueue)
                    {
                        // Waits until a step reaches that time. Example: NextScheduledTimestep
                        // 2000 while the run is at 1000 keeps the instance queued until
                        // RunSimulationStepAsync is called with 2000 or later.
                        _simPriorityQueue.Enqueue(simRuntimeItem, simRuntimeItem.NextScheduledTimestep);
                    }
                }
            }

            // A stop asked for by the model is raised to the runtime-wide flag, so it reaches the
            // merge object when this step reports.
            if (simRuntimeItem.StopRequested == true)
            {
                _stopRequested = true;
            }
        }

        /// <summary>
        /// Delivers a batch of messages to one instance, bringing the instance into memory first.
        /// Unless the batch came from this host, it is counted as received for the merge.
        /// </summary>
        private async Task ProcessMessageWorkItemAsync(MessageWorkItem workItem)
        {
            try
            {
                // Early exit if stop has been requested
                // Message decrement is in the finally block below
                if (_stopRequested)
                {
                    _logger.LogTrace(
                        "Skipping processing of message for InstanceId {InstanceId}, AppId {AppId}, SimRunId {SimRunId}. Stop was requested.",
                        workItem.InstanceKey.InstanceId, workItem.InstanceKey.AppId, SimRunId);
                    return;
                }

                // Ensure the target instance is in memory.
                var cachedInstance = await GetLocalInstanceAsync(
                    workItem.InstanceKey.AppId, workItem.InstanceKey.InstanceId, workItem.EventInfo.SenderAppId).ConfigureAwait(false);

                // Call the model registration to process the event
                if (await cachedInstance.ModelRegistration.HandlePostEventAsync(
                    cachedInstance,
                    workItem.EventInfo,
                    workItem.Messages,
                    (long)workItem.SimTimestep) == ProcessingResult.Delete)
                {
                    // Remove the instance from the local registry if it was marked for removal.
                    _localhostCachedObjects.TryRemove(workItem.InstanceKey, out _ );
                }
                // A stop asked for by the model during handling is raised to the runtime-wide
                // flag.
                if (cachedInstance.StopRequested == true)
                {
                    _stopRequested = true;
                }
            }
            catch (Exception ex)
            {
                // The alert is keyed by the event's TargetModuleName. For in-process sends that is
                // the target AppId as a string.
                _ = _modulePackage.UIAlerter.SendAsync(workItem.EventInfo.TargetModuleName, LogSeverity.Error,
                    "Unhandled exception processing message during simulation.\r\n" + ex.ToString());
                throw; // After exporting to alert provider, rethrow exception to outer loop.
            }
            finally
            {
                // Message received counter adjustment in case of early return
                // due to a stop requested.
                if (!workItem.IsInproc)
                {
                    // Remote batches were counted as sent by their origin, so receipt is counted
                    // here, in the finally, even after an early return or a failure. Example: at
                    // time 1000, a batch of 3 stamped 1000 adds 3 inbound now, one stamped 1100
                    // adds 3 to the next step's set, and one stamped 900 raises the stop flag and
                    // throws.
                    if (workItem.SimTimestep == _currentSimTime)
                    {
                        _currentMsgCounters.AddMessagesCounters(workItem.Messages.Count, 0);
                    }
                    else if (workItem.SimTimestep > _currentSimTime)
                    {
                        _futureMsgCounters.AddMessagesCounters(workItem.Messages.Count, 0);
                    }
                    else
                    {
                        _logger.LogError("Processed message work item for past timestep. SimRunId {SimRunId}, CurrentSimTime {CurrentSimTime}, MessageSimTime {MessageSimTime}, AppId {AppId}, InstanceId {InstanceId}",
                            SimRunId, _currentSimTime, workItem.SimTimestep, workItem.InstanceKey.AppId, workItem.InstanceKey.InstanceId);
                        _stopRequested = true;
                        throw new Exception("Received message work item for past timestep.");
                    }
                }
            }
        }

        /// <summary>
        /// Applies a delete or create verb to one instance; any other verb throws
        /// NotSupportedException. Delete takes effect at once, and create builds a new instance
        /// unless a live one already exists in memory.
        /// </summary>
        private async Task ProcessVerbWorkItemAsync(VerbWorkItem workItem)
        {
            try
            {
                // Early exit if stop has been requested
                if (_stopRequested)
                {
                    _logger.LogTrace(
                        "Skipping processing of verb for InstanceId {InstanceId}, model {ModelName}, SimRunId {SimRunId}. Stop was requested.",
                        workItem.InstanceKey.InstanceId, workItem.ModelRegistration.ModelName, SimRunId);
                    return;
                }

                switch (workItem.Verb)
                {
                    case "delete":
                        // Handle the delete verb directly. Other verbs are applied to object code
                        // when the instance is brought into memory during standard event processing.
                        workItem.ModelRegistration.RemoveInstance(workItem.InstanceKey.InstanceId);

                        // Once the object is out of the dictionary and marked Removed, any
                        // timestep item or queue entry still holding it skips it. Returning here
                        // still runs the finally, so a delete not sent in-process counts as received.
                        if (_localhostCachedObjects.TryRemove(workItem.InstanceKey, out var removededCachedInstance))
                        {
                            removededCachedInstance.State = SimulationItemState.Removed;
                        }
                        return;
                    case "create":
                        // Create needs a payload because AddAsync builds the instance from it.
                        if (workItem.SmiRequestPayload.Payload == null)
                        {
                            throw new ArgumentException($"Create verb received with null payload for instance {workItem.InstanceKey.InstanceId} of model with AppId {workItem.InstanceKey.AppId}.");
                        }
                        break;
                    default:
                        throw new NotSupportedException(
                            $"Unsupported operation in SMI request: {workItem.Verb}");
                }

                CachedInstance cachedInstance;
                // A create for an instance already live in memory is logged and ignored. Finding a
                // dead state here breaks the rule that such objects are evicted from the
                // dictionary, so it throws.
                if (_localhostCachedObjects.TryGetValue(workItem.InstanceKey, out cachedInstance!))
                {
                    switch (cachedInstance.State)
                    {
                        case SimulationItemState.Retrieved:
                        case SimulationItemState.Dirty:
                        case SimulationItemState.New:
                            _logger.LogInformation("Received create verb for instance {InstanceId} of model with AppId {AppId}, but it already exists in local cache. Ignoring create request.", workItem.InstanceKey.InstanceId, workItem.InstanceKey.AppId);
                            return;
                        case SimulationItemState.MissingFromService:
                        case SimulationItemState.Removed:
                        case SimulationItemState.MigratedAway:
                            throw new InvalidOperationException($"Instance {workItem.InstanceKey.InstanceId} for model with AppId {workItem.InstanceKey.AppId} is in state {cachedInstance.State}, but it should have been evicted from the local cache.");
                        default:
                            throw new NotSupportedException($"Instance {workItem.InstanceKey.InstanceId} for model with AppId {workItem.InstanceKey.AppId} is in unknown state {cachedInstance.State}.");
                    }
                }

                // Create the instance in local cache.
                var newInstance = await workItem.ModelRegistration.AddAsync(workItem.InstanceKey.InstanceId,
                    workItem.SmiRequestPayload.Payload);

                // The invariant is that cached objects are only in the dictionary if they are not
                // MigratedAway. New objects are always "New", so there is no need to check the cahced
                // value for a MigratedAway state.
                _localhostCachedObjects[workItem.InstanceKey] = newInstance;
                // The key is recorded under the set's lock so the instance counts as local for
                // rekeying.
                lock (_localInstanceKeys)
                {
                    _localInstanceKeys.Add(workItem.InstanceKey);
                }

                // Schedule first timestep of simulation immediately for this instance.
                if (workItem.ModelRegistration.Kind == DigitalTwinModelKind.Simulation)
                {
                    // The first step runs at the verb's own SimTimestep; for a create arriving
                    // through HandleSmiEvalAsync that is 0. Instances that are not of the
                    // Simulation kind are not scheduled and wait for events.
                    AddWorkForThisTimestep(new TimestepWorkItem
                    {
                        InstanceKey = workItem.InstanceKey,
                        CachedInstance = newInstance,
                        SimTimestep = workItem.SimTimestep,
                        TimestepIntervalMS = _currentTimeIntervalMS
                    });
                }
            }
            catch (Exception ex)
            {
                // The alert names the verb, and the rethrow sends the failure to the worker loop,
                // which raises the stop flag.
                _ = _modulePackage.UIAlerter.SendAsync(workItem.ModelRegistration.ModelName, LogSeverity.Error,
                    $"Unhandled exception processing {workItem.Verb} during simulation.\r\n" +
                    ex.ToString());
                throw; // After exporting to alert provider, rethrow exception to outer loop.
            }
            finally
            {
                // Message received counter adjustment in case of early return
                // due to a stop requested.
                if (!workItem.IsInproc)
                {
                    if (workItem.SimTimestep == _currentSimTime)
                    {
                        // Counts one inbound for each verb item not sent in-process, including items that returned early,
                        // routed like messages: a stamp equal to the current time goes to the current
                        // set, a later stamp to the future set, and an earlier stamp raises the stop
                        // flag and throws.
                        _currentMsgCounters.IncrementInbound();
                    }
                    else if (workItem.SimTimestep > _currentSimTime)
                    {
                        _futureMsgCounters.IncrementInbound();
                    }
                    else
                    {
                        _logger.LogError("Processed verb for past timestep. SimRunId {SimRunId}, CurrentSimTime {CurrentSimTime}, MessageSimTime {MessageSimTime}, Model {ModelName}, InstanceId {InstanceId}",
                            SimRunId, _currentSimTime, workItem.SimTimestep, workItem.ModelRegistration.ModelName, workItem.InstanceKey.InstanceId);
                        _stopRequested = true;
                        throw new Exception("Received verb work item for past timestep.");
                    }
                }
            }
        }

        /// <summary>
        /// Runs one timer callback, loading the instance from the service when it is not in memory.
        /// When the service no longer has the instance, its timers are stopped through the
        /// registration and the tick is dropped without error.
        /// </summary>
        private async Task ProcessTimerTickWorkItemAsync(TimerTickWorkItem workItem)
        {
            // Early exit if stop has been requested
            if (_stopRequested)
            {
                _logger.LogTrace(
                    "Skipping processing of timer tick for InstanceId {InstanceId}, AppId {AppId}, SimRunId {SimRunId}. Stop was requested.",
                    workItem.InstanceKey.InstanceId, workItem.InstanceKey.AppId, SimRunId);
                return;
            }

            // Retrieve the instance into local registry if needed.
            if (!_localhostCachedObjects.TryGetValue(workItem.InstanceKey, out var cachedInstance))
            {
                cachedInstance = await workItem.ModelRegistration.RetrieveAsync(workItem.InstanceKey.InstanceId).ConfigureAwait(false);
                if (cachedInstance == null)
                {
                    // Object no longer exists in the model or we restarted on a different host.
                    // Either way, this is not considered an error case.
                    await workItem.ModelRegistration.StopAllTimersForInstanceAsync(workItem.InstanceKey.InstanceId).ConfigureAwait(false);
                    return;
                }
                // The loaded instance is cached and its key recorded, so later ticks and messages
                // for it find it on the fast path.
                _localhostCachedObjects[workItem.InstanceKey] = cachedInstance;
                lock (_localInstanceKeys)
                {
                    _localInstanceKeys.Add(workItem.InstanceKey);
                }
            }

            // Call the model registration to process the timer tick
            try
            {
                var processingResult = await workItem.ModelRegistration.HandleTimerTickAsync(
                    cachedInstance, workItem.TimerObject, (long)workItem.SimTimestep).ConfigureAwait(false);

                // A Removed result evicts the instance from memory.
                if (processingResult == ProcessingResult.Delete)
                {
                    _localhostCachedObjects.TryRemove(workItem.InstanceKey, out _);
                }
            }
            catch (Exception ex)
            {
                // The alert is started without awaiting it, and the rethrow reaches the worker
                // loop, which logs the exception and stops the run.
                _ = _modulePackage.UIAlerter.SendAsync(cachedInstance.ModelRegistration.ModelName, LogSeverity.Error,
                    $"Unhandled exception processing timer callback for instance " +
                    $"{cachedInstance.InstanceId} of model {cachedInstance.ModelRegistration.ModelName}:\r\n" +
                    ex.ToString());
                throw; // After exporting to alert provider, rethrow exception to outer loop.
            }
        }

        /// <summary>
        /// Executes a simulation step: runs the current time step and updates the next time step in
        /// the priority queue.
        /// </summary>
        /// <param name="simTimestep">The timestamp to run the next step with. </param>
        /// <param name="timeIntervalMS">Time interval between timesteps.</param>
        /// <param name="commitChanges">Whether the changes made up to this point should be committed.</param>
        public async Task RunSimulationStepAsync(ulong simTimestep, uint timeIntervalMS, bool commitChanges)
        {
            // Specifying the same timestep implies that we ran into a lock error writing to storage and are
            // re-running the timestep. In that case, we can skip updating the counters since we may have already recorded
            // some messages from the failed attempt, and the skip of the fast-forward check is an optimization.
            if (simTimestep > _currentSimTime)
            {
                // Swap message counters for the new timestep.
                (_futureMsgCounters, _currentMsgCounters) = (_currentMsgCounters, _futureMsgCounters);
                // Moving to a later timestep promotes the future counters: the object holding
                // counts stamped with the new time becomes current, and the old current object is
                // reset and reused as the future set. Example: a remote send stamped 1100 during
                // step 1000 went into the future set, and calling with 1100 makes it part of this
                // step's merge. Repeating the same timestep skips the swap and keeps counts
                // already gathered.
                _futureMsgCounters.Reset();
            }
            else
            {
                _logger.LogDebug("Running repeat of timestep {SimTimestep} for SimRunId {SimRunId}. commitChanges={CommitChanges}", simTimestep, SimRunId, commitChanges);
            }

            // Update sim time everywhere
            _currentSimTime = simTimestep;
            // Set before any work is queued, so timestep items, timer ticks and counter routing
            // for this step all compare against the new time.
            _currentTimeIntervalMS = timeIntervalMS;

            var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)_currentSimTime);

            // Commit any dirty changes to observable objects if requested.
            // The repeat timestep case only executes in a specific case when merge is not ready
            // or stop is requested.
            if (commitChanges)
            {
                // Checkpointing runs before this step's work is queued, so what gets saved is the
                // state the previous step left.
                await UpdateDirtyObjectsAsync().ConfigureAwait(false);
            }

            // Add items to be processed for this timestep.
            lock (_simPriorityQueue)
            {
                // Dequeues every instance due at or before the current time. Example: heads due at
                // 900 and 1000, with the current time at 1000, both become work stamped 1000; one
                // due at 1100 ends the loop and stays queued. The test reads the item's current
                // NextScheduledTimestep, not the priority it was enqueued with.
                while (_simPriorityQueue.TryPeek(out var simTimer, out var priority) &&
                    simTimer.NextScheduledTimestep <= _currentSimTime)
                {
                    var simInstance = _simPriorityQueue.Dequeue();
                    
                    // Should never happen but check for cancelled state first
                    if (simInstance.State == SimulationItemState.Removed ||
                        simInstance.State == SimulationItemState.MigratedAway)
                    {
                        // Removed or migrated objects leave the schedule here without producing
                        // work.
                        continue;
                    }

                    // Create a work item for this instance.
                    var instanceKey = new InstanceKey(simInstance.ModelRegistration.AppId, simInstance.InstanceId);
                    AddWorkForThisTimestep(new TimestepWorkItem
                    {
                        InstanceKey = instanceKey,
                        CachedInstance = simInstance,
                        SimTimestep = simTimestep,
                        TimestepIntervalMS = _currentTimeIntervalMS,
                    });
                }
            }

            _logger.LogTrace("RunSimulationStepAsync: Waiting for merge ready event. SimRunId {SimRunId}, Timestep {Timestep}, ActiveWorkItems {ActiveWorkItems}, ActiveMessageTasks {ActiveMessageTasks}",
                SimRunId, simTimestep, _activeWorkItemCount, _activeMessageTaskCount);

            // Counts on this event come only from the work-item and remote-send counters. Work
            // that queues more work keeps the work-item counter above zero, so this wait covers
            // chains of items and sends still in flight.
            await _mergeReadyEvent.WaitAsync().ConfigureAwait(false);

            _logger.LogTrace("RunSimulationStepAsync: Merge ready event signaled. SimRunId {SimRunId}, Timestep {Timestep}", SimRunId, simTimestep);

            // Reports this host's step: message totals, earliest next timestep and stop flag.
            await UpdateMergeObjectAsync(MergeUpdateType.Step).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts a new simulation run, bypassing needing to checkpoint any objects currently
        /// available in memory, associates model instances with the SimRuntime and preps datastructures
        /// for running timesteps.
        /// </summary>
        /// <param name="startTime">The start unit tick temporal value.</param>
        public async Task StartNewSimulationAsync(ulong startTime)
        {
            // Both times are set to startTime first, so counter routing treats startTime as the
            // present while startup runs.
            _currentSimTime = _simStartTime = startTime;
            var simStartDateTime = DateTimeOffset.FromUnixTimeMilliseconds((long)startTime);

            // Any scheduled instance or known local key means a run already began on this object,
            // so starting again throws.
            if (_simPriorityQueue.Count > 0 || _localInstanceKeys.Count > 0)
            {
                throw new InvalidOperationException(
                    "Simulation runtime already started, cannot start.");
            }

            foreach (var registeredModel in _simRegistrations.Values)
            {
                _logger.LogDebug("New simulation retrieving local keys for model {ModelName}, SimRunID {SimRunId}",
                    registeredModel.ModelName, SimRunId);
                // NoBuffering hands keys to Parallel.ForEach one at a time instead of in chunks,
                // and the set's lock serializes the adds. A key reported twice throws, and
                // Parallel.ForEach surfaces that as an AggregateException.
                var partitioner = Partitioner.Create(registeredModel.RetrieveLocalKeys(),
                    EnumerablePartitionerOptions.NoBuffering);
                Parallel.ForEach(partitioner, instanceId =>
                {
                    lock (_localInstanceKeys)
                    {
                        if (!_localInstanceKeys.Add(new InstanceKey(registeredModel.AppId, instanceId)))
                        {
                            throw new InvalidOperationException($"Key {instanceId} already exists in local instance keys.");
                        }
                    }
                });
            }

            var createInstanceTasks = new List<Task>(_localInstanceKeys.Count);
            // Efectively volatile, but we don't need volatile semantics in the task thread.
            var cancelStartup= false;
            // cancelStartup is a local shared by every task. Once a task sets it, this loop stops
            // creating tasks, and tasks that have not reached their first check return at once,
            // while tasks already past it keep running.
            foreach (var instanceKey in _localInstanceKeys)
            {
                if (cancelStartup)
                {
                    break;
                }
                var modelRegistration = _simRegistrations[instanceKey.AppId];
                createInstanceTasks.Add(Task.Run(async () =>
                {
                    if (cancelStartup)
                    {
                        return;
                    }
                    // When RetrieveAsync returns null, the key stays in the local set but nothing
                    // is cached or scheduled for it.
                    var cachedInstance = await modelRegistration.RetrieveAsync(instanceKey.InstanceId);
                    if (cachedInstance != null)
                    {
                        // Every instance is due at startTime and marked Dirty, so the next
                        // UpdateDirtyObjectsAsync checkpoints it.
                        cachedInstance.NextScheduledTimestep = startTime;
                        cachedInstance.State = SimulationItemState.Dirty;

                        // Initialize the object for the simulation.
                        if (modelRegistration.Kind == DigitalTwinModelKind.Simulation)
                        {
                            try
                            {
                                // The model is initialized with startTime read as Unix
                                // milliseconds.
                                await modelRegistration.InitSimObjectAsync(cachedInstance, simStartDateTime);

                                lock (_simPriorityQueue)
                                {
                                    // Enqueued only after initialization succeeds, at priority
                                    // startTime, so the first step at startTime dequeues it.
                                    _simPriorityQueue.Enqueue(cachedInstance, startTime);
                                }
                            }
                            catch (Exception ex)
                            {
                                // This instance needs to be discarded from the local cache and the
                                // simulation stopped.
                                if (cancelStartup)
                                {
                                    // A task that finds cancelStartup already set returns without
                                    // logging or alerting. Either way, the failing instance is
                                    // never added to the cache.
                                    return;
                                }
                                cancelStartup = true;

                                // Raising the stop flag makes every later work item return early.
                                _stopRequested = true;
                                _logger.LogError(ex, "Exception thrown from SimulationProcessor.OnInitSimulation implementation for instance {InstanceId} of model {ModelName}, SimRunId {SimRunId}.",
                                    instanceKey.InstanceId, modelRegistration.ModelName, SimRunId);
                                await _modulePackage.UIAlerter.SendAsync(modelRegistration.ModelName, LogSeverity.Error,
                                    $"Exception thrown from SimulationProcessor.OnInitSimulation implementation for instance {instanceKey.InstanceId} of model {modelRegistration.ModelName}:\r\n" +
                                    ex.ToString());
                                return;
                            }
                        }
                        // Instances of other kinds skip initialization and scheduling and are only
                        // cached here.
                        _localhostCachedObjects.TryAdd(instanceKey, cachedInstance);
                    }
                }));
            }
            // Startup waits for every retrieve and init task; a fault in a retrieve rethrows here
            // before the merge update runs.
            await Task.WhenAll(createInstanceTasks).ConfigureAwait(false);

            // The Start merge update that follows zeroes the shared message totals and counts one
            // report from this host.
            _logger.LogDebug("New simulation startup complete for SimRunId {SimRunId}. Updating merge object", SimRunId);
            // Update simulation merge object to indicate that the simulation has started and
            // timestep 'startTime' is ready to run.
            await UpdateMergeObjectAsync(MergeUpdateType.Start).ConfigureAwait(false);
        }

        /// <summary>
        /// Checkpoints changed instances first, then sends the Stop merge update, which zeroes the
        /// shared totals and MinNextTime.
        /// </summary>
        public async Task StopSimulationAsync()
        {
            await UpdateDirtyObjectsAsync().ConfigureAwait(false);
            await UpdateMergeObjectAsync(MergeUpdateType.Stop).ConfigureAwait(false);
        }

        /// <summary>
        /// Re-aligns the instance keys in the current SimRuntime with the latest set of instance keys,
        /// flushing objects that re-balanced out and bringing in objects that have recently re-balanced in.
        /// </summary>
        public async Task RekeyAsync()
        {
            // Builds the fresh local key set the same way startup does, in a set local to this
            // call, so the live set is untouched until the end.
            HashSet<InstanceKey> latestLocalKeys = new();
            foreach (var registeredModel in _simRegistrations.Values)
            {
                var partitioner = Partitioner.Create(registeredModel.RetrieveLocalKeys(),
                    EnumerablePartitionerOptions.NoBuffering);
                Parallel.ForEach(partitioner, instanceId =>
                {
                    lock (latestLocalKeys)
                    {
                        if (!latestLocalKeys.Add(new InstanceKey(registeredModel.AppId, instanceId)))
                        {
                            throw new InvalidOperationException($"Key {instanceId} already exists in local instance keys.");
                        }
                    }
                });
            }
            // Calculate which keys are no longer local.
            var removedKeys = _localInstanceKeys.Except(latestLocalKeys).ToList();
            // Keys in the old set but not in the new one have left this host. A Dirty instance
            // among them is checkpointed before it leaves memory. Example: old {A,B} and new {B,C}
            // remove A and add C.
            var checkpointTasks = new List<Task>(removedKeys.Count);
            foreach (var removedKey in removedKeys)
            {
                if (_localhostCachedObjects.TryGetValue(removedKey, out var cachedInstance))
                {
                    if (cachedInstance.State == SimulationItemState.Dirty)
                    {
                        checkpointTasks.Add(cachedInstance.CheckpointAsync());
                    }
                }
            }
            // Every checkpoint finishes before any object is marked MigratedAway.
            await Task.WhenAll(checkpointTasks);

            // Move local cached objects for all removed keys to MigratedAway state.
            foreach (var key in removedKeys)
            {
                if (_localhostCachedObjects.TryRemove(key, out var cachedInstance))
                {
                    // MigratedAway makes any timestep item or priority-queue entry holding this
                    // object skip it.
                    cachedInstance.State = SimulationItemState.MigratedAway;
                }
            }
            
            // Retrieve objects for all new keys (don't attempt to add).
            var addedKeys = latestLocalKeys.Except(_localInstanceKeys);
            // addedKeys is a lazy Except over the old set. It is enumerated for Count and again in
            // the loop, both before _localInstanceKeys is replaced, so both passes see the same
            // keys.
            var addedCount = addedKeys.Count();
            var addTasks = new List<Task>(addedCount);
            foreach (var newKey in addedKeys)
            {
                var modelRegistration = _simRegistrations[newKey.AppId];
                addTasks.Add( Task.Run(async () =>
                {
                    // Added instances are only retrieved, never created, and a missing one is
                    // skipped.
                    var cachedInstance = await modelRegistration.RetrieveAsync(newKey.InstanceId); 
                    if (cachedInstance != null)
                    {
                        _localhostCachedObjects.TryAdd(newKey, cachedInstance);
                        if (modelRegistration.Kind == DigitalTwinModelKind.Simulation)
                        {
                            lock (_simPriorityQueue)
                            {
                                // A simulation instance rejoins the schedule at the
                                // NextScheduledTimestep it was stored with.
                                _simPriorityQueue.Enqueue(cachedInstance, cachedInstance.NextScheduledTimestep);
                            }
                        }
                        // If not a simulation instance, add will be lazily handled on the first event post.
                    }
                }));
            }
            await Task.WhenAll(addTasks);
            // The new set replaces the old one only after every retrieve has finished.
            _localInstanceKeys = latestLocalKeys;

            // The Rekey merge update changes nothing but NumIgwDone.
            await UpdateMergeObjectAsync(MergeUpdateType.Rekey).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles a PostEvent from a different microservice - run this work item on the correct shard.
        /// This method is internal because typed calls are inlined into the message passing processor.
        /// </summary>
        internal async Task HandlePostEventAsync<TDigitalTwinModel, TMessageProcessor>(
            ModelRegistration modelRegistration,
            string stringKey,
            EventPayload postEventPayload)
            where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
            where TMessageProcessor : MessageProcessor<TDigitalTwinModel>
        {
            // Turns an event from another host into a MessageWorkItem. A null event info, a list
            // type other than Message, or an empty list is logged and dropped without being
            // counted as received.
            var eventInfo = MessageModuleEventInfo.FromJsonString(postEventPayload.EventInfo);
            if (eventInfo == null)
            {
                _logger.LogWarning("MessageModuleEventInfo deserialized to null. Model: {ModelName}", modelRegistration.ModelName);
                return;
            }

            // Payload contains message list.
            var messageList = MessageList.ParsePostEventPayload(postEventPayload.Bytes);

            if (messageList.MessageType != MessageType.Message)
            {
                _logger.LogWarning("PostEvent message type {MessageType} is not supported. Ignoring message for TargetId: {TargetId} in ModelName: {ModelName}",
                    messageList.MessageType, eventInfo.TargetId, modelRegistration.ModelName);
                return;
            }

            // The messages are copied into a new collection and queued with IsInproc false, so the
            // worker counts them received at the event's Timestamp, matching the sent count made
            // by SendToDigitalTwinModel on the origin host.
            var messages = messageList.Messages;
            if (messages == null || !messages.Any())
            {
                _logger.LogWarning("Received PostEvent with no messages for TargetId: {TargetId} in ModelName: {ModelName}. Ignoring.",
                    eventInfo.TargetId, modelRegistration.ModelName);
                return;
            }

            // Create and enqueue work items for distributed execution
            AddWorkForThisTimestep(new MessageWorkItem
            {
                InstanceKey = new InstanceKey(modelRegistration.AppId, eventInfo.TargetId),
                SimTimestep = (ulong)eventInfo.Timestamp,
                Messages = [.. messages],
                EventInfo = eventInfo,
                IsInproc = false
            });
        }

        /// <summary>
        /// Handles an SMI eval request - run this work item on the correct shard.
        /// This method is internal because typed calls are inlined into the message passing processor.
        /// </summary>
        internal async Task<byte[]> HandleSmiEvalAsync<TDigitalTwinModel, TMessageProcessor>(
            ModelRegistration modelRegistration,
            string stringKey,
            SingleObjectInvokeArgs smiArgs)
            where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
            where TMessageProcessor : MessageProcessor<TDigitalTwinModel>
        {

            var operationId = smiArgs.OperationId;
            // A blank OperationId is rejected before the payload is parsed.
            if (string.IsNullOrWhiteSpace(operationId))
            {
                throw new ArgumentException(
                    "Operation ID cannot be null or empty.", nameof(SingleObjectInvokeArgs.OperationId));
            }

            // Parse the SMI request payload
            var smiRequestPayload = SmiRequestPayload.ParseSmiRequestPayload(smiArgs.Bytes);
            // Operation Id holds the verb and the timestep separated by a tab, parse the timestep from there.
            var operationParts = operationId.Split('\t');
            // The OperationId splits on a tab into a verb and a timestep. Example: "Create\t0"
            // gives the verb "create" and the timestep 0; a value with no tab, or with two tabs,
            // throws.
            if (operationParts.Length != 2)
            {
                throw new ArgumentException($"Invalid OperationId format in SMI args during simulation. OperationId: {operationId}, Model: {modelRegistration.ModelName}, Instance: {smiRequestPayload.StringKey}");
            }
            // Lowercased so the verb matches the lowercase cases in ProcessVerbWorkItemAsync.
            var verb = operationParts[0].ToLower();

            // PostStartEventAsync() checks that this value is zero for simulations.
            if (!long.TryParse(operationParts[1], out var parsedTimestep)
                || parsedTimestep != 0)
            {
                // Only a timestep of exactly 0 is accepted, so verbs arriving here are stamped 0.
                throw new ArgumentException($"Received invalid timestep in SMI args during simulation. OperationId: {operationId}, Model: {modelRegistration.ModelName}, Instance: {smiRequestPayload.StringKey}");
            }

            // Route to worker pool for consistent behavior
            var instanceKey = new InstanceKey(modelRegistration.AppId, smiRequestPayload.StringKey);
            // Queued on the instance's shard with IsInproc false, so the worker's finally counts
            // it received.
            AddWorkForThisTimestep(new VerbWorkItem
            {
                InstanceKey = instanceKey,
                ModelRegistration = modelRegistration,
                SimTimestep = (ulong)parsedTimestep,
                Verb = verb,
                SmiRequestPayload = smiRequestPayload,
                IsInproc = false
            });

            // Return success immediately (fire-and-forget)
            var response = new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.Success,
                Payload = null
            };
            // The Ok reply goes back before the verb runs. Later failures show up only through
            // logs, alerts and the stop flag.
            return response.ToBytes();
        }

        /// <summary>
        /// Checkpoints any dirty objects to the cache/database/storage.
        /// </summary>
        public async Task UpdateDirtyObjectsAsync()
        {
            // Checkpoints every Dirty instance and then marks it Retrieved. Checkpoints every
            // Removed instance and then drops it from memory. All checkpoints run concurrently.
            var tasks = new List<Task>();
            ConcurrentBag<InstanceKey> keysToRemoveFromCache = new();
            foreach (var simRuntimeItem in _localhostCachedObjects.Values)
            {
                if (simRuntimeItem.State == SimulationItemState.Dirty)
                {
                    tasks.Add(simRuntimeItem.CheckpointAsync().ContinueWith(t =>
                    {
                        t.GetAwaiter().GetResult();
                        simRuntimeItem.State = SimulationItemState.Retrieved;
                    }));
                }
                else if (simRuntimeItem.State == SimulationItemState.Removed)
                {
                    tasks.Add(simRuntimeItem.CheckpointAsync().ContinueWith(t =>
                    {
                        t.GetAwaiter().GetResult();
                        // Remove the instance from the local registry if it was removed.
                        keysToRemoveFromCache.Add(new InstanceKey(simRuntimeItem.ModelRegistration.AppId, simRuntimeItem.InstanceId));
                    }));
                }
                // Else nothing to do here.
            }

            // Waits on the continuations, so state changes and key collection are done before
            // removal starts.
            await Task.WhenAll(tasks);

            // After allowing the checkpoint to complete, remove entries from the cache for all removed items.
            // Doing this within the loop above would be more efficient, but the concurrent bag add
            // within the loop is quite cheap and our removal *should* be off the critical path as it
            // is only a local operation and there was no memory relationship between the object checkpoint
            // and our access of the cached object state as we simply iterate over the elements here without
            // knowing which ones were updated.
            foreach (var instanceId in keysToRemoveFromCache)
            {
                // Removed instances leave the dictionary only after every checkpoint has finished.
                _localhostCachedObjects.TryRemove(instanceId, out _);
            }
        }

        /// <summary>
        /// Outcomes of this processing step
        /// </summary>
        internal enum MergeUpdateType
        {
            /// <summary>
            /// Simulation start.
            /// </summary>
            Start,
            /// <summary>
            /// Simulation step.
            /// </summary>
            Step,
            /// <summary>
            /// Simulation stop.
            /// </summary>
            Stop,
            /// <summary>
            /// Rekey simulation.
            /// </summary>
            Rekey
        }

        /// <summary>
        /// Updates the merge object with the current state of the simulation.
        /// </summary>
        public async Task UpdateMergeObjectAsync(MergeUpdateType updateType)
        {
            // Perform this ourselves with ReadExclusiveAsync/UpdateAndReleaseAsync so that we can retry exactly with these values
            // and for safety, perform everything within an exclusive update to prevent data races on the message counters.
            // Read the merge object.
            var readResponse = await _simMergeObjectCache.ReadExclusiveAsync("DT_simulation");
            // The exclusive read holds a lock on the shared object until the update releases it,
            // so concurrent reports from other hosts cannot overwrite each other's increments. A
            // failed read throws before anything changes.
            if (readResponse.Result != ServerResult.Retrieved)
            {
                _logger.LogError("Failed to retrieve simulation merge object. Result: {CacheResult}. SimTime {SimTime}, SimRunId {SimRunId}",
                    readResponse.Result, _currentSimTime, SimRunId);
                throw new InvalidOperationException(
                    $"Failed to retrieve simulation merge object. Result: {readResponse.Result}");
            }
            var mergeObject = readResponse.Value;
            _logger.LogDebug("Merge object retrieved: SimTime {SimTime}, SimRunId {SimRunId}, NumInbound {NumInbound}, NumOutound {NumOutbound}, Flags {Flags}, NumIgwDone {NumIgwDone}, MinNextTime {MinNextTime}", 
                _currentSimTime, SimRunId, mergeObject.NumInbound, mergeObject.NumOutbound, mergeObject.Flags, mergeObject.NumIgwDone, mergeObject.MinNextTime);
            // Increment the count of completed IGWs
            mergeObject.NumIgwDone += 1;
            // Every update type, Rekey included, has just added one to NumIgwDone, counting one
            // report from this host.
            switch (updateType)
            {
                case MergeUpdateType.Start:
                    // Reset merge object for a new simulation.
                    mergeObject.NumInbound = 0;
                    // Start zeroes the shared message totals so the new run counts from nothing.
                    mergeObject.NumOutbound = 0;
                    break;
                case MergeUpdateType.Step:
                    // Update the merge object with the latest message counts and next scheduled timestep.
                    if (_stopRequested)
                    {
                        // The stop flag is OR'd in and never cleared here, so one host's stop
                        // stays visible to all.
                        mergeObject.Flags |= SimulationMergeObjectFlags.StopRequested;
                    }
                    var (msgsReceived, msgsSent) = _currentMsgCounters.GetMessagesCounters();
                    // Totals are added, not stored, because each host contributes its own share.
                    // Example: 5 received and 7 sent here, on top of 10 and 8 from other hosts,
                    // give 15 and 15. The long counters are cast to uint.
                    mergeObject.NumInbound += (uint)msgsReceived;
                    mergeObject.NumOutbound += (uint)msgsSent;
                    // Search for the next smallest timestep among local instances.
                    ulong soonestNextTimestep = 0;
                    lock (_simPriorityQueue)
                    {
                        // Peek at the next item in the priority queue, without mutating.
                        if (_simPriorityQueue.TryPeek(out var nextItem, out var nextItemKey))
                        {
                            // The queue head is the earliest local due time. Example: MinNextTime
                            // 5000 with a head of 3000 becomes 3000, while a head of 7000 leaves
                            // 5000. With an empty queue, MinNextTime is untouched and 0 is logged.
                            soonestNextTimestep = nextItem.NextScheduledTimestep;
                            // Update the merge object's minimum next time if this item is sooner.
                            if (soonestNextTimestep < mergeObject.MinNextTime)
                            {
                                mergeObject.MinNextTime = soonestNextTimestep;
                            }
                        }
                    }
                    _logger.LogDebug("Merging local message counts for SimTime {SimTime}, SimRunId {SimRunId}: Received {Received}, Sent {Sent}, SoonestNextTimestep {SoonestNextTimestep}, StopRequested {StopRequested}",
                        _currentSimTime, SimRunId, msgsReceived, msgsSent, soonestNextTimestep, _stopRequested);
                    break;
                case MergeUpdateType.Stop:
                    // Reset merge object for a new simulation.
                    mergeObject.NumInbound = 0;
                    mergeObject.NumOutbound = 0;
                    // Stop also zeroes MinNextTime along with both totals.
                    mergeObject.MinNextTime = 0;
                    break;
                case MergeUpdateType.Rekey:
                    break;
            }
            // Update the merge object in the cache.
            var updateResponse = await _simMergeObjectCache.UpdateAndReleaseExclusiveAsync("DT_simulation", mergeObject, readResponse.LockToken);
            // The lock token from the read must accompany the write, and any result other than
            // OkCommitted throws.
            if (updateResponse.Result != ServerResult.Updated)
            {
                _logger.LogError("Failed to update simulation merge object. Result: {CacheResult}. SimTime {SimTime}, SimRunId {SimRunId}",
                    updateResponse.Result, _currentSimTime, SimRunId);
                throw new Exception(
                    $"Failed to update simulation merge object. Result: {updateResponse.Result}");
            }
            _logger.LogDebug("Merge object updated: SimTime {SimTime}, SimRunId {SimRunId}, NumInbound {NumInbound}, NumOutound {NumOutbound}, Flags {Flags}, NumIgwDone {NumIgwDone}, MinNextTime {MinNextTime}",
                _currentSimTime, SimRunId, mergeObject.NumInbound, mergeObject.NumOutbound, mergeObject.Flags, mergeObject.NumIgwDone, mergeObject.MinNextTime);
        }

        /// <summary>
        /// Retrieves a CachedInstance from local state or a remote server.
        /// 
        /// This function may 'promote' a CachedInstance from remote state to local state (e.g. mutating local state) if 
        /// the instance is registered for the current simulation.
        /// </summary>
        /// <returns>The in-memory instance or a task that will yield one.</returns>
        /// <exception cref="InvalidOperationException"></exception>
        internal async Task<CachedInstance> GetLocalInstanceAsync(uint appId, string instanceId, uint senderAppId)
        {
            // Returns the in-memory instance when it is live. Otherwise it loads the instance
            // according to its registration kind and caches it as local.
            CachedInstance cachedInstance;
            // Check the local registry first.
            // This is fast path that doesn't require any locks.
            if (_localhostCachedObjects.TryGetValue(new InstanceKey(appId, instanceId), out cachedInstance!))
            {
                // A dead state found in the dictionary breaks the eviction rule, so it throws
                // rather than returning a stale object.
                switch (cachedInstance.State)
                {
                    case SimulationItemState.MissingFromService:
                    case SimulationItemState.Removed:
                    case SimulationItemState.MigratedAway:
                        throw new InvalidOperationException($"Instance {instanceId} for model with AppId {appId} is in state {cachedInstance.State}, but it should have been evicted from the local cache.");
                    case SimulationItemState.Retrieved:
                    case SimulationItemState.Dirty:
                    case SimulationItemState.New:
                        return cachedInstance;
                    default:
                        throw new NotSupportedException($"Instance {instanceId} for model with AppId {appId} is in unknown state {cachedInstance.State}.");
                }
            }

            // If it's not in local cache, retrieve/create it from remote state.
            // Uses the server locks.
            if (!_simRegistrations.TryGetValue(appId, out var modelRegistration))
            {
                throw new InvalidOperationException($"No model registration found for AppId {appId}.");
            }

            // Message-processor instances are created on demand from the sender's AppId.
            // Simulation instances must already exist, so a missing one throws
            // KeyNotFoundException.
            if (modelRegistration.Kind == DigitalTwinModelKind.RealTime)
            {
                // Create the object by invoking its factory method.
                cachedInstance = await modelRegistration.RetrieveOrAddAsync(instanceId, senderAppId).ConfigureAwait(false);

            }
            else
            {
                // Retrieve a simulation object without adding it (simulation objects must be created in a separate step via the SMI interface).
                cachedInstance = await modelRegistration.RetrieveAsync(instanceId).ConfigureAwait(false);
                if (cachedInstance == null)
                {
                    throw new KeyNotFoundException(
                        $"No simulation instance with id {instanceId} found for model with AppId {appId}.");
                }
            }

            if (cachedInstance != null)
            {
                // Promote to local host because we'll be processing it repeatedly.
                var instanceKey = new InstanceKey(appId, instanceId);
                // TryAdd leaves an entry already added by another caller in place, and the key is
                // recorded under the set's lock.
                _localhostCachedObjects.TryAdd(instanceKey, cachedInstance);
                lock (_localInstanceKeys)
                {
                    _localInstanceKeys.Add(instanceKey);
                }
            
                return cachedInstance;
            }

            throw new Exception("Cached instance is null after retrieval/creation attempt.");
        }

        /// <summary>
        /// Adapter between timer and simulation frameworks.
        /// This method is internal because typed calls are inlined into the message passing processor.
        /// </summary>
        /// <typeparam name="TDigitalTwin">The type of the model being processed.</typeparam>
        /// <param name="appID">The AppID of the model.</param>
        /// <param name="instanceId">The instance ID.</param>
        /// <param name="timerObject">The timer object being processed for timeout callback on.</param>
        /// <returns>A task representing the asynchronous handler completion.</returns>
        internal async Task HandleTimerTickAsync<TDigitalTwin>(
            uint appID,
            string instanceId,
            DigitalTwinTimer<TDigitalTwin> timerObject)
            where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
        {
            // Route to worker pool for consistent behavior
            var instanceKey = new InstanceKey(appID, instanceId);
            // Stamped with the time of the step being run. Indexing the registrations throws for
            // an unregistered appID before anything is queued.
            AddWorkForThisTimestep(new TimerTickWorkItem
            {
                InstanceKey = instanceKey,
                TimerObject = timerObject,
                ModelRegistration = _simRegistrations[appID],
                SimTimestep = _currentSimTime
            });
        }

        /// <summary>
        /// Sends a message to a local or remote DT model instance during the current simulation step.
        /// </summary>
        /// <param name="targetAppId">The target app identifier for the DT model instance.</param>
        /// <param name="objectId">The target object identifier for the DT model instance.</param>
        /// <param name="messages">The messages to attach to the event being sent.</param>
        /// <param name="simTimestep">The simulation timestep for idempotency.</param>
        /// <param name="senderAppId">The app ID of the sending DT model.</param>
        /// <param name="timeout">Optional timeout for the send operation.</param>
        public void SendToDigitalTwinModel(
            uint targetAppId,
            string objectId,
            string verb,
            IList<byte[]> messages,
            long simTimestep,
            uint senderAppId,
            TimeSpan? timeout = null)
        {
            // An empty batch returns before anything is counted or sent.
            if (messages == null || messages.Count == 0)
            {
                return;
            }

            // Messages addressed to MessagePlayerAppId are dropped here without counting.
            if (targetAppId == Constants.MessagePlayerAppId)
            {
                return;
            }

            // Check if the target instance is local.
            var instanceKey = new InstanceKey(targetAppId, objectId);
            // A target in memory on this host is queued as in-process work. Neither side counts
            // in-process traffic, so the merge totals cover only cross-host messages.
            var isLocal = _localhostCachedObjects.TryGetValue(instanceKey, out var cachedInstance);

            if (isLocal)
            {
                // TargetModuleName carries the target AppId as a string.
                var eventInfo = new MessageModuleEventInfo()
                {
                    TargetId = objectId,
                    Verb = verb,
                    TargetModuleName = targetAppId.ToString(),
                    Timestamp = simTimestep,
                };

                AddWorkForThisTimestep(new MessageWorkItem
                {
                    InstanceKey = instanceKey,
                    SimTimestep = (ulong)simTimestep,
                    Messages = messages,
                    EventInfo = eventInfo,
                    IsInproc = true
                });
            }
            else
            {
                // Send the message to the remote model instance.
                // Count the messages as sent (atomically)
                // Count messages used for merge object
                if (simTimestep == (long)_currentSimTime)
                {
                    // Counted as sent before the send starts, routed by stamp: equal to the
                    // current time goes to the current set, later goes to the future set, and
                    // earlier raises the stop flag and throws.
                    _currentMsgCounters.AddMessagesCounters(0, messages.Count);
                }
                else if ((ulong)simTimestep > _currentSimTime)
                {
                    _futureMsgCounters.AddMessagesCounters(0, messages.Count);
                }
                else
                {
                    _logger.LogError("Attempting to send message for past timestep. SimRunId {SimRunId}, CurrentSimTime {CurrentSimTime}, MessageSimTime {MessageSimTime}, TargetAppID {TargetAppID}, InstanceId {InstanceId}",
                        SimRunId, _currentSimTime, simTimestep, targetAppId, objectId);
                    _stopRequested = true;
                    throw new Exception("Attempting to send message for past timestep.");
                }

                // Increment the active message task count and add the message to the work queue.
                // This shard should never proceed to the simulation step until all messages are sent.
                // First message in an epoch increments the merge ready event set.
                long count = System.Threading.Interlocked.Increment(ref _activeMessageTaskCount);
                // Registered before the send starts, so the step cannot report while this send is
                // still in flight.
                if (count == 1)
                {
                    // Initialize the event for the first work item
                    _mergeReadyEvent.AddCount(1);
                }

                // Fire-and-forget task to send the message. Since we're checkpointed at this timestep
                // with the merge result, we don't need to synchronously wait for the work to
                // be queued at the destination. The acknowledge from the destination is sufficient.
                var msgSendTask = _modulePackage.MessageSender.SendToDigitalTwinModelAsync(
                    targetAppId, objectId, verb, messages, simTimestep, senderAppId, timeout);
                // The current time is captured at send time, so the continuation routes its
                // correction the same way the original count was routed.
                long capturedTimestep = (long)_currentSimTime;
                msgSendTask.ContinueWith((t) =>
                {
                    // A faulted send raises the stop flag and takes the count back out. Example: 3
                    // messages stamped 1000 during step 1000 add 3 sent, and a fault subtracts 3
                    // from that same set.
                    if (t.IsFaulted)
                    {
                        _logger.LogError(t.Exception, "Error sending message to model with AppId {AppId} and ObjectId {ObjectId} during simulation. SimRunId {SimRunId}.",
                            targetAppId, objectId, SimRunId);
                        _stopRequested = true;
                        // Remove pending message count for recipient.
                        if (simTimestep == capturedTimestep)
                        {
                            _currentMsgCounters.AddMessagesCounters(0, messages.Count * -1);
                        }
                        else if (simTimestep > capturedTimestep)
                        {
                            _futureMsgCounters.AddMessagesCounters(0, messages.Count * -1);
                        }
                    }
                    // Decrement the active message task count upon completion.
                    // Last message task to complete signals the merge ready event.
                    long count = System.Threading.Interlocked.Decrement(ref _activeMessageTaskCount);
                    // Runs for success and fault alike. The send that brings the counter to zero
                    // signals the event.
                    if (count == 0)
                    {
                        _mergeReadyEvent.Signal();
                    }
                });

                // Don't look for failure here, we returned control to the caller after kicking off the send.
                // We don't block the simulation on delivery, just on receipt at the durable queue.
                // Alert handlers and logging will tell us if there are issues with send.
            }
        }

        /// <summary>
        /// Sends an SMI verb message to a DT model instance during the current simulation step.
        /// </summary>
        /// <param name="modelName">The name of the target model.</param>
        /// <param name="objectId">The target object identifier for the DT model instance.</param>
        /// <param name="verb">The target verb for the SMI call.</param>
        /// <param name="payload">The payload to attach to the verb being sent.</param>
        /// <param name="simTimestep">The simulation timestep for idempotency.</param>
        /// <param name="timeout">Optional timeout for the send operation.</param>
        public void SendDTVerb(
            string modelName,
            string objectId,
            string verb,
            byte[] payload,
            long simTimestep,
            TimeSpan? timeout = null)
        {
            // Model name, object id and verb must be non-blank; the payload is passed through as
            // given.
            ArgumentException.ThrowIfNullOrWhiteSpace(modelName);
            ArgumentException.ThrowIfNullOrWhiteSpace(objectId);
            ArgumentException.ThrowIfNullOrWhiteSpace(verb);

            // Determine the target app ID based on the model name.
            uint targetAppId = modelName.ToAppId();

            // Check if the target instance is local.
            var instanceKey = new InstanceKey(targetAppId, objectId);
            var isLocal = _localhostCachedObjects.TryGetValue(instanceKey, out var cachedInstance);
            if (isLocal)
            {
                // The local case reuses the cached instance's registration and queues an
                // in-process verb item.
                ModelRegistration modelRegistration = cachedInstance!.ModelRegistration;
                var smiRequestPayload = new SmiRequestPayload()
                {
                    StringKey = objectId,
                    Payload = payload
                };
                AddWorkForThisTimestep(new VerbWorkItem
                {
                    InstanceKey = instanceKey,
                    ModelRegistration = modelRegistration,
                    SimTimestep = (ulong)simTimestep,
                    Verb = verb,
                    SmiRequestPayload = smiRequestPayload,
                    IsInproc = true
                });
            }
            else
            {
                // Send the message to the remote model instance.
                // Count the messages as sent (atomically)
                // Count messages used for merge object
                if (simTimestep == (long)_currentSimTime)
                {
                    // A remote verb counts as one sent message, routed by stamp like messages.
                    _currentMsgCounters.IncrementOutbound();
                }
                else if ((ulong)simTimestep > _currentSimTime)
                {
                    _futureMsgCounters.IncrementOutbound();
                }
                else
                {
                    _logger.LogError("Attempting to send verb for past timestep. SimRunId {SimRunId}, CurrentSimTime {CurrentSimTime}, VerbSimTime {VerbSimTime}, TargetAppID {TargetAppID}, InstanceId {InstanceId}",
                        SimRunId, _currentSimTime, simTimestep, targetAppId, objectId);
                    _stopRequested = true;
                    throw new Exception("Attempting to send verb for past timestep.");
                }

                // Increment the active message task count and add the message to the work queue.
                // This shard should never proceed to the simulation step until all messages are sent.
                // First message in an epoch increments the merge ready event set.
                long count = System.Threading.Interlocked.Increment(ref _activeMessageTaskCount);
                // Held open on the event until the send task ends.
                if (count == 1)
                {
                    // Initialize the event for the first work item
                    _mergeReadyEvent.AddCount(1);
                }

                // Fire-and-forget task to send the message. Since we're checkpointed at this timestep
                // with the merge result, we don't need to synchronously wait for the work to
                // be queued at the destination. The acknowledge from the destination is sufficient.
                var msgSendTask = _modulePackage.MessageSender.SendDTVerbAsync(modelName, objectId, verb, payload, simTimestep, timeout);
                long capturedTimestep = (long)_currentSimTime;
                msgSendTask.ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        _logger.LogError(t.Exception, "Error sending verb to model with AppId {AppId} and ObjectId {ObjectId} during simulation. SimRunId {SimRunId}.",
                            targetAppId, objectId, SimRunId);
                        _stopRequested = true;
                        // Remove pending message count for recipient.
                        if (simTimestep == capturedTimestep)
                        {
                            // A faulted verb send takes back its single sent count and raises the
                            // stop flag.
                            _currentMsgCounters.AddMessagesCounters(0, - 1);
                        }
                        else if (simTimestep > capturedTimestep)
                        {
                            _futureMsgCounters.AddMessagesCounters(0, -1);
                        }
                    }
                    // Decrement the active message task count upon completion.
                    // Last message task to complete signals the merge ready event.
                    long count = System.Threading.Interlocked.Decrement(ref _activeMessageTaskCount);
                    // The last send task to finish signals the event, balancing the count added
                    // when the counter left zero.
                    if (count == 0)
                    {
                        _mergeReadyEvent.Signal();
                    }
                });

                // Don't look for failure here, we returned control to the caller after kicking off the send.
                // We don't block the simulation on delivery, just on receipt at the durable queue.
                // Alert handlers and logging will tell us if there are issues with send.
            }
        }

        /// <summary>
        /// Asynchronously disposes by completing all channel writers and awaiting
        /// all worker tasks to ensure queued work items are processed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Shares the _disposed flag with Dispose, so whichever runs first does the work and
            // later calls return.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            // Signal end of data - no more items will be written.
            for (int i = 0; i < _shardCount; i++)
            {
                // Completing every writer lets each worker finish its queued items and then leave
                // its read loop.
                _shards[i].Writer.Complete();
            }

            // Let workers finish processing any queued items.
            try
            {
                // Items still queued run to completion here, including ones that return early
                // because of a stop.
                await Task.WhenAll(_workerTasks).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while waiting for worker tasks to complete during async disposal, SimRunId {SimRunId}", SimRunId);
                // On failure, the log records the error and the completion message is skipped.
                return;
            }

            _logger.LogInformation("SimulationRuntime disposed (async): all worker tasks have been shut down. SimRunId {SimRunId}", SimRunId);
        }

        /// <summary>
        /// Synchronous disposal - completes all channel writers and blocks until
        /// all worker tasks have finished processing queued work items.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            // Signal end of data - no more items will be written.
            for (int i = 0; i < _shardCount; i++)
            {
                // Same shutdown as DisposeAsync, but it blocks the calling thread.
                _shards[i].Writer.Complete();
            }

            // Let workers finish processing any queued items.
            try
            {
                // Wait up to 30 seconds for all workers to complete
                Task.WaitAll(_workerTasks, TimeSpan.FromSeconds(30));
            }
            catch (Exception ex)
            {
                // Task.WaitAll wraps worker faults in an AggregateException, which is logged here.
                _logger.LogError(ex, "Error while waiting for worker tasks to complete during disposal, SimRunId {SimRunId}", SimRunId);
                return;
            }

            _logger.LogInformation("SimulationRuntime disposed: all worker tasks have been shut down. SimRunId {SimRunId}", SimRunId);
        }

        /// <summary>
        /// Generates a cryptographically secure random ID for a SimulationRuntime instance.
        /// </summary>
        /// <returns>A unique identifier string for this SimulationRuntime.</returns>
        private static string GenerateSimRuntimeId()
        {
            // Draws 4 random bytes, each written as two lowercase hex digits, for an 8-character
            // id; for example, a byte of 10 becomes "0a" and 255 becomes "ff".
            byte[] randomBytes = RandomNumberGenerator.GetBytes(4); // 32 bits = 8 hex chars
            StringBuilder sb = new(8);
            for (int i = 0; i < randomBytes.Length; i++)
            {
                // The invariant culture and the "x2" format fix the width at two characters per
                // byte, so the id length is always 8.
                sb.Append(randomBytes[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

    }
}
