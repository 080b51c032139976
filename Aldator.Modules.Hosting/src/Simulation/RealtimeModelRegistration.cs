/*
 * Hosts a real-time twin model inside a simulation, where instances live in a typed cache keyed by
 * instance id. Each instance is wrapped in a CachedInstance that carries a SimulationItemState,
 * and it changes only through message batches and timer ticks, never through timestep processing.
 * HandlePostEventAsync and HandleTimerTickAsync run user code through a
 * SimulationProcessingContext and record the outcome as Dirty or Removed. CheckpointAsync later
 * writes Dirty instances back and deletes Removed ones. One timer manager is shared by every init
 * and processing context, so an instance's timers can be stopped when a batch replaces it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;

namespace Aldator.Modules.Hosting.Simulation;

class RealtimeModelRegistration<TDigitalTwin, TMessageProcessor> : ModelRegistration
        where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
        where TMessageProcessor : MessageProcessor<TDigitalTwin>
{
    /// <summary>
    /// Typed client cache holding the twin objects; its Id is reported as this model's AppId.
    /// </summary>
    private Cache<string, TDigitalTwin> _dtCache;

    public RealtimeModelRegistration(string modelName, Cache<string, TDigitalTwin> dtCache,
                     ISharedData modelSharedData, ModulePackage modulePackage, Aldator.Modules.Common.Metrics metrics,
                     DigitalTwinTimerManager<TDigitalTwin> timerManager)
                                          : base(modelName, modelSharedData, modulePackage, metrics)
    {
        this._dtCache = dtCache;

        this.TimerManager = timerManager;
    }

    public override uint AppId
    {
        get { return this._dtCache.Id; }
    }

    public override DigitalTwinModelKind Kind
    {
        get { return DigitalTwinModelKind.RealTime; }
    }

    internal DigitalTwinTimerManager<TDigitalTwin> TimerManager { get; }

    public override async Task CheckpointAsync(CachedInstance cachedInstance)
    {
        if (cachedInstance is not CachedInstance<TDigitalTwin> typedItem)
        {
            throw new ArgumentException("Invalid type of CachedInstance. Expected " +
                typeof(CachedInstance<TDigitalTwin>).Name + ", but got " + cachedInstance.GetType().Name);
        }
        // After a successful write, Dirty falls through to Retrieved, so checkpointing the same
        // item again does nothing. Removed accepts NotFound because the handlers may already have
        // deleted the object through RemoveInstance.
        switch (typedItem.State)
        {
            case SimulationItemState.Dirty:
                if (typedItem.Instance == null)
                {
                    throw new ArgumentException($"Simulation item {typedItem.ModelRegistration.ModelName}\\" +
                        $"{typedItem.InstanceId} is in Dirty state but instance is null.");
                }
                var resp = await this._dtCache.AddOrUpdateAsync(typedItem.InstanceId,
                                                                typedItem.Instance);
                // Either result means the service now holds this object. Any other result throws
                // before the state change, so the item stays Dirty.
                if (resp.Result != ServerResult.Updated && resp.Result != ServerResult.Added)
                {
                    throw new Exception($"Failed to update realtime instance {typedItem.ModelRegistration.ModelName}\\" +
                        $"{typedItem.InstanceId} in Aldator service during checkpoint operation. Result: {resp.Result}");
                }
                cachedInstance.State = SimulationItemState.Retrieved;
                goto case SimulationItemState.Retrieved;

            case SimulationItemState.Removed:
                var removeResp = await this._dtCache.RemoveAsync(typedItem.InstanceId);
                if (removeResp.Result != ServerResult.Removed && removeResp.Result != ServerResult.NotFound)
                {
                    throw new Exception($"Failed to remove realtime instance {typedItem.ModelRegistration.ModelName}\\" +
                        $"{typedItem.InstanceId} from Aldator service during checkpoint operation. Result: {removeResp.Result}");
                }
                goto case SimulationItemState.Retrieved;

            // These states have nothing to write back, so the checkpoint ends without a service
            // call.
            case SimulationItemState.Retrieved:
            case SimulationItemState.MissingFromService:
            case SimulationItemState.MigratedAway:
                break;

            default:
                throw new NotSupportedException($"Unexpected SimulationItemState {typedItem.State} for " +
                    $"simulation item {typedItem.ModelRegistration.ModelName}\\{typedItem.InstanceId} " +
                    $"during checkpoint operation.");
        }
    }

    /// <summary>
    /// Real-time instances advance only through messages and timers, so the engine must not send
    /// timestep work for this model kind.
    /// </summary>
    public override Task ProcessTimestepForSimulationInstanceAsync(CachedInstance cachedInstance,
                                                                         long simTimestep, uint timestepIntervalMS)
    {
        throw new InvalidOperationException("Real-time models do not directly process simulation timesteps.");
    }

    /// <summary>
    /// Synchronous removal, called straight from the handlers when user code returns NewInstance.
    /// NotFound counts as success, so removing the same id twice is harmless.
    /// </summary>
    public override void RemoveInstance(string instanceId)
    {
        var response = this._dtCache.Remove(instanceId);
        if (response.Result != ServerResult.Removed && response.Result != ServerResult.NotFound)
        {
            throw new Exception($"Failed to remove instance {instanceId} from Aldator service. Result: {response.Result}");
        }
    }

    public override IEnumerable<string> RetrieveLocalKeys()
    {
        return this._dtCache.ReadLocalKeys();
    }

    /// <summary>
    /// Returns null instead of throwing for a missing instance, so callers can tell an absent twin
    /// from a failed read.
    /// </summary>
    public override async Task<CachedInstance?> RetrieveAsync(string instanceId)
    {
        var response = await this._dtCache.ReadAsync(instanceId);
        switch (response.Result)
        {
            case ServerResult.Retrieved:
                return new CachedInstance<TDigitalTwin>()
                {
                    InstanceId = instanceId,
                    Instance = response.Value,
                    ModelRegistration = this,
                    State = SimulationItemState.Retrieved
                };
            case ServerResult.NotFound:
                return null;
            default:
                throw new Exception($"Failed to retrieve simulation instance {instanceId}. Result: {response.Result}");
        }
    }

    public override async Task<CachedInstance> RetrieveOrAddAsync(string instanceId, uint sourceAppId)
    {
        // CreateNewObjectAsync is handed in as the value factory for the add case, and the lambda
        // carries sourceAppId through to it. Both Added and Retrieved yield an object in Retrieved
        // state, since nothing differs from the service yet.
        var response = await this._dtCache.ReadOrAddAsync(objectId => this.CreateNewObjectAsync(objectId, sourceAppId),
                                                                                                            instanceId);
        if (response.Result != ServerResult.Retrieved && response.Result != ServerResult.Added)
        {
            throw new Exception($"Failed to get instance {instanceId}. Result: {response.Result}");
        }
        return new CachedInstance<TDigitalTwin>()
        {
            InstanceId = instanceId,
            Instance = response.Value,
            ModelRegistration = this,
            State = SimulationItemState.Retrieved
        };
    }

    /// <summary>
    /// Builds and initialises a fresh twin. SourceNamespaceAppId is set before InitInternalAsync,
    /// so it is already on the object while init runs.
    /// </summary>
    public async Task<ValueFactoryResult<TDigitalTwin>> CreateNewObjectAsync(string objectId, uint sourceAppId)
    {
        var newInstance = new TDigitalTwin();
        newInstance.SourceNamespaceAppId = sourceAppId;
        var initContext = new DigitalTwinInitContext<TDigitalTwin>(this.TimerManager, newInstance, objectId,
                                                this.ModulePackage.GlobalSharedData, this.ModelSharedData);
        await newInstance.InitInternalAsync(objectId, this.ModelName, initContext);

        return new ValueFactoryResult<TDigitalTwin>(newInstance);
    }

    public override async Task<ProcessingResult> HandlePostEventAsync(CachedInstance cachedInstance,
                                         MessageModuleEventInfo eventInfo, IList<byte[]> messages, long simTimestep)
    {
        var typedCachedInstance = cachedInstance as CachedInstance<TDigitalTwin> ?? throw new Exception(
                                          "Failed to cast CachedInstance to the expected type.");

        // One DI scope and one message processor serve the whole batch, and both are disposed when
        // the method exits, including when it throws.
        await using var diScope = this.ModulePackage.ServiceProvider.CreateAsyncScope();
        var msgProc = ActivatorUtilities.CreateInstance<TMessageProcessor>(diScope.ServiceProvider);

        var finalResult = ProcessingResult.NoUpdate;
        int i = 0;
        while (i < messages.Count)
        {
            var message = messages[i];
            // Each message gets a new context over the same CachedInstance. Because Instance is
            // read again on every pass, a replacement made mid-batch receives the later messages.
            var ctx = new SimulationProcessingContext<TDigitalTwin>(typedCachedInstance, 
                                                        this.ModulePackage, simTimestep, this.TimerManager, expectReply: false);
            ProcessingResult result;
            try
            {
                result = await msgProc.ProcessMessageAsync(ctx, typedCachedInstance.Instance, message);
                this.Metrics.ReportMessageProcessed(message.Length, eventInfo.TargetId);
            }
            catch (Exception ex)
            {
                // The target is dropped from the client-side cache, and the exception then
                // propagates past the final switch, so this batch never changes State.
                this._dtCache.RemoveFromClientCache(eventInfo.TargetId);
                this.Logger.LogError(ex, "Error processing message (under simulation) for TargetId '{TargetId}' in model '{ModelName}'.",
                                                                                        eventInfo.TargetId, this.ModelName);
                throw;
            }
            // NoUpdate leaves finalResult untouched, so one Success anywhere in the batch is
            // enough to make the item Dirty.
            switch (result)
            {
                case ProcessingResult.Success:
                    finalResult = ProcessingResult.Success;
                    break;
                case ProcessingResult.Delete:
                    // A NewInstance on the last message ends the twin, and it overrides any
                    // earlier Success. For example, results Success, NoUpdate, NewInstance give
                    // NewInstance, and the twin is marked Removed and deleted.
                    if (i == messages.Count - 1)
                    {
                        finalResult = ProcessingResult.Delete;
                    }
                    else
                    {
                        // A mid-batch NewInstance replaces the twin in place. Its timers stop, and
                        // a new object keeping only SourceNamespaceAppId is initialised and
                        // receives the remaining messages. The result becomes Success so the
                        // replacement gets checkpointed; for example, Success, NewInstance,
                        // NoUpdate ends as Success with the fresh object marked Dirty.
                        var previousInstance = typedCachedInstance.Instance;
                        await this.TimerManager.StopAllTimersForInstanceAsync(eventInfo.TargetId);
                        typedCachedInstance.Instance = new TDigitalTwin()
                        {
                            SourceNamespaceAppId = previousInstance.SourceNamespaceAppId
                        };
                        var initContext = new DigitalTwinInitContext<TDigitalTwin>(this.TimerManager,
                                                                                   typedCachedInstance.Instance,
                                                                                   eventInfo.TargetId,
                                                                                   this.ModulePackage.GlobalSharedData,
                                                                                   this.ModelSharedData);
                        await typedCachedInstance.Instance.InitInternalAsync(eventInfo.TargetId, ModelName,
                                                                                                   initContext);
                        finalResult = ProcessingResult.Success;
                    }
                    break;
            }

            ++i;
        }

        // NoUpdate leaves State as it was, so a batch that changes nothing causes no write at
        // checkpoint.
        switch (finalResult)
        {
            case ProcessingResult.Success:
                cachedInstance.State = SimulationItemState.Dirty;
                break;
            case ProcessingResult.Delete:
                cachedInstance.State = SimulationItemState.Removed;
                this.RemoveInstance(eventInfo.TargetId);  // no need to do Checkpoint operation, since the simulation item will be removed from cache anyway
                break;
        }

        return finalResult;
    }

    public override Task<CachedInstance> AddAsync(string instanceId, byte[] payload)
    {
        throw new InvalidOperationException("Real-time models do not support explicit instance creation during simulation. " +
            "Create an RT instance by sending a message instead.");
    }

    public override async Task<ProcessingResult> HandleTimerTickAsync(CachedInstance cachedInstance,
                                                                object timerObject, long simTimestep)
    {
        // Timers fire one at a time, and the handler's result maps to State exactly as in the
        // final step of HandlePostEventAsync.
        var timer = timerObject as DigitalTwinTimer<TDigitalTwin> ?? throw new Exception(
            "Failed to cast timerObject to the expected type.");

        var typedCachedInstance = cachedInstance as CachedInstance<TDigitalTwin> ?? throw new Exception(
                                                                        "Failed to cast CachedInstance to the expected type.");

        var ctx = new SimulationProcessingContext<TDigitalTwin>(typedCachedInstance, 
                            this.ModulePackage, simTimestep, this.TimerManager, expectReply: false);

        ProcessingResult result;
        // A failing timer handler is logged and rethrown without touching the client cache, and
        // State stays unchanged.
        try
        {
            result = await timer.TimerHandler(timer.Name, typedCachedInstance.Instance, ctx);
        }
        catch (Exception ex)
        {
            this.Logger.LogError(ex, "Error running timer for TargetId '{TargetId}' in model '{ModelName}'.",
                                                                typedCachedInstance.InstanceId, this.ModelName);
            throw;
        }

        switch (result)
        {
            case ProcessingResult.Success:
                cachedInstance.State = SimulationItemState.Dirty;
                break;
            case ProcessingResult.Delete:
                cachedInstance.State = SimulationItemState.Removed;
                RemoveInstance(typedCachedInstance.InstanceId);  // no need to do Checkpoint operation, since the simulation item will be removed from cache anyway
                break;
        }

        return result; // normal return for Success or NewInstance, as well as any other future return values
    }

    /// <summary>
    /// Delegates to the shared timer manager, the same one HandlePostEventAsync uses when it
    /// replaces an instance mid-batch.
    /// </summary>
    public override Task StopAllTimersForInstanceAsync(string instanceId)
    {
        return this.TimerManager.StopAllTimersForInstanceAsync(instanceId);
    }

    public override Task InitSimObjectAsync(CachedInstance cachedInstance, DateTimeOffset startTime)
    {
        throw new InvalidOperationException("Real-time models do not support simulation object initialization.");
    }
}
