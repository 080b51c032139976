namespace Aldator.Modules.DigitalTwin.Abstractions;

/// <summary>A timer's callback: it gets the timer's name, the instance and a processing context.</summary>
public delegate Task<ProcessingResult> TimerAsyncHandler<T>(string timerName, T instance, ProcessingContext<T> context)
    where T : DigitalTwinBase<T>, new();

/// <summary>Data shared by all instances of one model, or by all models.</summary>
public interface ISharedData
{
    Task<ICacheResult> GetAsync(string key);

    Task<ICacheResult> PutAsync(string key, byte[] value);

    Task<ICacheResult> RemoveAsync(string key);

    Task<ICacheResult> ClearAsync();
}

public interface ICacheResult
{
    string Key { get; }

    CacheOperationStatus Status { get; }

    byte[] Value { get; }
}

/// <summary>A trained model that tells whether a set of property values is an anomaly.</summary>
public interface IAnomalyDetectionProvider
{
    bool DetectAnomaly(Dictionary<string, float> data);

    /// <summary>Keeps the values and whether they were an anomaly, for retraining.</summary>
    Task ReportAnomalyDataAsync(Dictionary<string, float> data, bool isAnomaly);
}

/// <summary>What a twin's code may ask of a running simulation.</summary>
public interface ISimulationController
{
    DateTimeOffset SimulationStartTime { get; }

    TimeSpan GetSimulationTimeIncrement();

    void Delay(TimeSpan delay);

    void DelayIndefinitely();

    Task EmitTelemetryAsync(string modelName, byte[] message);

    Task CreateInstanceAsync(string modelName, string twinId, object newInstance);

    Task DeleteInstanceAsync(string modelName, string twinId);

    Task DeleteThisInstanceAsync();

    void RunThisInstance();

    void StopSimulation();
}

/// <summary>
/// Offered by a processing context during a simulation to the message recording player: hands a
/// recorded message to a twin as if its original sender had sent it at the current simulation time.
/// </summary>
public interface IMessagePlaybackContext
{
    void ReplayMessage(string modelName, string twinId, byte[] message, uint senderAppId);
}

/// <summary>Reads and writes the properties of twins kept in Azure Digital Twins.</summary>
public interface IAzureDigitalTwinsProvider
{
    bool IsActive { get; }

    Task<T> GetPropertyAsync<T>(string modelId, string instanceId, string propertyName);

    Task UpdatePropertyAsync<T>(string modelId, string instanceId, string propertyName, T propertyValue);
}

/// <summary>A client's access to the instances of one twin model.</summary>
public interface IDigitalTwinModelEndpoint
{
    string DigitalTwinModelName { get; }

    TimeSpan InvokeTimeout { get; set; }

    ISharedData SharedModelData { get; }

    ISharedData SharedGlobalData { get; }

    Task<CreateResult> CreateTwinAsync(string digitalTwinId, object digitalTwin);

    Task<DeleteResult> DeleteTwinAsync(string digitalTwinId);

    Task SendAsync(string digitalTwinId, IEnumerable<byte[]> messages);

    Task SendAsync(string digitalTwinId, byte[] message);
}

/// <summary>An alert raised by a twin, sent to the model's alert providers.</summary>
public class AlertMessage
{
    public string Title { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    public string Severity { get; set; } = string.Empty;

    public Dictionary<string, string> OptionalTwinInstanceProperties { get; set; } = new();
}

/// <summary>A timer of a twin instance as it is kept in the grid.</summary>
public class DigitalTwinTimerMessage
{
    public string TimerName { get; set; } = string.Empty;

    public string TwinId { get; set; } = string.Empty;

    public string ModelName { get; set; } = string.Empty;

    public TimeSpan Interval { get; set; }

    public TimerType TimerType { get; set; }
}
