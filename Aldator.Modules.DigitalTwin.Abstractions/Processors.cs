namespace Aldator.Modules.DigitalTwin.Abstractions;

/// <summary>Handles the messages sent to the instances of one twin model.</summary>
public abstract class MessageProcessor<T> where T : DigitalTwinBase<T>, new()
{
    public abstract Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<T> context, T instance, byte[] message);
}

/// <summary>Runs the instances of one twin model in a simulation.</summary>
public abstract class SimulationProcessor<T> where T : DigitalTwinBase<T>, new()
{
    public virtual ProcessingResult OnInitSimulation(InitSimulationContext context, T instance, DateTimeOffset epoch)
    {
        return ProcessingResult.NoUpdate;
    }

    public abstract Task<ProcessingResult> ProcessModelAsync(ProcessingContext<T> context, T instance, DateTimeOffset epoch);
}

/// <summary>What a processor's code may do while it handles one instance.</summary>
public abstract class ProcessingContext<T> where T : DigitalTwinBase<T>, new()
{
    public abstract ISharedData SharedModelData { get; }

    public abstract ISharedData SharedGlobalData { get; }

    /// <summary>The running simulation, or null outside of one.</summary>
    public abstract ISimulationController? SimulationController { get; }

    public abstract IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders { get; }

    /// <summary>The model's Azure Digital Twins store, or null when it has none.</summary>
    public abstract IAzureDigitalTwinsProvider? AzureDigitalTwinsProvider { get; }

    public abstract DateTimeOffset GetCurrentTime();

    public abstract Task LogMessageAsync(LogSeverity severity, string message);

    public abstract Task SendToDataSourceAsync(byte[] message);

    public abstract Task SendToTwinAsync(string targetModel, string targetTwinId, byte[] message);

    public abstract Task SendAlertAsync(AlertMessage alert);

    public abstract Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType timerType, TimerAsyncHandler<T> timerCallback);

    public abstract Task<TimerActionResult> StopTimerAsync(string timerName);
}

/// <summary>What a twin's init code may do when an instance is created.</summary>
public abstract class InitContext<T> where T : DigitalTwinBase<T>, new()
{
    public abstract ISharedData SharedModelData { get; }

    public abstract ISharedData SharedGlobalData { get; }

    public abstract Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType timerType, TimerAsyncHandler<T> timerCallback);
}

/// <summary>What a simulation processor may use when a simulation starts.</summary>
public abstract class InitSimulationContext
{
    public abstract ISharedData SharedModelData { get; }

    public abstract ISharedData SharedGlobalData { get; }
}
