/*
 * Hosts a simulation model: its instances are created by the "create" verb, initialised when a run
 * starts and advanced one timestep at a time by the simulation processor, which chooses its next
 * step through the simulation controller (the next interval by default). Messages reach them
 * through the message processor. Handlers mark the CachedInstance New, Dirty or Removed, and
 * CheckpointAsync writes that back.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;

namespace Aldator.Modules.Hosting.Simulation;

class SimulationModelRegistration<TDigitalTwin, TSimulationProcessor, TMessageProcessor> : ModelRegistration
        where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
        where TSimulationProcessor : SimulationProcessor<TDigitalTwin>
        where TMessageProcessor : MessageProcessor<TDigitalTwin>
{
    /// <summary>
    /// Holds the persisted twin state for this model; its Id also serves as the model's AppId.
    /// </summary>
    private readonly Cache<string, TDigitalTwin> _dtCache;

    public SimulationModelRegistration(string modelName, Cache<string, TDigitalTwin> dtCache, ISharedData modelSharedData,
        ModulePackage modulePackage, Aldator.Modules.Common.Metrics metrics) : base(modelName, modelSharedData, modulePackage, metrics)
    {
        _dtCache = dtCache;
    }

    public override uint AppId => _dtCache.Id;

    public override DigitalTwinModelKind Kind => DigitalTwinModelKind.Simulation;

    /// <summary>
    /// Fails with an ArgumentException that names both types when the CachedInstance was made for a
    /// different twin type.
    /// </summary>
    private static CachedInstance<TDigitalTwin> Typed(CachedInstance cachedInstance) =>
        cachedInstance as CachedInstance<TDigitalTwin> ?? throw new ArgumentException("Invalid type of CachedInstance. Expected " +
            typeof(CachedInstance<TDigitalTwin>).Name + ", but got " + cachedInstance.GetType().Name);

    public override void RemoveInstance(string instanceId)
    {
        var response = _dtCache.Remove(instanceId);
        // NotFound counts as success. Apply removes a deleted instance at once and CheckpointAsync
        // removes it again while its state is Removed, so the second call must not throw.
        if (response.Result != ServerResult.Removed && response.Result != ServerResult.NotFound)
        {
            throw new Exception($"Failed to remove instance {instanceId} from Aldator service. Result: {response.Result}");
        }
    }

    public override IEnumerable<string> RetrieveLocalKeys() => _dtCache.ReadLocalKeys();

    public override async Task<CachedInstance?> RetrieveAsync(string instanceId)
    {
        var response = await _dtCache.ReadAsync(instanceId);
        // A retrieved instance starts as Retrieved, so CheckpointAsync writes nothing back unless
        // a handler later marks it Dirty.
        return response.Result switch
        {
            ServerResult.Retrieved => new CachedInstance<TDigitalTwin>
            {
                InstanceId = instanceId, Instance = response.Value, ModelRegistration = this, State = SimulationItemState.Retrieved
            },
            ServerResult.NotFound => null,
            _ => throw new Exception($"Failed to retrieve simulation instance {instanceId}. Result: {response.Result}")
        };
    }

    public override Task<CachedInstance> RetrieveOrAddAsync(string instanceId, uint sourceAppId)
    {
        // Always throws, so a message that targets a twin that doesn't exist cannot create one for
        // this model kind.
        throw new InvalidOperationException("Simulation instances are created with the create verb, not by a message.");
    }

    /// <summary>Makes an instance from the create verb's payload (JSON in the web style, as the simulation controller writes it).</summary>
    public override async Task<CachedInstance> AddAsync(string instanceId, byte[] payload)
    {
        // The web options read camelCase names case-insensitively, which matches the create
        // payload. A JSON "null" payload falls back to a default TDigitalTwin.
        var instance = JsonSerializer.Deserialize<TDigitalTwin>(payload, JsonSerializerOptions.Web) ?? new TDigitalTwin();
        var initContext = new DigitalTwinInitContext<TDigitalTwin>(null!, instance, instanceId, ModulePackage.GlobalSharedData, ModelSharedData);
        await instance.InitInternalAsync(instanceId, ModelName, initContext);
        // State New makes the next CheckpointAsync add the instance to the cache.
        return new CachedInstance<TDigitalTwin>
        {
            InstanceId = instanceId, Instance = instance, ModelRegistration = this, State = SimulationItemState.New
        };
    }

    public override async Task ProcessTimestepForSimulationInstanceAsync(CachedInstance cachedInstance, long simTimestep, uint timestepIntervalMS)
    {
        var typed = Typed(cachedInstance);
        // A fresh DI scope per timestep means scoped services made for the processor are disposed
        // when the step ends.
        await using var diScope = ModulePackage.ServiceProvider.CreateAsyncScope();
        var simProc = ActivatorUtilities.CreateInstance<TSimulationProcessor>(diScope.ServiceProvider);
        // Only this context passes inSimController: true; the message and timer contexts below
        // leave that argument out.
        var ctx = new SimulationProcessingContext<TDigitalTwin>(typed, ModulePackage, simTimestep, null, expectReply: false, inSimController: true);

        // The timestep value is read as Unix milliseconds to give the processor its current
        // simulation time.
        var result = await simProc.ProcessModelAsync(ctx, typed.Instance, DateTimeOffset.FromUnixTimeMilliseconds(simTimestep));
        Metrics.ReportMessageProcessed(0, typed.InstanceId);

        // The next step is the next interval unless the processor asked for a delay.
        var delay = ctx.RequestedDelay;
        // With simTimestep 60000 and interval 1000 and no delay, the next step is 61000. A 5 s
        // delay gives 65000, and DelayIndefinitely gives ulong.MaxValue. Fractional milliseconds
        // are truncated by the cast, so 1.5 ms adds 1.
        typed.NextScheduledTimestep = delay == null ? (ulong)simTimestep + timestepIntervalMS
            : delay == TimeSpan.MaxValue ? ulong.MaxValue
            : (ulong)simTimestep + (ulong)delay.Value.TotalMilliseconds;
        // Runs after the next step is set, so a deleted instance still has a
        // NextScheduledTimestep.
        Apply(typed, result);
    }

    public override async Task<ProcessingResult> HandlePostEventAsync(CachedInstance cachedInstance, MessageModuleEventInfo eventInfo,
        IList<byte[]> messages, long simTimestep)
    {
        var typed = Typed(cachedInstance);
        await using var diScope = ModulePackage.ServiceProvider.CreateAsyncScope();
        var msgProc = ActivatorUtilities.CreateInstance<TMessageProcessor>(diScope.ServiceProvider);

        // NoUpdate holds unless some message returns Success. Delete wins and stops the loop, so
        // for results NoUpdate, Delete, Success the third message is never processed and the
        // outcome is Delete.
        var finalResult = ProcessingResult.NoUpdate;
        foreach (var message in messages)
        {
            // Each message gets its own context, so per-message state such as a requested delay
            // does not carry over between messages.
            var ctx = new SimulationProcessingContext<TDigitalTwin>(typed, ModulePackage, simTimestep, null, expectReply: false);
            var result = await msgProc.ProcessMessageAsync(ctx, typed.Instance, message);
            Metrics.ReportMessageProcessed(message.Length, eventInfo.TargetId);
            if (result == ProcessingResult.Delete) { finalResult = result; break; }
            if (result == ProcessingResult.Success) finalResult = result;
        }

        Apply(typed, finalResult);
        return finalResult;
    }

    public override async Task<ProcessingResult> HandleTimerTickAsync(CachedInstance cachedInstance, object timerObject, long simTimestep)
    {
        // Timer handlers run without a DI scope; the stored delegate is called directly with the
        // timer's name.
        var timer = timerObject as DigitalTwinTimer<TDigitalTwin> ?? throw new Exception("Failed to cast timerObject to the expected type.");
        var typed = Typed(cachedInstance);
        var ctx = new SimulationProcessingContext<TDigitalTwin>(typed, ModulePackage, simTimestep, null, expectReply: false);
        var result = await timer.TimerHandler(timer.Name, typed.Instance, ctx);
        Apply(typed, result);
        return result;
    }

    /// <summary>Success marks the instance changed, Delete removes it.</summary>
    private void Apply(CachedInstance<TDigitalTwin> typed, ProcessingResult result)
    {
        // NoUpdate and any other result leave the state unchanged, so an earlier New or Dirty mark
        // survives.
        if (result == ProcessingResult.Success)
        {
            typed.State = SimulationItemState.Dirty;
        }
        else if (result == ProcessingResult.Delete)
        {
            typed.State = SimulationItemState.Removed;
            // Deletion reaches the cache at once and does not wait for the checkpoint; the Removed
            // state makes CheckpointAsync repeat the removal.
            RemoveInstance(typed.InstanceId);
        }
    }

    /// <summary>Simulation models keep no grid timers.</summary>
    public override Task StopAllTimersForInstanceAsync(string instanceId) => Task.CompletedTask;

    public override async Task CheckpointAsync(CachedInstance cachedInstance)
    {
        var typed = Typed(cachedInstance);
        // Retrieved matches no case, so a clean instance costs no cache write.
        switch (typed.State)
        {
            case SimulationItemState.New:
            case SimulationItemState.Dirty:
                var resp = await _dtCache.AddOrUpdateAsync(typed.InstanceId, typed.Instance);
                // Added and Updated are both accepted because a New instance may already exist in
                // the cache, and a Dirty one may have been removed by another path.
                if (resp.Result != ServerResult.Updated && resp.Result != ServerResult.Added)
                {
                    throw new Exception($"Failed to write simulation instance {ModelName}\\{typed.InstanceId} during checkpoint. Result: {resp.Result}");
                }
                // Resetting to Retrieved means a later checkpoint skips the write unless a handler
                // marks the instance Dirty again.
                typed.State = SimulationItemState.Retrieved;
                break;
            case SimulationItemState.Removed:
                // The state stays Removed, so every later checkpoint repeats this removal, and
                // that relies on NotFound being accepted.
                RemoveInstance(typed.InstanceId);
                break;
        }
    }

    public override Task InitSimObjectAsync(CachedInstance cachedInstance, DateTimeOffset startTime)
    {
        var typed = Typed(cachedInstance);
        // Unlike timestep processing, this uses the root service provider with no scope, and
        // OnInitSimulation runs synchronously, so the task is already complete.
        var simProc = ActivatorUtilities.CreateInstance<TSimulationProcessor>(ModulePackage.ServiceProvider);
        var result = simProc.OnInitSimulation(new InitSimulationContextImpl(ModelSharedData, ModulePackage.GlobalSharedData), typed.Instance, startTime);
        Apply(typed, result);
        return Task.CompletedTask;
    }
}
