using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Messages;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.MessageRecording.Player
{
    public class MessageDispenser : IDisposable
    {
        public FileManagerReader FileReader { get; private set; }
        public MessagePlayerCommand PlayerCommand { get; private set; }

        private bool _isDisposed;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly ILogger _logger;
        private MessageSender _messageSender;
        private GridConnection _gridConnection;

        private ConcurrentDictionary<int, MessageChunk> _messageChunksFromPreviousSimulationStep =
            new ConcurrentDictionary<int, MessageChunk>();

        private ConcurrentDictionary<int, SemaphoreSlim> _partSemaphores = new ConcurrentDictionary<int, SemaphoreSlim>();

        public IMessagePersistenceProvider MessagePersistenceProvider;
        public ConcurrentDictionary<string, int> PrimaryMsgRecordKeys = new();
        private int MSEC_TO_WAIT = 5;

        public MessageDispenser(FileManagerReader fmr, GridConnection conn, MessagePlayerCommand playerCommand, ILogger logger)
        {
            FileReader = fmr;
            _gridConnection = conn;
            _logger = logger;
            _messageSender = new MessageSender(conn);
            PlayerCommand = playerCommand;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public (DateTimeOffset, MessageProcessorStatus) ProcessMessages(ISimulationController simulationController, int partNum, string fileName, long simulationTime,
            DateTimeOffset simStepTimeBoundary, ProcessingContext<TwinSurrogate> context)
        {

            // if it was the chunk read from the previous simualtion step that included the message from the next simulation step then take it
            // from the in-memory storage successively appending it
            _messageChunksFromPreviousSimulationStep.TryGetValue(partNum, out var prevChunk);

            BlockingCollection<MessageChunk> bc = new BlockingCollection<MessageChunk>(2);


            if (prevChunk != null)
            {
                // the message chunk includes the messages that will be sent to a digital twin core later, so take it and start from the
                // position it has been processed up to
                bc.TryAdd(prevChunk);
            }

            Task<(DateTimeOffset, MessageProcessorStatus)> TSK1 = null;
            if (bc != null)
            {
                TSK1 = Task.Run(() => MessageProcessor(simulationController, bc, simulationTime, simStepTimeBoundary, context, _cancellationTokenSource.Token));

                // run the second thread asynchronously - it is for reading recroded messages
                Task TSK2 = Task.Run(() => MessageReader(bc, fileName, simStepTimeBoundary, _cancellationTokenSource.Token));

                Task.WaitAll(TSK1, TSK2);
            }


            return TSK1.Result;
        }


        /// <summary>
        /// Reads messages from the COMPLETE chunk. Returns the list of retrieved messages,
        /// the earliest timestamp among the remaining (NOT included into the list) messages and
        /// the status of the analysis.
        /// </summary>
        /// <param name="chunk">A chunk of messages deserialized from a single file.</param>
        /// <param name="simStepTimeBoundary">A boundary of the simulation step.</param>
        /// <param name="nextTimeForRequeue">Returns the timestamp of the first message
        /// beyond the step boundary. If all the messages from the chunk are touched, it returns simStepTimeBoundary.</param>
        /// <param name="status">The status of the chunk analysis procedure.</param>
        /// <returns>The messages that fall before the step boundary.</returns>
        private List<MessageRecordingEntry> ReadFromChunk(MessageChunk chunk, DateTimeOffset simStepTimeBoundary,
            out DateTimeOffset nextTimeForRequeue, out MessageProcessorStatus status)
        {
            List<MessageRecordingEntry> msgs = new List<MessageRecordingEntry>();
            nextTimeForRequeue = simStepTimeBoundary;
            status = chunk.ProcessingStatus;

            // if there was some unexpected error min status returned, we should stop further analysis 
            if ((status == MessageProcessorStatus.NoMessageSource) ||
                (status == MessageProcessorStatus.ExceptionLoggedAtIGLevel) ||
                (status == MessageProcessorStatus.DeserializationFailure))
            {
                nextTimeForRequeue = DateTimeOffset.MaxValue;
                _logger.LogDebug($"     Cannot proceed further with reading messages from this " +
                    $"partition {chunk.PartitionNumber}-related surrogate object. Status={status}.");
                return msgs;
            }

            int i = 0;
            i = chunk.LastAccessedMsgIndex;
            // Going through the chunk from the index it has been addressed
            for (; i < chunk.Messages.Count; i++)
            {
                if (chunk.Messages[i].Timestamp < simStepTimeBoundary)
                {
                    msgs.Add(chunk.Messages[i]);
                    continue;
                }

                // mark the chunk's pos we stopped at as it has a message from the next simulation step,
                chunk.LastAccessedMsgIndex = i;

                // update the outside variable with the available value
                nextTimeForRequeue = chunk.Messages[i].Timestamp;
                status = MessageProcessorStatus.WaitingForSimulationStep;
                break;
            }

            // if we got the end of the loop without breaking the cycle, the chunk does not include the messages
            // from the next simulation step and no other more messages to read, so the corresponding twin
            // surrogate is done for the playback procedure
            if (i == chunk.Messages.Count)
            {
                status = MessageProcessorStatus.ExecutionCompleted;
            }

            return msgs;
        }


        /// <summary>
        /// Processing the messages located in the blocking colloection. The messages were deseriailized
        /// fromt the corresponding files by other thread (prduced).
        /// </summary>
        /// <param name="bc">The blocking collections which consists of the deserialized messages.</param>
        /// <param name="simulationTime">The current simulation time (ms since unix epoch).</param>
        /// <param name="simStepTimeBoundary">The end timestamp of the current simulation step.</param>
        /// <param name="ct">The Cancellation token.</param>
        /// <returns>The next timestamp of the message to be process from the list of processed messages. 
        /// The variable is initialized to maxValue.</returns>
        private async Task<(DateTimeOffset, MessageProcessorStatus)> MessageProcessor(ISimulationController simulationController,
            BlockingCollection<MessageChunk> bc, long simulationTime, DateTimeOffset simStepTimeBoundary,
            ProcessingContext<TwinSurrogate> context,
            CancellationToken ct)
        {
            DateTimeOffset finalNextSimTime = DateTimeOffset.MaxValue;
            MessageProcessorStatus status = MessageProcessorStatus.ExecutionCompleted;
            while (!bc.IsCompleted)
            {
                MessageChunk? chunk = null;
                try
                {
                    if (!bc.TryTake(out chunk, MSEC_TO_WAIT, ct))
                    {
                        _logger.LogDebug("     The message chunk take was blocked while trying to TAKE");
                        continue;
                    }

                    _logger.LogTrace(" The message chunk (msgs:{0}, total read msgs:{1}, part:{2}, LastAccessedMsgIndex:{3}) was successfully taken.",
                        chunk?.NumMsgsInThisChunk, chunk?.NumRetrievedMsgFromFileSoFar, chunk?.PartitionNumber, chunk?.LastAccessedMsgIndex);

                    int partNum = FileManagerReader.ExtractPartitionNumber(chunk.FileName);

                    // read messages from the chunk from the position we have addressed it up to
                    List<MessageRecordingEntry> msgs = ReadFromChunk(chunk, simStepTimeBoundary, out DateTimeOffset nextSimTime, out status);

                    if (nextSimTime >= simStepTimeBoundary)
                    {
                        if (status == MessageProcessorStatus.WaitingForSimulationStep)
                        {
                            _messageChunksFromPreviousSimulationStep.AddOrUpdate(
                                chunk.PartitionNumber,
                                (int k) => chunk,
                                (int k, MessageChunk v) => chunk);

                            finalNextSimTime = nextSimTime;
                            _logger.LogTrace("....queueing chunk for partition {0} for the next step.", chunk.PartitionNumber);
                        }
                        else if (status == MessageProcessorStatus.ExecutionCompleted)
                        {
                            _messageChunksFromPreviousSimulationStep.TryRemove(chunk.PartitionNumber, out var c);
                        }
                        else
                        {
                            _logger.LogDebug("...the status of the read chunk for partition {0}: {1}", chunk.PartitionNumber, status);
                        }
                    }


                    if (PlayerCommand == MessagePlayerCommand.RecordMessagesToSqliteDb || PlayerCommand == MessagePlayerCommand.RecordMessagesToSqlDb)
                    {
                        // FOR MessagePersistenceProvider

                        if (MessagePersistenceProvider != null && MessagePersistenceProvider.IsActive)
                        {
                            Stopwatch? sw = null;

                            var partSlimSem = _partSemaphores.GetOrAdd(
                                chunk.PartitionNumber,
                                static x => new SemaphoreSlim(1, 1));

                            await partSlimSem.WaitAsync();
                            if (_logger.IsEnabled(LogLevel.Trace))
                            {
                                sw = Stopwatch.StartNew();
                            }

                            PrimaryMsgRecordKeys.TryGetValue(FileReader.RecordingId, out var recFKey);

                            try
                            {
                                await MessagePersistenceProvider.SaveMessageRecordingEntriesAsync(FileReader.RecordingId, recFKey, chunk.PartitionNumber.ToString(), msgs);
                            }
                            finally
                            {
                                partSlimSem.Release();
                                if (_logger.IsEnabled(LogLevel.Trace) && sw != null)
                                {
                                    sw.Stop();
                                    _logger.LogTrace($">>> part: {chunk.PartitionNumber.ToString()}, msgs: {msgs.Count.ToString()}, time: {sw.Elapsed.TotalSeconds.ToString()}");
                                }
                            }
                        }

                        continue;

                    }

                    if (simulationController != null)
                    {
                        var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };

                        Parallel.ForEach(
                            msgs,
                            parallelOptions,
                            msg => SendMessages(msg.Model, msg.Id, msg.Message, simulationTime));
                    }
                }
                catch (OperationCanceledException)
                {
                    _logger.LogError("(OperationCanceledException) The take operation was canceled.");
                    break;
                }
                catch (InvalidOperationException)
                {
                    _logger.LogError("(InvalidOperationException) The underlying collection was modified outside this BlockingCollection instance..");
                    break;
                }
                catch (Exception ex)
                {
                    var sb = new StringBuilder();
                    ex.WriteTo(sb);
                    _logger.LogError("(Exception) Unexpected error occurred during the message processing phase: {ex}", sb.ToString());
                    bc.CompleteAdding();
                    break;
                }
            }
            return (finalNextSimTime, status);
        }

        /// <summary>
        /// Calls a MessageSender to send mesages to the Digital Twin Core synchronously.
        /// </summary>
        /// <param name="modelName">The model name.</param>
        /// <param name="twinId">The digital twin Id.</param>
        /// <param name="recMessages">The message payload.</param>
        /// <param name="simulationTime">The simulation time (in ms since unix epoch).</param>
        public void SendMessages(string modelName, string twinId, string recMessages, long simulationTime)
        {
            if (!string.IsNullOrEmpty(recMessages))
            {
                _messageSender.SendToDigitalTwinModelAsync(modelName, twinId, string.Empty,
                                                                            new List<byte[]> { Encoding.UTF8.GetBytes(recMessages) }, simulationTime).GetAwaiter().GetResult();
            }
            else
            {
                _logger.LogError(
                    $"The message payload for twin {twinId} " +
                    $"(model name: {modelName}) is null or empty.");
            }
        }


        /// <summary>
        /// Deserialize messages from the recording metafile. It deserializes the messages by chunks passed to it
        /// through the concurrent collection. It produces a chunk extensively filling the collection ready for processing.
        /// </summary>
        /// <param name="bc">The concurrent collection for trasfering messages.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="simStepTimeBoundary">The end-of-simulation timestamp.</param>
        /// <param name="ct">The Cancellation token.</param>
        private void MessageReader(BlockingCollection<MessageChunk> bc, string fileName, DateTimeOffset simStepTimeBoundary, CancellationToken ct)
        {
            int numMsgDeserialized = 0;
            Stopwatch? sw = null;
            bool add = false;
            bool keepPreviousMsg = false;
            MessageChunk? ch = null;
            do
            {
                try
                {
                    if (_logger.IsEnabled(LogLevel.Debug))
                    {
                        sw = Stopwatch.StartNew();
                    }
                    if (!keepPreviousMsg)
                    {
                        ch = FileReader.ReadNextChunk(fileName, simStepTimeBoundary);
                    }
                    if (_logger.IsEnabled(LogLevel.Debug))
                    {
                        sw?.Stop();
                        _logger.LogTrace($"Finished reading the chunk in {sw?.Elapsed.TotalSeconds}, msgs: {ch?.NumMsgsInThisChunk}");
                    }

                    if (ch != null && (ch.NumMsgsInThisChunk > 0 || ch.ProcessingStatus == MessageProcessorStatus.NoMessageSource))
                    {
                        switch (ch.ProcessingStatus)
                        {
                            case MessageProcessorStatus.Valid:
                                add = bc.TryAdd(ch, MSEC_TO_WAIT, ct); // wait 5ms for bc to become not full
                                break;
                            case MessageProcessorStatus.NoMessageSource:
                            case MessageProcessorStatus.WaitingForSimulationStep:
                                add = bc.TryAdd(ch, MSEC_TO_WAIT, ct); // wait 5ms for bc to become not full
                                if (!add)
                                    break;
                                bc.CompleteAdding();
                                // an empty message source with zero messages - that is a valid state (a valid recording or out of bounds twin) - so continue
                                // without throwing an exception
                                continue;
                            case MessageProcessorStatus.DeserializationFailure:
                                bc.CompleteAdding();
                                throw new Exception($"The message deserialization failed while reading messages from the {fileName} file.");
                            case MessageProcessorStatus.ExceptionLoggedAtIGLevel:
                                bc.CompleteAdding();
                                throw new Exception($"The exception was thrown while reading messages from the {fileName} file. See the message player IG log file for details.");
                            default:
                                break;
                        }
                    }
                    else
                    {
                        bc.CompleteAdding();
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    _logger.LogError("Stop adding items, the entire operation was canceled.");
                    bc.CompleteAdding();
                    break;
                }
                catch (InvalidOperationException)
                {
                    _logger.LogDebug("The BlockingCollection has been marked as complete with regards to additions " +
                        "or the underlying collection didn't accept the item.");
                    break;
                }

                if (add)
                {
                    _logger.LogTrace(" The message chunk (num of msgs:{0}, total read msgs:{1}, part num:{2}, LastAccessedMsgIndex:{3}) was successfully added.",
                        ch?.NumMsgsInThisChunk, ch?.NumRetrievedMsgFromFileSoFar, ch?.PartitionNumber, ch?.LastAccessedMsgIndex);
                    keepPreviousMsg = false;
                    numMsgDeserialized++;
                }
                else
                {
                    _logger.LogTrace("     The message chunk " +
                        "(num of msgs:{0}, total read msgs:{1}, part num:{2}, LastAccessedMsgIndex:{3})" +
                        " was blocked while trying to ADD. Blocking queue size:{4}. Retrying...\n\r",
                        ch?.NumMsgsInThisChunk, ch?.NumRetrievedMsgFromFileSoFar, ch?.PartitionNumber, ch?.LastAccessedMsgIndex, bc.Count);
                    keepPreviousMsg = true;
                }

            } while (!bc.IsCompleted);
        }

        public void DeleteAssociatedMessageRecordingFolder()
        {
            if (FileReader != null)
            {
                FileReader.DeleteMessageRecordingFolder();
            }
        }


        #region IDisposable


        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            if (disposing)
            {
                if (FileReader != null)
                {
                    FileReader.Dispose();
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Dispose();
                }
            }
            catch { }

            Dispose(disposing: true);
            GC.SuppressFinalize(this);

        }
        #endregion

        public void Close()
        {
            Dispose();
        }

    }
}
