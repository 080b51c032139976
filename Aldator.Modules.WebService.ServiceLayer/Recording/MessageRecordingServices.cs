/*
 * Manages a deployment's message recordings in three places: rows in the database, connectors and
 * control objects in the deployment's data grid, and recordings held by a persistence provider.
 * MessageRecordingService owns the database rows and drives the grid. It starts recordings through
 * IMessageRecordingConnectorService, stops them, and sends persist and stage commands to the
 * recording player through RunPlayerCommandAsync. PersistedMessageRecordingService asks the player
 * to list or delete what a provider holds, then reads the answers from a grid cache.
 * StageAllMessageRecordings takes that persisted service as an argument, because it stages
 * whatever the provider lists. In MessageRecordingService, grid-unavailable exceptions pass on
 * unwrapped and other grid failures become ApplicationException.
 */
using System.Data;
using Aldator.Client;
using Aldator.Client.QuerySupport;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Microsoft.Extensions.Logging;
using RecordingEntity = Aldator.Modules.WebService.DataLayer.EfClasses.MessageRecording;

namespace Aldator.Modules.WebService.ServiceLayer.Recording
{
    /// <summary>
    /// The implementation rejects a second recording with the same id in one deployment.
    /// </summary>
    public interface IMessageRecordingService
    {
        Task AddNewMessageRecording(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording);
        /// <summary>
        /// Saves the row without touching the grid, so no connector is started.
        /// </summary>
        Task AddNewMessageRecordingEntityOnly(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording);
        Task UpdateMessageRecording(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording);
        Task DeleteMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId);
        Task DeleteAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey);
        Task<MessageRecordingDetails> GetMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId);
        Task<IEnumerable<MessageRecordingDetails>> GetAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey);
        Task StopMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId, string reason);
        /// <summary>
        /// Only Persist and Stage are handled for a single recording; PersistAll and StageAll have
        /// their own methods.
        /// </summary>
        Task ProcessMessageRecordingAction(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName, string recordingId, MessageRecordingAction action);
        Task PersistAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName);
        /// <summary>
        /// Stages whatever the persistence provider holds, as listed by the given persisted
        /// service.
        /// </summary>
        Task StageAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName, IPersistedMessageRecordingService persisted);
        Task<MessageRecordingOperationStatus> GetMessageRecordingOperationStatus(string userId, ExternalDeploymentKey deploymentKey, string recordingId);
    }

    public interface IPersistedMessageRecordingService
    {
        /// <summary>
        /// When refresh is false, returns what the player last published in the grid without asking
        /// for a new listing.
        /// </summary>
        Task<IEnumerable<MessageRecordingDetails>> GetAllMessageRecordingsFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, bool refresh);
        Task<MessageRecordingDetails?> GetMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, string recordingId);
        Task DeleteMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, string recordingId);
        Task DeleteAllMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName);
    }

    public interface IMessageRecordingConnectorService
    {
        /// <summary>
        /// Stores the duration that the next StartMessageRecording uses in place of the control's
        /// own.
        /// </summary>
        Task Initialize(string aldatorConnectionString, int durationSecs);
        Task StartMessageRecording(DataLayer.EfClasses.Deployment deployment, MessageRecordingStateControl control);
    }

    /// <summary>
    /// Starts a recording in a deployment's grid through the message recording client (Aldator.MessageRecording.Client): the
    /// recording connector's worker records the modules' incoming messages for the given time.
    /// </summary>
    public class MessageRecordingConnectorService : IMessageRecordingConnectorService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Zero until Initialize sets it; while it is zero or negative, the control's
        /// RecordingDurationSeconds is used.
        /// </summary>
        private int _durationSecs;

        public MessageRecordingConnectorService(ILogger<MessageRecordingConnectorService> logger) { _logger = logger; }

        public Task Initialize(string aldatorConnectionString, int durationSecs)
        {
            _durationSecs = durationSecs;
            return Task.CompletedTask;
        }

        public async Task StartMessageRecording(DataLayer.EfClasses.Deployment deployment, MessageRecordingStateControl control)
        {
            var conn = DeploymentGrid.Connect(deployment);
            // Example: after Initialize(..., 60), the connector records for 60 seconds whatever
            // the control says; without Initialize, a control with 30 gives 30.
            int duration = _durationSecs > 0 ? _durationSecs : control.RecordingDurationSeconds;
            // Passes the recording's id, name, start time in Unix seconds, duration as a TimeSpan
            // and size limit to the client, and asks for the connector to start enabled.
            await ServiceManager.StartMessageRecordingConnector(control.Id, control.Id, control.Name, control.StartTime,
                TimeSpan.FromSeconds(duration), control.MaxRecordingSize, conn, InitialConnectorState.Enabled, _logger);
            // Stores the control object under the recording id once the connector start has
            // returned. GetMessageRecordingOperationStatus and DeleteMessageRecording look it up
            // by the same id.
            await ServiceManager.AddOrUpdateMsgRecControlObject(conn, control, control.Id);
        }
    }

    /// <summary>
    /// The deployment's recordings: kept in the database, started and stopped through the recording
    /// connector, persisted to and staged back from a persistence provider by the message recording
    /// player (Aldator.MessageRecording.Player), whose progress the grid's control object of the recording reports.
    /// </summary>
    public class MessageRecordingService : IMessageRecordingService
    {
        private readonly DataContext _context;
        /// <summary>
        /// The connector keeps duration state set by Initialize, so AddNewMessageRecording
        /// initializes it again before each start.
        /// </summary>
        private readonly IMessageRecordingConnectorService _connector;
        private readonly ILogger _logger;

        public MessageRecordingService(DataContext context, IMessageRecordingConnectorService connector, ILogger<MessageRecordingService> logger)
        {
            _context = context;
            _connector = connector;
            _logger = logger;
        }

        /// <summary>
        /// Order matters: the row is saved first, so a start failure can still be recorded on it as
        /// Error. An id clash throws DuplicateNameException before anything reaches the grid.
        /// </summary>
        public async Task AddNewMessageRecording(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording)
        {
            // Zero or negative durations are refused before any row is written.
            if (recording.Duration <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(recording.Duration), "A message recording needs a duration of at least one second.");
            }
            var entity = await AddEntityAsync(userId, deploymentKey, recording);
            // Looked up again because the connector needs the Deployment object for its grid
            // connection, and AddEntityAsync returns only the entity.
            var deployment = _context.GetDeployment(userId, deploymentKey);
            try
            {
                // Gives the connector this recording's duration, so the start below records for
                // recording.Duration seconds.
                await _connector.Initialize(deployment.AldatorConnectionString!, recording.Duration);
                // StartTime goes to the grid as Unix seconds; the user id and the external ids
                // travel with the control object.
                await _connector.StartMessageRecording(deployment, new MessageRecordingStateControl
                {
                    Operation = MessagePlayerCommand.ActivateRecording,
                    Id = recording.Id,
                    Name = recording.Name,
                    Status = MessageRecordingStatus.Recording,
                    StartTime = recording.StartTime.ToUnixTimeSeconds(),
                    RecordingDurationSeconds = recording.Duration,
                    MaxRecordingSize = recording.MaxRecordingSize,
                    UserName = userId,
                    ExtOrgId = deploymentKey.ExtOrgId,
                    ExtDeploymentId = deploymentKey.ExtDeploymentId
                });
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // Reached for any failure except grid unavailability. The saved row is marked
                // Error and the original exception is kept as the inner one. When the grid cannot
                // be reached, the exception passes on untouched and the row keeps the status it
                // was saved with.
                entity.Status = (int)MessageRecordingStatus.Error;
                await _context.SaveChangesAsync();
                throw new ApplicationException(ex.Message, ex);
            }
        }

        public async Task AddNewMessageRecordingEntityOnly(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording) =>
            await AddEntityAsync(userId, deploymentKey, recording);

        /// <summary>
        /// Duplicates are checked per deployment, so the same recording id in another deployment is
        /// allowed.
        /// </summary>
        private async Task<RecordingEntity> AddEntityAsync(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            if (_context.MessageRecordings.Any(r => r.DeploymentId == deployment.DeploymentId && r.RecordingId == recording.Id))
            {
                throw new DuplicateNameException($"A message recording with the id {recording.Id} already exists.");
            }
            // A StopTime or ExportTime equal to DateTimeOffset.MinValue is stored as null, and the
            // enums are stored as their integer values.
            var entity = new RecordingEntity
            {
                DeploymentId = deployment.DeploymentId,
                RecordingId = recording.Id,
                Name = recording.Name,
                StartTime = recording.StartTime,
                StopTime = NullIfMin(recording.StopTime),
                ExportTime = NullIfMin(recording.ExportTime),
                Duration = recording.Duration,
                TimeUnit = (int)recording.TimeUnit,
                MaxRecordingSize = recording.MaxRecordingSize,
                PersistenceProviderData = recording.PersistenceProvider,
                Status = (int)recording.Status
            };
            _context.MessageRecordings.Add(entity);
            // Saved at once, so AddNewMessageRecording can later change the same tracked entity to
            // Error and save again.
            await _context.SaveChangesAsync();
            return entity;
        }

        /// <summary>
        /// Only name, start time, stop time and status change; duration, unit, size limit and
        /// provider keep their first saved values.
        /// </summary>
        public async Task UpdateMessageRecording(string userId, ExternalDeploymentKey deploymentKey, MessageRecordingMetadata recording)
        {
            // An unknown id throws KeyNotFoundException before anything is changed.
            var entity = Find(userId, deploymentKey, recording.Id);
            entity.Name = recording.Name;
            entity.StartTime = recording.StartTime;
            entity.StopTime = NullIfMin(recording.StopTime);
            entity.Status = (int)recording.Status;
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Stops a running connector first, then removes the grid control object, then the row. Any
        /// exception while stopping ends the delete with the row and control object still in place.
        /// </summary>
        public async Task DeleteMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId)
        {
            var entity = Find(userId, deploymentKey, recordingId);
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            // Only a row whose stored status is Recording gets a stop call; rows with other
            // statuses go straight to cleanup.
            if (entity.Status == (int)MessageRecordingStatus.Recording)
            {
                await StopAsync(conn, entity);
            }
            // Runs whatever the row's status is.
            await ServiceManager.RemoveMsgRecControlObject(conn, recordingId);
            _context.MessageRecordings.Remove(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey)
        {
            // ToList reads all ids before the loop, so the deletes do not run while the query is
            // still being enumerated. Each delete saves on its own, so a failure part way through
            // leaves the earlier deletions done.
            foreach (string id in RecordingsOf(userId, deploymentKey).Select(r => r.RecordingId).ToList())
            {
                await DeleteMessageRecording(userId, deploymentKey, id);
            }
        }

        /// <summary>
        /// Find throws KeyNotFoundException for an unknown id, and that exception surfaces from
        /// this call directly rather than inside a faulted task.
        /// </summary>
        public Task<MessageRecordingDetails> GetMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId) =>
            Task.FromResult(ToDetails(Find(userId, deploymentKey, recordingId)));

        /// <summary>
        /// After AsEnumerable, sorting by start time (oldest first) and mapping run in memory;
        /// ToList finishes the query before the task is returned.
        /// </summary>
        public Task<IEnumerable<MessageRecordingDetails>> GetAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey) =>
            Task.FromResult<IEnumerable<MessageRecordingDetails>>(RecordingsOf(userId, deploymentKey).AsEnumerable().OrderBy(r => r.StartTime).Select(ToDetails).ToList());

        public async Task StopMessageRecording(string userId, ExternalDeploymentKey deploymentKey, string recordingId, string reason)
        {
            var entity = Find(userId, deploymentKey, recordingId);
            // StopAsync only changes the tracked entity; the save below writes the Stopped status
            // and the stop time.
            await StopAsync(DeploymentGrid.Connect(_context, userId, deploymentKey), entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// The row is marked Stopped with the current UTC time only after the connector stop
        /// returned; on failure it keeps its old status. Saving is left to the caller.
        /// </summary>
        private async Task StopAsync(GridConnection conn, RecordingEntity entity)
        {
            try
            {
                // The recording id is passed twice, matching the two id arguments given when the
                // connector was started from the control's Id.
                await ServiceManager.StopMessageRecordingConnector(entity.RecordingId, conn, entity.RecordingId, _logger);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                throw new ApplicationException(ex.Message, ex);
            }
            entity.Status = (int)MessageRecordingStatus.Stopped;
            entity.StopTime = DateTimeOffset.UtcNow;
        }

        public async Task ProcessMessageRecordingAction(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName, string recordingId, MessageRecordingAction action)
        {
            // Find runs first, so an unknown id throws KeyNotFoundException before any command is
            // sent.
            var entity = Find(userId, deploymentKey, recordingId);
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            switch (action)
            {
                case MessageRecordingAction.Persist:
                    // The row records the provider and export time only after the player command
                    // returned without throwing.
                    await RunPlayerCommandAsync(conn, MessagePlayerCommand.PersistMessages, recordingId, persistenceProviderName);
                    entity.PersistenceProviderData = persistenceProviderName;
                    entity.ExportTime = DateTimeOffset.UtcNow;
                    break;
                case MessageRecordingAction.Stage:
                    // Staging leaves the row unchanged, so the save below has nothing of this row
                    // to write.
                    await RunPlayerCommandAsync(conn, MessagePlayerCommand.StageMessages, recordingId, persistenceProviderName);
                    break;
                default:
                    // PersistAll, StageAll and any other value land here.
                    throw new ApplicationException($"{action} applies to all recordings, not to one.");
            }
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// One player command covers every recording of the deployment, with the ids joined by
        /// commas. Example: ids a, b and c are sent as "a,b,c". The rows get their provider and
        /// export time only after the command succeeded.
        /// </summary>
        public async Task PersistAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName)
        {
            var entities = RecordingsOf(userId, deploymentKey).ToList();
            // With no rows, no command is sent and nothing is saved.
            if (entities.Count == 0) return;
            await RunPlayerCommandAsync(DeploymentGrid.Connect(_context, userId, deploymentKey), MessagePlayerCommand.PersistMultipleRecordings,
                string.Join(",", entities.Select(e => e.RecordingId)), persistenceProviderName);
            foreach (var entity in entities)
            {
                entity.PersistenceProviderData = persistenceProviderName;
                entity.ExportTime = DateTimeOffset.UtcNow;
            }
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// The ids come from what the provider holds, not from the database, so recordings with no
        /// row here are staged as well. Passing refresh as true makes the player list the provider
        /// again before the ids are read.
        /// </summary>
        public async Task StageAllMessageRecordings(string userId, ExternalDeploymentKey deploymentKey, string persistenceProviderName, IPersistedMessageRecordingService persisted)
        {
            var ids = (await persisted.GetAllMessageRecordingsFromPersistenceStorage(userId, deploymentKey, this, persistenceProviderName, true)).Select(r => r.Id).ToList();
            // With nothing persisted, no command is sent.
            if (ids.Count == 0) return;
            await RunPlayerCommandAsync(DeploymentGrid.Connect(_context, userId, deploymentKey), MessagePlayerCommand.StageMultipleRecordings,
                string.Join(",", ids), persistenceProviderName);
        }

        public Task<MessageRecordingOperationStatus> GetMessageRecordingOperationStatus(string userId, ExternalDeploymentKey deploymentKey, string recordingId)
        {
            // An unknown id throws through Find even when the grid holds a control object for it.
            var entity = Find(userId, deploymentKey, recordingId);
            var control = ServiceManager.GetMsgRecControlObject(DeploymentGrid.Connect(_context, userId, deploymentKey), recordingId);
            // Without a control object in the grid, only the row's status is reported, and
            // Operation, message and progress keep their defaults. With a control object, every
            // field after the id comes from the grid.
            return Task.FromResult(control == null
                ? new MessageRecordingOperationStatus { Id = recordingId, Status = (MessageRecordingStatus)entity.Status }
                : new MessageRecordingOperationStatus
                {
                    Id = recordingId,
                    Status = control.Status,
                    Operation = control.Operation,
                    StatusMessage = control.StatusMessage,
                    HostLevelProgress = control.HostLevelProgress
                });
        }

        /// <summary>
        /// Makes sure the player runs in the grid (Aldator.MessageRecording.Client starts it when it does not) and sends it the
        /// command once through Aldator.MessageRecording.Client, which throws with what the hosts report when one failed.
        /// </summary>
        internal static async Task RunPlayerCommandAsync(GridConnection conn, MessagePlayerCommand command, string recordingIds, string parameter)
        {
            // recordingIds holds one id, or several joined by commas as
            // PersistAllMessageRecordings and StageAllMessageRecordings send them.
            try
            {
                await ServiceManager.StartMessageRecordingPlayerAndProcessCommand(recordingIds, command, parameter, conn);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // Wraps every failure except grid unavailability, keeping the original as the
                // inner exception.
                throw new ApplicationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// SingleOrDefault throws InvalidOperationException if two rows in one deployment share the
        /// id, a case AddEntityAsync refuses to create.
        /// </summary>
        private RecordingEntity Find(string userId, ExternalDeploymentKey deploymentKey, string recordingId) =>
            RecordingsOf(userId, deploymentKey).SingleOrDefault(r => r.RecordingId == recordingId)
            ?? throw new KeyNotFoundException($"No message recording with the id {recordingId} exists.");

        /// <summary>
        /// The deployment lookup runs at once, while the returned query runs again each time it is
        /// enumerated.
        /// </summary>
        private IQueryable<RecordingEntity> RecordingsOf(string userId, ExternalDeploymentKey deploymentKey)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            // The id is captured in a local, so the deployment lookup stays out of the query
            // expression.
            return _context.MessageRecordings.Where(r => r.DeploymentId == deploymentId);
        }

        /// <summary>
        /// Example: MinValue becomes null, while null and any other time pass through unchanged.
        /// </summary>
        private static DateTimeOffset? NullIfMin(DateTimeOffset? time) => time == DateTimeOffset.MinValue ? null : time;

        /// <summary>
        /// A null name becomes empty, and the integer columns are cast back to their enums.
        /// </summary>
        internal static MessageRecordingDetails ToDetails(RecordingEntity e) => new()
        {
            Id = e.RecordingId,
            Name = e.Name ?? string.Empty,
            StartTime = e.StartTime,
            StopTime = e.StopTime,
            ExportTime = e.ExportTime,
            Status = (MessageRecordingStatus)e.Status,
            Duration = e.Duration,
            TimeUnit = (TimeIntervalUnit)e.TimeUnit,
            MaxRecordingSize = e.MaxRecordingSize,
            PersistenceProvider = e.PersistenceProviderData
        };
    }

    /// <summary>
    /// The recordings kept by a persistence provider, listed and deleted by the message recording
    /// player (Aldator.MessageRecording.Player) through its persisted-recordings object, which publishes what it found in the
    /// grid for the service to read.
    /// </summary>
    public class PersistedMessageRecordingService : IPersistedMessageRecordingService
    {
        /// <summary>
        /// Grid cache that holds what a persistence provider contains, keyed by recording id and
        /// stored as camel-case JSON.
        /// </summary>
        private const string PersistedRecordingsCacheName = "__aldator_persisted_msg_recordings";
        private readonly DataContext _context;

        public PersistedMessageRecordingService(DataContext context) { _context = context; }

        public async Task<IEnumerable<MessageRecordingDetails>> GetAllMessageRecordingsFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, bool refresh)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            // Without a refresh, the cache may still hold what an earlier listing found.
            if (refresh)
            {
                await InvokeAsync(conn, MessagePlayerCommand.GetAllPersistedMessageRecordings, string.Empty, persistenceProviderName);
            }
            var cache = Published(conn);
            var list = new List<MessageRecordingDetails>();
            // Keys are collected first and each entry is then read on its own. A key whose entry
            // is gone by the time it is read is skipped, because only Retrieved reads are added.
            foreach (var key in cache.QueryObjects().SelectKeys(cache).ToList())
            {
                var read = await cache.ReadAsync(key);
                if (read.Result == ServerResult.Retrieved) list.Add(ToDetails(read.Value));
            }
            // Sorted by start time, oldest first, as GetAllMessageRecordings sorts.
            return list.OrderBy(r => r.StartTime).ToList();
        }

        public async Task<MessageRecordingDetails?> GetMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, string recordingId)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            // Asks the player to fetch this recording first, then reads the entry it published;
            // the method returns null when no entry is found.
            await InvokeAsync(conn, MessagePlayerCommand.GetPersistedMessageRecording, recordingId, persistenceProviderName);
            var read = await Published(conn).ReadAsync(recordingId);
            return read.Result == ServerResult.Retrieved ? ToDetails(read.Value) : null;
        }

        public async Task DeleteMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName, string recordingId)
        {
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            await InvokeAsync(conn, MessagePlayerCommand.DeletePersistedMessageRecording, recordingId, persistenceProviderName);
            // Removes the published entry as well, so a later read without a refresh does not list
            // the deleted recording.
            await Published(conn).RemoveAsync(recordingId);
        }

        /// <summary>
        /// Sends only the player command; unlike the single delete, this method does not clear the
        /// published cache.
        /// </summary>
        public async Task DeleteAllMessageRecordingFromPersistenceStorage(string userId, ExternalDeploymentKey deploymentKey,
            IMessageRecordingService recordings, string persistenceProviderName) =>
            await InvokeAsync(DeploymentGrid.Connect(_context, userId, deploymentKey), MessagePlayerCommand.DeleteAllPersistedMessageRecordings, string.Empty, persistenceProviderName);

        /// <summary>
        /// Built on every call with camel-case JSON serialization; reading and removing go through
        /// the same settings.
        /// </summary>
        private static Cache<string, MessageRecordingMetadata> Published(GridConnection conn) =>
            new CacheBuilder<string, MessageRecordingMetadata>(PersistedRecordingsCacheName, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingMetadata>)
                .Build();

        /// <summary>Makes sure the player runs and calls its persisted-recordings object (Aldator.MessageRecording.Client sends the call); throws with the player's message when it failed.</summary>
        private static async Task InvokeAsync(GridConnection conn, MessagePlayerCommand command, string recordingId, string persistenceProviderName)
        {
            try
            {
                // The recording id is empty for the list-all and delete-all commands, and the
                // provider name goes as the command's parameter.
                await ServiceManager.StartMessageRecordingPlayerAndProcessCommand(recordingId, command, persistenceProviderName, conn);
            }
            catch (Exception e) when (e.GetType() == typeof(Exception))
            {
                // Only exceptions of exactly type System.Exception reach this line; subclasses,
                // including grid-unavailable errors, pass on unchanged.
                throw new ApplicationException(e.Message, e);
            }
        }

        /// <summary>
        /// Field-by-field copy in which the status and time unit enums carry over as they are.
        /// </summary>
        private static MessageRecordingDetails ToDetails(MessageRecordingMetadata m) => new()
        {
            Id = m.Id,
            Name = m.Name,
            StartTime = m.StartTime,
            StopTime = m.StopTime,
            ExportTime = m.ExportTime,
            Status = m.Status,
            Duration = m.Duration,
            TimeUnit = m.TimeUnit,
            MaxRecordingSize = m.MaxRecordingSize,
            PersistenceProvider = m.PersistenceProvider
        };
    }
}
