/*
 * Two entity classes that map rows of the recordings table and the recording entries table. Each
 * entry holds one message payload, with its twin, partition, model and timestamp.
 */
namespace Aldator.Sql.PersistenceProviders.Data;

/// <summary>A row of the MessageRecordings table.</summary>
public class DBMessageRecording
{
    public int Id { get; set; }

    public string? RecordingId { get; set; }

    public string? Name { get; set; }

    public DateTimeOffset StartTime { get; set; }

    public DateTimeOffset? StopTime { get; set; }

    public DateTimeOffset? ExportTime { get; set; }

    public int MaxRecordingSize { get; set; }
}

/// <summary>A row of the MessageRecordingEntries table.</summary>
public class DBMessageRecordingEntry
{
    public int Id { get; set; }

    public int MessageRecordingId { get; set; }

    public string? TwinId { get; set; }

    public string? Partition { get; set; }

    public string? ModelName { get; set; }

    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// Unlike the other text columns, the payload starts as an empty string, so it is not null on a
    /// new entry.
    /// </summary>
    public string MessagePayload { get; set; } = string.Empty;
}
