/*
 * Keeps message recordings and their entries in PostgreSQL, as the SQLite provider does: the
 * same two tables (recordings and their entries, deleted together), the same queries, and the
 * same metadata save (insert or update, a "-b" backup copy when a recording is marked for
 * deletion, and an update when another host inserted the row first). Times are kept as
 * TIMESTAMPTZ and passed in UTC.
 */
using System.Data;
using System.Diagnostics;
using Dapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using static Aldator.Modules.Common.Toolbox;

namespace Aldator.Sql.PersistenceProviders.Provider;

/// <summary>
/// Opens a new Npgsql connection for each call and disposes it before the call returns, so the
/// instance holds no connection between calls. The persistence methods are implemented explicitly,
/// so callers reach them through an IMessagePersistenceProvider reference.
/// </summary>
public sealed class MessagePostgreSQLPersistenceProvider : IMessagePersistenceProvider, IAsyncDisposable
{
    /// <summary>
    /// PostgreSQL's SQLSTATE for a unique-constraint violation; SaveMessageRecordingMetadataAsync
    /// matches it to detect a row that another host inserted first.
    /// </summary>
    private const string UniqueViolation = "23505";

    /// <summary>
    /// Applied to every command: 300 seconds, so a slow statement runs for up to five minutes
    /// before timing out.
    /// </summary>
    private readonly int _sqlCommandTimeoutInSeconds = 300;
    private readonly PostgreSQLPersistenceProviderDefinition _providerDef;
    private readonly ILogger _logger;
    private readonly bool _isTimeTrackingEnabled;
    /// <summary>
    /// Set only by Initialize. It is reported through IsActive, and the other methods do not check
    /// it before connecting.
    /// </summary>
    private bool _isEnabledAndInitialized;

    bool IMessagePersistenceProvider.IsActive => _isEnabledAndInitialized;

    public MessagePostgreSQLPersistenceProvider(
        PostgreSQLPersistenceProviderDefinition providerDef,
        ILogger logger,
        bool enableTimeTracking = false)
    {
        _providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
        _logger = logger ?? NullLogger.Instance;
        _isTimeTrackingEnabled = enableTimeTracking;

        // Initialize only inspects the connection string; constructing the provider opens no
        // connection.
        Initialize();
    }

    async Task IMessagePersistenceProvider.CreateTablesIfMissingAsync(CancellationToken cancellationToken)
    {
        await using var connection = await OpenConnectionAsync(cancellationToken).ConfigureAwait(false);

        // Every statement uses IF NOT EXISTS, so the batch can run again on an existing database.
        // The unique index on RecordingId is what raises the unique violation handled when saving
        // metadata, and ON DELETE CASCADE removes a recording's entries along with its row. The
        // index on (MessageRecordingId, Timestamp) serves the join and the timestamp ordering in
        // GetMessageRecordingEntriesAsyncImpl.
        const string sql = @"
CREATE TABLE IF NOT EXISTS MessageRecordings
(
    Id               SERIAL PRIMARY KEY,
    RecordingId      TEXT        NOT NULL,
    Name             TEXT        NULL,
    StartTime        TIMESTAMPTZ NOT NULL,
    StopTime         TIMESTAMPTZ NULL,
    ExportTime       TIMESTAMPTZ NULL,
    MaxRecordingSize INTEGER     NOT NULL DEFAULT 0
);

CREATE UNIQUE INDEX IF NOT EXISTS UX_MessageRecordings_RecordingId
    ON MessageRecordings(RecordingId);

CREATE TABLE IF NOT EXISTS MessageRecordingEntries
(
    Id                 SERIAL PRIMARY KEY,
    MessageRecordingId INTEGER     NOT NULL REFERENCES MessageRecordings(Id) ON DELETE CASCADE,
    TwinId             TEXT        NOT NULL,
    Partition          TEXT        NOT NULL,
    ModelName          TEXT        NOT NULL,
    Timestamp          TIMESTAMPTZ NOT NULL,
    MessagePayload     TEXT        NOT NULL
);

CREATE INDEX IF NOT EXISTS IX_MessageRecordingEntries_MessageRecordingId_Timestamp
    ON MessageRecordingEntries(MessageRecordingId, Timestamp);";

        await connection.ExecuteAsync(new CommandDefinition(sql, commandTimeout: _sqlCommandTimeoutInSeconds,
            cancellationToken: cancellationToken)).ConfigureAwait(false);
    }

    async Task<bool> IMessagePersistenceProvider.DoesMessageRecordingExist(string recordingId)
    {
        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = "SELECT COUNT(1) FROM MessageRecordings WHERE RecordingId = @RecordingId;";
        // COUNT returns bigint in PostgreSQL, so it is read as long.
        var count = await connection.QuerySingleAsync<long>(new CommandDefinition(sql, new { RecordingId = recordingId },
            commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        return count > 0;
    }

    async Task<IQueryable<MessageRecordingEntry>> IMessagePersistenceProvider.GetModelMessageRecordingEntriesAsync(
        string recordingId, string modelName, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
    {
        var entries = await GetMessageRecordingEntriesAsyncImpl(recordingId, modelName, startingTimestamp, endingTimestamp).ConfigureAwait(false);
        return entries.AsQueryable();
    }

    async Task<IQueryable<MessageRecordingEntry>> IMessagePersistenceProvider.GetMessageRecordingEntriesAsync(
        string recordingId, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
    {
        // An empty model name switches off the model filter in the query, so entries of every
        // model are returned.
        var entries = await GetMessageRecordingEntriesAsyncImpl(recordingId, string.Empty, startingTimestamp, endingTimestamp).ConfigureAwait(false);
        return entries.AsQueryable();
    }

    /// <summary>
    /// Polls for the row's Id, waiting between tries with delays taken from the backoff sequence,
    /// and returns -1 after logging an error if the loop ends without a match.
    /// </summary>
    async Task<int> IMessagePersistenceProvider.GetMessageRecordingPrimaryKeyAsync(string recordingId)
    {
        Stopwatch? sw = null;
        // The stopwatch runs only when time tracking was enabled in the constructor and
        // Information logging is on; without it the error is logged without the elapsed time.
        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
        {
            sw = Stopwatch.StartNew();
        }

        var delaySequence = ExponentialBackoffSequence.Create(1000);

        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = "SELECT Id FROM MessageRecordings WHERE RecordingId = @RecordingId LIMIT 1;";
        // The query runs at least once, and the loop ends after a wait whose delay equals 1000, so
        // the value passed to Create and the one in the while condition have to agree.
        do
        {
            var id = await connection.QuerySingleOrDefaultAsync<int?>(new CommandDefinition(sql, new { RecordingId = recordingId },
                commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
            if (id.HasValue)
            {
                return id.Value;
            }

            delaySequence.MoveNext();
            await Task.Delay(delaySequence.Current).ConfigureAwait(false);
        }
        while (delaySequence.Current != 1000);

        if (sw != null)
        {
            _logger.LogError("Unable to obtain the primary key for the PostgreSQL msg recording '{RecordingId}' during the last {ElapsedMilliseconds} milliseconds.",
                recordingId, sw.Elapsed.TotalMilliseconds);
        }
        else
        {
            _logger.LogError("Unable to obtain the primary key for the PostgreSQL msg recording '{RecordingId}'.", recordingId);
        }
        return -1;
    }

    async Task IMessagePersistenceProvider.SaveMessageRecordingEntriesAsync(string recordingId, int parentRecordPK,
        string partition, List<MessageRecordingEntry> recordingEntries)
    {
        // Null twin ids, model names and payloads become empty strings because those columns are
        // NOT NULL, and timestamps go in as UTC DateTime values for TIMESTAMPTZ. The projection is
        // lazy; Dapper enumerates it inside the transaction.
        var parameters = recordingEntries.Select(entry => new
        {
            MessageRecordingId = parentRecordPK,
            TwinId = entry.Id ?? string.Empty,
            Partition = partition,
            ModelName = entry.Model ?? string.Empty,
            Timestamp = entry.Timestamp.UtcDateTime,
            MessagePayload = entry.Message ?? string.Empty
        });

        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
        await using var transaction = await connection.BeginTransactionAsync().ConfigureAwait(false);
        try
        {
            const string insert = @"INSERT INTO MessageRecordingEntries
    (MessageRecordingId, TwinId, Partition, ModelName, Timestamp, MessagePayload)
VALUES
    (@MessageRecordingId, @TwinId, @Partition, @ModelName, @Timestamp, @MessagePayload);";

            // Dapper runs the insert once for each element of the sequence, all inside this
            // transaction, so a batch is stored whole or not at all. An empty list inserts nothing
            // and commits an empty transaction.
            await connection.ExecuteAsync(new CommandDefinition(insert, parameters, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
            await transaction.CommitAsync().ConfigureAwait(false);
        }
        catch
        {
            // Any failure, including a foreign-key error when parentRecordPK matches no recording,
            // is rethrown after the rollback.
            await transaction.RollbackAsync().ConfigureAwait(false);
            throw;
        }
    }

    async Task<MessageRecordingMetadata?> IMessagePersistenceProvider.GetMessageRecordingMetadataAsync(string recordingId)
    {
        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = @"SELECT Id, RecordingId, Name, StartTime, StopTime, ExportTime, MaxRecordingSize
FROM MessageRecordings
WHERE RecordingId = @RecordingId
LIMIT 1;";
        var row = await connection.QuerySingleOrDefaultAsync<RecordingRow>(new CommandDefinition(sql, new { RecordingId = recordingId },
            commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        // No matching row yields null rather than an exception.
        return row == null ? null : MapToMessageRecordingMetadata(row);
    }

    async Task<IQueryable<MessageRecordingMetadata>> IMessagePersistenceProvider.GetAllMessageRecordingsMetadataAsync()
    {
        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = @"SELECT Id, RecordingId, Name, StartTime, StopTime, ExportTime, MaxRecordingSize
FROM MessageRecordings
ORDER BY StartTime DESC;";
        var rows = await connection.QueryAsync<RecordingRow>(new CommandDefinition(sql, commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        // Rows arrive newest first by start time and are mapped one by one.
        return rows.Select(MapToMessageRecordingMetadata).AsQueryable();
    }

    async Task IMessagePersistenceProvider.SaveMessageRecordingMetadataAsync(MessageRecordingMetadata messageRecording)
    {
        const string updateQuery = @"UPDATE MessageRecordings
SET StartTime = @StartTime,
    StopTime = @StopTime,
    Name = @Name,
    ExportTime = @ExportTime,
    MaxRecordingSize = @MaxRecordingSize
WHERE RecordingId = @RecordingId;";
        // Start, stop and export times are converted to UTC DateTime values; a null stop or export
        // time stays null.
        var values = new
        {
            RecordingId = messageRecording.Id,
            StartTime = messageRecording.StartTime.UtcDateTime,
            StopTime = messageRecording.StopTime?.UtcDateTime,
            messageRecording.Name,
            ExportTime = messageRecording.ExportTime?.UtcDateTime,
            messageRecording.MaxRecordingSize
        };

        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
        // The lookup and the write share one serializable transaction. When another host has
        // inserted the same RecordingId, the insert fails on the unique index with SQLSTATE 23505,
        // which the catch below handles; every other error propagates.
        await using var transaction = await connection.BeginTransactionAsync(IsolationLevel.Serializable).ConfigureAwait(false);
        try
        {
            var id = await connection.QuerySingleOrDefaultAsync<int?>(new CommandDefinition(
                "SELECT Id FROM MessageRecordings WHERE RecordingId = @RecordingId LIMIT 1;",
                new { RecordingId = messageRecording.Id }, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            if (id.HasValue)
            {
                _logger.LogDebug("[SaveMessageRecordingMetadataAsync] Updating existing {RecordingId} record", messageRecording.Id);
                await connection.ExecuteAsync(new CommandDefinition(updateQuery, values, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                // A recording marked for deletion is renamed to its '-b' backup id at most once:
                // if a backup row already exists, the original row keeps its id. Example: 'rec1'
                // named 'Run' becomes 'rec1-b' named 'Run (operation backup)'.
                if (string.Equals(messageRecording.PersistenceProvider, "mark-for-deletion", StringComparison.OrdinalIgnoreCase))
                {
                    string backupRecordingId = messageRecording.Id + "-b";
                    // COUNT is bigint here as well, hence long.
                    var count = await connection.QuerySingleAsync<long>(new CommandDefinition(
                        "SELECT COUNT(1) FROM MessageRecordings WHERE RecordingId = @BackupRecordingId;",
                        new { BackupRecordingId = backupRecordingId }, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                    if (count == 0)
                    {
                        _logger.LogDebug("\tUpdating the PostgreSQL msg record id to '{BackupRecordingId}'", backupRecordingId);
                        const string updateRecordQuery = @"UPDATE MessageRecordings
SET RecordingId = @BackupRecordingId,
    Name = @BackupName
WHERE RecordingId = @RecordingId;";
                        await connection.ExecuteAsync(new CommandDefinition(updateRecordQuery, new
                        {
                            RecordingId = messageRecording.Id,
                            BackupRecordingId = backupRecordingId,
                            BackupName = messageRecording.Name + " (operation backup)"
                        }, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
                    }
                }
            }
            else
            {
                _logger.LogDebug("[SaveMessageRecordingMetadataAsync] Adding a new record");
                const string insertQuery = @"INSERT INTO MessageRecordings
    (RecordingId, StartTime, StopTime, Name, ExportTime, MaxRecordingSize)
VALUES
    (@RecordingId, @StartTime, @StopTime, @Name, @ExportTime, @MaxRecordingSize);";
                await connection.ExecuteAsync(new CommandDefinition(insertQuery, values, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
            }

            await transaction.CommitAsync().ConfigureAwait(false);
        }
        catch (PostgresException ex) when (ex.SqlState == UniqueViolation)
        {
            // Rolled back before the retry, which runs on a new connection outside any
            // transaction. The retry only updates by RecordingId and does not repeat the backup
            // rename, and a failure of that update propagates.
            await transaction.RollbackAsync().ConfigureAwait(false);
            _logger.LogInformation("[SaveMessageRecordingMetadataAsync] Caught expected PostgreSQL unique-key exception. Some other host most likely inserted the row first.");

            await using var retryConnection = await OpenConnectionAsync().ConfigureAwait(false);
            await retryConnection.ExecuteAsync(new CommandDefinition(updateQuery, values, commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Entries go with the row through ON DELETE CASCADE; an unknown id deletes nothing and raises
    /// no error.
    /// </summary>
    async Task IMessagePersistenceProvider.DeleteMessageRecordingAsync(string recordingId)
    {
        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
        await connection.ExecuteAsync(new CommandDefinition("DELETE FROM MessageRecordings WHERE RecordingId = @RecordingId;",
            new { RecordingId = recordingId }, commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
    }

    async Task IMessagePersistenceProvider.DeleteAllMessageRecordingsAsync()
    {
        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
        // Removes every recording and, through the cascade, every entry.
        await connection.ExecuteAsync(new CommandDefinition("DELETE FROM MessageRecordings;",
            commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
    }

    /// <summary>
    /// Nothing to release, because each method disposes its own connection before it returns.
    /// </summary>
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;

    private void Initialize()
    {
        // A null, empty or whitespace connection string leaves the provider inactive; any other
        // value marks it active without testing the connection.
        if (string.IsNullOrWhiteSpace(_providerDef.ConnectionString))
        {
            _isEnabledAndInitialized = false;
            _logger.LogWarning("IMessagePersistenceProvider: PostgreSQL message persistence provider is not enabled (connection string is null or empty).");
            return;
        }

        _isEnabledAndInitialized = true;
        _logger.LogDebug($"IMessagePersistenceProvider: PostgreSQL message persistence provider was enabled and initialized ({_providerDef}).");
    }

    private async Task<List<MessageRecordingEntry>> GetMessageRecordingEntriesAsyncImpl(string recordingId, string modelName,
        DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
    {
        Stopwatch? sw = null;
        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
        {
            sw = Stopwatch.StartNew();
        }

        await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

        // Each filter has an on/off flag, so one statement serves every case: UseStart and UseEnd
        // are 0 when the caller passes DateTimeOffset.MinValue or MaxValue, and an empty ModelName
        // matches every model. Both time bounds are inclusive, and rows come back in timestamp
        // order.
        const string sql = @"SELECT e.Id, e.MessageRecordingId, e.TwinId, e.Partition, e.ModelName, e.MessagePayload, e.Timestamp
FROM MessageRecordingEntries e
INNER JOIN MessageRecordings r ON r.Id = e.MessageRecordingId
WHERE r.RecordingId = @RecordingId
  AND (@UseStart = 0 OR e.Timestamp >= @StartingTimestamp)
  AND (@UseEnd = 0 OR e.Timestamp <= @EndingTimestamp)
  AND (@ModelName = '' OR e.ModelName = @ModelName)
ORDER BY e.Timestamp;";

        // Example: a start of MinValue and an end of noon UTC give UseStart = 0 and UseEnd = 1, so
        // only entries at or before noon are returned. A null model name is sent as empty, which
        // turns the model filter off.
        var rows = await connection.QueryAsync<EntryRow>(new CommandDefinition(sql, new
        {
            RecordingId = recordingId,
            ModelName = modelName ?? string.Empty,
            UseStart = startingTimestamp != DateTimeOffset.MinValue ? 1 : 0,
            StartingTimestamp = startingTimestamp.UtcDateTime,
            UseEnd = endingTimestamp != DateTimeOffset.MaxValue ? 1 : 0,
            EndingTimestamp = endingTimestamp.UtcDateTime
        }, commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

        // Partition is stored as text and parsed back: '3' becomes 3, while an empty or
        // non-numeric value becomes 0. Null twin ids and model names become empty strings.
        var entries = rows.Select(row => new MessageRecordingEntry
        {
            Id = row.TwinId ?? string.Empty,
            Model = row.ModelName ?? string.Empty,
            Message = row.MessagePayload,
            Timestamp = ToOffset(row.Timestamp),
            Partition = int.TryParse(row.Partition, out int partition) ? partition : 0
        }).ToList();

        if (sw != null)
        {
            // Logged only when the stopwatch was started at the top of the method.
            _logger.LogInformation("GetMessageRecordingEntriesAsyncImpl(PostgreSQL): {ElapsedSeconds}", sw.Elapsed.TotalSeconds);
        }
        return entries;
    }

    private async Task<NpgsqlConnection> OpenConnectionAsync(CancellationToken cancellationToken = default)
    {
        // Each call gets its own connection, and the caller disposes it with await using.
        var connection = new NpgsqlConnection(_providerDef.ConnectionString);
        await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
        return connection;
    }

    /// <summary>
    /// SpecifyKind only labels the value as UTC without shifting it, so the result keeps the same
    /// clock time with a zero offset.
    /// </summary>
    private static DateTimeOffset ToOffset(DateTime utc) => new(DateTime.SpecifyKind(utc, DateTimeKind.Utc));

    /// <summary>
    /// Rows read back always get the Stopped status, and null ids or names become empty strings.
    /// </summary>
    private static MessageRecordingMetadata MapToMessageRecordingMetadata(RecordingRow row) => new()
    {
        Id = row.RecordingId ?? string.Empty,
        ExportTime = row.ExportTime.HasValue ? ToOffset(row.ExportTime.Value) : null,
        StartTime = ToOffset(row.StartTime),
        StopTime = row.StopTime.HasValue ? ToOffset(row.StopTime.Value) : null,
        Name = row.Name ?? string.Empty,
        MaxRecordingSize = row.MaxRecordingSize,
        Status = MessageRecordingStatus.Stopped
    };

    // PostgreSQL hands TIMESTAMPTZ back as UTC DateTime values.
    private sealed class RecordingRow
    {
        public int Id { get; set; }
        public string? RecordingId { get; set; }
        public string? Name { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? StopTime { get; set; }
        public DateTime? ExportTime { get; set; }
        public int MaxRecordingSize { get; set; }
    }

    /// <summary>
    /// Dapper fills it by column name from the entries query; Partition is a string because the
    /// column is TEXT.
    /// </summary>
    private sealed class EntryRow
    {
        public int Id { get; set; }
        public int MessageRecordingId { get; set; }
        public string? TwinId { get; set; }
        public string? Partition { get; set; }
        public string? ModelName { get; set; }
        public DateTime Timestamp { get; set; }
        public string MessagePayload { get; set; } = string.Empty;
    }
}
