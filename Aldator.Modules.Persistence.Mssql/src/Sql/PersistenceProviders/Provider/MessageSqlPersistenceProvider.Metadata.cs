/*
 * The metadata half of the SQL Server message-recording provider: saves a recording's
 * metadata as the SQLite provider does. An existing row is updated, and a recording marked for
 * deletion is kept under a "-b" backup id; a new one is inserted. When another host inserted
 * the same recording first, the unique index refuses the insert and the row is updated instead.
 */
using System.Data;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common.MessageRecording;

namespace Aldator.Sql.PersistenceProviders.Provider;

public sealed partial class MessageSqlPersistenceProvider
{
    // Cannot insert a duplicate key row (unique index) / violation of a unique constraint.
    private static readonly int[] _uniqueKeyViolations = { 2601, 2627 };

    /// <summary>
    /// Used both by the normal update path and by the retry after a unique-key error, so both write
    /// the same five columns matched by RecordingId.
    /// </summary>
    private const string _updateMetadataSql = @"UPDATE dbo.MessageRecordings
SET StartTime = @StartTime,
    StopTime = @StopTime,
    Name = @Name,
    ExportTime = @ExportTime,
    MaxRecordingSize = @MaxRecordingSize
WHERE RecordingId = @RecordingId;";

    /// <summary>
    /// Runs the lookup and the write in one serializable transaction, so the existence check and
    /// the insert or update that follows it act on the same view of the table. Only the two
    /// unique-key error numbers are caught; any other error leaves the method with the transaction
    /// disposed uncommitted.
    /// </summary>
    async Task IMessagePersistenceProvider.SaveMessageRecordingMetadataAsync(MessageRecordingMetadata messageRecording)
    {
        var values = new
        {
            RecordingId = messageRecording.Id,
            messageRecording.StartTime,
            messageRecording.StopTime,
            messageRecording.Name,
            messageRecording.ExportTime,
            messageRecording.MaxRecordingSize
        };

        await using SqlConnection connection = await OpenConnectionAsync().ConfigureAwait(false);
        await using var transaction = await connection.BeginTransactionAsync(IsolationLevel.Serializable).ConfigureAwait(false);
        try
        {
            // TOP (1) with QuerySingleOrDefault gives null when no row matches, which sends
            // control to the insert branch.
            int? id = await connection.QuerySingleOrDefaultAsync<int?>(new CommandDefinition(
                "SELECT TOP (1) Id FROM dbo.MessageRecordings WHERE RecordingId = @RecordingId;",
                new { RecordingId = messageRecording.Id }, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

            if (id.HasValue)
            {
                _logger.LogDebug("[SaveMessageRecordingMetadataAsync] Updating existing {RecordingId} record", messageRecording.Id);
                // The update runs before any rename, so a backup row ends up holding the new
                // metadata.
                await connection.ExecuteAsync(new CommandDefinition(_updateMetadataSql, values, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                // The PersistenceProvider field carries the deletion mark; the match ignores case.
                if (string.Equals(messageRecording.PersistenceProvider, "mark-for-deletion", StringComparison.OrdinalIgnoreCase))
                {
                    string backupRecordingId = messageRecording.Id + "-b";
                    int count = await connection.QuerySingleAsync<int>(new CommandDefinition(
                        "SELECT COUNT(1) FROM dbo.MessageRecordings WHERE RecordingId = @BackupRecordingId;",
                        new { BackupRecordingId = backupRecordingId }, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);

                    // The rename is done at most once: if a '-b' row already exists, the current
                    // row keeps its id. Example: 'rec1' named 'Run' becomes 'rec1-b' named 'Run
                    // (operation backup)', which leaves 'rec1' free for a new insert.
                    if (count == 0)
                    {
                        _logger.LogDebug("\tUpdating the Sql Server msg record id to '{BackupRecordingId}'", backupRecordingId);
                        await connection.ExecuteAsync(new CommandDefinition(@"UPDATE dbo.MessageRecordings
SET RecordingId = @BackupRecordingId,
    Name = @BackupName
WHERE RecordingId = @RecordingId;", new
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
                await connection.ExecuteAsync(new CommandDefinition(@"INSERT INTO dbo.MessageRecordings
    (RecordingId, StartTime, StopTime, Name, ExportTime, MaxRecordingSize)
VALUES
    (@RecordingId, @StartTime, @StopTime, @Name, @ExportTime, @MaxRecordingSize);",
                    values, transaction, _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
            }

            await transaction.CommitAsync().ConfigureAwait(false);
        }
        catch (SqlException ex) when (_uniqueKeyViolations.Contains(ex.Number))
        {
            // Rolling back first releases the failed transaction's locks before a second
            // connection updates the same row.
            await transaction.RollbackAsync().ConfigureAwait(false);
            _logger.LogInformation("[SaveMessageRecordingMetadataAsync] Caught expected Sql Server unique-key exception. Some other host most likely inserted the row first.");

            // The retry uses a fresh connection and no transaction, and only updates by
            // RecordingId; the mark-for-deletion rename is not repeated here, and a failure of
            // this update propagates to the caller.
            await using SqlConnection retryConnection = await OpenConnectionAsync().ConfigureAwait(false);
            await retryConnection.ExecuteAsync(new CommandDefinition(_updateMetadataSql, values,
                commandTimeout: _sqlCommandTimeoutInSeconds)).ConfigureAwait(false);
        }
    }
}
