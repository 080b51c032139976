/*
 * Records what the rules processor asks of its context: alerts, logs, messages to the data source
 * and started timers, so tests can assert on them. Time comes from a settable Now. Messages to
 * other twins are dropped, and the simulation controller and Azure provider are null.
 * MemorySharedData keeps shared data in a ConcurrentDictionary and answers each call with a
 * completed task carrying a CacheOperationStatus.
 */
using System.Collections.Concurrent;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Tests;

/// <summary>The host's side of rule execution, as the twin hosting runtime hands it in: records what the rules ask of it.</summary>
internal sealed class TestProcessingContext : ProcessingContext<RuleBasedDigitalTwinModel>
{
    public List<AlertMessage> Alerts { get; } = new();
    public List<(LogSeverity Severity, string Message)> Logs { get; } = new();
    public List<byte[]> SentToSource { get; } = new();
    public Dictionary<string, TimerAsyncHandler<RuleBasedDigitalTwinModel>> Timers { get; } = new();
    public Dictionary<string, IAnomalyDetectionProvider> Providers { get; } = new();
    /// <summary>
    /// A fixed start time makes time-based detection repeatable; tests move it forward themselves.
    /// </summary>
    public DateTimeOffset Now { get; set; } = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// A test may pass its own store for model data; otherwise it starts empty.
    /// </summary>
    public TestProcessingContext(MemorySharedData? modelData = null)
    {
        SharedModelData = modelData ?? new MemorySharedData();
    }

    public override ISharedData SharedModelData { get; }
    public override ISharedData SharedGlobalData { get; } = new MemorySharedData();
    public override ISimulationController? SimulationController => null;
    /// <summary>
    /// Returns the Providers dictionary itself, so providers a test adds are what the rules see.
    /// </summary>
    public override IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders => Providers;
    public override IAzureDigitalTwinsProvider? AzureDigitalTwinsProvider => null;
    public override DateTimeOffset GetCurrentTime() => Now;

    public override Task LogMessageAsync(LogSeverity severity, string message)
    {
        Logs.Add((severity, message));
        return Task.CompletedTask;
    }

    public override Task SendToDataSourceAsync(byte[] message)
    {
        SentToSource.Add(message);
        return Task.CompletedTask;
    }

    public override Task SendToTwinAsync(string targetModel, string targetTwinId, byte[] message) => Task.CompletedTask;

    public override Task SendAlertAsync(AlertMessage alert)
    {
        Alerts.Add(alert);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A timer is stored by name, and a second start under the same name replaces the callback.
    /// Interval and type are ignored, so a timer runs only when a test calls it.
    /// </summary>
    public override Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType timerType, TimerAsyncHandler<RuleBasedDigitalTwinModel> timerCallback)
    {
        Timers[timerName] = timerCallback;
        return Task.FromResult(TimerActionResult.Success);
    }

    public override Task<TimerActionResult> StopTimerAsync(string timerName)
    {
        // Stopping an unknown name yields TimerNotFound.
        return Task.FromResult(Timers.Remove(timerName) ? TimerActionResult.Success : TimerActionResult.TimerNotFound);
    }
}

internal sealed class MemorySharedData : ISharedData
{
    private readonly ConcurrentDictionary<string, byte[]> _values = new();

    /// <summary>
    /// A missing key gives NotFound with an empty array, never a null value.
    /// </summary>
    public Task<ICacheResult> GetAsync(string key) =>
        Task.FromResult<ICacheResult>(_values.TryGetValue(key, out var value)
            ? new Result(key, CacheOperationStatus.ObjectRetrieved, value)
            : new Result(key, CacheOperationStatus.NotFound, Array.Empty<byte>()));

    public Task<ICacheResult> PutAsync(string key, byte[] value)
    {
        // Put overwrites any existing value for the key.
        _values[key] = value;
        return Task.FromResult<ICacheResult>(new Result(key, CacheOperationStatus.ObjectPut, value));
    }

    /// <summary>
    /// Remove reports NotFound when the key was absent.
    /// </summary>
    public Task<ICacheResult> RemoveAsync(string key) =>
        Task.FromResult<ICacheResult>(new Result(key, _values.TryRemove(key, out _) ? CacheOperationStatus.ObjectRemoved : CacheOperationStatus.NotFound, Array.Empty<byte>()));

    public Task<ICacheResult> ClearAsync()
    {
        _values.Clear();
        // The clear result carries an empty key and an empty value.
        return Task.FromResult<ICacheResult>(new Result(string.Empty, CacheOperationStatus.CacheCleared, Array.Empty<byte>()));
    }

    /// <summary>
    /// A positional record whose Key, Status and Value properties make up the ICacheResult.
    /// </summary>
    private sealed record Result(string Key, CacheOperationStatus Status, byte[] Value) : ICacheResult;
}
