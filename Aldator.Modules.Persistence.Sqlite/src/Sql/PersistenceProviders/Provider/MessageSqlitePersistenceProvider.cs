/*
 * Stores message recordings in SQLite through Dapper, in two tables: one header row per recording
 * (MessageRecordings) and many payload rows (MessageRecordingEntries) that point to it by integer
 * Id. Every operation opens its own connection through OpenConnectionAsync, which turns on foreign
 * keys, and disposes it when the call ends, so an instance holds no connection between calls. The
 * expected order is: create the tables, save the metadata row, get its primary key, then save
 * entries under that key. Entries are read back by joining on the text RecordingId, with optional
 * time and model filters. Deleting a header row removes its entries through ON DELETE CASCADE.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using Dapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MdtDBMessageRecording = Aldator.Sql.PersistenceProviders.Data.DBMessageRecording;
using MdtDBMessageRecordingEntry = Aldator.Sql.PersistenceProviders.Data.DBMessageRecordingEntry;
using MdtMessageRecordingEntry = Aldator.Connectors.Common.MessageRecording.MessageRecordingEntry;
using MdtMessageRecordingMetadata = Aldator.Connectors.Common.MessageRecording.MessageRecordingMetadata;
using MdtMessageRecordingStatus = Aldator.Connectors.Common.MessageRecording.MessageRecordingStatus;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using static Aldator.Modules.Common.Toolbox;

namespace Aldator.Sql.PersistenceProviders.Provider
{
    /// <summary>
    /// Each interface member is implemented explicitly, so callers reach them only through an
    /// IMessagePersistenceProvider reference.
    /// </summary>
    public sealed class MessageSqlitePersistenceProvider : IMessagePersistenceProvider, IAsyncDisposable
    {
        /// <summary>
        /// Serves both as the per-command timeout in seconds and, times 1000, as the connection's
        /// busy wait in milliseconds (300 s = 300000 ms).
        /// </summary>
        private readonly int _sqlCommandTimeoutInSeconds = 300;

        private readonly SqlitePersistenceProviderDefinition _providerDef;
        private readonly ILogger _logger;

        /// <summary>
        /// Elapsed time is measured only when this is set and Information logging is on; otherwise
        /// no Stopwatch is created.
        /// </summary>
        private bool _isTimeTrackingEnabled;

        /// <summary>
        /// Set once by Initialize from the constructor and exposed as IsActive; the data methods do
        /// not check it before opening a connection.
        /// </summary>
        private bool _isEnabledAndInitialized;

        /// <inheritdoc />
        bool IMessagePersistenceProvider.IsActive => _isEnabledAndInitialized;

        /// <summary>
        /// A static constructor runs once per process before the first instance is built, so the
        /// Dapper type handler is registered globally, a single time, before any query here runs.
        /// </summary>
        static MessageSqlitePersistenceProvider() => SqlMapper.AddTypeHandler(new SqliteDateTimeOffsetHandler());

        public MessageSqlitePersistenceProvider(
            SqlitePersistenceProviderDefinition providerDef,
            ILogger logger,
            bool enableTimeTracking = false)
        {
            // A null definition fails fast, while a null logger falls back to NullLogger so that
            // later logging calls need no null checks.
            _providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
            _logger = logger ?? NullLogger.Instance;
            _isTimeTrackingEnabled = enableTimeTracking;

            // Initialize only inspects the connection string; it does not open a connection or
            // create tables.
            Initialize();
        }

        /// <summary>
        /// Every statement uses IF NOT EXISTS, so calling this again on an existing database
        /// changes nothing; it is also the only method that passes the cancellation token on to the
        /// query.
        /// </summary>
        async Task IMessagePersistenceProvider.CreateTablesIfMissingAsync(CancellationToken cancellationToken)
        {
            await using var connection = await OpenConnectionAsync(cancellationToken).ConfigureAwait(false);

            // The unique index on RecordingId is what makes a second insert for the same
            // RecordingId fail with a constraint error, which SaveMessageRecordingMetadataAsync
            // catches. The composite index serves the per-recording, time-ordered reads in
            // GetMessageRecordingEntriesAsyncImpl.
            const string createMessageRecordingsTable = @"PRAGMA foreign_keys = ON;

CREATE TABLE IF NOT EXISTS MessageRecordings
(
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    RecordingId      TEXT    NOT NULL,
    Name             TEXT    NULL,
    StartTime        TEXT    NOT NULL,
    StopTime         TEXT    NULL,
    ExportTime       TEXT    NULL,
    MaxRecordingSize INTEGER NOT NULL DEFAULT 0
);

CREATE UNIQUE INDEX IF NOT EXISTS UX_MessageRecordings_RecordingId
    ON MessageRecordings(RecordingId);

CREATE TABLE IF NOT EXISTS MessageRecordingEntries
(
    Id                 INTEGER PRIMARY KEY AUTOINCREMENT,
    MessageRecordingId INTEGER NOT NULL,
    TwinId             TEXT    NOT NULL,
    Partition          TEXT    NOT NULL,
    ModelName          TEXT    NOT NULL,
    Timestamp          TEXT    NOT NULL,
    MessagePayload     TEXT    NOT NULL,
    FOREIGN KEY (MessageRecordingId)
        REFERENCES MessageRecordings(Id)
        ON DELETE CASCADE
);

CREATE INDEX IF NOT EXISTS IX_MessageRecordingEntries_MessageRecordingId_Timestamp
    ON MessageRecordingEntries(MessageRecordingId, Timestamp);";

            await connection.ExecuteAsync(
                new CommandDefinition(
                    createMessageRecordingsTable,
                    commandTimeout: _sqlCommandTimeoutInSeconds,
                    cancellationToken: cancellationToken)).ConfigureAwait(false);
        }

        async Task<bool> IMessagePersistenceProvider.DoesMessageRecordingExist(string recordingId)
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            const string query = @"SELECT COUNT(1)
FROM MessageRecordings
WHERE RecordingId = @RecordingId;";

            var count = await connection.QuerySingleAsync<long>(
                new CommandDefinition(
                    query,
                    new
                    {
                        RecordingId = recordingId
                    },
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            // COUNT(1) returns 0 rather than no row, so QuerySingleAsync always gets a value; any
            // positive count means true.
            return count > 0;
        }

        /// <summary>
        /// Runs the query in full and wraps the list that comes back, so the IQueryable is
        /// evaluated in memory and never sent back to SQLite.
        /// </summary>
        async Task<IQueryable<MdtMessageRecordingEntry>> IMessagePersistenceProvider
            .GetModelMessageRecordingEntriesAsync(string recordingId, string modelName, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
        {
            var messageRecordingEntries = await GetMessageRecordingEntriesAsyncImpl(
                recordingId,
                modelName,
                startingTimestamp,
                endingTimestamp).ConfigureAwait(false);

            return messageRecordingEntries.AsQueryable();
        }

        async Task<IQueryable<MdtMessageRecordingEntry>> IMessagePersistenceProvider
            .GetMessageRecordingEntriesAsync(string recordingId, DateTimeOffset startingTimestamp, DateTimeOffset endingTimestamp)
        {
            var messageRecordingEntries = await GetMessageRecordingEntriesAsyncImpl(
                recordingId,
                string.Empty,
                startingTimestamp,
                endingTimestamp).ConfigureAwait(false);

            return messageRecordingEntries.AsQueryable();
        }

        /// <summary>
        /// Polls for the header row's Id, waiting between attempts with delays taken from a backoff
        /// sequence. It returns -1 when the row never appears before the sequence ends.
        /// </summary>
        async Task<int> IMessagePersistenceProvider.GetMessageRecordingPrimaryKeyAsync(string recordingId)
        {
            Stopwatch? sw = null;
            if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
            {
                sw = Stopwatch.StartNew();
            }

            // The loop ends once the sequence yields a Current value of 1000, the value passed to
            // Create, and that value is also used as a delay in milliseconds by Task.Delay.
            var delaySequence = ExponentialBackoffSequence.Create(1000);

            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            const string query = @"SELECT Id
FROM MessageRecordings
WHERE RecordingId = @RecordingId
LIMIT 1;";

            // A single connection is reused for every attempt; the header row may be inserted by
            // another connection while this loop waits.
            do
            {
                var id = await connection.QuerySingleOrDefaultAsync<long?>(
                    new CommandDefinition(
                        query,
                        new
                        {
                            RecordingId = recordingId
                        },
                        commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                if (id.HasValue)
                {
                    // Ids from INTEGER PRIMARY KEY columns are 64-bit. checked makes an Id above
                    // int.MaxValue throw OverflowException instead of wrapping to a negative key.
                    return checked((int)id.Value);
                }

                // The sequence is advanced before each wait, so the first Current used is the
                // value after the first MoveNext.
                delaySequence.MoveNext();
                await Task.Delay(delaySequence.Current).ConfigureAwait(false);
            }
            while (delaySequence.Current != 1000);

            // The elapsed time is logged only when the Stopwatch exists. Otherwise the same error
            // is logged without a duration.
            if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information) && sw != null)
            {
                _logger.LogError(
                    "Unable to obtain the primary key for the SQLite msg recording '{RecordingId}' during the last {ElapsedMilliseconds} milliseconds.",
                    recordingId,
                    sw.Elapsed.TotalMilliseconds);
                sw.Stop();
            }
            else
            {
                _logger.LogError("Unable to obtain the primary key for the SQLite msg recording '{RecordingId}'.", recordingId);
            }

            // Callers get -1 rather than an exception, and -1 cannot match any AUTOINCREMENT Id,
            // since those start at 1.
            return -1;
        }

        /// <summary>
        /// parentRecordPK must be an existing MessageRecordings.Id. With foreign keys on, an
        /// unknown key makes the insert fail, and the whole batch is then rolled back and the
        /// exception rethrown.
        /// </summary>
        async Task IMessagePersistenceProvider.SaveMessageRecordingEntriesAsync(
            string recordingId,
            int parentRecordPK,
            string partition,
            List<MdtMessageRecordingEntry> recordingEntries)
        {
            // The projection is lazy and is enumerated only when Dapper runs the insert. Every row
            // gets the same parent key and partition, and the entry's Id is stored as TwinId.
            var parameters = recordingEntries.Select(entry => new
            {
                MessageRecordingId = parentRecordPK,
                TwinId = entry.Id,
                Partition = partition,
                ModelName = entry.Model,
                Timestamp = entry.Timestamp,
                MessagePayload = entry.Message
            });

            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
            // One transaction covers the whole batch, so either every entry in the list is stored
            // or none is. An empty list inserts nothing and commits.
            await using var transaction = await connection.BeginTransactionAsync().ConfigureAwait(false);

            try
            {
                const string insert = @"INSERT INTO MessageRecordingEntries
(
    MessageRecordingId,
    TwinId,
    Partition,
    ModelName,
    Timestamp,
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

                // Given an enumerable of parameter objects, Dapper runs the INSERT once per
                // element, here inside the shared transaction.
                await connection.ExecuteAsync(
                    new CommandDefinition(
                        insert,
                        parameters,
                        transaction,
                        _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                await transaction.CommitAsync().ConfigureAwait(false);
            }
            catch
            {
                // The rollback undoes the rows already inserted from this batch before the
                // original exception is rethrown unchanged.
                await transaction.RollbackAsync().ConfigureAwait(false);
                throw;
            }
        }

        async Task<MdtMessageRecordingMetadata?> IMessagePersistenceProvider.GetMessageRecordingMetadataAsync(string recordingId)
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            const string query = @"SELECT
    Id,
    RecordingId,
    Name,
    StartTime,
    StopTime,
    ExportTime,
    MaxRecordingSize
FROM MessageRecordings
WHERE RecordingId = @RecordingId
LIMIT 1;";

            var row = await connection.QuerySingleOrDefaultAsync<MdtDBMessageRecording?>(
                new CommandDefinition(
                    query,
                    new
                    {
                        RecordingId = recordingId
                    },
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            // A missing recording yields null rather than an exception, because
            // QuerySingleOrDefaultAsync returns default when there are no rows.
            return row == null ? null : MapToMessageRecordingMetadata(row);
        }

        async Task<IQueryable<MdtMessageRecordingMetadata>> IMessagePersistenceProvider.GetAllMessageRecordingsMetadataAsync()
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            const string query = @"SELECT
    Id,
    RecordingId,
    Name,
    StartTime,
    StopTime,
    ExportTime,
    MaxRecordingSize
FROM MessageRecordings
ORDER BY StartTime DESC;";

            var rows = await connection.QueryAsync<MdtDBMessageRecording>(
                new CommandDefinition(
                    query,
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            // Rows stay newest-first by StartTime. As in MapToMessageRecordingMetadata, each
            // item's Status is set to Stopped whatever the stored data.
            return rows.Select(MapToMessageRecordingMetadata).AsQueryable();
        }

        /// <summary>
        /// Upserts the header row by RecordingId. It reads the existing Id and then updates or
        /// inserts inside one transaction.
        /// </summary>
        async Task IMessagePersistenceProvider.SaveMessageRecordingMetadataAsync(MdtMessageRecordingMetadata messageRecording)
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);
            // The lookup and the write that depends on it share this transaction, so on success
            // they commit together.
            await using var transaction = await connection.BeginTransactionAsync(IsolationLevel.Serializable).ConfigureAwait(false);

            try
            {
                const string sqlGetExistingRecording = @"SELECT Id
FROM MessageRecordings
WHERE RecordingId = @RecordingId
LIMIT 1;";

                var id = await connection.QuerySingleOrDefaultAsync<long?>(
                    new CommandDefinition(
                        sqlGetExistingRecording,
                        new
                        {
                            RecordingId = messageRecording.Id
                        },
                        transaction,
                        _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                // When the row exists, all mutable columns are overwritten with the caller's
                // values, including null StopTime or ExportTime.
                if (id.HasValue)
                {
                    _logger.LogDebug("[SaveMessageRecordingMetadataAsync] Updating existing {RecordingId} record", messageRecording.Id);

                    const string updateQuery = @"UPDATE MessageRecordings
SET StartTime = @StartTime,
    StopTime = @StopTime,
    Name = @Name,
    ExportTime = @ExportTime,
    MaxRecordingSize = @MaxRecordingSize
WHERE RecordingId = @RecordingId;";

                    await connection.ExecuteAsync(
                        new CommandDefinition(
                            updateQuery,
                            new
                            {
                                RecordingId = messageRecording.Id,
                                messageRecording.StartTime,
                                messageRecording.StopTime,
                                messageRecording.Name,
                                messageRecording.ExportTime,
                                messageRecording.MaxRecordingSize
                            },
                            transaction,
                            _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                    // This step runs only for rows that already existed: the value
                    // "mark-for-deletion" in PersistenceProvider, compared case-insensitively,
                    // renames the row into a backup slot.
                    if (string.Equals(messageRecording.PersistenceProvider, "mark-for-deletion", StringComparison.OrdinalIgnoreCase))
                    {
                        // For example, RecordingId "run1" becomes "run1-b" and Name "Line A"
                        // becomes "Line A (operation backup)"; its entries stay attached, because
                        // they reference the integer Id rather than the text RecordingId.
                        string backupRecordingId = messageRecording.Id + "-b";

                        const string sqlCheckBackupExists = @"SELECT COUNT(1)
FROM MessageRecordings
WHERE RecordingId = @BackupRecordingId;";

                        var count = await connection.QuerySingleAsync<long>(
                            new CommandDefinition(
                                sqlCheckBackupExists,
                                new
                                {
                                    BackupRecordingId = backupRecordingId
                                },
                                transaction,
                                _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                        // The rename is skipped when "<id>-b" already exists, because the unique
                        // index on RecordingId would otherwise reject it. In that case the row
                        // keeps its original id.
                        if (count == 0)
                        {
                            _logger.LogDebug("\tUpdating the SQLite msg record id to '{BackupRecordingId}'", backupRecordingId);

                            const string updateRecordQuery = @"UPDATE MessageRecordings
SET RecordingId = @BackupRecordingId,
    Name = @BackupName
WHERE RecordingId = @RecordingId;";

                            await connection.ExecuteAsync(
                                new CommandDefinition(
                                    updateRecordQuery,
                                    new
                                    {
                                        RecordingId = messageRecording.Id,
                                        BackupRecordingId = backupRecordingId,
                                        BackupName = messageRecording.Name + " (operation backup)"
                                    },
                                    transaction,
                                    _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    // The new row gets its Id from AUTOINCREMENT;
                    // GetMessageRecordingPrimaryKeyAsync is how callers read it back.
                    _logger.LogDebug("[SaveMessageRecordingMetadataAsync] Adding a new record");

                    const string insertQuery = @"INSERT INTO MessageRecordings
(
    RecordingId,
    StartTime,
    StopTime,
    Name,
    ExportTime,
    MaxRecordingSize
)
VALUES
(
    @RecordingId,
    @StartTime,
    @StopTime,
    @Name,
    @ExportTime,
    @MaxRecordingSize
);";

                    await connection.ExecuteAsync(
                        new CommandDefinition(
                            insertQuery,
                            new
                            {
                                RecordingId = messageRecording.Id,
                                messageRecording.StartTime,
                                messageRecording.StopTime,
                                messageRecording.Name,
                                messageRecording.ExportTime,
                                messageRecording.MaxRecordingSize
                            },
                            transaction,
                            _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
                }

                await transaction.CommitAsync().ConfigureAwait(false);
            }
            catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.Constraint)
            {
                // A unique-index violation on RecordingId lands here. The transaction is rolled
                // back first, so the insert attempt leaves nothing behind.
                await transaction.RollbackAsync().ConfigureAwait(false);

                _logger.LogInformation("[SaveMessageRecordingMetadataAsync] Caught expected SQLite constraint exception. Some other host most likely inserted the row first.");

                // The failed transaction's connection is still open, so the fallback update uses a
                // separate connection and runs without a transaction.
                await using var retryConnection = await OpenConnectionAsync().ConfigureAwait(false);

                // This overwrites the row that the competing insert created with this caller's
                // values; the backup rename step above is not repeated on this path.
                const string updateQuery = @"UPDATE MessageRecordings
SET StartTime = @StartTime,
    StopTime = @StopTime,
    Name = @Name,
    ExportTime = @ExportTime,
    MaxRecordingSize = @MaxRecordingSize
WHERE RecordingId = @RecordingId;";

                await retryConnection.ExecuteAsync(
                    new CommandDefinition(
                        updateQuery,
                        new
                        {
                            RecordingId = messageRecording.Id,
                            messageRecording.StartTime,
                            messageRecording.StopTime,
                            messageRecording.Name,
                            messageRecording.ExportTime,
                            messageRecording.MaxRecordingSize
                        },
                        commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
            }
        }

        async Task IMessagePersistenceProvider.DeleteMessageRecordingAsync(string recordingId)
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            const string query = @"DELETE FROM MessageRecordings
WHERE RecordingId = @RecordingId;";

            await connection.ExecuteAsync(
                new CommandDefinition(
                    query,
                    new
                    {
                        RecordingId = recordingId
                    },
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        }

        async Task IMessagePersistenceProvider.DeleteAllMessageRecordingsAsync()
        {
            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            // Clears every header row, and through the cascade every entry as well; the tables
            // themselves and their AUTOINCREMENT counters are left in place.
            const string query = @"DELETE FROM MessageRecordings;";

            await connection.ExecuteAsync(
                new CommandDefinition(
                    query,
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public ValueTask DisposeAsync()
        {
            // There is nothing to release, because each method disposes its own connection before
            // returning.
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Enables the provider only when the connection string has non-whitespace content; null,
        /// empty or blank leaves IsActive false.
        /// </summary>
        private void Initialize()
        {
            if (string.IsNullOrWhiteSpace(_providerDef.ConnectionString))
            {
                _isEnabledAndInitialized = false;
                _logger.LogWarning("IMessagePersistenceProvider: SQLite message persistence provider is not enabled (connection string is null or empty).");
                return;
            }

            // Only the presence of a connection string is checked here, so an unreachable database
            // is reported later, when a method first opens a connection.
            _isEnabledAndInitialized = true;

            _logger.LogDebug($"IMessagePersistenceProvider: SQLite message persistence provider was enabled and initialized ({_providerDef}).");
        }

        /// <summary>
        /// Loads one recording's entries in Timestamp order, filtering by the optional start, end
        /// and model. It returns a materialized list that both public entry readers wrap.
        /// </summary>
        private async Task<List<MdtMessageRecordingEntry>> GetMessageRecordingEntriesAsyncImpl(
            string recordingId,
            string modelName,
            DateTimeOffset startingTimestamp,
            DateTimeOffset endingTimestamp)
        {
            Stopwatch? sw = null;
            if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information))
            {
                sw = Stopwatch.StartNew();
            }

            await using var connection = await OpenConnectionAsync().ConfigureAwait(false);

            // Each optional filter is written as (flag OR condition), so one fixed statement
            // serves every combination. Timestamp is a TEXT column, so the range test and ORDER BY
            // compare the stored text.
            const string query = @"SELECT
    e.Id,
    e.MessageRecordingId,
    e.TwinId,
    e.Partition,
    e.ModelName,
    e.MessagePayload,
    e.Timestamp
FROM MessageRecordingEntries e
INNER JOIN MessageRecordings r ON r.Id = e.MessageRecordingId
WHERE r.RecordingId = @RecordingId
  AND (@UseStart = 0 OR e.Timestamp >= @StartingTimestamp)
  AND (@UseEnd = 0 OR e.Timestamp <= @EndingTimestamp)
  AND (@ModelName = '' OR e.ModelName = @ModelName)
ORDER BY e.Timestamp;";

            // DateTimeOffset.MinValue as the start and MaxValue as the end act as "no bound". For
            // example, (MinValue, MaxValue) sets UseStart = 0 and UseEnd = 0, which returns every
            // entry of the recording.
            var rows = await connection.QueryAsync<MdtDBMessageRecordingEntry>(
                new CommandDefinition(
                    query,
                    new
                    {
                        RecordingId = recordingId,
                        ModelName = modelName ?? string.Empty,
                        UseStart = startingTimestamp != DateTimeOffset.MinValue ? 1 : 0,
                        StartingTimestamp = startingTimestamp,
                        UseEnd = endingTimestamp != DateTimeOffset.MaxValue ? 1 : 0,
                        EndingTimestamp = endingTimestamp
                    },
                    commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            // The list is built before the timing is logged, so the measured time covers the query
            // and the mapping.
            var messageRecordingEntries = rows
                .Select(MapToMessageRecordingEntry)
                .ToList();

            if (_isTimeTrackingEnabled && _logger.IsEnabled(LogLevel.Information) && sw != null)
            {
                _logger.LogInformation(
                    "GetMessageRecordingEntriesAsyncImpl(SQLite): {ElapsedSeconds}",
                    sw.Elapsed.TotalSeconds);
                sw.Stop();
            }

            return messageRecordingEntries;
        }

        /// <summary>
        /// Each call returns a fresh, open connection, and the caller owns it and must dispose it,
        /// as every method here does with await using.
        /// </summary>
        private async Task<SQLiteConnection> OpenConnectionAsync(CancellationToken cancellationToken = default)
        {
            var connection = new SQLiteConnection(_providerDef.ConnectionString);
            // A read or write waits out another connection's write for the command timeout, in place of failing as the database is locked.
            connection.BusyTimeout = _sqlCommandTimeoutInSeconds * 1000;
            await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

            // SQLite enables foreign-key enforcement per connection and leaves it off by default,
            // so it has to be set on every new connection. Without it the cascade deletes and the
            // parent-key checks would not apply.
            const string pragmaReferentialIntegrity = @"PRAGMA foreign_keys = ON;";

            await connection.ExecuteAsync(
                new CommandDefinition(
                    pragmaReferentialIntegrity,
                    commandTimeout: _sqlCommandTimeoutInSeconds,
                    cancellationToken: cancellationToken)).ConfigureAwait(false);

            return connection;
        }

        /// <summary>
        /// Null RecordingId and Name become empty strings, and the time and size fields are copied
        /// through unchanged.
        /// </summary>
        private static MdtMessageRecordingMetadata MapToMessageRecordingMetadata(MdtDBMessageRecording row)
        {
            return new MdtMessageRecordingMetadata
            {
                Id = row.RecordingId ?? string.Empty,
                ExportTime = row.ExportTime,
                StartTime = row.StartTime,
                StopTime = row.StopTime,
                Name = row.Name ?? string.Empty,
                MaxRecordingSize = row.MaxRecordingSize,
                Status = MdtMessageRecordingStatus.Stopped
            };
        }

        /// <summary>
        /// Partition is stored as text. A value that int.TryParse rejects, including null, maps to
        /// 0; for example "7" maps to 7 and "p7" maps to 0.
        /// </summary>
        private static MdtMessageRecordingEntry MapToMessageRecordingEntry(MdtDBMessageRecordingEntry row)
        {
            // TwinId and ModelName fall back to empty strings, while MessagePayload and Timestamp
            // are copied as read.
            return new MdtMessageRecordingEntry
            {
                Id = row.TwinId ?? string.Empty,
                Model = row.ModelName ?? string.Empty,
                Message = row.MessagePayload,
                Timestamp = row.Timestamp,
                Partition = int.TryParse(row.Partition, out int partition) ? partition : 0
            };
        }
    }
}
