/*
 * Gives user code running for one simulated twin a view of simulation time and a way to act on the
 * simulation. Telemetry, create and delete requests and self-scheduling are queued on the runtime
 * at the current timestep. Delay and stop requests are only recorded, on this object or on the
 * CachedInstance, for the engine to read later. The inSimController flag splits the API: delays
 * belong to the simulation processor and RunThisInstance to message processors. Once the runtime
 * is gone, the sending methods return without doing anything.
 */
using Aldator.Client.KeyEncoding;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.Hosting.Simulation.WorkItems;
using System.Text.Json;

namespace Aldator.Modules.Hosting.Simulation;

class SimulationController : ISimulationController
{
    private readonly CachedInstance _simItem;
    private readonly ModulePackage _modulePackage;
    private readonly long _currentSimulationTimestep;
    private readonly bool _inSimController;

    /// <summary>
    /// Null means no delay was requested, and TimeSpan.MaxValue marks DelayIndefinitely. Only the
    /// last request made survives.
    /// </summary>
    internal TimeSpan? RequestedDelay { get;  private set; }

    public SimulationController(CachedInstance simItem, ModulePackage modulePackage, long currentSimulationTimestep,
                                                                                               bool inSimController)
    {
        this._simItem = simItem;
        this._modulePackage = modulePackage;
        this._currentSimulationTimestep = currentSimulationTimestep;
        this._inSimController= inSimController;
    }

    public DateTimeOffset SimulationStartTime
    {
        get
        {
            var simRuntime = this._modulePackage.SimRuntime
                                        ?? throw new InvalidOperationException("Simulation has been stopped.");
            // StartTime holds Unix milliseconds; for example, 1500 gives one and a half seconds
            // after the Unix epoch.
            return DateTimeOffset.FromUnixTimeMilliseconds((long)simRuntime.StartTime);
        }
    }

    public TimeSpan GetSimulationTimeIncrement()
    {
        var simRuntime = this._modulePackage.SimRuntime
                                        ?? throw new InvalidOperationException("Simulation has been stopped.");
        return TimeSpan.FromMilliseconds(simRuntime.CurrentTimeIntervalMS);
    }

    public void Delay(TimeSpan delay)
    {
        if (!this._inSimController)
        {
            throw new InvalidOperationException("Delays can only be requested from SimulationProcessor.ProcessModelAsync, not from a message processor.");
        }
        // Zero and negative spans are rejected, which keeps TimeSpan.Zero free to mean no request
        // at all.
        if (delay <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(delay), "Delay must be positive.");
        }
        this.RequestedDelay = delay;
    }

    public void DelayIndefinitely()
    {
        if (!this._inSimController)
        {
            throw new InvalidOperationException("Delays can only be requested from SimulationProcessor.ProcessModelAsync, not from a message processor.");
        }
        this.RequestedDelay = TimeSpan.MaxValue;
    }

    public Task EmitTelemetryAsync(string modelName, byte[] message)
    {
		var simRuntime = this._modulePackage.SimRuntime; 
        if (simRuntime == null)
        {
            return Task.CompletedTask;
        }
        simRuntime.SendToDigitalTwinModel(modelName.ToAppId(), this._simItem.InstanceId,
                         null, new List<byte[]>() { message }, this._currentSimulationTimestep,
                         this._simItem.ModelRegistration.AppId);
        return Task.CompletedTask;
    }

    public Task CreateInstanceAsync(string modelName, string twinId, object newInstance) // json serializer uses JsonSerializerOptions.Web
    {
        var simRuntime = this._modulePackage.SimRuntime;
        if (simRuntime == null)
        {
            return Task.CompletedTask;
        }
        // The web options write camelCase property names, so the target model receives the new
        // instance in that shape.
        var messageBytes = JsonSerializer.SerializeToUtf8Bytes(newInstance, JsonSerializerOptions.Web);
        simRuntime.SendDTVerb(modelName, twinId, "create", messageBytes, this._currentSimulationTimestep);
        return Task.CompletedTask;
    }

    public Task DeleteInstanceAsync(string modelName, string twinId)
    {
        var simRuntime = this._modulePackage.SimRuntime;
        if (simRuntime == null)
        {
            return Task.FromResult(DeleteResult.NotFound);
        }
        simRuntime.SendDTVerb(modelName, twinId, "delete", null, this._currentSimulationTimestep);
        return Task.CompletedTask;
    }

    public Task DeleteThisInstanceAsync()
    {
        return this.DeleteInstanceAsync(this._simItem.ModelRegistration.ModelName, this._simItem.InstanceId);
    }

    public void RunThisInstance()
    {
        var simRuntime = this._modulePackage.SimRuntime;
        if (simRuntime == null)
        {
            return;
        }

        // The runtime check comes first, so after the simulation stops this call returns silently
        // even from the simulation processor.
        if (this._inSimController)
        {
            throw new InvalidOperationException("RunThisInstance can only be called from within a message processor.");
        }

        // Queues a timestep work item for this same CachedInstance at the current step and
        // interval, so the twin also gets a timestep pass in the step under way.
        var timeStepInfo = new TimestepWorkItem()
        {
            InstanceKey = new InstanceKey(this._simItem.ModelRegistration.AppId, this._simItem.InstanceId),
            CachedInstance = this._simItem,
            SimTimestep = (ulong)this._currentSimulationTimestep,
            TimestepIntervalMS = simRuntime.CurrentTimeIntervalMS
        };

        simRuntime.AddWorkForThisTimestep(timeStepInfo);
    }

    public void StopSimulation()
    {
        // Only sets a flag on the item; nothing is stopped here.
        _simItem.StopRequested = true;
    }
}
