/*
 * What a twin's code may use while the simulation runtime runs it: simulated time, the simulation
 * controller, the model's timers, shared data and anomaly-detection providers. Messages go through
 * the runtime, stamped with the step they were sent in.
 */
using Aldator.Client.KeyEncoding;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting.Simulation;

internal class SimulationProcessingContext<TDigitalTwin> : ProcessingContext<TDigitalTwin>, IMessagePlaybackContext
    where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
{
    private readonly CachedInstance<TDigitalTwin> _cachedInstance;
    private readonly ModulePackage _modulePackage;
    private readonly long _simTimestep;
    private readonly DigitalTwinTimerManager<TDigitalTwin>? _timerManager;
    private readonly SimulationController _controller;

    /// <param name="expectReply">Whether the caller waits for the outcome (an invoke) rather than a posted message.</param>
    /// <param name="inSimController">True while a simulation processor runs the instance's timestep.</param>
    public SimulationProcessingContext(CachedInstance<TDigitalTwin> cachedInstance, ModulePackage modulePackage, long simTimestep,
        DigitalTwinTimerManager<TDigitalTwin>? timerManager, bool expectReply, bool inSimController = false)
    {
        _cachedInstance = cachedInstance;
        _modulePackage = modulePackage;
        _simTimestep = simTimestep;
        _timerManager = timerManager;
        ExpectReply = expectReply;
        _controller = new SimulationController(cachedInstance, modulePackage, simTimestep, inSimController);
    }

    internal bool ExpectReply { get; }

    /// <summary>The delay the twin's code asked for, or null.</summary>
    internal TimeSpan? RequestedDelay => _controller.RequestedDelay;

    public override ISharedData SharedModelData => _cachedInstance.ModelRegistration.ModelSharedData;

    public override ISharedData SharedGlobalData => _modulePackage.GlobalSharedData;

    public override ISimulationController? SimulationController => _controller;

    public override IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders => _cachedInstance.ModelRegistration.AnomalyDetectionProviders;

    public override IAzureDigitalTwinsProvider? AzureDigitalTwinsProvider => null;

    public override DateTimeOffset GetCurrentTime() => DateTimeOffset.FromUnixTimeMilliseconds(_simTimestep);

    public override Task LogMessageAsync(LogSeverity severity, string message) =>
        _modulePackage.UIAlerter.SendAsync(_cachedInstance.ModelRegistration.ModelName, severity, message);

    public override Task SendToDataSourceAsync(byte[] message) =>
        SendAsync(_cachedInstance.Instance.SourceNamespaceAppId, _cachedInstance.InstanceId, message);

    public override Task SendToTwinAsync(string targetModel, string targetTwinId, byte[] message) =>
        SendAsync(targetModel.ToAppId(), targetTwinId, message);

    private Task SendAsync(uint targetAppId, string objectId, byte[] message)
    {
        ReplayMessage(targetAppId, objectId, message, _cachedInstance.ModelRegistration.AppId);
        return Task.CompletedTask;
    }

    /// <summary>The message player hands a recorded message to its twin as sent now by its original sender.</summary>
    public void ReplayMessage(string modelName, string twinId, byte[] message, uint senderAppId) =>
        ReplayMessage(modelName.ToAppId(), twinId, message, senderAppId);

    private void ReplayMessage(uint targetAppId, string objectId, byte[] message, uint senderAppId) =>
        _modulePackage.SimRuntime?.SendToDigitalTwinModel(targetAppId, objectId, null!, new List<byte[]> { message }, _simTimestep, senderAppId);

    /// <summary>A simulated twin's alerts go to the model's status section, not to the alert providers.</summary>
    public override Task SendAlertAsync(AlertMessage alert) =>
        _modulePackage.UIAlerter.SendAsync(_cachedInstance.ModelRegistration.ModelName, LogSeverity.Warning, $"{alert.Title}: {alert.Message}");

    public override Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType timerType, TimerAsyncHandler<TDigitalTwin> timerCallback) =>
        _timerManager?.StartTimerAsync(_cachedInstance.Instance, timerName, interval, timerType, timerCallback) ?? Task.FromResult(TimerActionResult.Error);

    public override Task<TimerActionResult> StopTimerAsync(string timerName) =>
        _timerManager?.StopTimerAsync(_cachedInstance.Instance, timerName) ?? Task.FromResult(TimerActionResult.TimerNotFound);
}
