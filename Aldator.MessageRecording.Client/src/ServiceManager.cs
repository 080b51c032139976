/*
 * Drives a recording worker and a playback worker on the grid, and keeps their bookkeeping objects
 * in grid caches. On the recording side, the per-type connector state object is first changed
 * under an exclusive lock. The worker group is then started or sent a command, and each host's
 * reply is checked. The latest host completion time is then written into a per-recording control
 * object. On the player side, one shared worker group is created if missing, 1024 partition
 * objects can be seeded, and each command is routed either to that group or to a single-object
 * invoke. All entry points share one static logger, which is replaced whenever a caller passes a
 * real one.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Newtonsoft.Json.Linq;

using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.Querying.Builders;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Client.KeyEncoding;

namespace Aldator.MessageRecording.Client
{
    /// <summary>
    /// Every member is static, so the only state shared between calls is the logger field and the
    /// objects held in the grid itself.
    /// </summary>
    public class ServiceManager
    {

        /// <summary>
        /// Converted with TimeSpan.FromSeconds for every InvokeOnce here, so each recording signal
        /// and each player command waits at most two minutes.
        /// </summary>
        private const int INVOKE_ONCE_TIMEOUT = 120; // seconds

        /// <summary>
        /// Shared by every method and every caller. It starts as NullLogger, so nothing is written
        /// until an entry point receives a real logger. It then stays that logger for all later
        /// calls, including those that pass none.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger _logger = NullLogger.Instance;

        /// <summary>
        /// Name text of the MessageRecording connection type; it feeds both the worker group name
        /// and the state object key, so changing it moves both.
        /// </summary>
        private static string CONNECTOR_TYPE = ConnectionType.MessageRecording.ToString();

        /// <summary>
        /// Program and folder that StartPreinstalledIG launches for the recording worker group.
        /// </summary>
        private const string IG_MSG_REC_WORKER_EXE_NAME = "Aldator.MessageRecording.IgWorker.exe";
        private const string IG_MSG_REC_WORKER_DIR = "Aldator.MessageRecordingConnector";

        /// <summary>
        /// Program and folder that StartPreinstalledIG launches for the shared player group.
        /// </summary>
        private const string IG_MSG_PLAYER_WORKER_EXE_NAME = "Aldator.MessageRecording.Player.exe";
        private const string IG_MSG_PLAYER_WORKER_DIR = "Aldator.MessageRecordingPlayer";

        /// <summary>
        /// Operation name passed to InvokeOnce when signalling a recording command; EditorBrowsable
        /// Never hides it from IntelliSense without changing its accessibility.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly static string ConnectorStateChangedOperationId = "Message Recording Connector State Changed";

        /// <summary>
        /// Operation name used by InvokeMessageRecordingPlayerCommand for every player command sent
        /// to the worker group.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly static string MessagePlayerCommandInvokeOnceHandler = "Message Player Command Handler";

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly static string MessagePlayerRecordingMetadataEndpoint = "Message Player Recording Metadata";

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly static string MessagePlayerAdvancedCommandInvokeOnceHandler = "Message Player Advanced Command Handler";

        /// <summary>
        /// Starts up the Message Recording Connector
        /// </summary>
        /// <param name="connectorId">The connector ID</param>
        /// <param name="recordingId">The recording ID</param>
        /// <param name="recordingName">The recording Name</param>
        /// <param name="startTimeInUnixTimeSeconds">The start time in Unix time (seconds)</param>
        /// <param name="recordingDuration">The recording duration</param>
        /// <param name="maxMsgRecSize">The max size in KB for the message recording store</param>
        /// <param name="aldatorGridConnection">The AldaTor service grid connection object</param>
        /// <param name="initialState">The initial state</param>
        /// <param name="logger">The logger</param>
        /// <returns></returns>
        public static async Task StartMessageRecordingConnector(string connectorId, string recordingId, string recordingName,
            long startTimeInUnixTimeSeconds, System.TimeSpan recordingDuration, int maxMsgRecSize, GridConnection aldatorGridConnection,
            InitialConnectorState initialState, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            var recordingNameDecoded = HttpUtility.UrlDecode(recordingName);

            // Whitespace is stripped to build the worker group name and the state object's id; the
            // raw connectorId is still what goes into the error text.
            var connectorIdChecked = Helper.RemoveWhitespaces(connectorId);
            // Stop, Enable and Disable rebuild this same name, so they reach this group only when
            // given the same connector id after whitespace removal.
            string sourceIGNamespace = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);

            // Replaces the shared static logger. Skipping NullLogger keeps an earlier real logger
            // from being overwritten by a no-op one.
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            // Configuration handed to the worker as startup bytes; StartTime stays in Unix seconds
            // and MaxRecordingSize in kilobytes, as received.
            var igParameters = new MessageRecorderConfigurationParameter()
            {
                RecordingId = recordingId,
                Name = recordingNameDecoded,
                StartTime = startTimeInUnixTimeSeconds,
                RecordingDuration = recordingDuration,
                SourceNamespace = sourceIGNamespace,
                MaxRecordingSize = maxMsgRecSize
            };

            // Serialized as camelCase JSON into memory; the resulting byte array is what
            // StartPreinstalledIG passes to the worker.
            var memStream = new System.IO.MemoryStream();
            CamelCaseJsonSerialization.Serialize(igParameters, memStream);
            var igParamBytes = memStream.ToArray();

            try
            {
                // Start is the default, and only InitialConnectorState.Suspended switches it, so
                // any other value starts the connector active.
                ConnectorControlCommand enumSyncCommand = ConnectorControlCommand.Start;
                if (initialState == InitialConnectorState.Suspended)
                {
                    enumSyncCommand = ConnectorControlCommand.Suspend;
                }

                // The state object is written before the worker starts. Its key is built from the
                // connector type alone, so every connector of this type shares one state object.
                // Duration is truncated to whole seconds, so 90.7 s becomes 90.
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, enumSyncCommand, aldatorGridConnection,
                    (int)recordingDuration.TotalSeconds, maxMsgRecSize);

                // No command-line arguments are passed; the configuration travels only in
                // igParamBytes.
                string igCmdLineParams = "";
                InvocationGridManager.StartPreinstalledIG(aldatorGridConnection, sourceIGNamespace,
                    IG_MSG_REC_WORKER_EXE_NAME, igCmdLineParams, IG_MSG_REC_WORKER_DIR, igParamBytes);

                // LOAD_CONFIG is signalled after the start call returns. It throws if any host
                // reports failure or no host replies, and lands in the catch below with the state
                // object already changed.
                SignalRecConnectorIgOfStateChange(connectorIdChecked, aldatorGridConnection, MessageRecordingCommand.LOAD_CONFIG);

                // Created only when absent, so a restart with the same recording id leaves the
                // existing object unchanged, including its status and stop time.
                if (GetMsgRecControlObject(aldatorGridConnection, recordingId) == null)
                {
                    var objParam = new MessageRecordingStateControl() { Id = recordingId, StartTime = startTimeInUnixTimeSeconds, Name = recordingNameDecoded,
                        RecordingDurationSeconds = (int)recordingDuration.TotalSeconds, Status = MessageRecordingStatus.Enabled };
                    await AddOrUpdateMsgRecControlObject(aldatorGridConnection, objParam, recordingId);
                }

                // A second control object under the fixed key DT_msg_recording.
                // AddOrUpdateMsgRecControlObject stores it in the control namespace with a timeout
                // equal to the recording duration. It carries the same id and fields as the
                // per-recording object.
                if (GetMsgRecControlObject(aldatorGridConnection, "DT_msg_recording") == null)
                {
                    var objParam = new MessageRecordingStateControl()
                    {
                        Id = recordingId,
                        StartTime = startTimeInUnixTimeSeconds,
                        Name = recordingNameDecoded,
                        RecordingDurationSeconds = (int)recordingDuration.TotalSeconds,
                        Status = MessageRecordingStatus.Enabled
                    };
                    await AddOrUpdateMsgRecControlObject(aldatorGridConnection, objParam, "DT_msg_recording");
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown with the connector id in the text; the
                // original exception stays as InnerException.
                var strLog = $"Unexpected error while starting up the Message Recording Connector '{connectorId}' ({ex.Message}).";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Stops the Message Recording Connector
        /// </summary>
        /// <param name="connectorId">The connector ID</param>
        /// <param name="conn">The AldaTor service grid connection object</param>
        /// <param name="recordingId">The recording ID</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static async Task StopMessageRecordingConnector(string connectorId, GridConnection conn, string recordingId, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            // The cleaned id yields the same worker group name that StartMessageRecordingConnector
            // created.
            var connectorIdChecked = Helper.RemoveWhitespaces(connectorId);

            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            try
            {
                string sourceIGNamespace = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);

                // If the IG doesn't exist, there is nothing to stop
                try
                {
                    // Existence probe: RetrieveInvocationGridObject throws ObjectNotFoundException
                    // when the group is absent, and the method then returns without touching the
                    // state or control objects. Any other exception reaches the outer catch.
                    var igId = InvocationGridExtensions.ToInvocationGridId(sourceIGNamespace);
                    InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
                }
                catch (Aldator.Client.ObjectNotFoundException)
                {
                    return;
                }

                // STOP is signalled before the group is stopped, while the hosts can still answer.
                // The returned value is the latest completion time any host reported.
                var causingCommandTime = SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.STOP);
                InvocationGridManager.StopIG(conn, sourceIGNamespace);

                // Removes the shared per-type state object.
                RemoveConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), conn);

                // The per-recording object goes back to Scheduled and records the stop time in
                // Unix seconds, while the DT_msg_recording object is deleted outright.
                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Scheduled, causingCommandTime, recordingId);
                await RemoveMsgRecControlObject(conn, "DT_msg_recording");
            }
            catch (Exception ex)
            {
                var strLog = $"Exception occurred while stopping the Message Recording Connector '{connectorId}' ({ex.Message}).";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Enables the Message Recording Connector - this invokes a command to the worker
        /// </summary>
        /// <param name="conn">The AldaTor service grid connection object</param>
        /// <param name="connectorId">The connector ID</param>
        /// <param name="recordingId">The recording ID</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static async Task EnableMessageRecordingConnector(GridConnection conn, string connectorId, string recordingId, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            // The cleaned id is also what gets written as the state object's Id here.
            var connectorIdChecked = Helper.RemoveWhitespaces(connectorId);

            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            try
            {
                // Resume is applied to the state object; passing null duration and size keeps the
                // stored values.
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, ConnectorControlCommand.Resume, conn, null, null);
                // The completion time is discarded here. The status update below passes
                // DateTimeOffset.MinValue, which SetStatusForMsgRecControlObject treats as leaving
                // StopTime alone.
                SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.ENABLE);
                
                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Enabled, DateTimeOffset.MinValue, recordingId);
            }
            catch (Exception ex)
            {
                var strLog = $"Exception occurred while enabling the Message Recording Connector '{connectorId}' ({ex.Message}).";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Disables the Message Recording Connector - this invokes a command to the worker
        /// </summary>
        /// <param name="connectorId">The connector ID</param>
        /// <param name="conn">The AldaTor service grid connection object</param>
        /// <param name="recordingId">The recording ID</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static async Task DisableMessageRecordingConnector(string connectorId, GridConnection conn, string recordingId, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            var connectorIdChecked = Helper.RemoveWhitespaces(connectorId);

            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            try
            {
                // Suspend is the counterpart of Enable's Resume; duration and size are again kept
                // by passing null.
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, ConnectorControlCommand.Suspend, conn, null, null);
                // The latest host completion time for DISABLE becomes the control object's
                // StopTime.
                var causingCommandTime = SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.DISABLE);

                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Disabled, causingCommandTime, recordingId);
            }
            catch (Exception ex)
            {
                var strLog = $"Exception occurred while disabling the Message Recording Connector '{connectorId}' ({ex.Message}).";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Sends a recording command to every host of the connector's worker group and returns the
        /// latest completion timestamp they report. The command travels as the 4-byte BitConverter
        /// form of its enum value, in the machine's byte order. A host failure, an empty host list
        /// or a null result all throw, so a returned value means every replying host succeeded.
        /// </summary>
        internal static DateTimeOffset SignalRecConnectorIgOfStateChange(string connectorIdChecked, GridConnection conn, MessageRecordingCommand command)
        {
            string igName = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);

            // Synchronous call that waits up to INVOKE_ONCE_TIMEOUT for all hosts to run the
            // handler.
            var resp = conn.InvokeOnce(igName, ConnectorStateChangedOperationId, BitConverter.GetBytes((int)command), TimeSpan.FromSeconds(INVOKE_ONCE_TIMEOUT));

            var strLog = string.Empty;
            DateTimeOffset causingCommandTimestamp = DateTimeOffset.MinValue;

            switch (resp.Result)
            {
                // The error bytes are decoded as UTF-8 text, logged and thrown. Without error
                // bytes, a generic message is thrown and nothing is logged here.
                case ServerResult.UnhandledExceptionInCallback:

                    if (resp.ErrorData != null)
                    {
                        strLog = Encoding.UTF8.GetString(resp.ErrorData);
                        _logger.LogError(strLog);
                    }
                    else
                    {
                        strLog = "Unhandled exception during the message player command invocation.";
                    }
                    throw new Exception(strLog);

                case ServerResult.InvokeCompleted:

                    if (resp.ResultObject == null)
                    {
                        throw new Exception($"The {command} operation unexpectedly returned a null result.");
                    }
                    else
                    {
                        // ResultObject holds a camelCase JSON list with one entry per host that
                        // ran the handler.
                        var evalHostList = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new System.IO.MemoryStream(resp.ResultObject));

                        // Failure texts are appended in list order, so two failing hosts give
                        // 'Host A - x. Host B - y. '.
                        var errors = evalHostList.Where(r => r.Result == false);
                        foreach (var item in errors)
                        {
                            strLog += $"Host {item.HostIP} - {item.ResultMessage}. ";
                        }

                        // An empty list means no host ran the command. This assignment replaces
                        // the text built above, which is always empty when the list is empty.
                        if (evalHostList.Count == 0)
                        {
                            strLog = $"No hosts processed the {command} command.";
                        }

                        if (!string.IsNullOrEmpty(strLog))
                        {
                            _logger.LogError(strLog);
                            throw new Exception(strLog);
                        }

                        // Use the latest time    
                        foreach (var item in evalHostList)
                        {
                            // Starts from DateTimeOffset.MinValue and keeps the maximum, so hosts
                            // reporting 10:00:01 and 10:00:03 give 10:00:03. If every host reports
                            // MinValue, MinValue is returned and callers then leave StopTime
                            // unchanged.
                            if (item.CompletionTimestamp > causingCommandTimestamp)
                            {
                                _logger.LogInformation("item.CompletionTimestamp: " + item.CompletionTimestamp.ToString());
                                causingCommandTimestamp = item.CompletionTimestamp;
                            }
                        }

                        _logger.LogInformation($"The {command} operation completed successfully, the completion time: {causingCommandTimestamp.ToString()}");
                    }

                    break;
                default:
                    throw new NotSupportedException($"Unexpected invoke response: {resp.Result}");
            }

            return causingCommandTimestamp;
        }

        /// <summary>
        /// Gets the Message Recording Connector object
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static MessageRecordingConnectorMetadata GetMessageRecordingConnectorObject(GridConnection conn)
        {
            // Reads the shared per-type state object from the connector metadata namespace and
            // returns null when it doesn't exist. A new cache handle is built on every call, using
            // the same camelCase JSON serialization that UpdateConnectorStateObject writes with.
            var cache = new CacheBuilder<string, MessageRecordingConnectorMetadata>(
                            ConnectorConstants.ConnectorMetadataNamespace, conn)
                                .SetSerialization(
                                    CamelCaseJsonSerialization.Serialize<MessageRecordingConnectorMetadata>,
                                    CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>)
                                .Build();
            if (cache != null)
            {
                var resp = cache.Read(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE));

                switch (resp.Result)
                {
                    case ServerResult.Retrieved:
                    // AlreadyHeldRead is accepted as a successful read.
                    case ServerResult.NotModified:
                        return resp.Value;

                    // A missing object falls through to return null instead of throwing.
                    case ServerResult.NotFound:
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording connector's state object: {resp.Result}.");
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the Message Recording Connector object
        /// </summary>
        /// <param name="objKey"></param>
        /// <param name="connectorId"></param>
        /// <param name="eControlCommand"></param>
        /// <param name="conn"></param>
        /// <param name="msgRecDurationSecs"></param>
        /// <param name="msgMaxRecSize"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static async Task UpdateConnectorStateObject(string objKey, string connectorId,
            ConnectorControlCommand eControlCommand, 
            GridConnection conn,
            int? msgRecDurationSecs,
            int? msgMaxRecSize)
        {
            // Read-modify-write under an exclusive lock, so concurrent start, enable and disable
            // calls apply their state changes one after another.
            var cache = new CacheBuilder<string, MessageRecordingConnectorMetadata>(
                ConnectorConstants.ConnectorMetadataNamespace, conn)
                    .SetSerialization(
                        CamelCaseJsonSerialization.Serialize<MessageRecordingConnectorMetadata>,
                        CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>)
                    .Build();
            // ReadExclusiveOrAddAsync either stores the factory's new object (Created) or returns
            // the existing one locked with a LockToken (Success). The factory starts from Stopped
            // and applies the command, so the first call's command decides the initial state.
            var resp = await cache.ReadExclusiveOrAddAsync(objKey,
                () =>
                {
                    // Create new object and apply the specified command
                    var objConnMetadata = new MessageRecordingConnectorMetadata(connectorId, ConnectorState.Stopped);
                    ConnectorMetadata.ModifyConnectorState(eControlCommand, objConnMetadata);

                    // Only supplied values are written; a null argument leaves the new object's
                    // default.
                    if (msgRecDurationSecs != null)
                    {
                        objConnMetadata.RecordingDurationSeconds = msgRecDurationSecs.Value;
                    }

                    if (msgMaxRecSize != null)
                    {
                        objConnMetadata.MaxRecordingSize = msgMaxRecSize.Value;
                    }

                    return objConnMetadata;
                });

            // On Created, the factory's object is already stored, so no update follows. On
            // Success, the locked copy is changed and written back.
            switch (resp.Result)
            {
                case ServerResult.Retrieved:
                    // Update our connector object
                    var objConnMetadata = resp.Value;
                    // Id is overwritten on every update, so the shared object always carries the
                    // id of the last caller.
                    objConnMetadata.Id = connectorId;
                    ConnectorMetadata.ModifyConnectorState(eControlCommand, objConnMetadata);

                    if (msgRecDurationSecs != null)
                    {
                        objConnMetadata.RecordingDurationSeconds = msgRecDurationSecs.Value;
                    }

                    if (msgMaxRecSize != null)
                    {
                        objConnMetadata.MaxRecordingSize = msgMaxRecSize.Value;
                    }

                    // Writes the object and releases the lock in one call using resp.LockToken;
                    // any result other than Updated throws.
                    var updateResp = await cache.UpdateAndReleaseExclusiveAsync(objKey, objConnMetadata, resp.LockToken);

                    switch (updateResp.Result)
                    {
                        case ServerResult.Updated:
                            // No errors
                            break;

                        default:
                            throw new Exception($"Unexpected response from AldaTor service while updating the message recording connector's metadata object: {updateResp.Result}.");
                    }
                    break;

                case ServerResult.Added:
                    // No errors
                    break;

                default:
                    throw new Exception($"Unexpected response from AldaTor service while accessing the message recording connector's metadata object: {resp.Result}.");
            }
        }

        /// <summary>
        /// Removes the Message Recording Connector object.
        /// </summary>
        /// <param name="objKey"></param>
        /// <param name="conn"></param>
        public static void RemoveConnectorStateObject(string objKey, GridConnection conn)
        {
            // Built with the base ConnectorMetadata type; removal is by key.
            var cache = new CacheBuilder<string, ConnectorMetadata>(
                ConnectorConstants.ConnectorMetadataNamespace, conn)
                    .SetSerialization(
                        CamelCaseJsonSerialization.Serialize<ConnectorMetadata>,
                        CamelCaseJsonSerialization.Deserialize<ConnectorMetadata>)
                    .Build();
            // The result isn't checked, so removing an absent object is silent.
            cache.Remove(objKey);
        }

        /// <summary>
        /// Adds or updates a Message recording object in the persistent memory
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="controlObj"></param>
        /// <param name="key"></param>
        public static async Task AddOrUpdateMsgRecControlObject(GridConnection conn, MessageRecordingStateControl controlObj, string key)
        {
            // Only the DT_msg_recording object gets a timeout equal to the recording duration;
            // every other key gets zero. With a 3600-second recording, the DT object's timeout is
            // 3600 seconds of the Auto type.
            int lifetimeInSeconds = controlObj.RecordingDurationSeconds;
            var nameSpace = "__aldator_msg_recordings"; // PersistedMessageRecordingsNameSpace
            
            // Key-to-namespace rule repeated in every control-object method here: DT_msg_recording
            // lives in the control namespace, every other key in the recordings namespace.
            // Changing it in one method but not the others makes reads miss what writes stored.
            if (key == "DT_msg_recording")
            {
                nameSpace = "__aldator_msg_recording_control"; // PersistedMessageRecordingsDTNameSpace - placed outside of model
            }
            else
            {
                lifetimeInSeconds = 0;
            }

            var cache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>,
                    CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                 .SetObjectTimeout(TimeSpan.FromSeconds(lifetimeInSeconds), TimeoutType.Absolute)
                .Build();

            // Replaces any existing object whole with controlObj, without taking a lock.
            var resp = await cache.AddOrUpdateAsync(key, controlObj);

            switch (resp.Result)
            {
                case ServerResult.Added:
                case ServerResult.Updated:
                    break;

                default:
                    // Any result other than added or updated throws.
                    throw new NotSupportedException($"Unexpected result from adding a message recording object to the namespace '{nameSpace}': {resp.Result}");
            }

        }

        /// <summary>
        /// Gets the message recording state control object from Aldator (based on the key)
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static MessageRecordingStateControl GetMsgRecControlObject(GridConnection conn, string key, bool lockObject = false)
        {
            // Same namespace choice as AddOrUpdateMsgRecControlObject, so the read finds what was
            // written.
            var nameSpace = "__aldator_msg_recordings"; // PersistedMessageRecordingsNameSpace
            if (key == "DT_msg_recording")
            {
                nameSpace = "__aldator_msg_recording_control"; // PersistedMessageRecordingsDTNameSpace - placed outside of model
            }

            var cache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>,
                    CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
            if (cache != null)
            {
                CacheResponse<string, MessageRecordingStateControl> resp = null;
                // lockObject selects ReadExclusive instead of Read; in both cases only the value
                // is returned.
                if (!lockObject)
                {
                    resp = cache.Read(key);
                }
                else
                {
                    resp = cache.ReadExclusive(key);
                }

                switch (resp.Result)
                {
                    case ServerResult.Retrieved:
                    // AlreadyHeldRead counts as success. Any result code not listed here falls to
                    // the throwing default.
                    case ServerResult.NotModified:
                        return resp.Value;

                    // Absent objects return null; StartMessageRecordingConnector relies on this to
                    // decide whether to create them.
                    case ServerResult.NotFound:
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state object in the namespace '{nameSpace}': {resp.Result}.");
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the message recording state control object from Aldator (based on the key)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static async Task RemoveMsgRecControlObject(GridConnection conn, string key)
        {
            var nameSpace = "__aldator_msg_recordings"; // PersistedMessageRecordingsNameSpace
            if (key == "DT_msg_recording")
            {
                nameSpace = "__aldator_msg_recording_control"; // PersistedMessageRecordingsDTNameSpace - placed outside of model
            }

            var cache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>,
                    CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();

            if (cache != null)
            {
                // The removal result isn't checked, so deleting a missing object is silent.
                await cache.RemoveAsync(key);
            }
        }

        /// <summary>
        /// Updates the message recording state control object in Aldator (based on the key)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="status"></param>
        /// <param name="stopTime"></param>
        /// <param name="key"></param>
        /// <exception cref="Exception"></exception>
        public static void SetStatusForMsgRecControlObject(GridConnection conn, MessageRecordingStatus status, DateTimeOffset stopTime, string key)
        {
            var nameSpace = "__aldator_msg_recordings"; // PersistedMessageRecordingsNameSpace
            if (key == "DT_msg_recording")
            {
                nameSpace = "__aldator_msg_recording_control"; // PersistedMessageRecordingsDTNameSpace - placed outside of model
            }

            var cache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>,
                    CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
            if (cache != null)
            {
                // An exclusive read followed by UpdateAndReleaseExclusive with the same LockToken
                // keeps the status change from interleaving with other writers that use the lock.
                var resp = cache.ReadExclusive(key);
                
                switch (resp.Result)
                {
                    case ServerResult.Retrieved:
                    // AlreadyHeldExclusive is accepted alongside Success, and its value and token
                    // are used the same way.
                    case ServerResult.NotModified:
                        MessageRecordingStateControl msgRec = resp.Value;
                        if (msgRec != null)
                        {
                            msgRec.Status = status;

                            // MinValue means there is no stop time. Enable passes it, so enabling
                            // never clears or moves a StopTime set by an earlier disable or stop.
                            // Otherwise the time is stored as Unix seconds: a completion 90
                            // seconds after the epoch is stored as 90.
                            if (stopTime != DateTimeOffset.MinValue)
                            {
                                msgRec.StopTime = stopTime.ToUnixTimeSeconds();
                            }

                            var updResp = cache.UpdateAndReleaseExclusive(key, msgRec, resp.LockToken);
                            switch (updResp.Result)
                            {
                                case ServerResult.Updated:
                                    break;

                                default:
                                    throw new Exception($"Unexpected response from AldaTor service while updating Message Recording control object in the namespace '{nameSpace}': {updResp.Result}.");
                            }
                        }
                        else
                        {
                            // Reached when the read succeeded but carried a null value; this text
                            // is what gets logged and thrown.
                            var strLog = "Unable to cast obtained message recording control object to type MessageRecordingStateControl";
                            _logger.LogError(strLog);
                            throw new Exception(strLog);
                        }
                        break;

                    // A missing control object is skipped without error, so a status change for an
                    // unknown key does nothing.
                    case ServerResult.NotFound:
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state control object from namespace '{nameSpace}': {resp.Result}.");
                }
            }
        }

        /// <summary>
        /// Updates the message recording state control object host-level errors (based on the key)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="currentOperation"></param>
        /// <param name="hostLevelErrorMsg"></param>
        /// <param name="highLevelErrorMsg"></param>
        /// <param name="key"></param>
        /// <exception cref="Exception"></exception>
        public static void AddHostLevelErrorToMsgRecControlObject(GridConnection conn, MessagePlayerCommand currentOperation,
                                                                    string hostLevelErrorMsg, string highLevelErrorMsg, string key)
        {
            var nameSpace = "__aldator_msg_recordings"; // PersistedMessageRecordingsNameSpace
            if (key == "DT_msg_recording")
            {
                nameSpace = "__aldator_msg_recording_control"; // PersistedMessageRecordingsDTNameSpace - placed outside of model
            }

            var cache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>,
                    CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
            if (cache != null)
            {
                // Same exclusive read, modify and release pattern as
                // SetStatusForMsgRecControlObject.
                var resp = cache.ReadExclusive(key);

                switch (resp.Result)
                {
                    case ServerResult.Retrieved:
                    case ServerResult.NotModified:
                        MessageRecordingStateControl msgRec = resp.Value;
                        if (msgRec != null)
                        {
                            // Any reported error marks the whole recording Failed and records
                            // which player command was running.
                            msgRec.Operation = currentOperation;
                            msgRec.Status = MessageRecordingStatus.Error;

                            // Overall data
                            var hostIP = Toolbox.GetLocalIPAddress();
                            // Entries are keyed by the address Toolbox.GetLocalIPAddress returns
                            // for the machine running this code. Each host therefore keeps one
                            // entry, and a repeat error on the same host overwrites it. The
                            // dictionary is created on first use.
                            if (msgRec.HostLevelProgress == null)
                            {
                                msgRec.HostLevelProgress = new Dictionary<string, OperationProgress>();
                            }

                            if (msgRec.HostLevelProgress.ContainsKey(hostIP))
                            {
                                // An existing entry keeps its HostProgressPercent, and only the
                                // message and report time change. Writing the entry back into the
                                // dictionary keeps the change even if OperationProgress is a value
                                // type.
                                var hostValue = msgRec.HostLevelProgress[hostIP];
                                hostValue.Message = hostLevelErrorMsg;
                                hostValue.LastReported = DateTimeOffset.UtcNow;
                                msgRec.HostLevelProgress[hostIP] = hostValue;
                            }
                            else
                            {
                                // A host seen for the first time starts at 0 percent.
                                var newProgress = new OperationProgress
                                {
                                    HostProgressPercent = 0,
                                    LastReported = DateTimeOffset.UtcNow,
                                    Message = hostLevelErrorMsg
                                };

                                msgRec.HostLevelProgress.Add(hostIP, newProgress);
                            }
                            // The high-level message replaces the previous one for the whole
                            // recording, while per-host messages accumulate across hosts.
                            msgRec.StatusMessage = highLevelErrorMsg;
                            
                            var updResp = cache.UpdateAndReleaseExclusive(key, msgRec, resp.LockToken);

                            switch (updResp.Result)
                            {
                                case ServerResult.Updated:
                                    break;

                                default:
                                    throw new Exception($"Unexpected response from AldaTor service while updating Message Recording control object (namespace: '{nameSpace}'): {updResp.Result}.");
                            }
                        }
                        else
                        {
                            var strLog = "Unable to cast obtained message recording control object to type MessageRecordingStateControl";
                            _logger.LogError(strLog);
                            throw new Exception(strLog);
                        }
                        break;

                    // A missing object means nothing is recorded and no error is raised.
                    case ServerResult.NotFound:
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state control object (namespace: '{nameSpace}'): {resp.Result}.");
                }
            }
        }

        /// <summary>
        /// Starts the Message Recording Player if needed and processes the given command
        /// </summary>
        /// <returns></returns>
        public static async Task StartMessageRecordingPlayerAndProcessCommand(string recordingId,
            MessagePlayerCommand playerCommand, string commandParameter, GridConnection conn, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            // One parameter object serves three uses: the startup bytes when the group is created,
            // the InvokeOnce payload, and the single-object invoke payload.
            var param = new MessagePlayerCommandParameter()
            {
                RecordingId = recordingId,
                CommandId = playerCommand,
                Parameter = commandParameter
            };
            try
            {
                var memStream = new System.IO.MemoryStream();
                CamelCaseJsonSerialization.Serialize(param, memStream);
                byte[] bytesMsgPlayerCommandParameter = memStream.ToArray();

                string igCmdLineParams = "";

                // All recordings share one player group under this fixed name. Stop, Pause and
                // Resume and the tracking object all address the same literal.
                const string sourceIGNamespace = "__MessageRecordingPlayer_IG";
                var igId = sourceIGNamespace.ToInvocationGridId();
                // Simulation support applies only when this method creates the group; an existing
                // group keeps its options.
                var igOptions = new InvocationGridOptions()
                {
                    EnableSimulationSupport = true
                };

                // Starting playback seeds the 1024 partition objects before the group is ensured,
                // so they exist when the start command reaches it.
                if (playerCommand == MessagePlayerCommand.StartMessagePlayback)
                {
                    await AddOrUpdateMessageRecordingPlayerTwins(conn, igId, recordingId);
                }

                // If the IG doesn't exist
                try
                {
                    // Existence probe: on ObjectNotFoundException the group is started with this
                    // command's parameters as its startup bytes. A group that already exists
                    // receives no startup bytes, only the commands sent below.
                    InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
                }
                catch (ObjectNotFoundException)
                {
                    InvocationGridManager.StartPreinstalledIG(conn, sourceIGNamespace, IG_MSG_PLAYER_WORKER_EXE_NAME, igCmdLineParams, IG_MSG_PLAYER_WORKER_DIR,
                                                                bytesMsgPlayerCommandParameter, igOptions);
                }   

                // The start is sent here, inside the try, so its failure stops the group. It is
                // in neither list below, so it is sent only once.
                if (playerCommand == MessagePlayerCommand.StartMessagePlayback)
                {   
                    InvokeMessageRecordingPlayerCommand(sourceIGNamespace, conn, param);
                }

            }
            catch (Exception ex)
            {
                // A failure in seeding, starting or the start command stops the player group and rethrows
                // with the original message; the logged text adds a prefix the thrown one lacks.
                var strLog = "Unexpected error while starting up the Message Recording Player (" + ex.Message + ").";
                _logger.LogError(ex, strLog);
                Aldator.Client.GridDeployment.InvocationGridManager.StopIG(conn,
                    "__MessageRecordingPlayer_IG");
                throw new Exception(ex.Message, ex);
            }

            // These commands are sent after the try, so a failure here reaches the caller without
            // StopIG being called. They go through InvokeOnce to every host of the group.
            if (playerCommand == MessagePlayerCommand.PersistMessages ||
                playerCommand == MessagePlayerCommand.StageMessages ||
                playerCommand == MessagePlayerCommand.GetRecordingContent ||
                playerCommand == MessagePlayerCommand.DeleteMultipleRecordings ||
                playerCommand == MessagePlayerCommand.StageMultipleRecordings ||
                playerCommand == MessagePlayerCommand.PersistMultipleRecordings)
            {
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, param);
            }
            else if (playerCommand == MessagePlayerCommand.GetPersistedMessageRecording ||
                     playerCommand == MessagePlayerCommand.GetAllPersistedMessageRecordings ||
                     playerCommand == MessagePlayerCommand.DeletePersistedMessageRecording ||
                     playerCommand == MessagePlayerCommand.DeleteAllPersistedMessageRecordings)
            {
                // These commands go to the persisted-messages control object through a
                // single-object invoke, not to the worker group. Commands in neither list, such as
                // Pause or Resume, only make sure the group exists.
                await InvokeMessageRecordingPlayerSMICommand(conn, param);
            }
        }

        /// <summary>
        /// Command the Message Recording Player to stop
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static void StopMessageRecordingPlayer(GridConnection conn, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            // If the IG doesn't exist, there is nothing to stop
            try
            {
                // Existence probe: with no group there is nothing to shut down, and the method
                // returns quietly.
                var igId = InvocationGridExtensions.ToInvocationGridId("__MessageRecordingPlayer_IG");
                InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
            }
            catch (Aldator.Client.ObjectNotFoundException)
            {
                return;
            }

            try
            {
                // The stop carries no recording id and no parameter.
                var param = new MessagePlayerCommandParameter()
                {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.StopMessagePlayback,
                    Parameter = null
                };

                // The stop is sent before StopIG. If the invoke throws, StopIG isn't reached and
                // the exception is wrapped below.
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, param);
                Aldator.Client.GridDeployment.InvocationGridManager.StopIG(conn, "__MessageRecordingPlayer_IG");
            }
            catch (Exception ex)
            {
                var strLog = "Unexpected error while stopping up the Message Recording Player (" + ex.Message + ").";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Command the Message Recording Player to pause
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static void PauseMessageRecordingPlayer(GridConnection conn, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            try
            {
                // Pause needs no recording id. No existence check is made, so a missing group
                // shows up as an invoke error, wrapped below.
                var param = new MessagePlayerCommandParameter()
                {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.Pause,
                    Parameter = null
                };
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, param);
            }
            catch (Exception ex)
            {
                var strLog = "Unexpected error while pausing up the Message Recording Player (" + ex.Message + ").";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Command the Message Recording Player to resume
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static void ResumeMessageRecordingPlayer(GridConnection conn, Microsoft.Extensions.Logging.ILogger logger = null)
        {
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            try
            {
                // Same shape as Pause with the Resume command; errors are logged and wrapped the
                // same way.
                var param = new MessagePlayerCommandParameter()
                {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.Resume,
                    Parameter = null
                };
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, param);
            }
            catch (Exception ex)
            {
                var strLog = "Unexpected error while resuming up the Message Recording Player (" + ex.Message + ").";
                _logger.LogError(ex, strLog);
                throw new Exception(strLog, ex);
            }
        }

        /// <summary>
        /// Sends a player command to every host of the named group and throws on any host failure.
        /// Unlike SignalRecConnectorIgOfStateChange, it returns nothing and reads no timestamps.
        /// </summary>
        internal static void InvokeMessageRecordingPlayerCommand(string igName, GridConnection conn, MessagePlayerCommandParameter commandParam)
        {
            var memStream = new System.IO.MemoryStream();
            CamelCaseJsonSerialization.Serialize(commandParam, memStream);
            var stateBytes = memStream.ToArray();

            // The payload is the command parameter as camelCase JSON, and the call waits up to
            // INVOKE_ONCE_TIMEOUT.
            var resp = conn.InvokeOnce(igName, MessagePlayerCommandInvokeOnceHandler, stateBytes,
                                TimeSpan.FromSeconds(INVOKE_ONCE_TIMEOUT));

            var strLog = string.Empty;
            switch (resp.Result)
            {
                case ServerResult.UnhandledExceptionInCallback:

                    if (resp.ErrorData != null)
                    {
                        strLog = Encoding.UTF8.GetString(resp.ErrorData);
                        _logger.LogError(strLog);
                    }
                    else
                    {
                        strLog = "Unhandled exception during the message player command invocation.";
                    }
                    throw new Exception(strLog);

                case ServerResult.InvokeCompleted:

                    if (resp.ResultObject == null)
                    {
                        throw new Exception($"The {commandParam.CommandId} operation unexpectedly returned a null result.");
                    }
                    else
                    {
                        var evalHostList = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new System.IO.MemoryStream(resp.ResultObject));

                        var errors = evalHostList.Where(r => r.Result == false);
                        foreach (var item in errors)
                        {
                            strLog += $"Host {item.HostIP} - {item.ResultMessage}. ";
                        }

                        // An empty host list replaces the failure text with a 'no hosts' message,
                        // so the call still throws.
                        if (evalHostList.Count == 0)
                        {
                            strLog = $"No hosts processed the {commandParam.CommandId} command.";
                        }
                    }

                    // Any collected text, from failing hosts or an empty list, is logged and
                    // thrown. When every host succeeds, the method returns normally.
                    if (!string.IsNullOrEmpty(strLog))
                    {
                        _logger.LogError(strLog);
                        throw new Exception(strLog);
                    }
                    break;
                default:
                    throw new NotSupportedException($"Unexpected invoke response: {resp.Result}");
            }
        }

        /// <summary>
        /// Sends a player command to one object in the persisted control namespace through
        /// SingleObjectInvokeAsync, instead of to the worker group. It checks a single result
        /// rather than a per-host list.
        /// </summary>
        internal static async Task InvokeMessageRecordingPlayerSMICommand(GridConnection conn, MessagePlayerCommandParameter commandParam)
        {
            var memStream = new System.IO.MemoryStream();
            CamelCaseJsonSerialization.Serialize(commandParam, memStream);
            var stateBytes = memStream.ToArray();

            // A Guid-keyed cache handle with the client cache set to None and size 0 is built per
            // call. The object key comes from ConnectorConstants.PersistedMessagesSMIObjectKey,
            // and the handler name is persisted_msgs_smi_call.
            var resp = await new CacheBuilder<Guid, byte[]>(
                    "__aldator_msg_rec_persisted_ctl", conn)
                .SetClientCache("None", 0)
                .Build().SingleObjectInvokeAsync(ConnectorConstants.PersistedMessagesSMIObjectKey,
                                                    "persisted_msgs_smi_call",
                                                    stateBytes);

            var strLog = string.Empty;
            switch (resp.Result)
            {
                case ServerResult.UnhandledExceptionInCallback:

                    if (resp.ErrorData != null)
                    {
                        strLog = Encoding.UTF8.GetString(resp.ErrorData);
                        _logger.LogError(strLog);
                    }
                    else
                    {
                        strLog = "Unhandled exception during the message player SMI command invocation.";
                    }
                    throw new Exception(strLog);

                case ServerResult.InvokeCompleted:

                    if (resp.ResultObject == null)
                    {
                        throw new Exception($"The {commandParam.CommandId} operation unexpectedly returned a null result.");
                    }
                    else
                    {
                        var evalResult = CamelCaseJsonSerialization.Deserialize<SMIOperationResult>(new System.IO.MemoryStream(resp.ResultObject));

                        // A false result raises, with or without a message.
                        if (!evalResult.Result)
                        {
                            strLog += $"Host {evalResult.HostIP} - {evalResult.ResultMessage}. ";
                        }
                    }

                    if (!string.IsNullOrEmpty(strLog))
                    {
                        _logger.LogError(strLog);
                        throw new Exception(strLog);
                    }
                    break;
                default:
                    throw new NotSupportedException($"Unexpected SMI invoke response: {resp.Result}");
            }
        }

        /// <summary>
        /// Seeds 1024 TwinSurrogate objects in the MessageRecordingPlayer namespace, one per
        /// partition number from 0 to 1023, each pointing at its own message file. Calls are
        /// awaited one at a time, and the first unexpected result throws with earlier objects left
        /// in place. A retry overwrites them through AddOrUpdateAsync.
        /// </summary>
        public static async Task AddOrUpdateMessageRecordingPlayerTwins(GridConnection conn, uint sourceIgId, string recordingId)
        {
            // Serialization and key encoding come from DefaultModuleSerialization and
            // PartitionObjectStringKeyEncoder. RemoveMessageRecordingPlayerTwins builds the same
            // handle, so its keys match.
            var twinCache = new CacheBuilder<string, TwinSurrogate>("MessageRecordingPlayer", conn)
                    .SetSerialization(DefaultModuleSerialization.Serialize,
                        DefaultModuleSerialization.Deserialize<TwinSurrogate>)
                    .SetKeyEncoder(new PartitionObjectStringKeyEncoder())
                    .Build();

            for (int i = 0; i < 1024; i++)
            {
                // Id, key and file name use four-digit zero padding: partition 7 gets id '0007'
                // and file 'msg-0007.json', and partition 1023 gets '1023' and 'msg-1023.json'.
                TwinSurrogate twinWithSMIAccess = new TwinSurrogate
                {
                    Id = $"{i:0000}",
                    Model = "MessageRecordingPlayer",
                    RecordingId = recordingId,
                    PartitionNumber = i,
                    MessageFileName = $"msg-{i:0000}.json"
                };

                var addUpdateResponse = await twinCache.AddOrUpdateAsync($"{i:0000}", twinWithSMIAccess);

                switch (addUpdateResponse.Result)
                {
                    // Added and updated both count as success, so seeding for a new recording
                    // replaces the RecordingId on all 1024 objects.
                    case ServerResult.Added:
                    case ServerResult.Updated:
                        break;

                    default:
                        throw new NotSupportedException($"Unexpected result from adding a message player surrogate object {i:0000} to the namespace {"MessageRecordingPlayer"}: {addUpdateResponse.Result}");
                }
            }
        }

        /// <summary>
        /// Deletes the same 1024 zero-padded keys that AddOrUpdateMessageRecordingPlayerTwins
        /// writes.
        /// </summary>
        public static void RemoveMessageRecordingPlayerTwins(GridConnection conn)
        {
            var twinCache = new CacheBuilder<string, TwinSurrogate>("MessageRecordingPlayer", conn)
                    .SetSerialization(DefaultModuleSerialization.Serialize,
                        DefaultModuleSerialization.Deserialize<TwinSurrogate>)
                    .SetKeyEncoder(new PartitionObjectStringKeyEncoder())
                    .Build();

            for (int i = 0; i < 1024; i++)
            {
                var removeResponse = twinCache.Remove($"{i:0000}");

                switch(removeResponse.Result)
                {
                    case ServerResult.Removed:
                    // Absent keys are accepted, so this can run repeatedly or after a partial seed
                    // without failing.
                    case ServerResult.NotFound:
                        break;

                    default:
                        throw new NotSupportedException($"Unexpected result from adding a message player surrogate object {i:0000} to the namespace {"MessageRecordingPlayer"}: {removeResponse.Result}");
                }
            }
        }

        /// <summary>
        /// Writes a tracker for the player group, keyed by the group's id as text, with an idle
        /// timeout of the given number of seconds. LastActivityTime uses local time with its
        /// offset. The add-or-update result isn't checked.
        /// </summary>
        public static async Task AddOrUpdateMsgRecPlayerIgTrackingObject(GridConnection conn, int igLiveTrackerObjectTimeoutSecs)
        {
            var cache = new CacheBuilder<string, IGLiveTracker>("__aldator_ig_live_tracking", conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<IGLiveTracker>,
                    CamelCaseJsonSerialization.Deserialize<IGLiveTracker>)
                 .SetObjectTimeout(TimeSpan.FromSeconds(igLiveTrackerObjectTimeoutSecs),
                    TimeoutType.Sliding)
                .Build();

            var igObject = new IGLiveTracker()
            {
                IGName = "__MessageRecordingPlayer_IG",
                LastActivityTime = DateTimeOffset.Now
            };
            await cache.AddOrUpdateAsync("__MessageRecordingPlayer_IG".ToInvocationGridId().ToString(), igObject);
        }
    }
}
