using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Abstractions.MessageHandling;
using System.Text;
using System.Web;

namespace Aldator.MessageRecording.Client
{
    /// <summary>
    /// Functionality for starting up and shutting down the Message Recording Connector or the Message Recording Player.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Timeout in seconds for invoke-once commands
        /// </summary>
        private const int INVOKE_ONCE_TIMEOUT = 120;

        private static ILogger _logger = NullLogger.Instance;
        private static string CONNECTOR_TYPE = ConnectionType.MessageRecordingConnector.ToString();

        /// <summary>
        /// A unique identifier of the start message recording connector operation, that can be used to invoke event handlers
        /// that are listening for the specified operation by this identifier.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly string ConnectorStateChangedOperationId = "Message Recording Connector State Changed";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly string MessagePlayerCommandInvokeOnceHandler = "Message Player Command Handler";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly string MessagePlayerRecordingMetadataEndpoint = "Message Player Recording Metadata";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly string MessagePlayerAdvancedCommandInvokeOnceHandler = "Message Player Advanced Command Handler";

        /// <summary>
        /// Name of the Message Recording Worker IG executable that will be started by AldaTor service
        /// </summary>
        private const string IG_MSG_REC_WORKER_EXE_NAME = "Aldator.MessageRecording.IgWorker.exe";
        /// <summary>
        /// Subdirectory under AldaTor's executables directory for preinstalled Message Recording Worker IG
        /// </summary>
        private const string IG_MSG_REC_WORKER_DIR = "Aldator.MessageRecordingConnector";
        /// <summary>
        /// Name of the Message Recording Player Worker IG executable that will be started by AldaTor service
        /// </summary>
        private const string IG_MSG_PLAYER_WORKER_EXE_NAME = "Aldator.MessageRecording.Player.exe";
        /// <summary>
        /// Subdirectory under AldaTor's executables directory for preinstalled Message Player Worker IG
        /// </summary>
        private const string IG_MSG_PLAYER_WORKER_DIR = "Aldator.MessageRecordingPlayer";
        /// <summary>
        /// Key of the generic message recording control object
        /// </summary>
        private const string MSG_REC_CONTROL_METADATA_KEY = "DT_msg_recording";
        /// <summary>
        /// Namespace of the message recording control objects tied to a recording ID
        /// </summary>
        private const string MSG_REC_CONTROL_METADATA_NAMESPACE = "__aldator_msg_recordings";
        /// <summary>
        /// Namespace of the generic message recording control object
        /// </summary>
        private const string MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT = "__aldator_msg_recording_control";

        /// <summary>
        /// Starts up the Message Recording Worker Invocation Grid (IG) through the necessary steps to properly register it with the
        /// AldaTor service and initialize it with the needed startup parameters.
        /// </summary>
        /// <param name="connectorId">The identifier for the connector</param>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static async Task StartMessageRecordingConnector(
            string connectorId,
            string recordingId,
            string recordingName,
            long startTimeInUnixTimeSeconds,
            TimeSpan recordingDuration,
            int maxMsgRecSize,
            GridConnection aldatorGridConnection,
            InitialConnectorState initialState,
            ILogger? logger = null)
        {
            var recordingNameDecoded = HttpUtility.UrlDecode(recordingName); // Need to properly decode the string
            // Ensure that the connector id does not contain any spaces
            var connectorIdChecked = connectorId.RemoveWhitespaces();
            var sourceIGNamespace = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            // Prepare the parameters for the Message Recording's worker IG
            var param = new MessageRecorderConfigurationParameter {
                RecordingId = recordingId,
                Name = recordingNameDecoded,
                StartTime = startTimeInUnixTimeSeconds,
                RecordingDuration = recordingDuration,
                SourceNamespace = sourceIGNamespace,
                MaxRecordingSize = maxMsgRecSize,
            };
            var memoryStream = new MemoryStream();
            CamelCaseJsonSerialization.Serialize<MessageRecorderConfigurationParameter>(param, memoryStream);
            byte[] igParamBytes = memoryStream.ToArray();

            try
            {
                // Read and update state of the connector in the metadata object depending on the initial state
                var command = ConnectorControlCommand.Start;
                if (initialState == InitialConnectorState.Disabled)
                {
                    command = ConnectorControlCommand.StartDisabled;
                }
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, command, aldatorGridConnection,
                    (int)recordingDuration.TotalSeconds, maxMsgRecSize);

                // Error message (if any), which will help a caller to troubleshoot issues with the IG
                string errorMessage = "";
                // Parameters, which will be used to decide whether to start the IG or to pass them to an existing IG
                InvocationGridManager.StartPreinstalledIG(
                    aldatorGridConnection,
                    sourceIGNamespace,
                    IG_MSG_REC_WORKER_EXE_NAME,
                    errorMessage,
                    IG_MSG_REC_WORKER_DIR,
                    igParamBytes);

                // Explicitly signal IG of the connector state change, as an initial state is passed using the optional param
                // and we need to wait until it is read and processed before allow attempts to enable or disable the connector
                SignalRecConnectorIgOfStateChange(connectorIdChecked, aldatorGridConnection, MessageRecordingCommand.ConnectorStateChanged);

                // Add the recording control metadata object required when starting recorded message replay
                if (GetMsgRecControlObject(aldatorGridConnection, recordingId) == null)
                {
                    var controlObj = new MessageRecordingStateControl {
                        Id = recordingId,
                        StartTime = startTimeInUnixTimeSeconds,
                        Name = recordingNameDecoded,
                        RecordingDurationSeconds = (int)recordingDuration.TotalSeconds,
                        Status = MessageRecordingStatus.Recording
                    };

                    // No expiration time on the recording status object as the message retention policy is used to keep the messages
                    await AddOrUpdateMsgRecControlObject(aldatorGridConnection, controlObj, recordingId);
                }

                // Ensure that the generic recording control object is added. It uses the fixed key rather than the recording ID.
                if (GetMsgRecControlObject(aldatorGridConnection, MSG_REC_CONTROL_METADATA_KEY) == null)
                {
                    var controlObj = new MessageRecordingStateControl {
                        Id = recordingId,
                        StartTime = startTimeInUnixTimeSeconds,
                        Name = recordingNameDecoded,
                        RecordingDurationSeconds = (int)recordingDuration.TotalSeconds,
                        Status = MessageRecordingStatus.Recording
                    };

                    await AddOrUpdateMsgRecControlObject(aldatorGridConnection, controlObj, MSG_REC_CONTROL_METADATA_KEY);
                }
            }
            catch (Exception e)
            {
                var logMsg = $"Unexpected error while starting up the Message Recording Connector '{connectorId}' ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        /// <summary>
        /// Shuts down the Message Recording Worker Invocation Grid.
        /// </summary>
        /// <param name="connectorId">The identifier for the connector</param>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static async Task StopMessageRecordingConnector(string connectorId, GridConnection conn, string recordingId, ILogger? logger=null)
        {
            var connectorIdChecked = connectorId.RemoveWhitespaces();
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            try
            {
                var igName = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);
                // Check whether IG exists and stop it if so, otherwise return
                try
                {
                    var igId = igName.ToInvocationGridId();
                    InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
                } catch (ObjectNotFoundException)
                {
                    // IG doesn't exist, no further actions required
                    return;
                }

                var completionTimestamp = SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.StopRecording);

                // Stop the IG now
                InvocationGridManager.StopIG(conn, igName);

                // Remove the connector's metadata object
                RemoveConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), conn);

                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Stopped, completionTimestamp, recordingId);

                // Remove the generic Message Recording Control metadata object
                await RemoveMsgRecControlObject(conn, MSG_REC_CONTROL_METADATA_KEY);
            }
            catch (Exception e)
            {
                var logMsg = $"Exception occurred while stopping the Message Recording Connector '{connectorId}' ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        /// <summary>
        /// Starts recording of messages in the Message Recording Worker Invocation Grid (IG).
        /// </summary>
        /// <param name="connectorId">The identifier for the connector</param>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static async Task EnableMessageRecordingConnector(GridConnection conn, string connectorId,
            string recordingId, ILogger? logger = null)
        {
            var connectorIdChecked = connectorId.RemoveWhitespaces();
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            try
            {
                // Update state of the connector in the metadata object
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, ConnectorControlCommand.Enable, conn, null, null);

                // Communicate with the connector's IG to signal it of the connector's state being changed
                SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.EnableRecording);

                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Recording, DateTimeOffset.MinValue, recordingId);
            }
            catch (Exception e)
            {
                var logMsg = $"Exception occurred while enabling the Message Recording Connector '{connectorId}' ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        /// <summary>
        /// Stops recording of messages in the Message Recording Worker Invocation Grid (IG).
        /// </summary>
        /// <param name="connectorId">The identifier for the connector</param>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static async Task DisableMessageRecordingConnector(string connectorId, GridConnection conn,
            string recordingId, ILogger? logger = null)
        {
            var connectorIdChecked = connectorId.RemoveWhitespaces();
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            try
            {
                // Update state of the connector in the metadata object
                await UpdateConnectorStateObject(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE), connectorIdChecked, ConnectorControlCommand.Disable, conn, null, null);

                // Communicate with the connector's IG to signal it of the connector's state being changed
                var completionDate = SignalRecConnectorIgOfStateChange(connectorIdChecked, conn, MessageRecordingCommand.DisableRecording);

                SetStatusForMsgRecControlObject(conn, MessageRecordingStatus.Disabled, completionDate, recordingId);
            }
            catch (Exception e)
            {
                var logMsg = $"Exception occurred while disabling the Message Recording Connector '{connectorId}' ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        internal static DateTimeOffset SignalRecConnectorIgOfStateChange(string connectorIdChecked, GridConnection conn, MessageRecordingCommand command)
        {
            // Target IG's name
            string igName = Helper.CreateConnectorIGName(connectorIdChecked, CONNECTOR_TYPE);
            // Invoke once IG message recording connector command
            InvokeResponse response = conn.InvokeOnce(igName, ConnectorStateChangedOperationId, BitConverter.GetBytes(((int) command)),
                TimeSpan.FromSeconds(INVOKE_ONCE_TIMEOUT));
            // Other error message
            string errorMessage = string.Empty;
            // The latest reported completion timestamp from the hosts
            DateTimeOffset completionTimestamp = DateTimeOffset.MinValue;

            switch (response.Result)
            {
                case ServerResult.OperationFailed:
                    // Check returned error message
                    if (response.ErrorData != null)
                    {
                        errorMessage = Encoding.UTF8.GetString(response.ErrorData);
                        _logger.LogError(errorMessage);
                    }
                    else
                    {
                        errorMessage = "Unhandled exception during the message player command invocation.";
                    }

                    throw new Exception(errorMessage);
                case ServerResult.OperationSuccessful:
                    // Check returned result object whether all hosts managed to perform the requested operation 
                    if (response.ResultObject == null)
                    {
                        throw new Exception($"The {command} operation unexpectedly returned a null result.");
                    }

                    var returnedBytes = response.ResultObject;
                    var result = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new MemoryStream(returnedBytes));
                    // Process hosts that had an error
                    foreach (InvokeOnceEvalHostResult item in result.Where(r => !r.Result))
                    {
                        errorMessage += $"Host {item.HostIP} - {item.ResultMessage}. ";
                    }

                    if (result.Count == 0)
                    {
                        errorMessage = $"No hosts processed the {command} command.";
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _logger.LogError(errorMessage);
                        throw new Exception(errorMessage);
                    }
                    // Iterate over all the results and find the latest timestamp
                    foreach (var item in result)
                    {
                        if (item.CompletionTimestamp > completionTimestamp)
                        {
                            _logger.LogInformation("item.CompletionTimestamp: " + item.CompletionTimestamp.ToString());
                            // Newest timestamp found, update it
                            completionTimestamp = item.CompletionTimestamp;
                        }
                    }
                    _logger.LogInformation($"The {command} operation completed successfully, the completion time: {completionTimestamp.ToString()}");
                    return completionTimestamp;
                default:
                    throw new NotSupportedException($"Unexpected invoke response: {response.Result}");
            }
        }

        /// <summary>
        /// Attempts to retrieve the currently existing message recording connector's state object and returns it to the caller. If does not exists, null is returned.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <returns>Message recording connector's state object</returns>
        public static MessageRecordingConnectorMetadata? GetMessageRecordingConnectorObject(GridConnection conn)
        {
            var cache = new CacheBuilder<string, MessageRecordingConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingConnectorMetadata>, CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>)
                .Build();

            if (cache != null)
            {
                var getResult = cache.Read(Helper.CreateConnectorStateObjectKey(CONNECTOR_TYPE));

                switch (getResult.Result)
                {
                    case ServerResult.Retrieved:
                    case ServerResult.NotModified:
                        return getResult.Value;

                    case ServerResult.NotFound:
                        return null;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording connector's state object: {getResult.Result}.");                }
            }

            return null;
        }

        /// <summary>
        /// Updates state of the connector in the metadata object
        /// </summary>
        /// <param name="objKey">Metadata object key</param>
        /// <param name="connectorId">Connector's ID</param>
        /// <param name="eControlCommand">Control command</param>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static async Task UpdateConnectorStateObject(string objKey, string connectorId, ConnectorControlCommand eControlCommand, GridConnection conn, int? msgRecDurationSecs, int? msgMaxRecSize)
        {
            var cache = new CacheBuilder<string, MessageRecordingConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingConnectorMetadata>, CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>)
                .Build();

            var resp = await cache.ReadExclusiveOrAddAsync(objKey, () =>
            {
                var metadataObj = new MessageRecordingConnectorMetadata(connectorId, ConnectorState.Unknown);
                ConnectorMetadata.ModifyConnectorState(eControlCommand, metadataObj);
                if (msgRecDurationSecs.HasValue)
                {
                    metadataObj.RecordingDurationSeconds = msgRecDurationSecs.Value;
                }
                if (msgMaxRecSize.HasValue)
                {
                    metadataObj.MaxRecordingSize = msgMaxRecSize.Value;
                }
                return metadataObj;
            });

            switch (resp.Result)
            {
                case ServerResult.Retrieved:

                    MessageRecordingConnectorMetadata metadataObject = resp.Value;
                    metadataObject.Id = connectorId;
                    ConnectorMetadata.ModifyConnectorState(eControlCommand, metadataObject);
                    if (msgRecDurationSecs.HasValue)
                    {
                        metadataObject.RecordingDurationSeconds = msgRecDurationSecs.Value;
                    }
                    if (msgMaxRecSize.HasValue)
                    {
                        metadataObject.MaxRecordingSize = msgMaxRecSize.Value;
                    }
                    var updateResult = await cache.UpdateAndReleaseExclusiveAsync(objKey, metadataObject, resp.LockToken);
                    switch (updateResult.Result)
                    {
                        case ServerResult.Updated:
                            break;
                        default:
                            throw new Exception(
                                $"Unexpected response from AldaTor service while updating the message recording connector's metadata object: {updateResult.Result}.");
                    }
                    break;

                case ServerResult.Added:
                    // The object has just been created with the requested state
                    break;

                default:
                    throw new Exception(
                        $"Unexpected response from AldaTor service while accessing the message recording connector's metadata object: {resp.Result}.");
            }
        }

        /// <summary>
        /// Removes the message recording connector's state object.
        /// </summary>
        /// <param name="objKey">The message recording state control object's key</param>
        public static void RemoveConnectorStateObject(string objKey, GridConnection conn)
        {
            new CacheBuilder<string, ConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<ConnectorMetadata>, CamelCaseJsonSerialization.Deserialize<ConnectorMetadata>)
                .Build().Remove(objKey);
        }

        /// <summary>
        /// Creates or updates the message recording control object.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="controlObj">The control object to create or update</param>
        /// <param name="key">The message recording control object's key</param>
        public static async Task AddOrUpdateMsgRecControlObject(GridConnection conn, MessageRecordingStateControl controlObj, string key)
        {
            // The timeout can only be set for data tied to the recording ID, because Message Recording Player needs normal long-term recordings in cache, which must never be evicted
            var recordingLengthSecs = controlObj.RecordingDurationSeconds;
            var nameSpace = MSG_REC_CONTROL_METADATA_NAMESPACE; // normal cache by default, so that the player can access it with no timeouts
            // Data specifically for new ongoing recordings need short-term namespace with timeouts set for cleanup
            if (key == MSG_REC_CONTROL_METADATA_KEY)
            {
                nameSpace = MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT; // this namespace has a timeout for timely cleanup of obsolete data
            }
            else
            {
                recordingLengthSecs = 0; // don't set object timeout for potentially useful permanent recordings
            }
            // Create aldator cache builder with object timeout
            var msgRecControlCache = new CacheBuilder<string, MessageRecordingStateControl>(nameSpace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .SetObjectTimeout(TimeSpan.FromSeconds(recordingLengthSecs), TimeoutType.LastWrite)
                .Build();
            var timedResponse = await msgRecControlCache.AddOrUpdateAsync(key, controlObj);
            switch (timedResponse.Result)
            {
                case ServerResult.Added:
                case ServerResult.Updated:
                    // nothing left to do
                    break;
                default:
                    throw new NotSupportedException($"Unexpected result from adding a message recording object to the namespace '{nameSpace}': {timedResponse.Result}");
            }
        }

        /// <summary>
        /// Attempts to retrieve the existing message recording control object.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="key">The message recording control object's key</param>
        /// <param name="lockObject">Whether to lock the object for exclusive update (has to be paired with unlocking action with the same lockToken)</param>
        /// <returns>Message recording control object</returns>
        public static MessageRecordingStateControl? GetMsgRecControlObject(GridConnection conn, string key, bool lockObject = false)
        {
            var namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE; // default namespace
            if (key == MSG_REC_CONTROL_METADATA_KEY)
            {
                namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT; // this namespace has a timeout for timely cleanup of obsolete data
            }
            var msgRecControlCache = new CacheBuilder<string, MessageRecordingStateControl>(namespaceToUse, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();

            if (msgRecControlCache != null)
            {
                CacheResponse<string, MessageRecordingStateControl> result = null;
                if (!lockObject)
                {
                    result = msgRecControlCache.Read(key);
                }
                else
                {
                    result = msgRecControlCache.ReadExclusive(key);
                }

                switch (result.Result)
                {
                    case ServerResult.Retrieved:
                    case ServerResult.NotModified:
                        return result.Value;

                    case ServerResult.NotFound:
                        return null;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state object in the namespace '{namespaceToUse}': {result.Result}.");
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the message recording control object.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="key">The message recording control object's key</param>
        public static async Task RemoveMsgRecControlObject(GridConnection conn, string key)
        {
            var namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE; // default
            if (key == MSG_REC_CONTROL_METADATA_KEY)
            {
                namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT; // this namespace has a timeout for timely cleanup of obsolete data
            }
            var msgRecControlCache = new CacheBuilder<string, MessageRecordingStateControl>(namespaceToUse, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
            if (msgRecControlCache != null)
            {
               await msgRecControlCache.RemoveAsync(key);
            }
        }

        /// <summary>
        /// Set status in the message recording control metadata object.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="status">New status</param>
        /// <param name="key">The message recording control object's key</param>
        public static void SetStatusForMsgRecControlObject(GridConnection conn, MessageRecordingStatus status, DateTimeOffset stopTime, string key)
        {
            var namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE; // default
            if (key == MSG_REC_CONTROL_METADATA_KEY)
            {
                namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT; // this namespace has a timeout for timely cleanup of obsolete data
            }
            var msgRecControlCache = new CacheBuilder<string, MessageRecordingStateControl>(namespaceToUse, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();

            if (msgRecControlCache != null)
            {
                var getResult = msgRecControlCache.ReadExclusive(key);

                switch (getResult.Result)
                {
                    case ServerResult.Retrieved:
                    case ServerResult.NotModified:

                        MessageRecordingStateControl? controlObj = getResult.Value;
                        if (controlObj != null)
                        {
                            controlObj.Status = status;
                            if (stopTime != DateTimeOffset.MinValue)
                            {
                                controlObj.StopTime = stopTime.ToUnixTimeSeconds();
                            }
                            var controlUpdateResult = msgRecControlCache.UpdateAndReleaseExclusive(key, controlObj, getResult.LockToken);
                            switch (controlUpdateResult.Result)
                            {
                                case ServerResult.Updated:
                                    break;
                                default:
                                    throw new Exception($"Unexpected response from AldaTor service while updating Message Recording control object in the namespace '{namespaceToUse}': {controlUpdateResult.Result}.");
                            }
                        }
                        else
                        {
                            string errorMessage = "Unable to cast obtained message recording control object to type MessageRecordingStateControl";
                            _logger.LogError(errorMessage);
                            throw new Exception(errorMessage);
                        }
                        break;

                    case ServerResult.NotFound:
                        // Nothing to update
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state control object from namespace '{namespaceToUse}': {getResult.Result}.");
                }
            }
        }

        /// <summary>
        /// Adds a host-level error to the message recording control object.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="currentOperation">Current operation that has error out on the host</param>
        /// <param name="hostLevelErrorMsg">The message to set to the host-level result</param>
        /// <param name="highLevelErrorMsg">The message to set to the result for the entire recording</param>
        /// <param name="key">The message recording control object's key</param>
        public static void AddHostLevelErrorToMsgRecControlObject(GridConnection conn, MessagePlayerCommand currentOperation, string hostLevelErrorMsg, string highLevelErrorMsg, string key)
        {
            var namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE; // default
            if (key == MSG_REC_CONTROL_METADATA_KEY)
            {
                namespaceToUse = MSG_REC_CONTROL_METADATA_NAMESPACE_SHORT; // this namespace has a timeout for timely cleanup of obsolete data
            }
            var msgRecControlCache = new CacheBuilder<string, MessageRecordingStateControl>(namespaceToUse, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<MessageRecordingStateControl>, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();

            if (msgRecControlCache != null)
            {
                var getResult = msgRecControlCache.ReadExclusive(key);

                switch (getResult.Result)
                {
                    case ServerResult.Retrieved:
                    case ServerResult.NotModified:

                        MessageRecordingStateControl? controlObj = getResult.Value;
                        if (controlObj != null)
                        {
                            controlObj.Operation = currentOperation;
                            controlObj.Status = MessageRecordingStatus.Error;
                            // Set the host-level error
                            var hostIP = Toolbox.GetLocalIPAddress();
                            if (controlObj.HostLevelProgress == null)
                            {
                                controlObj.HostLevelProgress = new Dictionary<string, OperationProgress>();
                            }
                            // Add current host's progress state
                            if (controlObj.HostLevelProgress.ContainsKey(hostIP))
                            {
                                OperationProgress hostProgress = controlObj.HostLevelProgress[hostIP];
                                hostProgress.Message = hostLevelErrorMsg;
                                hostProgress.LastReported = DateTimeOffset.UtcNow;
                                controlObj.HostLevelProgress[hostIP] = hostProgress;
                            }
                            else
                            {
                                OperationProgress hostProgress = new()
                                {
                                    HostProgressPercent = 0,
                                    LastReported = DateTimeOffset.UtcNow,
                                    Message = hostLevelErrorMsg
                                };
                                controlObj.HostLevelProgress.Add(hostIP, hostProgress);
                            }
                            // Set high-level error for the entire recording operation
                            controlObj.StatusMessage = highLevelErrorMsg;
                            var controlUpdateResult = msgRecControlCache.UpdateAndReleaseExclusive(key, controlObj, getResult.LockToken);
                            switch (controlUpdateResult.Result)
                            {
                                case ServerResult.Updated:
                                    break;
                                default:
                                    throw new Exception($"Unexpected response from AldaTor service while updating Message Recording control object (namespace: '{namespaceToUse}'): {controlUpdateResult.Result}.");
                            }
                        }
                        else
                        {
                            string errorMessage = "Unable to cast obtained message recording control object to type MessageRecordingStateControl";
                            _logger.LogError(errorMessage);
                            throw new Exception(errorMessage);
                        }
                        break;

                    case ServerResult.NotFound:
                        // Nothing to update
                        break;

                    default:
                        throw new Exception($"Unexpected response from AldaTor service while reading the message recording state control object (namespace: '{namespaceToUse}'): {getResult.Result}.");
                }
            }
        }

        /// <summary>
        /// Sends a specific player command to the Message Recording Player worker.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <param name="playerCommand">Message Recording Player command</param>
        /// <param name="commandParameter">Command parameter</param>
        /// <param name="recordingId">The ID of the recording that needs to be played</param>
        public static async Task StartMessageRecordingPlayerAndProcessCommand(string recordingId, MessagePlayerCommand playerCommand, string? commandParameter, GridConnection conn, ILogger? logger = null)
        {
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }

            var cmdSwitchParam = new MessagePlayerCommandParameter {
                RecordingId = recordingId,
                CommandId = playerCommand,
                Parameter = commandParameter,
            };
            try
            {
                var memoryStream = new MemoryStream();
                CamelCaseJsonSerialization.Serialize<MessagePlayerCommandParameter>(cmdSwitchParam, memoryStream);
                byte[] igParamBytes = memoryStream.ToArray();
                // Error message (if any), which will be used to troubleshoot an IG
                var errorMessage = "";
                var igName = "__MessageRecordingPlayer_IG";

                var igId = igName.ToInvocationGridId();
                var igOptions = new InvocationGridOptions()
                {
                    EnableSimulationSupport = true,
                };
                try
                {
                    InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
                }
                catch (ObjectNotFoundException)
                {
                    // IG doesn't exist, jump to start the new IG instance
                    InvocationGridManager.StartPreinstalledIG(
                        conn,
                        igName,
                        IG_MSG_PLAYER_WORKER_EXE_NAME,
                        errorMessage,
                        IG_MSG_PLAYER_WORKER_DIR,
                        igParamBytes,
                        igOptions);
                }

                // Process the Start command invoke-once command
                if (playerCommand == MessagePlayerCommand.Start)
                {
                    InvokeMessageRecordingPlayerCommand(igName, conn, cmdSwitchParam);
                }
            }
            catch (Exception e)
            {
                var logMsg = $"Unexpected error while starting up the Message Recording Player ({e.Message}).";
                _logger.LogError(e, logMsg);
                // In case of error when having started the Player IG, stop it right away
                InvocationGridManager.StopIG(conn, "__MessageRecordingPlayer_IG");

                throw new Exception(e.Message, e);
            }

            // Process all the other player commands except for the Start command
            if (playerCommand == MessagePlayerCommand.Rerun
                || playerCommand == MessagePlayerCommand.Reset
                || playerCommand == MessagePlayerCommand.SeekTime
                || playerCommand == MessagePlayerCommand.SeekTimeEnd
                || playerCommand == MessagePlayerCommand.ContinuousReplay
                || playerCommand == MessagePlayerCommand.ContinuousReplayNoSleep)
            {
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, cmdSwitchParam);
            }
            else if (playerCommand == MessagePlayerCommand.ReplayDelayUpdate
                     || playerCommand == MessagePlayerCommand.ReplayAllowBackInTime
                     || playerCommand == MessagePlayerCommand.ChannelFilterUpdated
                     || playerCommand == MessagePlayerCommand.ClearBuffers)
            {
                await InvokeMessageRecordingPlayerSMICommand(conn, cmdSwitchParam);
            }
        }

        /// <summary>
        /// Stops the message recording player 
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static void StopMessageRecordingPlayer(GridConnection conn, ILogger? logger=null)
        {
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            var igName = "__MessageRecordingPlayer_IG";

            // Check whether IG exists and stop it if so, otherwise return
            try
            {
                var igId = igName.ToInvocationGridId();
                InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
            }
            catch (ObjectNotFoundException)
            {
                // IG doesn't exist, no further actions required
                return;
            }

            try
            {
                var cmdSwitchParam = new MessagePlayerCommandParameter {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.Stop,
                    Parameter = null,
                };
                // Invoke configured command handler
                InvokeMessageRecordingPlayerCommand(igName, conn, cmdSwitchParam);
                // Stop the Message Recording Player IG
                InvocationGridManager.StopIG(conn, igName);
            }
            catch (Exception e)
            {
                var logMsg = $"Unexpected error while stopping up the Message Recording Player ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        /// <summary>
        /// Pauses the message recording player 
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static void PauseMessageRecordingPlayer(GridConnection conn, ILogger? logger=null)
        {
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            try
            {
                var cmdSwitchParam = new MessagePlayerCommandParameter {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.Pause,
                    Parameter = null,
                };
                // Invoke configured command handler
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, cmdSwitchParam);
            }
            catch (Exception e)
            {
                var logMsg = $"Unexpected error while pausing up the Message Recording Player ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        /// <summary>
        /// Resumes the message recording player 
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        public static void ResumeMessageRecordingPlayer(GridConnection conn, ILogger? logger=null)
        {
            // If the log is provided, use it as client's logger
            if (logger != null && logger != NullLogger.Instance)
            {
                _logger = logger;
            }
            try
            {
                var cmdSwitchParam = new MessagePlayerCommandParameter {
                    RecordingId = string.Empty,
                    CommandId = MessagePlayerCommand.Resume,
                    Parameter = null,
                };
                // Invoke configured command handler
                InvokeMessageRecordingPlayerCommand("__MessageRecordingPlayer_IG", conn, cmdSwitchParam);
            }
            catch (Exception e)
            {
                var logMsg = $"Unexpected error while resuming up the Message Recording Player ({e.Message}).";
                _logger.LogError(e, logMsg);
                throw new Exception(logMsg, e);
            }
        }

        internal static void InvokeMessageRecordingPlayerCommand(string igName, GridConnection conn, MessagePlayerCommandParameter commandParam)
        {
            var memoryStream = new MemoryStream();
            CamelCaseJsonSerialization.Serialize<MessagePlayerCommandParameter>(commandParam, memoryStream);
            byte[] igParamBytes = memoryStream.ToArray();
            // Invoke once IG message recorder command
            InvokeResponse response = conn.InvokeOnce(igName, MessagePlayerCommandInvokeOnceHandler, igParamBytes, TimeSpan.FromSeconds(INVOKE_ONCE_TIMEOUT));
            // Other error message
            string errorMessage = string.Empty;

            switch (response.Result)
            {
                case ServerResult.OperationFailed:
                    // Check returned error message
                    if (response.ErrorData != null)
                    {
                        errorMessage = Encoding.UTF8.GetString(response.ErrorData);
                        _logger.LogError(errorMessage);
                    }
                    else
                    {
                        errorMessage = "Unhandled exception during the message player command invocation.";
                    }

                    throw new Exception(errorMessage);
                case ServerResult.OperationSuccessful:
                    // Check returned result object whether all hosts managed to perform the requested operation 
                    if (response.ResultObject == null)
                    {
                        throw new Exception($"The {commandParam.CommandId} operation unexpectedly returned a null result.");
                    }

                    var returnedBytes = response.ResultObject;
                    var result = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new MemoryStream(returnedBytes));
                    // Process hosts that had an error
                    foreach (InvokeOnceEvalHostResult item in result.Where(r => !r.Result))
                    {
                        errorMessage += $"Host {item.HostIP} - {item.ResultMessage}. ";
                    }

                    if (result.Count == 0)
                    {
                        errorMessage = $"No hosts processed the {commandParam.CommandId} command.";
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _logger.LogError(errorMessage);
                        throw new Exception(errorMessage);
                    }
                    break;
                default:
                    throw new NotSupportedException($"Unexpected invoke response: {response.Result}");
            }
        }

        internal static async Task InvokeMessageRecordingPlayerSMICommand(GridConnection conn, MessagePlayerCommandParameter commandParam)
        {
            var memoryStream = new MemoryStream();
            CamelCaseJsonSerialization.Serialize<MessagePlayerCommandParameter>(commandParam, memoryStream);
            var paramBytes = memoryStream.ToArray();
            // Invoke SMI handler
            var response = await new CacheBuilder<Guid, byte[]>("__aldator_msg_rec_persisted_ctl", conn)
                .SetClientCache("None", 0)
                .Build()
                .SingleObjectInvokeAsync(ConnectorConstants.PersistedMessagesSMIObjectKey, "persisted_msgs_smi_call", paramBytes);
            // Other error message
            string errorMessage = string.Empty;

            switch (response.Result)
            {
                case ServerResult.OperationFailed:
                    // Check returned error message
                    if (response.ErrorData != null)
                    {
                        errorMessage = Encoding.UTF8.GetString(response.ErrorData);
                        _logger.LogError(errorMessage);
                    }
                    else
                    {
                        errorMessage = "Unhandled exception during the message player SMI command invocation.";
                    }
                    throw new Exception(errorMessage);
                case ServerResult.OperationSuccessful:
                    // Check returned result object whether all hosts managed to perform the requested operation 
                    if (response.ResultObject == null)
                    {
                        throw new Exception($"The {commandParam.CommandId} operation unexpectedly returned a null result.");
                    }

                    var returnedBytes = response.ResultObject;
                    var result = CamelCaseJsonSerialization.Deserialize<SMIOperationResult>(new MemoryStream(returnedBytes));
                    // Process only error result
                    if (!result.Result)
                    {
                        errorMessage += $"Host {result.HostIP} - {result.ResultMessage}. ";
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _logger.LogError(errorMessage);
                        throw new Exception(errorMessage);
                    }
                    break;
                default:
                    throw new NotSupportedException($"Unexpected SMI invoke response: {response.Result}");
            }
        }

        /// <summary>
        /// Adds or updates the message recording player's IG state control object. If does not exists, creates a new one.
        /// </summary>
        /// <param name="conn">A connection to a AldaTor service</param>
        /// <returns>Message recording connector's state object</returns>
        public static async Task AddOrUpdateMsgRecPlayerIgTrackingObject(GridConnection conn, int igLiveTrackerObjectTimeoutSecs)
        {
            var igId = "__MessageRecordingPlayer_IG".ToInvocationGridId();

            var cache = new CacheBuilder<string, IGLiveTracker>("__aldator_ig_live_tracking", conn)
                            .SetSerialization(CamelCaseJsonSerialization.Serialize<IGLiveTracker>, CamelCaseJsonSerialization.Deserialize<IGLiveTracker>)
                            .SetObjectTimeout(TimeSpan.FromSeconds(igLiveTrackerObjectTimeoutSecs), TimeoutType.Absolute)
                            .Build();
            var igTracker = new IGLiveTracker() {
                IGName = "__MessageRecordingPlayer_IG",
                LastActivityTime = DateTimeOffset.Now,
            };
            await cache.AddOrUpdateAsync(igId.ToString(), igTracker);
        }
    }
}
