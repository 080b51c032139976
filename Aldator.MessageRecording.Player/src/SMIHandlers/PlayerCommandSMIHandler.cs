/*
 * Serves single-object invocations made against the persisted-recordings control cache. Each call
 * must carry the expected operation id. Its JSON payload becomes a command that a fresh
 * OperationHandler carries out as get, get-all, delete or delete-all. The answer is a serialized
 * result with a success flag, a message, the local IP address and a UTC timestamp. The constructor
 * builds the cache once and exposes it so that Startup can register SMIOperationHandler against
 * it.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Common;
using Aldator.MessageRecording.Client.Parameters;
using System.Collections.Concurrent;

namespace Aldator.MessageRecording.Player.SMIHandlers
{
    /// <summary>
    /// This provides the delegate for the SingleObjectInvokeHandler in the MsgRecStateControl
    /// </summary>
    public class PlayerCommandSMIHandler
    {
        //The connection to the AldaTor instance
        private GridConnection _conn;

        //The logger
        private ILogger _logger;
        //The container for all of the configuration information
        private IConfiguration _serviceConfiguration;

        //The cache for the persisted message recordings
        //An entry for each recording is inserted, aggregating the path to the stored recording
        public Cache<Guid, byte[]> PersistedMsgRecControlCache;

        /// <summary>
        /// Values are raw byte arrays, so no serializer is set. The recordings cache in the
        /// invoke-once handler, by contrast, uses camel-case JSON.
        /// </summary>
        public PlayerCommandSMIHandler(GridConnection conn, ILogger logger, IConfiguration serviceConfiguration)
        {
            _conn = conn;
            _logger = logger;
            _serviceConfiguration = serviceConfiguration;

            //Create the persisted message recording-related cache
            PersistedMsgRecControlCache = new CacheBuilder<Guid, byte[]>("__aldator_msg_rec_persisted_ctl", conn)
               .SetClientCache("None", 0)
               .Build();
        }

        /// <summary>
        /// The handler for the SMI call that deals with persisted message recordings, like retrieving information stored
        /// on the TEDS context cache regarding one or all recordings, removing unneeded entries or altering their data.
        /// </summary>
        /// <param name="key">Not used for this operation type, since it affects the aggregate of entries in the message recording
        /// control-related cache.</param>
        /// <param name="invokeArgs">The serialized version of the <see cref="MessagePlayerCommandParameter"/> object instance.</param>
        /// <returns>A Task that resolves to the Task serialized result.</returns>
        public async Task<byte[]> SMIOperationHandler(Guid key, SingleObjectInvokeArgs invokeArgs)
        {
            // Starts as false, so an unrecognized command id returns success false together with the
            // "Unknown action" message.
            bool returnValue = false;
            string strMsg = String.Empty;
            OperationHandler? operationHandler = null;
            MessagePlayerCommandParameter? msgPlayerParameter = null;

            // This check sits outside the try block. A wrong operation id therefore throws to the
            // caller instead of producing a serialized failure result.
            if(invokeArgs.OperationId != "persisted_msgs_smi_call")
                throw new ArgumentException("Unexpected operation requested. Expected: persisted_msgs_smi_call");

            try
            {
                using var ms = new MemoryStream(invokeArgs.Bytes);

                // A malformed payload throws here. The failure message then shows an empty command
                // id, because msgPlayerParameter is still null.
                msgPlayerParameter = CamelCaseJsonSerialization.Deserialize<MessagePlayerCommandParameter>(ms);

                // A new handler is built on every call, so no operation state carries over between
                // invocations.
                operationHandler = new OperationHandler(_logger, _serviceConfiguration, null); //the cache instance can be null here
                operationHandler.Initialize(msgPlayerParameter, _conn);

                //NO additional parameters for all the supported commands in this context.
                switch (msgPlayerParameter.CommandId)
                {
                    case MessagePlayerCommand.GetPersistedMessageRecording:

                        returnValue = await operationHandler.GetPersistedMessageRecordingAsync(msgPlayerParameter, _conn, _logger);

                        break;

                    case MessagePlayerCommand.GetAllPersistedMessageRecordings:

                        returnValue = await operationHandler.GetAllPersistedMessageRecordingsAsync(msgPlayerParameter, _conn, _logger);

                        break;

                    case MessagePlayerCommand.DeletePersistedMessageRecording:

                        returnValue = await operationHandler.DeletePersistedMessageRecordingAsync(msgPlayerParameter, _conn, _logger);

                        break;

                    case MessagePlayerCommand.DeleteAllPersistedMessageRecordings:

                        returnValue = await operationHandler.DeleteAllPersistedMessageRecordingsAsync(msgPlayerParameter, _conn, _logger);

                        break;

                    default: strMsg = $"Unknown action: {msgPlayerParameter.CommandId}";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from deserialization or the awaited operations lands here. It
                // forces returnValue to false whatever the operation had returned.
                returnValue = false;
                strMsg = $"An error occurred while processing the {msgPlayerParameter?.CommandId} operation: {ex.Message}";

                _logger.LogError(ex, $"Exception while processing the {msgPlayerParameter?.CommandId} persisted message recording operation (OperationId: {invokeArgs.OperationId}).");
            }

            // The local IP address and UTC timestamp let the caller tell which host produced each
            // answer and when.
            var operationResult = new SMIOperationResult(returnValue, strMsg, Toolbox.GetLocalIPAddress(), DateTimeOffset.UtcNow);

            var resultStream = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(operationResult, resultStream);

            return resultStream.ToArray();
        }
    }
}
