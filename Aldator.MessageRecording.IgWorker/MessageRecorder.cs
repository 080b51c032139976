/*
 * The recording connector's state changes on each host of its invocation grid, and the recording
 * itself. Starting (LOAD_CONFIG with the connector enabled, or ENABLE) marks the recording's control
 * object Started, opens the recording's files and has the twin workers start sending the messages
 * they get (the StartRecording signal to each model's invocation grid). DISABLE has them stop;
 * STOP, or the end of the recording's duration, also closes the files, which completes the
 * recording's metadata beside them. Each state change answers with this host's result.
 */
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.MethodInvocation;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Microsoft.Extensions.Logging;

namespace Aldator.MessageRecording.IgWorker
{
    /// <summary>
    /// Invoke-once handler for the connector's state commands, and also the sink for posted
    /// messages through RecordAsync. The writer and the duration timer are created once under _sync
    /// by the first start and cleared by StopRecording. A repeated start therefore reuses them, and
    /// a start after a stop creates new ones.
    /// </summary>
    internal class MessageRecorder : InvokeOnceHandler
    {
        private readonly GridConnection _conn;
        private readonly ILogger _logger;
        private readonly MessageRecorderConfigurationParameter _parameter;
        private readonly string _recFolderPath;
        /// <summary>
        /// Used only to map a target id to a partition number, which selects the file each entry is
        /// written to.
        /// </summary>
        private readonly Cache<string, object> _cacheForPartitionCalcs;
        /// <summary>
        /// Guards _writer and _durationTimer, which both command calls and the timer's callback
        /// change.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Null whenever no recording is open. RecordAsync drops messages while it is null.
        /// </summary>
        private FileManagerWriter? _writer;
        /// <summary>
        /// One-shot timer that completes the recording when its duration ends.
        /// </summary>
        private Timer? _durationTimer;

        public MessageRecorder(GridConnection conn, ILogger logger, MessageRecorderConfigurationParameter parameter, string recFolderPath) : base(conn, logger)
        {
            _conn = conn;
            _logger = logger;
            _parameter = parameter;
            _recFolderPath = recFolderPath;
            _cacheForPartitionCalcs = new CacheBuilder<string, object>(0u, conn).Build();
        }

        public override byte[] Evaluate(byte[] param)
        {
            // The command is the first four bytes read as an Int32. A parameter shorter than four
            // bytes throws here, outside the try, so Evaluate throws instead of answering with a
            // failure. A value that matches no case does nothing and reports success.
            var command = (MessageRecordingCommand)BitConverter.ToInt32(param, 0);
            bool success = true;
            string strMsg = string.Empty;
            try
            {
                switch (command)
                {
                    case MessageRecordingCommand.LOAD_CONFIG:
                        // Without a connector object, or without the Enabled flag, LOAD_CONFIG
                        // does nothing and still reports success.
                        var connector = ServiceManager.GetMessageRecordingConnectorObject(_conn);
                        if (connector != null && connector.ConnectorState.HasFlag(ConnectorState.Enabled))
                            StartRecording();
                        break;
                    case MessageRecordingCommand.ENABLE:
                        StartRecording();
                        break;
                    case MessageRecordingCommand.DISABLE:
                        // Only the workers are told to stop. The files and the running timer stay,
                        // so a later ENABLE keeps the same writer, and the recording still
                        // completes at its first deadline.
                        SignalTwinWorkers("StopRecording");
                        break;
                    case MessageRecordingCommand.STOP:
                        StopRecording();
                        break;
                }
            }
            catch (Exception ex)
            {
                success = false;
                // Only a failure carries a message. A success answers with an empty string.
                strMsg = $"The {command} command failed for the recording '{_parameter.RecordingId}' ({ex.Message}).";
                _logger.LogError(ex, strMsg);
            }

            using var ms = new MemoryStream();
            // A one-element list, so that Merge can concatenate the answers of several hosts.
            CamelCaseJsonSerialization.Serialize(new List<InvokeOnceEvalHostResult> { new InvokeOnceEvalHostResult(success, strMsg, Toolbox.GetLocalIPAddress(), DateTimeOffset.UtcNow) }, ms);
            return ms.ToArray();
        }

        public override byte[] Merge(byte[] result1, byte[] result2)
        {
            // Entries of result1 come first, then those of result2. For example, [A] and [B] merge
            // to [A, B].
            var list = CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new MemoryStream(result1));
            list.AddRange(CamelCaseJsonSerialization.Deserialize<List<InvokeOnceEvalHostResult>>(new MemoryStream(result2)));
            using var ms = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(list, ms);
            return ms.ToArray();
        }

        private void StartRecording()
        {
            string id = _parameter.RecordingId;
            if (ServiceManager.GetMsgRecControlObject(_conn, id) == null)
            {
                // The control object is created with status Started and stored before any file is
                // opened. The call blocks until the store completes.
                ServiceManager.AddOrUpdateMsgRecControlObject(_conn, new MessageRecordingStateControl
                {
                    Id = id, Name = _parameter.Name, StartTime = _parameter.StartTime, Status = MessageRecordingStatus.Started,
                    RecordingDurationSeconds = (int)_parameter.RecordingDuration.TotalSeconds, MaxRecordingSize = _parameter.MaxRecordingSize
                }, id).GetAwaiter().GetResult();
            }
            else
            {
                // An existing control object only gets its status set back to Started, with
                // DateTimeOffset.MinValue as the time, where CompleteRecording passes the current
                // time.
                ServiceManager.SetStatusForMsgRecControlObject(_conn, MessageRecordingStatus.Started, DateTimeOffset.MinValue, id);
            }

            lock (_sync)
            {
                // The ??= keeps an open writer, so enabling again does not open a second set of
                // files.
                _writer ??= FileManagerWriter.CreateInstance(_conn, _recFolderPath, id, 0, true, _logger);
                // The timer fires once, because the period is InfiniteTimeSpan, after
                // RecordingDuration from the first start. A 600-second duration completes the
                // recording 600 seconds after that start, on a thread-pool thread.
                _durationTimer ??= new Timer(_ => CompleteRecording(), null, _parameter.RecordingDuration, Timeout.InfiniteTimeSpan);
            }
            // The workers are signalled only after the writer exists, so the messages they post
            // find a writer.
            SignalTwinWorkers("StartRecording");
        }

        private void StopRecording()
        {
            // The workers are told to stop first. The timer and writer are then disposed and set
            // to null under the lock, so later RecordAsync calls return without writing.
            SignalTwinWorkers("StopRecording");
            lock (_sync)
            {
                _durationTimer?.Dispose();
                _durationTimer = null;
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void CompleteRecording()
        {
            try
            {
                // Only this timer path sets the status to Complete. The STOP command closes the
                // files but leaves the status as it was.
                StopRecording();
                ServiceManager.SetStatusForMsgRecControlObject(_conn, MessageRecordingStatus.Complete, DateTimeOffset.UtcNow, _parameter.RecordingId);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, because an unhandled exception on the
                // timer's thread-pool thread would end the process.
                _logger.LogError(ex, "Unable to complete the recording '{RecordingId}'.", _parameter.RecordingId);
            }
        }

        /// <summary>Raises the signal on the invocation grid of each model that published its objects' properties.</summary>
        private void SignalTwinWorkers(string signalName)
        {
            // Each key is a model name, which CreateModuleIGName turns into the invocation grid to
            // signal. No keys means no signal is raised.
            var models = SydavanObjectPropertyInfo.GetCache(_conn).ReadLocalKeys();
            foreach (var model in models)
                InvocationGridManager.SignalIG(_conn, Constants.CreateModuleIGName(model), signalName, string.Empty);
        }

        /// <summary>Writes the messages a twin worker posted, one entry each, to the file of the twin's partition.</summary>
        public async Task RecordAsync(string key, EventPayload payload)
        {
            // _writer is read once, without the lock. If it is null because no recording is open,
            // the payload is dropped without a log entry.
            var writer = _writer;
            if (writer == null)
                return;
            var info = MessageModuleEventInfo.FromJsonString(payload.EventInfo)!;
            // The partition is computed once from TargetId, so every message in the payload goes
            // to the same partition file.
            int partition = _cacheForPartitionCalcs.GetPartitionFor(info.TargetId);
            try
            {
                // One payload can carry several messages. Each becomes its own entry sharing the
                // id, model, timestamp and partition, and its bytes are decoded as UTF-8.
                foreach (var message in MessageList.ParsePostEventPayload(payload.Bytes).Messages)
                {
                    var entry = new MessageRecordingEntry
                    {
                        Id = info.TargetId, Model = info.TargetModuleName, Message = Encoding.UTF8.GetString(message),
                        Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(info.Timestamp), Partition = partition
                    };
                    // Writes are awaited one at a time, which keeps the payload's message order in
                    // the file.
                    await writer.WriteToFileAsync(partition, MessageRecordingEntry.ToJson(entry));
                }
            }
            catch (Exception ex)
            {
                // A failure skips the payload's remaining messages. Entries already written stay
                // in the file.
                _logger.LogError(ex, "Unable to record a message to '{TargetId}' of '{Model}'.", info.TargetId, info.TargetModuleName);
            }
        }
    }
}
