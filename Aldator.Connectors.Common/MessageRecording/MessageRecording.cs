using Newtonsoft.Json;

namespace Aldator.Connectors.Common.MessageRecording;

public enum MessageRecordingStatus
{
    Recording,
    Stopped,
    InProgress,
    Complete,
    Staged,
    Unstaged,
    Error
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
