/*
 * Carries out player commands sent by invoke-once and merges the answers of all hosts into one
 * JSON list. Evaluate blocks on EvaluateAsync. EvaluateAsync only logs the play, stop, pause and
 * resume commands. For staging, persisting and deleting, it creates a new OperationHandler bound
 * to the shared recordings cache, initializes it, and then runs the operation. Each handler it
 * creates is stored in the operation dictionary, even when the operation fails, so that Dispose
 * releases all of them. Merge concatenates two host lists, so repeated merges build the full list.
 */
using System.Collections.Concurrent;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Client;
using Aldator.Client.MethodInvocation;
using Aldator.Connectors.Common;
using Aldator.Modules.Common;
using Aldator.MessageRecording.Client.Parameters;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
namespace Aldator.MessageRecording.Player.InvokeOnceHandlers
{
    /// <summary>
    /// Defines the invoke once handler for AldaTor Digital Twins(TM) MessageRecording's player core.
    /// </summary>
    internal class PlayerCommandInvokeOnceHandler : InvokeOnceHandler, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call, so that later calls return at once.
        /// </summary>
        bool _isDisposed;

        /// <summary>
        /// Holds the logging reference passed into the constructor.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// The AldaTor Connection.
        /// </summary>
        GridConnection _conn;

        /// <summary>
        /// Configured Environment Params
        /// </summary>
        private IConfiguration _serviceConfiguration;

        /// <summary>
        /// The cache for message recording configruation.
        /// </summary>
        private Cache<string, MessageRecordingStateControl> _msgRecCache;

        public PlayerCommandInvokeOnceHandler(GridConnection conn, ILogger logger, IConfiguration serviceConfiguration)
            : base(conn, logger)
        {
            _logger = logger;
            _conn = conn;
            _serviceConfiguration = serviceConfiguration;

            // One cache instance for the "__aldator_msg_recordings" namespace, with camel-case
            // JSON serialization. Every OperationHandler created here shares it.
            _msgRecCache = new CacheBuilder<string, MessageRecordingStateControl>("__aldator_msg_recordings", conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingStateControl>)
                .Build();
        }

        /// <summary>
        /// Each handler is stored under a new Guid, so each one gets its own entry. Entries are
        /// never removed, so the dictionary holds every handler created until Dispose.
        /// </summary>
        private ConcurrentDictionary<string, OperationHandler> _operationAnchor = new ConcurrentDictionary<string, OperationHandler>();
        public override byte[] Evaluate(byte[] paramBytes)
        {
            // The synchronous override blocks the calling thread until EvaluateAsync finishes.
            return EvaluateAsync(paramBytes).GetAwaiter().GetResult();
        }
        public async Task<byte[]> EvaluateAsync(byte[] paramBytes)
        {
            byte[] retVal = null;
            bool success;
            string strMsg = string.Empty;
            OperationHandler? operationHandler = null;

            // The payload is deserialized outside the try, so a malformed payload throws out of
            // Evaluate rather than producing a failure answer.
            MemoryStream ms = new MemoryStream(paramBytes);
            MessagePlayerCommandParameter msgPlayerParameter = CamelCaseJsonSerialization.Deserialize<MessagePlayerCommandParameter>(ms);

            try
            {
                switch (msgPlayerParameter.CommandId)
                {
                    // These four commands only write a log line, and they report success.
                    case MessagePlayerCommand.BeginPlay:
                        _logger.LogInformation("Message Playback Simulation is started.");
                        break;
                    case MessagePlayerCommand.Stop:
                        _logger.LogInformation("AldaTor Message Player is stopped.");
                        break;
                    case MessagePlayerCommand.Pause:
                        _logger.LogInformation("AldaTor Message Player is paused.");
                        break;
                    case MessagePlayerCommand.Resume:
                        _logger.LogInformation("AldaTor Message Player is resumed.");
                        break;
                    case MessagePlayerCommand.PersistMessages:
                        // Each command gets a fresh handler, which is initialized with the
                        // parameter and connection before its operation runs.
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        // A null Parameter makes ToString throw. The exception is caught below and
                        // reported as a failure.
                        await operationHandler.PersistMessagesAsync(msgPlayerParameter.Parameter.ToString()!);
                        break;
                    case MessagePlayerCommand.StageMessages:
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        await operationHandler.StageMessagesAsync(msgPlayerParameter.Parameter.ToString()!);
                        break;
                    case MessagePlayerCommand.ClearMessageRecording:
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        // Deletion runs synchronously, unlike the awaited staging and persisting.
                        operationHandler.DeleteMessageRecordingArtifacts();
                        break;
                    case MessagePlayerCommand.ClearSpecifiedMessageRecording:
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        operationHandler.DeleteSpecifiedMessageRecordingArtifacts();
                        break;
                    case MessagePlayerCommand.StageMessagesForAllRecordings:
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        // The returned task is not awaited. Success is reported without waiting
                        // for it, and its later failures do not reach the catch below.
                        operationHandler.StageMessagesForAllRecordingsAsync(msgPlayerParameter.CommandId, msgPlayerParameter.Parameter.ToString()!);
                        break;
                    case MessagePlayerCommand.PersistMessagesForAllRecordings:
                        operationHandler = new OperationHandler(_logger, _serviceConfiguration, _msgRecCache);
                        operationHandler.Initialize(msgPlayerParameter, _conn);
                        operationHandler.PersistMessagesForAllRecordingsAsync(msgPlayerParameter.CommandId, msgPlayerParameter.Parameter.ToString()!);
                        break;


                }

                // Also reached for command ids that match no case, which report success with an
                // empty message.
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                // The exception text becomes this host's message in the answer.
                strMsg = ex.Message ?? "";
                _logger.LogError(ex, $"Error processing the {msgPlayerParameter.CommandId} operation in the MessageRecording Player's InvokeOnce event handler: {ex.Message}");

            }
            finally
            {
                // Runs on failure too, so a handler whose operation threw is still disposed later
                // by Dispose.
                if (operationHandler != null)
                {
                    _operationAnchor.TryAdd(Guid.NewGuid().ToString(), operationHandler);
                }
            }
            //Return list of ope results
            var result = new InvokeOnceEvalHostResult(success, strMsg, Toolbox.GetLocalIPAddress(), DateTimeOffset.UtcNow);
            var res = new List<InvokeOnceEvalHostResult>() { result };
            // A one-element list gives each host's answer the shape that Merge expects.
            retVal = SerializeResult(res);
            return retVal;
        }

        //This method merges serialized InvokeOnceEvalHostResult for all hosts
        public override byte[] Merge(byte[] result1Bytes, byte[] result2Bytes)
        {
            // Log null inputs to aid diagnostics; still serialize/return whatever we have.
            if (result1Bytes == null || result2Bytes == null)
            {
                // Null inputs are only logged. DeserializeResult reads them as empty lists, so
                // merging null with [A] gives [A].
                _logger.LogWarning("[PlayerCommandInvokeOnceHandler.Merge] One or both merge inputs are null. result1Bytes: {Result1State}, result2Bytes: {Result2State}",
                    (result1Bytes == null) ? "null" : "not null",
                    (result2Bytes == null) ? "null" : "not null");
            }

            var result1 = DeserializeResult(result1Bytes);
            var result2 = DeserializeResult(result2Bytes);

            // When one side is empty, the other is returned re-serialized. Two empty inputs give
            // an empty byte array.
            if (result1.Count == 0)
            {
                return SerializeResult(result2);
            }

            if (result2.Count == 0)
            {
                return SerializeResult(result1);
            }


            // result2 is appended after result1. For example, [A, B] and [C] merge to [A, B, C].
            result1.AddRange(result2);
            return SerializeResult(result1);
        }

        // Helper method for deserializing the result
        private static List<InvokeOnceEvalHostResult> DeserializeResult(byte[] bytes)
        {
            // Null or zero bytes read as an empty list. This is the inverse of SerializeResult
            // writing an empty list as zero bytes.
            if (bytes == null || bytes.Length == 0)
            {
                return new List<InvokeOnceEvalHostResult>();
            }

            using (MemoryStream ms = new MemoryStream(bytes))
            {
                var result = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(ms);
                // A null from the deserializer becomes an empty list, so callers can always read
                // Count.
                return result ?? new List<InvokeOnceEvalHostResult>();
            }
        }

        // Helper method for serializing the result
        private static byte[] SerializeResult(List<InvokeOnceEvalHostResult> result)
        {
            if (result == null || result.Count == 0)
            {
                // An empty list becomes zero bytes, not an empty JSON array.
                return Array.Empty<byte>();
            }

            using (MemoryStream ms = new MemoryStream())
            {
                CamelCaseJsonSerialization.Serialize(result, ms);
                return ms.ToArray();
            }
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Handlers are disposed only when disposing is true, which is the case for the call
            // from Dispose().
            if (disposing && _operationAnchor != null)
            {
                foreach(OperationHandler oH in _operationAnchor.Values)
                {
                    oH.Dispose();
                }
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
