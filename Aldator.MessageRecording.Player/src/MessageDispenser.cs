/*
 * Replays or saves one partition's recorded messages for each simulation step. It runs a file
 * reader and a message processor at the same time, linked by a blocking collection that holds one
 * chunk. ProcessMessagesAsync first puts in the chunk left over from the previous step for that
 * partition, then starts MessageProcessor and, unless that leftover still reaches past the step
 * boundary, MessageReader, and returns the processor's next due time and status. MessageReader
 * adds chunks until it reaches a final status, an empty chunk or no chunk, and always completes
 * adding so the processor's loop ends. MessageProcessor takes the messages up to the step boundary
 * from each chunk and keeps a partly played chunk per partition for the next call. It then either
 * saves those messages under a per-partition semaphore or replays them through the playback
 * context.
 */
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.MessageRecording.Client;
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Aldator.Client;

namespace Aldator.MessageRecording.Player
{
   /// <summary>
   /// Owns the file reader it is given and disposes it. One cancellation source is shared by every
   /// ProcessMessagesAsync call on this instance.
   /// </summary>
   public class MessageDispenser : IDisposable
   {
      private bool _isDisposed;
      private readonly CancellationTokenSource _cancellationTokenSource;
      private readonly ILogger _logger;
      /// <summary>
      /// Keyed by partition number. It holds the same chunk object whose LastAccessedMsgIndex marks
      /// the first unplayed message, so the next call resumes there instead of reading that data
      /// from the file again.
      /// </summary>
      private ConcurrentDictionary<int, MessageChunk> _messageChunksFromPreviousSimulationStep = new ConcurrentDictionary<int, MessageChunk>();
      private MessageSender _messageSender;

      /// <summary>
      /// Semaphore per part num to guarantee ordered "save" calls between two awaits for messages with the same part num
      /// </summary>
      private ConcurrentDictionary<int, SemaphoreSlim> _partSemaphores = new ConcurrentDictionary<int, SemaphoreSlim>();

      private GridConnection _gridConnection;
      /// <summary>
      /// Computed once from a fixed name and passed as the sender id of every replayed message.
      /// </summary>
      private readonly uint _playerAppId;

      /// <summary>
      /// The key is a recording id, the value is a message record id (the message_record table PK)
      /// </summary>
      public ConcurrentDictionary<string, int> PrimaryMsgRecordKeys = new ConcurrentDictionary<string, int>();
      
      public MessagePlayerCommand PlayerCommand { get; private set; }
      public FileManagerReader FileReader { get; private set; }

      /// <summary>
      /// When this is null or inactive, the record commands skip saving, and that chunk's messages
      /// are neither saved nor replayed.
      /// </summary>
      public IMessagePersistenceProvider MessagePersistenceProvider;

      public MessageDispenser(FileManagerReader fmr, GridConnection conn, MessagePlayerCommand playerCommand, ILogger logger)
      {
         this.FileReader = fmr;
         this._gridConnection = conn;
         this._logger = logger;
         _messageSender = new MessageSender(conn);
         PlayerCommand = playerCommand;
         _cancellationTokenSource = new CancellationTokenSource();
         this._playerAppId = Aldator.Client.KeyEncoding.CacheNameExtensions.ToAppId("MessageRecordingPlayer");
      }

      /// <summary>
      /// Reads all the messages from the given file (fileName, a parameter) and previous-step-read messages, if any. Then it sends them to the twin
      /// associated with this message reader/dispenser if the time stamp of a message is <= the end of the time window.
      /// </summary>
      /// <returns>
      /// (a) Time stamp of the first message that has to be played in i+... simulation step. DateTimeOffset.MaxValue is returned if all the messages from the file got played.
      /// (b) Processing status will be signaled to manage the scheduling of the simulation step processing for the twin in ProcessModel.
      /// Unplayed messages will be saved in the _messageChunksFromPreviousSimulationStep.
      /// </returns>
      public async Task<(DateTimeOffset NextRequeueSimTime, MessageProcessorStatus ProcessingStatus)> ProcessMessagesAsync(ISimulationController simulationController, int partNum, string fileName, long simulationTime, 
         DateTimeOffset simStepTimeBoundary, ProcessingContext<TwinSurrogate> context)
      {
         // Check if messages are left after the last read in previous simulation step. If yes, those messages might have been played + the message chunk.Messages might be empty OR there might be additional messages with timestamps
         // > the time boundary, in which case the processing will update _messageChunksFromPreviousSimulationStep, setting LastAccessedMsgIndex on the first such message.
         _messageChunksFromPreviousSimulationStep.TryGetValue(partNum, out MessageChunk unfinishedChunkFromPrevStep);

         // Capacity one makes the reader's Add wait until the processor has taken the previous
         // chunk. Adding the leftover chunk before the tasks start means the reader's first Add
         // waits until the leftover is taken, so older messages go ahead of newly read ones.
         using var bc = new BlockingCollection<MessageChunk>(boundedCapacity: 1);
         if (unfinishedChunkFromPrevStep != null)
            bc.Add(unfinishedChunkFromPrevStep, _cancellationTokenSource.Token);
         // A leftover that still holds a message past the boundary is all this step can play: the
         // next chunk stays in the file, so it cannot take the leftover's place.
         bool leftoverReachesPastBoundary = unfinishedChunkFromPrevStep != null && unfinishedChunkFromPrevStep.Messages
            .Skip(unfinishedChunkFromPrevStep.LastAccessedMsgIndex).Any(m => m.Timestamp > simStepTimeBoundary);
         
         // The processor keeps consuming until the reader calls CompleteAdding.
         var procTask = Task.Run(() => MessageProcessor(simulationController, bc, simulationTime, simStepTimeBoundary, context, 
            _cancellationTokenSource.Token), _cancellationTokenSource.Token);
         var readingTask = leftoverReachesPastBoundary ? Task.Run(bc.CompleteAdding) :
            Task.Run(() => this.MessageReader(bc, fileName, simStepTimeBoundary, _cancellationTokenSource.Token), _cancellationTokenSource.Token);

         // If the reader or the processor threw, for example on failed deserialization or a failed
         // save, the exception surfaces here once both tasks have finished.
         await Task.WhenAll(procTask, readingTask).ConfigureAwait(false);

         // Example: with no leftover chunk and no chunk from the reader, the processor finds an
         // empty, completed collection and this returns (DateTimeOffset.MaxValue,
         // AllMessagesInChunkWereRead).
         return await procTask.ConfigureAwait(false); // will not block here bc of the await Task.WhenAll above
      }

      /// <summary>
      /// The blocking form of <see cref="ProcessMessagesAsync"/>, for the persist and stage commands that run the
      /// partitions in parallel (the older dispenser's ProcessMessages, MessageDispenser.2.cs).
      /// </summary>
      public (DateTimeOffset NextRequeueSimTime, MessageProcessorStatus ProcessingStatus) ProcessMessages(ISimulationController simulationController, int partNum,
         string fileName, long simulationTime, DateTimeOffset simStepTimeBoundary, ProcessingContext<TwinSurrogate> context) =>
         ProcessMessagesAsync(simulationController, partNum, fileName, simulationTime, simStepTimeBoundary, context).GetAwaiter().GetResult();

      /// <summary>
      /// Extracts messages from chunk. checking that message timestamp is <= simStepTimeBoendary (the given time window here)
      /// </summary>
      /// <param name="chunk"></param>
      /// <param name="simStepTimeBoundary"></param>
      /// <param name="nextTimeForRequeue"></param>
      /// <returns></returns>
      private List<MessageRecordingEntry> ReadFromChunk(MessageChunk chunk, DateTimeOffset simStepTimeBoundary, out DateTimeOffset nextTimeForRequeue, out MessageProcessorStatus status) 
      {
         List<MessageRecordingEntry> mreList = new List<MessageRecordingEntry>();
         // Stays at the boundary when every remaining message fits into this step.
         nextTimeForRequeue = simStepTimeBoundary;
         status = chunk.ProcessingStatus;
         // MessageProcessorStatus.FileDoesNotExist may have come from prev simul. step and needs to be considered for its status variable
         if (status == MessageProcessorStatus.FileDoesNotExist || status == MessageProcessorStatus.Exception || status == MessageProcessorStatus.InterruptedDueToNullMessage)
         {
            // Final statuses play nothing and report MaxValue, which the caller turns into an
            // indefinite delay.
            nextTimeForRequeue = DateTimeOffset.MaxValue;
            _logger.LogTrace($"     Cannot proceed further with reading messages from this partition {chunk.PartitionNumber}-related surrogate object. Status={status}.");
         }
         else
         {
            int i = 0;
            // Resumes after the messages already played in an earlier step. Example: timestamps
            // 10:00, 10:01 and 10:03, index 0 and boundary 10:02 return the first two, set
            // LastAccessedMsgIndex to 2 and the requeue time to 10:03, and give MessagesAreTooNew.
            i = chunk.LastAccessedMsgIndex;
            for (; i < chunk.Messages.Count; i++)
            {
               // The scan stops at the first message past the boundary, so the messages after it
               // wait even if their own timestamps are earlier.
               if (chunk.Messages[i].Timestamp <= simStepTimeBoundary)
               {
                  mreList.Add(chunk.Messages[i]);
               }
               else
               {
                  chunk.LastAccessedMsgIndex = i;
                  nextTimeForRequeue = chunk.Messages[i].Timestamp;
                  status = MessageProcessorStatus.SuccessWithTimestampMsgOverrun;
                  break;
               }
            }

            // Reaching the end marks the chunk fully read, unless the reader tagged it
            // BlockingCollectionIsCompleted, in which case that status is kept.
            if (i == chunk.Messages.Count && chunk.ProcessingStatus != MessageProcessorStatus.BlockingCollectionIsCompleted)
            {
               status = MessageProcessorStatus.Success;
            }
         }
         return mreList;
      }

      /// <summary>
      /// Processes all messages in twins per partition (only the twins hosted on the localhost)
      /// assinged to this message dispenser:
      /// - checks if there was a problem in the file reading + deserialization part proceeding as the message chunks are revecied from Blocking Colleciton
      /// - saves the messages to the persistence provider for the saving commands, otherwise replays them to the twins.
      /// </summary>
      private async Task<(DateTimeOffset NextRequeueSimTime, MessageProcessorStatus ProcessingStatus)> MessageProcessor(ISimulationController simulationController, BlockingCollection<MessageChunk> bc, long simulationTime, 
         DateTimeOffset simStepTimeBoundary, ProcessingContext<TwinSurrogate> context, CancellationToken ct)
      {
         // Stays MaxValue unless a chunk reports MessagesAreTooNew; the last such chunk sets it.
         var finalNextSimTime = DateTimeOffset.MaxValue;
         // Returned as is when no chunk is taken. Otherwise each chunk overwrites it, so the
         // result reflects the last chunk processed.
         MessageProcessorStatus status = MessageProcessorStatus.Success;
         foreach (var chunk in bc.GetConsumingEnumerable(ct)) // blocks until a chunk is available or adding is completed.
         {
            try
            {
               _logger.LogTrace(" The message chunk (msgs:{0}, total read msgs:{1}, part:{2}, LastAccessedMsgIndex:{3}) was successfully taken.", chunk?.NumMsgsInThisChunk, chunk?.NumRetrievedMsgFromFileSoFar, chunk?.PartitionNumber, chunk?.LastAccessedMsgIndex);
               int partitionNumberFromFileName = FileManagerReader.ExtractPartitionNumber(chunk.FileName);
               var msgs = ReadFromChunk(chunk, simStepTimeBoundary, out DateTimeOffset nextTimeForRequeue, out status);
               if (nextTimeForRequeue >= simStepTimeBoundary)
               {
                  if (status == MessageProcessorStatus.SuccessWithTimestampMsgOverrun)
                  {
                     // messages need to be played in the next simulation step: put chunk back
                     _messageChunksFromPreviousSimulationStep.AddOrUpdate(chunk.PartitionNumber, k => chunk, (k, v) => chunk);
                     // The stored chunk is the same object that ReadFromChunk advanced, so the
                     // next call starts at its new LastAccessedMsgIndex.
                     finalNextSimTime = nextTimeForRequeue;
                     _logger.LogDebug("....queueing chunk for partition {0} for the next step.", chunk.PartitionNumber);
                  }
                  else if (status == MessageProcessorStatus.Success || status == MessageProcessorStatus.BlockingCollectionIsCompleted)
                  {
                     // remove that chunk: it is fully played
                     _messageChunksFromPreviousSimulationStep.TryRemove(chunk.PartitionNumber, out MessageChunk _);
                  }
                  else
                  {
                     // Final statuses such as EndOfFileIsReached leave any stored chunk for the
                     // partition in place.
                     _logger.LogTrace("...the status of the read chunk for partition {0}: {1}", chunk.PartitionNumber, status);
                  }
               }

               // Save to database for the given design part key.
               switch (this.PlayerCommand)
               {
                  // Both record commands save the messages instead of replaying them. msgs holds
                  // only the messages at or before the boundary.
                  case MessagePlayerCommand.PersistMultipleRecordings:
                  case MessagePlayerCommand.PersistMessages:
                     if (MessagePersistenceProvider == null || !MessagePersistenceProvider.IsActive)
                     {
                        // Goes on to the next chunk without saving or replaying this chunk's
                        // messages.
                        continue;
                     }

                     Stopwatch sw = null;
                     // Add to a semaphore before starting the save request to guarantee sending in order of file processing / in-memory queue.
                     var partSlimSem = _partSemaphores.GetOrAdd(chunk.PartitionNumber, (x) => new SemaphoreSlim(1, 1));
                     await partSlimSem.WaitAsync();
                     if (_logger.IsEnabled(LogLevel.Trace))
                        sw = System.Diagnostics.Stopwatch.StartNew();
                     // If no record id was registered for this recording, mrid stays 0 and is
                     // passed as is.
                     this.PrimaryMsgRecordKeys.TryGetValue(FileReader.RecordingId, out int mrid);
                     try
                     {
                        await this.MessagePersistenceProvider.SaveMessageRecordingEntriesAsync(FileReader.RecordingId, mrid, chunk.PartitionNumber.ToString(), msgs);
                     }
                     finally
                     {
                        // Released in finally so a failed save does not block later saves for this
                        // partition. The exception itself reaches the general handler below, which
                        // ends the loop and fails the call.
                        partSlimSem.Release();
                        if (_logger.IsEnabled(LogLevel.Trace) && sw != null)
                        {
                           sw.Stop();
                           _logger.LogTrace($">>> part: { chunk.PartitionNumber.ToString() }, msgs: { msgs.Count }, time: { sw.Elapsed.TotalSeconds }");
                        }
                     }

                     sw = null;
                     break;

                  default:
                     // Replay needs both a simulation controller and a context that supports
                     // playback. Otherwise the messages are neither saved nor replayed.
                     if (simulationController != null && context is IMessagePlaybackContext)
                     {
                        foreach (var msg in msgs)
                           ((IMessagePlaybackContext)context).ReplayMessage(msg.Model, msg.Id, Encoding.UTF8.GetBytes(msg.Message), this._playerAppId);

                        if (_logger.IsEnabled(LogLevel.Debug) && msgs.Count > 0)
                           _logger.LogDebug($"{ msgs.Count } messages from the file '{ chunk.FileName }' were sent successfully.");
                     }
                     break;
               }
            }
            catch (OperationCanceledException)
            {
               // These two handlers log and leave the loop, returning the next time and status
               // gathered so far; any other error fails the call.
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
               var messageBuilder = new StringBuilder();
               ex.WriteTo(messageBuilder);
               _logger.LogError("(Exception) Unexpected error occurred during the message processing phase: {ex}", messageBuilder.ToString());
               bc.CompleteAdding();
               throw;
            }

         }

         return (finalNextSimTime, status);
      }


      /// <summary>
      /// Sends the given recorded message payload to the digital twin of the given model.
      /// Logs an error if the payload is null or empty.
      /// </summary>
      public void SendMessages(string modelName, string twinId, string recMessages, long simulationTime)
      {
         // Wraps the whole payload as one UTF-8 byte array in a single-item list. A null or empty
         // payload is only logged.
         if (!string.IsNullOrEmpty(recMessages))
         {
            _messageSender.SendToDigitalTwinModelAsync(modelName, twinId, string.Empty, new List<byte[]>() { Encoding.UTF8.GetBytes(recMessages) }, simulationTime);
            return;
         }

         this._logger.LogError($"The message payload for twin {twinId} (model name: {modelName}) is null or empty.");
      }

      /// <summary>
      /// Reads message chunks from a file and adds them to the provided blocking collection `bc`.
      /// </summary>
      /// <param name="bc">The Blocking collection to which message chunks are added.</param>
      /// <param name="fileName">Where to read message recorded data from</param>
      /// <remarks>This method will block if the `bc` queue is full until space becomes available.</remarks>
      /// <exception cref="OperationCanceledException">Thrown if the operation's cancellation token is triggered.</exception>
      /// <exception cref="InvalidOperationException">Thrown if reading or deserializing the messages from the file failed.</exception>
      private void MessageReader(BlockingCollection<MessageChunk> bc, string fileName, DateTimeOffset simStepTimeBoundary, CancellationToken ct)
      {
         try
         {
            MessageChunk chunk;
            do
            {
               // Checked before each read, so a cancellation takes effect between chunks.
               ct.ThrowIfCancellationRequested();

               Stopwatch sw = null;
               if (_logger.IsEnabled(LogLevel.Trace))
                  sw = System.Diagnostics.Stopwatch.StartNew();

               // The chunk's ProcessingStatus decides below whether reading goes on.
               chunk = FileReader.ReadNextChunk(fileName, simStepTimeBoundary);

               if (sw != null)
               {
                  sw.Stop();
                  _logger.LogTrace("Finished reading the chunk in {ElapsedSeconds}, msgs: {MessageCount}", sw.Elapsed.TotalSeconds, chunk?.NumMsgsInThisChunk ?? 0);
               }

               if (chunk == null)
               {
                  break; // mark as complete
               }

               switch (chunk.ProcessingStatus)
               {
                  // A full chunk goes on to the empty check. If it holds messages, it is added and
                  // the loop reads on.
                  case MessageProcessorStatus.Success:
                     break;

                  case MessageProcessorStatus.FileDoesNotExist:
                  // These statuses end reading for this step after handing the chunk over. The
                  // return still runs the finally, which completes the collection.
                  case MessageProcessorStatus.SuccessWithTimestampMsgOverrun:
                  case MessageProcessorStatus.BlockingCollectionIsCompleted:
                     // the last chunk to be added in this simulation step
                     bc.Add(chunk, ct);
                     return;

                  case MessageProcessorStatus.InterruptedDueToNullMessage:
                     // Not caught here, so it leaves through the finally and fails the reading
                     // task, which makes ProcessMessagesAsync throw.
                     throw new InvalidOperationException("The message deserialization failed while reading messages from the " + fileName +
                        " file.");

                  case MessageProcessorStatus.Exception:
                     throw new InvalidOperationException("The exception was thrown while reading messages from the " + fileName +
                        " file. See the message player IG log file for details.");

                  default:
                     // In a do-while, continue jumps to the condition, so a chunk with any other
                     // status is skipped and the next one is read.
                     continue;
               }

               if (chunk.NumMsgsInThisChunk == 0)
               {
                  // An empty chunk ends reading without being added.
                  return;
               }

               bc.Add(chunk, ct);
               _logger.LogTrace("The message chunk (num of msgs:{NumMsgs}, total read msgs:{TotalMsgs}, part num:{PartNum}, LastAccessedMsgIndex:{Index}) was successfully added.",
                  chunk.NumMsgsInThisChunk, chunk.NumRetrievedMsgFromFileSoFar, chunk.PartitionNumber, chunk.LastAccessedMsgIndex);

            } while (chunk != null);
         }
         catch (OperationCanceledException) when (ct.IsCancellationRequested)
         {
            // The filter catches only cancellations of this token; other cancellations propagate.
            _logger.LogDebug("Message reading for file {FileName} was canceled.", fileName);
         }
         finally
         {
            // Always completes adding, even on errors, so the processor's consuming loop can end
            // and Task.WhenAll can return.
            bc.CompleteAdding();
         }

      }

      public void DeleteAssociatedMessageRecordingFolder()
      {
         // Does nothing when there is no reader.
         if (FileReader != null)
            this.FileReader.DeleteMessageRecordingFolder();
      }

      private void Dispose(bool disposing)
      {
         // The flag makes sure the file reader is disposed only once, however often Dispose or
         // Close is called.
         if (_isDisposed)
            return;
 
         _isDisposed = true;
         if (disposing)
         {
            if (FileReader != null)
               FileReader.Dispose();
         }
      }

      public void Dispose()
      {
         try
         {
            // Errors from disposing the cancellation source are swallowed so the file reader is
            // still disposed.
            if (_cancellationTokenSource != null)
               _cancellationTokenSource.Dispose();
         }
         catch { }

         Dispose(disposing: true);
         GC.SuppressFinalize(this);
      }

      public void Close()
      {
         // Same as Dispose; it is used when StartCommandInit replaces this dispenser.
         this.Dispose();
      }
   }
}
