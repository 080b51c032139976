namespace Aldator.Modules.DigitalTwin.Abstractions;

/// <summary>What a twin's processor did with the instance.</summary>
public enum ProcessingResult
{
    /// <summary>The instance changed and is written back.</summary>
    Success,
    /// <summary>The instance did not change.</summary>
    NoUpdate,
    /// <summary>The instance is removed.</summary>
    Delete,
    /// <summary>Nothing was done yet; the work is tried again later.</summary>
    RetryLater
}

/// <summary>Severity of a message a twin logs. The values follow the LOG_MESSAGE rule function's numbers.</summary>
public enum LogSeverity
{
    Verbose = 0,
    Information = 1,
    Warning = 2,
    Error = 3,
    Critical = 4,
    Debug = 6
}

public enum TimerType
{
    Recurring,
    OneTime
}

public enum TimerActionResult
{
    Success,
    Error,
    TimerAlreadyRunning,
    MaxTimersReached,
    TimerNotFound
}

/// <summary>The outcome of an operation on shared data.</summary>
public enum CacheOperationStatus
{
    ObjectRetrieved,
    NotFound,
    ObjectPut,
    ObjectRemoved,
    CacheCleared
}

public enum CreateResult
{
    Created,
    Updated
}

public enum DeleteResult
{
    Deleted,
    NotFound
}
