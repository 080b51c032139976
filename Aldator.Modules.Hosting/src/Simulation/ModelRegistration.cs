/*
 * Defines the contract that lets the simulation engine treat every hosted model alike. A model can
 * look up, load, create and remove twin instances in the shared cache. It receives message batches
 * and timer ticks, advances per timestep and writes its changes back. Handlers only mark a
 * CachedInstance's state, and CheckpointAsync is the step that pushes that state to the service,
 * so it has to follow the handlers of a step.
 */
using AsyncKeyedLock;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.Hosting.Simulation.WorkItems;
using System.Reflection.PortableExecutable;
using System.Text.Json;

namespace Aldator.Modules.Hosting.Simulation;

abstract class ModelRegistration
{
    protected ModelRegistration(string modelName, ISharedData modelSharedData, ModulePackage modulePackage,
                                                  Aldator.Modules.Common.Metrics metrics)
    {
        this.ModelName = modelName;
        this.ModelSharedData = modelSharedData;
        this.ModulePackage = modulePackage;
        this.Metrics = metrics;
        // Every registration gets its own logger category built from the model name; for example,
        // a model named Pump logs under ModelReg[Pump].
        this.Logger = modulePackage.LoggerFactory.CreateLogger("ModelReg[" + modelName + "]");
    }

    public string ModelName { get; }
    public ISharedData ModelSharedData { get; }
    public ModulePackage ModulePackage { get; }

    /// <summary>The model's anomaly-detection providers, the same dictionary its observer keeps and refreshes.</summary>
    public IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders { get; init; } = new Dictionary<string, IAnomalyDetectionProvider>();

    public Aldator.Modules.Common.Metrics Metrics { get; }
    public ILogger Logger { get; }

    /// <summary>
    /// Numeric id of the model's cache, paired with an instance id to build an InstanceKey and sent
    /// as the source id when a twin emits telemetry to another model.
    /// </summary>
    public abstract uint AppId { get; }

    public abstract DigitalTwinModelKind Kind { get; }

    public abstract void RemoveInstance(string instanceId);

    public abstract IEnumerable<string> RetrieveLocalKeys();

    public abstract Task<CachedInstance?> RetrieveAsync(string instanceId);

    public abstract Task<CachedInstance> RetrieveOrAddAsync(string instanceId, uint sourceAppId);

    public abstract Task<CachedInstance> AddAsync(string instanceId, byte[] payload);

    public abstract Task ProcessTimestepForSimulationInstanceAsync(CachedInstance cachedInstance, long simTimestep,
                                                                             uint timestepIntervalMS);

    public abstract Task<ProcessingResult> HandlePostEventAsync(CachedInstance cachedInstance,
                                     MessageModuleEventInfo eventInfo, IList<byte[]> messages, long simTimestep);

    public abstract Task<ProcessingResult> HandleTimerTickAsync(CachedInstance cachedInstance, object timerObject,
                                                                                        long simTimestep);

    public abstract Task StopAllTimersForInstanceAsync(string instanceId);

    public abstract Task CheckpointAsync(CachedInstance cachedInstance);

    public abstract Task InitSimObjectAsync(CachedInstance cachedInstance, DateTimeOffset startTime);
}
