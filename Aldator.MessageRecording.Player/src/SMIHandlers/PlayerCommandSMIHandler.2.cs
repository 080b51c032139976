/*
 * Serves single-object invocations for persisted message recordings. Each call checks the
 * operation id and reads a camelCase JSON MessagePlayerCommandParameter from the request bytes. It
 * then builds a new OperationHandler, initialized with that parameter and the shared grid
 * connection. The command id chooses one of four persisted-recording operations: get one, get all,
 * delete one or delete all. The outcome is returned as a JSON-serialized SMIOperationResult.
 */
using Aldator.MessageRecording.Client;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common.MessageRecording;
using Microsoft.Extensions.Configuration;

namespace Aldator.MessageRecording.Player.SMIHandlers
{
    /// <summary>
    /// Defines the SMI handler details for the AldaTor Digital Twins(TM) MessageRecording player module.
    /// </summary>
    public class PlayerCommandSMIHandler
    {
        GridConnection _conn;
        private ILogger _logger;
        private IConfiguration _serviceConfiguration;

        /// <summary>
        /// The grid cache is opened once in the constructor on the same connection the handler
        /// uses, and it is public, so code holding the handler can reach it.
        /// </summary>
        public Cache<Guid, byte[]> PersistedMsgRecControlCache;

        public PlayerCommandSMIHandler(GridConnection conn, ILogger logger, IConfiguration serviceConfiguration)
        {
            _conn = conn;
            _logger = logger;
            _serviceConfiguration = serviceConfiguration;
            PersistedMsgRecControlCache = new CacheBuilder<Guid, byte[]>("__aldator_msg_rec_persisted_ctl", conn)
                .SetClientCache("None", 0).Build();
        }

        /// <summary>
        /// Only a wrong operation id reaches the caller as an exception; an unknown command still
        /// yields a serialized result.
        /// </summary>
        public async Task<byte[]> SMIOperationHandler(Guid key, SingleObjectInvokeArgs invokeArgs)
        {
            bool bSuccess = false;
            string strMsg = string.Empty;

            OperationHandler? operationHandler = null;

            if (invokeArgs.OperationId != "persisted_msgs_smi_call")
            {
                throw new ArgumentException("Unexpected operation requested. Expected: persisted_msgs_smi_call");
            }

            // The request bytes must hold camelCase JSON, the same format used for the response.
            MemoryStream ms = new MemoryStream(invokeArgs.Bytes);
            MessagePlayerCommandParameter messagePlayerParameter = CamelCaseJsonSerialization.Deserialize<MessagePlayerCommandParameter>(ms)!;
            // A fresh handler is created and initialized on every call, with null as its third
            // argument.
            operationHandler = new OperationHandler(_logger, _serviceConfiguration, null);
            operationHandler.Initialize(messagePlayerParameter, _conn);
            switch (messagePlayerParameter.CommandId)
            {
                case MessagePlayerCommand.GetPersistedMsgRecording:
                    bSuccess = await operationHandler.GetPersistedMessageRecordingAsync(messagePlayerParameter, _conn, _logger);
                    break;
                case MessagePlayerCommand.GetAllPersisedtedMsgRecordings:
                    bSuccess = await operationHandler.GetAllPersistedMessageRecordingsAsync(messagePlayerParameter, _conn, _logger);
                    break;
                case MessagePlayerCommand.DelPersistedMsgRecording:
                    bSuccess = await operationHandler.DeletePersistedMessageRecordingAsync(messagePlayerParameter, _conn, _logger);
                    break;
                case MessagePlayerCommand.DelAllPersistedMsgRecordings:
                    bSuccess = await operationHandler.DeleteAllPersistedMessageRecordingsAsync(messagePlayerParameter, _conn, _logger);
                    break;
                // An unrecognized command is not an error here. For example, StartMessagePlayback
                // gives a result with success false and the message "Unknown action:
                // StartMessagePlayback".
                default:
                    strMsg = $"Unknown action: {messagePlayerParameter.CommandId}";
                    break;
            }

            // For the four known commands the message stays empty even when the operation returns
            // false, so callers must read the success flag. The result also carries this host's
            // local IP and the current UTC time.
            var result = new SMIOperationResult(bSuccess, strMsg, Toolbox.GetLocalIPAddress(), DateTimeOffset.UtcNow);
            var message = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(result, message);
            return message.ToArray();

        }

    }
}
