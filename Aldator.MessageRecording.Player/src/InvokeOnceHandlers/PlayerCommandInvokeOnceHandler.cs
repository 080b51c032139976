/*
 * Runs player commands sent through the grid's invoke-once mechanism and merges the per-host
 * outcomes into one list. The synchronous Evaluate blocks on EvaluateAsync. That method
 * deserializes the command, starts playback, only logs stop, pause and resume, and hands staging,
 * persisting and artifact deletion to a new OperationHandler bound to the shared recordings cache.
 * Each host answers with a one-element JSON list holding its result. Merge concatenates two such
 * lists, so repeated merges build the full list. Dispose disposes every handler held in the
 * operation dictionary, and it does so only once.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.MethodInvocation;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using System.Collections.Concurrent;

namespace Aldator.MessageRecording.Player.InvokeOnceHandlers
{
    /// <summary>
    /// The IG invoke handler for getting the status of the IG Simulations, and controlling them.
    /// </summary>
    internal class PlayerCommandInvokeOnceHandler : InvokeOnceHandler, IDisposable
    {
        //For Id-related IOHandler instances
        private ConcurrentDictionary<string, OperationHandler> _operationAnchor = new ConcurrentDictionary<string, OperationHandler>();

        /// <summary>
        /// Set on the first Dispose call so that later calls return immediately.
        /// </summary>
        private bool _isDisposed;

        private ILogger _logger;
        private GridConnection _conn;
        private IConfiguration _serviceConfiguration;

        /// <summary>
        /// String-keyed recording state cache with camel-case JSON serialization. The same instance
        /// is given to every OperationHandler created in EvaluateAsync.
        /// </summary>
        private Cache<string, MessageRecordingStateControl> _msgRecCache;

        /// <summary>
        /// The Message Play back IG's InvokeOnce handler.
        /// </summary>
        public PlayerCommandInvokeOnceHandler(GridConnection conn, ILogger logger, IConfiguration serviceConfiguration) : base(conn, logger)
        {
            this._logger = logger;
            this._conn = conn;
            this._serviceConfiguration = serviceConfiguration;

            _msgRecCache = new CacheBuilder<string, MessageRecordingStateControl>("__aldator_msg_recordings", conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
        }

        //This is called on an IG called for the specific IG instance
        public override byte[] Evaluate(byte[] paramBytes)
        {
            // The base override is synchronous, so this blocks the calling thread until the async
            // work finishes. Exceptions that EvaluateAsync does not catch surface here.
            return EvaluateAsync(paramBytes).GetAwaiter().GetResult();
        }

        public async Task<byte[]> EvaluateAsync(byte[] paramBytes)
        {
            string strMsg = string.Empty;
            bool success;

            // Deserialization is outside the try block. A malformed payload therefore throws out
            // of Evaluate rather than producing a failure result.
            using var ms = new MemoryStream(paramBytes);
            var msgPlayerParameter = CamelCaseJsonSerialization.Deserialize<MessagePlayerCommandParameter>(ms);

            try
            {
                switch (msgPlayerParameter.CommandId)
                {
                    case MessagePlayerCommand.StartMessagePlayback:
                        _logger.LogInformation("The Message Playback simulation is started.");
                        // Passes the command and recording ids to the static simulation processor,
                        // which Startup already initialized with the folder and chunk size.
                        MsgPlayerSimulationProcessor.StartCommandInit(msgPlayerParameter.CommandId, msgPlayerParameter.RecordingId);
                        break;

                    case MessagePlayerCommand.StopMessagePlayback:
                        _logger.LogInformation("The Message Playback simulation is stopped.");
                        break;

                    case MessagePlayerCommand.Pause:
                        _logger.LogInformation("The Message Playback simulation is paused.");
                        break;

                    case MessagePlayerCommand.Resume:
                        _logger.LogInformation("The Message Playback simulation is resumed.");
                        break;

                    case MessagePlayerCommand.PersistMessages:

                        // Each command gets its own handler, initialized from the same parameter.
                        // Parameter is converted with ToString, so a null Parameter throws and is
                        // reported as a failure.
                        var persistHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), persistHandler);
                        persistHandler.Initialize(msgPlayerParameter, _conn);

                        await persistHandler.PersistMessagesAsync(msgPlayerParameter.Parameter.ToString());

                        break;

                    case MessagePlayerCommand.StageMessages:

                        var stageHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), stageHandler);
                        stageHandler.Initialize(msgPlayerParameter, _conn);

                        await stageHandler.StageMessagesAsync(msgPlayerParameter.Parameter.ToString());

                        break;

                    case MessagePlayerCommand.GetRecordingContent:

                        var recordingContentHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), recordingContentHandler);
                        recordingContentHandler.Initialize(msgPlayerParameter, _conn);

                        // The deletion calls are synchronous, unlike the awaited staging and
                        // persisting calls above.
                        recordingContentHandler.DeleteMessageRecordingArtifacts();

                        break;

                    case MessagePlayerCommand.DeleteMultipleRecordings:

                        var deleteRecordingsHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), deleteRecordingsHandler);
                        deleteRecordingsHandler.Initialize(msgPlayerParameter, _conn);

                        deleteRecordingsHandler.DeleteSpecifiedMessageRecordingArtifacts();

                        break;

                    case MessagePlayerCommand.StageMultipleRecordings:

                        var stageRecordingsHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), stageRecordingsHandler);
                        stageRecordingsHandler.Initialize(msgPlayerParameter, _conn);

                        // Unlike the single-recording stage and persist cases, this call is not
                        // awaited here.
                        stageRecordingsHandler.StageMessagesForAllRecordingsAsync(msgPlayerParameter.CommandId, msgPlayerParameter.Parameter.ToString());

                        break;

                    case MessagePlayerCommand.PersistMultipleRecordings:

                        var persistRecordingsHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        _operationAnchor.TryAdd(Guid.NewGuid().ToString(), persistRecordingsHandler);
                        persistRecordingsHandler.Initialize(msgPlayerParameter, _conn);

                        persistRecordingsHandler.PersistMessagesForAllRecordingsAsync(msgPlayerParameter.CommandId, msgPlayerParameter.Parameter.ToString());

                        break;
                }

                // Reached for every command that did not throw, including ids that match no case.
                // Those report success with an empty message.
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                // The exception text becomes this host's message, and the flag is false.
                strMsg = ex.Message ?? string.Empty;

                _logger.LogError(ex, $"Error processing the {msgPlayerParameter.CommandId} operation in the MessageRecording Player's InvokeOnce event handler: {ex.Message}");
            }
            
            var returnResult = new InvokeOnceEvalHostResult(success, strMsg, Toolbox.GetLocalIPAddress(), DateTimeOffset.UtcNow);

            var resultList = new List<InvokeOnceEvalHostResult> { returnResult };

            // Wrapping the single result in a list gives every host's answer the shape Merge
            // expects. For example, hosts answering [A] and [B] merge to [A, B].
            return SerializeResult(resultList);
        }

        public override byte[] Merge(byte[] result1Bytes, byte[] result2Bytes)
        {
            // Null inputs are only logged. DeserializeResult turns them into empty lists, so
            // merging null with [A] returns [A].
            if (result1Bytes == null || result2Bytes == null)
            {
                _logger.LogWarning(
                    "[PlayerCommandInvokeOnceHandler.Merge] One or both merge inputs are null. result1Bytes: {Result1State}, result2Bytes: {Result2State}",
                    result1Bytes == null ? "null" : "not null",
                    result2Bytes == null ? "null" : "not null");
            }

            var result1 = DeserializeResult(result1Bytes);
            var result2 = DeserializeResult(result2Bytes);

            // If one side is empty, the other side is returned re-serialized. Two empty inputs
            // therefore give an empty byte array.
            if (result1.Count == 0)
            {
                return SerializeResult(result2);
            }

            if (result2.Count == 0)
            {
                return SerializeResult(result1);
            }

            // result2 is appended after result1, so entry order follows the order of merging, not
            // host identity.
            result1.AddRange(result2);

            return SerializeResult(result1);
        }

        private static List<InvokeOnceEvalHostResult> DeserializeResult(byte[] bytes)
        {
            // Null or zero-length bytes read back as an empty list. This matches what
            // SerializeResult writes for an empty list.
            if (bytes == null || bytes.Length == 0)
            {
                return new List<InvokeOnceEvalHostResult>();
            }

            using var ms = new MemoryStream(bytes);
            var result = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(ms);

            // A null result from deserialization becomes an empty list, so callers can always read
            // Count.
            return result ?? new List<InvokeOnceEvalHostResult>();
        }

        private static byte[] SerializeResult(List<InvokeOnceEvalHostResult> result)
        {
            // An empty list serializes to zero bytes rather than to an empty JSON array.
            if (result == null || result.Count == 0)
            {
                return Array.Empty<byte>();
            }

            using var ms = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(result, ms);

            return ms.ToArray();
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Handlers are released only on explicit disposal, not on a finalizer path.
            if (disposing)
            {
                if (_operationAnchor != null)
                {
                    foreach (var opItem in _operationAnchor.Values)
                        opItem.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
