/*
 * The context a twin's message processor or timer handler gets outside a simulation, built for one
 * observer and one instance. Shared data, anomaly providers, persistence and alert configuration
 * come from the observer. Log messages and twin-to-twin messages go out through the observer's
 * module package. Timers are started and stopped through the observer's TimerManager for this
 * instance, and the current time is the real UTC clock.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting;

/// <summary>
/// What a twin's message processor or timer handler may use outside a simulation: the observer's shared data,
/// anomaly-detection and alert providers, its timers and the grid's message routes.
/// </summary>
internal class DigitalTwinProcessingContextImpl<TDigitalTwinModel, TMessageProcessor> : ProcessingContext<TDigitalTwinModel>
    where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
    where TMessageProcessor : MessageProcessor<TDigitalTwinModel>
{
    private readonly DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor> _observer;
    private readonly TDigitalTwinModel _instance;

    public DigitalTwinProcessingContextImpl(DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor> observer, TDigitalTwinModel instance)
    {
        // Both arguments are required, and null throws ArgumentNullException at construction
        // rather than later on first use.
        _observer = observer ?? throw new ArgumentNullException(nameof(observer));
        _instance = instance ?? throw new ArgumentNullException(nameof(instance));
    }

    public override ISharedData SharedModelData => _observer.ModelSharedData;

    public override ISharedData SharedGlobalData => _observer.ModulePackage.GlobalSharedData;

    /// <summary>
    /// Always null here, so code using this context cannot control a simulation.
    /// </summary>
    public override ISimulationController? SimulationController => null;

    public override IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders => _observer.AnomalyDetectionProviders;

    /// <summary>
    /// The as-cast gives null when the configured persistence provider is not an Azure Digital
    /// Twins provider.
    /// </summary>
    public override IAzureDigitalTwinsProvider? AzureDigitalTwinsProvider =>
        _observer.PersistenceProviderConfig.PersistenceProvider as IAzureDigitalTwinsProvider;

    public override DateTimeOffset GetCurrentTime() => DateTimeOffset.UtcNow;

    /// <summary>
    /// UI alerts are tagged with this observer's model name.
    /// </summary>
    public override Task LogMessageAsync(LogSeverity severity, string message) =>
        _observer.ModulePackage.UIAlerter.SendAsync(_observer.ModelName, severity, message);

    /// <summary>Sends the message back to the namespace whose messages created this instance.</summary>
    public override Task SendToDataSourceAsync(byte[] message) =>
        _observer.ModulePackage.MessageSender.SendToDigitalTwinModelAsync(_instance.SourceNamespaceAppId, _instance.Id, null,
            [message], 0, _observer.ModelAppId, messageType: Aldator.Modules.Common.MessageType.Connect);

    /// <summary>
    /// The target is given by model name and twin id, unlike SendToDataSourceAsync, which uses the
    /// instance's source app id.
    /// </summary>
    public override Task SendToTwinAsync(string targetModel, string targetTwinId, byte[] message) =>
        _observer.ModulePackage.MessageSender.SendToDigitalTwinModelAsync(targetModel, targetTwinId, null, [message], 0);

    public override Task SendAlertAsync(AlertMessage alert) =>
        _observer.AlertProviderConfig.AlertProvider.SendAlertAsync(alert.Title, alert.Severity, alert.Message, alert.OptionalTwinInstanceProperties);

    /// <summary>
    /// The timer is bound to this instance, so the same timer name on another twin is a separate
    /// timer.
    /// </summary>
    public override Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType timerType, TimerAsyncHandler<TDigitalTwinModel> timerCallback) =>
        _observer.TimerManager.StartTimerAsync(_instance, timerName, interval, timerType, timerCallback);

    /// <summary>
    /// Stops only the named timer of this instance.
    /// </summary>
    public override Task<TimerActionResult> StopTimerAsync(string timerName) =>
        _observer.TimerManager.StopTimerAsync(_instance, timerName);
}
