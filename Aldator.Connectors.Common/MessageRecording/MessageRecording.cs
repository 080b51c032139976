using Newtonsoft.Json;

namespace Aldator.Connectors.Common.MessageRecording;

public enum MessageRecordingStatus
{
    Recording,
    Started,
    StartedUnbounded,
    Enabled,
    Disabled,
    Scheduled,
    Stopped,
    InProgress,
    Complete,
    Staged,
    Unstaged,
    Error
}

/// <summary>The operations of the message recording player and of the recording connector.</summary>
public enum MessagePlayerCommand
{
    ActivateRecording,
    Prepare,
    PrepareFromSMI,
    PrepareAdvanced,
    Reset,
    Start,
    Stop,
    Pause,
    Resume,
    Shutdown,
    BuildMFI,
    RunPlugins,
    AddOrUpdateTwin,
    TestFilterAdvanced,
    PostMessageBatch,
    StartMessagePlayback,
    StopMessagePlayback,
    StageMessages,
    PersistMessages,
    StageMultipleRecordings,
    PersistMultipleRecordings,
    DeleteMultipleRecordings,
    GetRecordingContent,
    Probe,
    RecordPersist,
    RecordReducePlay,
    GetPersistedMessageRecording,
    GetAllPersistedMessageRecordings,
    DeletePersistedMessageRecording,
    DeleteAllPersistedMessageRecordings
}

/// <summary>What the recording connector's invocation grid is told to do; sent as the int32 of the value.</summary>
public enum MessageRecordingCommand
{
    LOAD_CONFIG,
    STOP,
    ENABLE,
    DISABLE
}

/// <summary>How far one host has come with an operation on a recording.</summary>
public class OperationProgress
{
    public int HostProgressPercent { get; set; }

    public DateTimeOffset LastReported { get; set; }

    public string? Message { get; set; }
}

/// <summary>The grid object through which a recording is started, stopped, staged or persisted, and its progress reported; times in Unix seconds.</summary>
public class MessageRecordingStateControl
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public long StartTime { get; set; }

    public long StopTime { get; set; }

    public int RecordingDurationSeconds { get; set; }

    public int MaxRecordingSize { get; set; }

    public MessageRecordingStatus Status { get; set; }

    public MessagePlayerCommand Operation { get; set; }

    public string? StatusMessage { get; set; }

    public Dictionary<string, OperationProgress>? HostLevelProgress { get; set; }

    public string? UserName { get; set; }

    public string? ExtOrgId { get; set; }

    public string? ExtDeploymentId { get; set; }
}

/// <summary>What each host writes beside its part of a recording on disk.</summary>
public class MessageRecordingHostMetadata
{
    public MessageRecordingHostMetadata()
    {
    }

    /// <summary>A recording without an end: its stop time is left at <see cref="DateTimeOffset.MaxValue"/>.</summary>
    public MessageRecordingHostMetadata(MessageRecordingStateControl control)
        : this(control, DateTimeOffset.MaxValue)
    {
    }

    public MessageRecordingHostMetadata(MessageRecordingStateControl control, DateTimeOffset stopTime)
    {
        Id = control.Id;
        Name = control.Name;
        StartTime = DateTimeOffset.FromUnixTimeSeconds(control.StartTime);
        StopTime = stopTime;
        Status = control.Status;
    }

    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public DateTimeOffset StartTime { get; set; }

    public DateTimeOffset StopTime { get; set; }

    public MessageRecordingStatus Status { get; set; }

    public static MessageRecordingHostMetadata FromJson(string json)
    {
        return JsonConvert.DeserializeObject<MessageRecordingHostMetadata>(json)
               ?? throw new JsonException("The text holds no recording metadata.");
    }

    public static string ToJson(MessageRecordingHostMetadata metadata)
    {
        return JsonConvert.SerializeObject(metadata);
    }
}

public enum TimeIntervalUnit
{
    Seconds
}

/// <summary>The state object of the message-recording connector.</summary>
public class MessageRecordingConnectorMetadata : ConnectorMetadata
{
    public MessageRecordingConnectorMetadata()
    {
    }

    public MessageRecordingConnectorMetadata(string id, ConnectorState state)
    {
        Id = id;
        ConnectorState = state;
    }

    public int RecordingDurationSeconds { get; set; }

    public int MaxRecordingSize { get; set; }
}

/// <summary>One recorded message: the twin and model it went to, when, and its text.</summary>
public class MessageRecordingEntry
{
    public string Id { get; set; } = string.Empty;

    public string Model { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    public DateTimeOffset Timestamp { get; set; }

    public int Partition { get; set; }

    public static string ToJson(MessageRecordingEntry entry)
    {
        return JsonConvert.SerializeObject(entry);
    }
}

/// <summary>What is known of one recording: its name, when it ran and was exported, and where it is kept.</summary>
public class MessageRecordingMetadata
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public DateTimeOffset StartTime { get; set; }

    public DateTimeOffset? StopTime { get; set; }

    public DateTimeOffset? ExportTime { get; set; }

    public MessageRecordingStatus Status { get; set; }

    public int Duration { get; set; }

    public TimeIntervalUnit TimeUnit { get; set; }

    /// <summary>The name of the provider the recording is kept in; "mark-for-deletion" asks the provider to keep a backup copy.</summary>
    public string? PersistenceProvider { get; set; }

    public int MaxRecordingSize { get; set; }
}

/// <summary>A database that keeps message recordings and their entries.</summary>
public interface IMessagePersistenceProvider
{
    bool IsActive { get; }

    Task CreateTablesIfMissingAsync(CancellationToken cancellationToken = default);

    Task<bool> DoesMessageRecordingExist(string recordingId);

    Task<IQueryable<MessageRecordingEntry>> GetModelMessageRecordingEntriesAsync(string recordingId, string modelName,
        DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp);

    Task<IQueryable<MessageRecordingEntry>> GetMessageRecordingEntriesAsync(string recordingId,
        DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp);

    /// <summary>The database key of a recording, or -1 when it does not appear within about a second.</summary>
    Task<int> GetMessageRecordingPrimaryKeyAsync(string recordingId);

    Task SaveMessageRecordingEntriesAsync(string recordingId, int parentRecordPK, string partition,
        List<MessageRecordingEntry> recordingEntries);

    Task<MessageRecordingMetadata?> GetMessageRecordingMetadataAsync(string recordingId);

    Task<IQueryable<MessageRecordingMetadata>> GetAllMessageRecordingsMetadataAsync();

    Task SaveMessageRecordingMetadataAsync(MessageRecordingMetadata messageRecording);

    Task DeleteMessageRecordingAsync(string recordingId);

    Task DeleteAllMessageRecordingsAsync();
}
