/*
 * Stores message recordings and their entries in SQL Server through Dapper, behind the
 * IMessagePersistenceProvider interface. The constructor checks the connection string once and
 * sets the flag that IsActive reports. Every data method opens its own SqlConnection, runs one
 * parameterised command with a 300-second timeout, and disposes the connection before returning.
 * Data moves between the interface models and the DB row types through static mapping helpers.
 * Entries reference their parent recording by its integer primary key, so callers resolve that key
 * before saving entries. Deleting a recording removes its entries through the table's cascading
 * foreign key.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using static Aldator.Modules.Common.Toolbox;
using Aldator.Sql.PersistenceProviders.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Aldator.Sql.PersistenceProviders.Provider;

/// <summary>
/// Persistence provider for the message recording module
/// for Microsoft SQL Server.
/// </summary>
public sealed partial class MessageSqlPersistenceProvider : IMessagePersistenceProvider, IAsyncDisposable
{
    private readonly MssqlPersistenceProviderDefinition _providerDef;
    private readonly ILogger _logger;
    private readonly bool _isTimeTrackingEnabled;
    /// <summary>
    /// Passed as commandTimeout to every CommandDefinition in this class.
    /// </summary>
    private readonly int _sqlCommandTimeoutInSeconds = 300;
    /// <summary>
    /// Set only by Initialize, and the only source of IsActive.
    /// </summary>
    private bool _isEnabledAndInitialized;

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="providerDef">The config of the persistence provider.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="enableTimeTracking">Enable time tracking for performance monitoring.</param>
    public MessageSqlPersistenceProvider(
        MssqlPersistenceProviderDefinition providerDef,
        ILogger logger,
        bool enableTimeTracking = false)
    {
        // A missing definition fails construction immediately, while a missing logger falls back
        // to NullLogger so logging calls never need null checks.
        _providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
        _logger = logger ?? NullLogger.Instance;
        _isTimeTrackingEnabled = enableTimeTracking;

        // Runs last so the definition and logger it uses are already assigned.
        Initialize();
    }
    bool IMessagePersistenceProvider.IsActive => _isEnabledAndInitialized;


    /// <summary>
    /// Each table is created only when OBJECT_ID finds no user table of that name, so repeated
    /// calls are harmless. Each index is created in the same block as its table, so it is only
    /// built when the table is new. The ON DELETE CASCADE constraint is what lets the delete
    /// methods remove entries by deleting only recording rows.
    /// </summary>
    async Task IMessagePersistenceProvider.CreateTablesIfMissingAsync(CancellationToken cancellationToken)
    {
        // This is the only method that passes its cancellation token to the connection open and to
        // the command.
        await using SqlConnection connection = await OpenConnectionAsync(cancellationToken)
            .ConfigureAwait(false);

        string sql = @"
IF OBJECT_ID(N'dbo.MessageRecordings', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.MessageRecordings
    (
        Id               INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        RecordingId      NVARCHAR(100)     NOT NULL,
        Name             NVARCHAR(256)     NULL,
        StartTime        DATETIMEOFFSET(7) NOT NULL,
        StopTime         DATETIMEOFFSET(7) NULL,
        ExportTime       DATETIMEOFFSET(7) NULL,
        MaxRecordingSize INT               NOT NULL DEFAULT 0
    );

    CREATE UNIQUE INDEX UX_MessageRecordings_RecordingId
        ON dbo.MessageRecordings(RecordingId);
END;

IF OBJECT_ID(N'dbo.MessageRecordingEntries', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.MessageRecordingEntries
    (
        Id                 INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        MessageRecordingId INT               NOT NULL,
        TwinId             NVARCHAR(256)     NOT NULL,
        Partition          NVARCHAR(64)      NOT NULL,
        ModelName          NVARCHAR(256)     NOT NULL,
        [Timestamp]        DATETIMEOFFSET(7) NOT NULL,
        MessagePayload     VARCHAR(MAX)    NOT NULL,

        CONSTRAINT FK_MessageRecordingEntries_MessageRecordings
            FOREIGN KEY (MessageRecordingId)
            REFERENCES dbo.MessageRecordings(Id)
            ON DELETE CASCADE
    );
CREATE INDEX IX_MessageRecordingEntries_MessageRecordingId_Timestamp
    ON dbo.MessageRecordingEntries(MessageRecordingId, [Timestamp]);
END;";

        await connection.ExecuteAsync(
            new CommandDefinition(
                sql,
                commandTimeout: _sqlCommandTimeoutInSeconds,
                cancellationToken: cancellationToken))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// COUNT(1) always returns exactly one row, even when nothing matches, so QuerySingleAsync
    /// cannot fail for a missing id.
    /// </summary>
    async Task<bool> IMessagePersistenceProvider.DoesMessageRecordingExist(string recordingId)
    {
        await using SqlConnection connection = await OpenConnectionAsync()
            .ConfigureAwait(false);

        const string sql = @"SELECT COUNT(1)
FROM dbo.MessageRecordings
WHERE RecordingId = @RecordingId;";

        int count = await connection.QuerySingleAsync<int>(
            new CommandDefinition(
                sql,
                new { RecordingId = recordingId },
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);

        return count > 0;
    }

    /// <summary>
    /// The rows are already materialised into a list, so the returned IQueryable runs in memory and
    /// does not send more queries to the database.
    /// </summary>
    async Task<IQueryable<MessageRecordingEntry>> IMessagePersistenceProvider.GetModelMessageRecordingEntriesAsync(string recordingId, string modelName, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
    {
        var result = await GetMessageRecordingEntriesAsyncImpl(recordingId, modelName, startingTimestamp, endingTimestamp)
            .ConfigureAwait(false);
        return result.AsQueryable();
    }

    async Task<IQueryable<MessageRecordingEntry>> IMessagePersistenceProvider.GetMessageRecordingEntriesAsync(string recordingId, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
    {
        // An empty model name turns off the model filter in the shared query, so entries of every
        // model are returned.
        var result = await GetMessageRecordingEntriesAsyncImpl(recordingId, string.Empty, startingTimestamp, endingTimestamp)
            .ConfigureAwait(false);
        return result.AsQueryable();
    }

    /// <summary>
    /// Polls for the recording's identity key and waits between misses, since the recording row may
    /// not be visible yet. It returns -1 when no key is found before the loop ends.
    /// </summary>
    async Task<int> IMessagePersistenceProvider.GetMessageRecordingPrimaryKeyAsync(string recordingId)
    {
        Stopwatch? stopwatch = null;
        // The stopwatch is created only when both tracking and Information logging are on, and it
        // is used only for the elapsed time in the failure log.
        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
        {
            stopwatch = Stopwatch.StartNew();
        }

        // The wait values come from this Toolbox sequence, and the loop condition below compares
        // against the same 1000.
        var delaySequence = ExponentialBackoffSequence.Create(1000);

        await using SqlConnection connection = await OpenConnectionAsync()
            .ConfigureAwait(false);

        const string sql = @"SELECT TOP (1) Id
FROM dbo.MessageRecordings
WHERE RecordingId = @RecordingId;";

        do
        {
            // TOP (1) returns at most one row, and the nullable int tells "no row" apart from a
            // real key.
            int? id = await connection.QuerySingleOrDefaultAsync<int?>(
                new CommandDefinition(
                    sql,
                    new { RecordingId = recordingId },
                    commandTimeout: _sqlCommandTimeoutInSeconds))
                .ConfigureAwait(false);

            if (id.HasValue)
            {
                return id.Value;
            }

            // The sequence is advanced before each wait, so Current holds the delay just used when
            // the while condition checks it.
            delaySequence.MoveNext();
            await Task.Delay(delaySequence.Current)
                .ConfigureAwait(false);
        }
        while (delaySequence.Current != 1000);

        // The stopwatch is non-null only under the same two conditions, so the else branch covers
        // both disabled tracking and disabled Information logging.
        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information) && stopwatch != null)
        {
            _logger.LogError("Unable to obtain the primary key for the Sql Server msg recording '{RecordingId}' during the last {ElapsedMilliseconds} milliseconds.",
                recordingId,
                stopwatch.Elapsed.TotalMilliseconds);

            stopwatch.Stop();
        }
        else
        {
            _logger.LogError("Unable to obtain the primary key for the Sql Server msg recording '{RecordingId}'.",
                recordingId);
        }

        // Acts as a sentinel, because SQL Server identity keys here start at 1.
        return -1;
    }

    /// <summary>
    /// The parentRecordPK is written unchanged into each row, so it must be a key returned by
    /// GetMessageRecordingPrimaryKeyAsync. The foreign key rejects an invalid key, and the whole
    /// batch is rolled back.
    /// </summary>
    async Task IMessagePersistenceProvider.SaveMessageRecordingEntriesAsync(
        string recordingId,
        int parentRecordPK,
        string partition,
        List<MessageRecordingEntry> recordingEntries)
    {
        if (recordingEntries == null)
        {
            throw new ArgumentNullException(nameof(recordingEntries));
        }

        // An empty list returns before any connection is opened.
        if (recordingEntries.Count == 0)
        {
            return;
        }

        // Null ids, models and payloads become empty strings, because those columns are NOT NULL.
        // The same partition string is stamped on every entry in the batch.
        var dbEntries = recordingEntries
            .Select(entry => new DBMessageRecordingEntry
            {
                MessageRecordingId = parentRecordPK,
                TwinId = entry.Id ?? string.Empty,
                Partition = partition,
                ModelName = entry.Model ?? string.Empty,
                Timestamp = entry.Timestamp,
                MessagePayload = entry.Message ?? string.Empty
            })
            .ToList();

        await using SqlConnection connection = await OpenConnectionAsync()
            .ConfigureAwait(false);

        await using DbTransaction transaction = await connection.BeginTransactionAsync().ConfigureAwait(false);

        const string sql = @"INSERT INTO dbo.MessageRecordingEntries
(
    MessageRecordingId,
    TwinId,
    Partition,
    ModelName,
    [Timestamp],
    MessagePayload
)
VALUES
(
    @MessageRecordingId,
    @TwinId,
    @Partition,
    @ModelName,
    @Timestamp,
    @MessagePayload
);";

        try
        {
            // Dapper runs the INSERT once for each element of dbEntries. All of those inserts
            // share one transaction, so either every entry is stored or none is.
            await connection.ExecuteAsync(
                new CommandDefinition(
                    sql,
                    dbEntries,
                    transaction: transaction,
                    commandTimeout: _sqlCommandTimeoutInSeconds))
                .ConfigureAwait(false);

            await transaction.CommitAsync().ConfigureAwait(false);
        }
        catch
        {
            // Rolls back and then rethrows the original exception, so callers still see the
            // failure.
            await transaction.RollbackAsync().ConfigureAwait(false);
            throw;
        }
    }

    async Task<MessageRecordingMetadata?> IMessagePersistenceProvider.GetMessageRecordingMetadataAsync(string recordingId)
    {
        await using SqlConnection connection = await OpenConnectionAsync().ConfigureAwait(false);

        // TOP (1) is a formality, because the unique index on RecordingId allows at most one
        // match.
        const string sql = @"SELECT TOP (1)
    Id,
    RecordingId,
    Name,
    StartTime,
    StopTime,
    ExportTime,
    MaxRecordingSize
FROM dbo.MessageRecordings
WHERE RecordingId = @RecordingId;";

        var row = await connection.QuerySingleOrDefaultAsync<DBMessageRecording>(
            new CommandDefinition(
                sql,
                new { RecordingId = recordingId },
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);

        // Returns null when the recording does not exist, rather than throwing.
        return row == null ? null : MapToMessageRecordingMetadata(row);
    }

    async Task<IQueryable<MessageRecordingMetadata>> IMessagePersistenceProvider.GetAllMessageRecordingsMetadataAsync()
    {
        await using SqlConnection connection = await OpenConnectionAsync().ConfigureAwait(false);

        // Newest recordings come first because of the DESC ordering on StartTime.
        const string sql = @"SELECT
    Id,
    RecordingId,
    Name,
    StartTime,
    StopTime,
    ExportTime,
    MaxRecordingSize
FROM dbo.MessageRecordings
ORDER BY StartTime DESC;";

        var rows = await connection.QueryAsync<DBMessageRecording>(
            new CommandDefinition(
                sql,
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);

        // Select is lazy, so each row is mapped when the caller enumerates the result.
        return rows
            .Select(MapToMessageRecordingMetadata)
            .AsQueryable();
    }

    /// <summary>
    /// Entries go with the recording through the cascading foreign key. An unknown id deletes zero
    /// rows without raising an error.
    /// </summary>
    async Task IMessagePersistenceProvider.DeleteMessageRecordingAsync(string recordingId)
    {
        await using SqlConnection connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = @"DELETE FROM dbo.MessageRecordings
WHERE RecordingId = @RecordingId;";

        await connection.ExecuteAsync(
            new CommandDefinition(
                sql,
                new { RecordingId = recordingId },
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Clears every recording, and every entry through the cascade, in one statement.
    /// </summary>
    async Task IMessagePersistenceProvider.DeleteAllMessageRecordingsAsync()
    {
        await using SqlConnection connection = await OpenConnectionAsync().ConfigureAwait(false);

        const string sql = @"DELETE FROM dbo.MessageRecordings;";

        await connection.ExecuteAsync(
            new CommandDefinition(
                sql,
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Has nothing to release, because each method disposes its own connection.
    /// </summary>
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;

    private void Initialize()
    {
        // A whitespace-only connection string is treated the same as a missing one.
        if (string.IsNullOrWhiteSpace(_providerDef.ConnectionString))
        {
            _isEnabledAndInitialized = false;
            _logger.LogWarning("IMessagePersistenceProvider: SQL Server message persistence provider is not enabled (connection string is null or empty).");
            return;
        }

        _isEnabledAndInitialized = true;
        _logger.LogDebug($"IMessagePersistenceProvider: SQL Server message persistence provider was enabled and initialized ({_providerDef}).");
    }

    // Throws on error
    private async Task<SqlConnection> OpenConnectionAsync(
        CancellationToken cancellationToken = default)
    {
        // The caller owns the returned open connection and disposes it through await using. Errors
        // from opening the connection propagate to the caller.
        var connection = new SqlConnection(_providerDef.ConnectionString);
        await connection.OpenAsync(cancellationToken)
            .ConfigureAwait(false);

        return connection;
    }

    /// <summary>
    /// Shared by both entry getters. Each filter is switched off by a sentinel value:
    /// DateTimeOffset.MinValue for the start, DateTimeOffset.MaxValue for the end, and an empty
    /// model name for the model. For example, a start of MinValue with a real end gives UseStart 0
    /// and UseEnd 1, so only the upper bound applies. Both bounds are inclusive, and results are
    /// ordered by Timestamp ascending.
    /// </summary>
    private async Task<List<MessageRecordingEntry>> GetMessageRecordingEntriesAsyncImpl(
        string recordingId,
        string modelName,
        DateTimeOffset startingTimestamp,
        DateTimeOffset endingTimestamp)
    {
        Stopwatch? stopwatch = null;
        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
        {
            stopwatch = Stopwatch.StartNew();
        }

        await using SqlConnection connection = await OpenConnectionAsync()
            .ConfigureAwait(false);

        // The join matches entries through the string RecordingId, so callers never need the
        // integer key to read entries.
        const string sql = @"SELECT
    e.Id,
    e.MessageRecordingId,
    e.TwinId,
    e.Partition,
    e.ModelName,
    e.MessagePayload,
    e.Timestamp
FROM dbo.MessageRecordingEntries e
INNER JOIN dbo.MessageRecordings r ON r.Id = e.MessageRecordingId
WHERE r.RecordingId = @RecordingId
  AND (@UseStart = 0 OR e.Timestamp >= @StartingTimestamp)
  AND (@UseEnd = 0 OR e.Timestamp <= @EndingTimestamp)
  AND (@ModelName = '' OR e.ModelName = @ModelName)
ORDER BY e.Timestamp;";

        var rows = await connection.QueryAsync<DBMessageRecordingEntry>(
            new CommandDefinition(
                sql,
                new
                {
                    RecordingId = recordingId,
                    ModelName = modelName ?? string.Empty,
                    UseStart = startingTimestamp != DateTimeOffset.MinValue ? 1 : 0,
                    StartingTimestamp = startingTimestamp,
                    UseEnd = endingTimestamp != DateTimeOffset.MaxValue ? 1 : 0,
                    EndingTimestamp = endingTimestamp
                },
                commandTimeout: _sqlCommandTimeoutInSeconds))
            .ConfigureAwait(false);

        var result = rows
            .Select(MapToMessageRecordingEntry)
            .ToList();

        if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information) && stopwatch != null)
        {
            // Logs the duration in seconds, while the primary-key failure message reports
            // milliseconds.
            _logger.LogInformation("GetMessageRecordingEntriesAsyncImpl(SqlServer): {ElapsedSeconds}", stopwatch.Elapsed.TotalSeconds);
            stopwatch.Stop();
        }

        return result;
    }

    /// <summary>
    /// Status is always Stopped, because the table has no column for the recording's status. Null
    /// ids and names become empty strings.
    /// </summary>
    private static MessageRecordingMetadata MapToMessageRecordingMetadata(DBMessageRecording row) =>
        new MessageRecordingMetadata
        {
            Id = row.RecordingId ?? string.Empty,
            ExportTime = row.ExportTime,
            StartTime = row.StartTime,
            StopTime = row.StopTime,
            Name = row.Name ?? string.Empty,
            MaxRecordingSize = row.MaxRecordingSize,
            Status = MessageRecordingStatus.Stopped
        };

    /// <summary>
    /// The partition is stored as text and parsed back into an int. For example, "7" becomes 7,
    /// while "abc" or an empty string becomes 0. The message payload is passed through as stored,
    /// with no null replacement.
    /// </summary>
    private static MessageRecordingEntry MapToMessageRecordingEntry(DBMessageRecordingEntry row) =>
        new MessageRecordingEntry
        {
            Id = row.TwinId ?? string.Empty,
            Model = row.ModelName ?? string.Empty,
            Message = row.MessagePayload,
            Timestamp = row.Timestamp,
            Partition = int.TryParse(row.Partition, out var p) ? p : 0
        };

    /// <summary>
    /// Leaves MessageRecordingId at its default, so a caller must set the parent key before
    /// inserting. The partition is written as the int's string form, which the reverse mapper
    /// parses back.
    /// </summary>
    private static DBMessageRecordingEntry MapToDBMessageRecordingEntry(MessageRecordingEntry row) =>
        new DBMessageRecordingEntry
        {
            TwinId = row.Id ?? string.Empty,
            ModelName = row.Model ?? string.Empty,
            Timestamp = row.Timestamp,
            MessagePayload = row.Message,
            Partition = row.Partition.ToString()
        };
}
