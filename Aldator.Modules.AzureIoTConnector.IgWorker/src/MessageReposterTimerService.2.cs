/*
 * Retries delivery of event batches left in the parent processor's pending priority queue.
 * StartTimer arms a one-shot timer with the next delay of a backoff sequence while batches are
 * pending, and resets the sequence once the queue is empty. The callback drains the queue and
 * re-sends each unhandled message through the parent's MessageSender. It checkpoints each
 * partition up to the highest offset reached before any failure, puts the remaining batches back,
 * raises grid alerts and re-arms itself through StartTimer. The parent's _pqLock guards the queue,
 * the timer and the disposed flag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using static Aldator.Modules.Common.Toolbox;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    public class MessageReposterTimerService : IDisposable
    {
        private Microsoft.Extensions.Logging.ILogger _logger;
        private Timer _timer;
        private bool _isDisposed;
        /// <summary>
        /// Static, so shared by all instances: it is set after one idle log line and cleared when a
        /// batch turns up, so an idle queue logs once rather than on every run.
        /// </summary>
        private static bool s_suppressTraceMsgOnIdleRun;
        /// <summary>
        /// Delays in milliseconds. The sequence is created on the first start with batches pending
        /// and dropped when the queue is empty, so the next outage begins again from the first
        /// delay.
        /// </summary>
        private IEnumerator<int> _delaySequence;
        /// <summary>
        /// Handed to the backoff sequence when it is created; the constructor replaces the 5-second
        /// default.
        /// </summary>
        private TimeSpan _maxTimeInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Owner of the pending queue, its lock, the message sender, the checkpoint call and the
        /// alert state that this service reads and writes.
        /// </summary>
        private SDTEventProcessor _parentStateObject;
        public MessageReposterTimerService(SDTEventProcessor parentStateObject, TimeSpan timeInterval, Microsoft.Extensions.Logging.ILogger logger)
        {
            _maxTimeInterval = timeInterval;
            _parentStateObject = parentStateObject;
            _logger = logger;
        }
        public void StartTimer()
        {
            // Holding the parent's lock keeps the disposed check, the queue count and the timer
            // field consistent with Dispose and with other users of the queue.
            lock (_parentStateObject._pqLock)
            {
                if (_isDisposed)
                {
                    return;
                }

                if (_parentStateObject.PendingMessages.Count > 0)
                {
                    if (_delaySequence == null)
                    {
                        // MoveNext is called once so Current holds the first delay before the
                        // timer uses it.
                        _delaySequence = ExponentialBackoffSequence.Create((int)_maxTimeInterval.TotalMilliseconds);
                        _delaySequence.MoveNext();
                    }

                    // A timer that is already armed is left alone, so repeated calls while one is
                    // pending do not stack timers.
                    if (_timer == null)
                    {
                        _timer = new Timer(CheckAndProcessPendingMessages, _parentStateObject, Timeout.Infinite, Timeout.Infinite);
                        // A period of 0 makes the timer fire only once; the callback re-arms it
                        // through StartTimer with the next delay.
                        _timer.Change(_delaySequence.Current, 0);
                    }
                }
                else
                {
                    // With nothing pending, dropping the sequence makes the next backoff start
                    // from its first delay.
                    if (_delaySequence !=null)
                    {
                        _delaySequence.Dispose();
                        _delaySequence = null;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Timer callback whose state is the parent processor. It dequeues one batch at a time,
        /// each under the lock, until the queue is empty, so batches added during the run are
        /// retried in the same run.
        /// </summary>
        public void CheckAndProcessPendingMessages(Object stateInfo)
        {
            DateTimeOffset beginProcessingTs = DateTimeOffset.UtcNow;
            SDTEventProcessor parentStateObject = (SDTEventProcessor)stateInfo;
            // Counts for this run only: failed sends per target namespace feed the warning alert,
            // and target namespaces with a successful send feed the info alert.
            ConcurrentDictionary<string, int> _modelNamesFailedToDeliverTo = new ConcurrentDictionary<string, int>();
            bool isPQMessageAvailable = true;
            // The highest fully delivered offset per partition, every batch taken out in this run
            // with its offset, and the partitions that had a failing batch in this run.
            ConcurrentDictionary<string, long> lMaxOffsetDict = new ConcurrentDictionary<string, long>();
            List<(MessageBatchWrapper, long)> lMoveMsgBatches = new List<(MessageBatchWrapper, long)>();
            ConcurrentDictionary<string, bool> successSendTargetModels = new ConcurrentDictionary<string, bool>();
            ConcurrentDictionary<string, bool> lFailedPartitions = new ConcurrentDictionary<string, bool>();
            int numberOfSuccessfullySentMessages = 0;
            int numberOfMessagesAttemptedToSend = 0;

            try
            {
                do
                {
                    long priority = 0;
                    MessageBatchWrapper nextMsgWrapper = null;

                    lock (parentStateObject._pqLock)
                    {
                        if (parentStateObject.PendingMessages.Count > 0)
                        {
                            // The lowest priority comes out first; batches put back by this method
                            // use their offset as priority, so they return in offset order.
                            parentStateObject.PendingMessages.TryDequeue(out nextMsgWrapper, out priority);
                        }
                    }

                    if (nextMsgWrapper !=null)
                    {
                        if (s_suppressTraceMsgOnIdleRun)
                        {
                            s_suppressTraceMsgOnIdleRun = false;
                        }

                        bool processedMessageSuccessfully = true;
                        ConcurrentDictionary<string, List<MessageEnvelope>> lMsgs = nextMsgWrapper.Messages;

                        // Counts every message in the batch, handled or not, so the attempted
                        // total includes messages sent in an earlier run.
                        int actualLocalMsgCount = nextMsgWrapper.Messages.Sum(list => list.Value.Count());
                        _logger.LogDebug("Thread: {ThreadId}, Retrieved the msg batch of {num} messages for partition {part}...", Thread.CurrentThread.ManagedThreadId, actualLocalMsgCount, nextMsgWrapper.PartitionId);
                        if (lMsgs != null && actualLocalMsgCount > 0)
                        {
                            numberOfMessagesAttemptedToSend += actualLocalMsgCount;
                            // Devices are sent in parallel, while each device's list goes in
                            // order. Only messages still NotHandled are sent, so a re-queued batch
                            // resends just its failures. The counters use Interlocked and
                            // concurrent dictionaries because of the parallel loop, and
                            // processedMessageSuccessfully is only ever cleared, so any failure
                            // marks the whole batch.
                            Parallel.ForEach(lMsgs.Keys, (string deviceId, ParallelLoopState state) =>
                            {
                                List<MessageEnvelope> lMsgListForDeviceId = lMsgs[deviceId];

                                foreach (MessageEnvelope lMsgEnv in lMsgListForDeviceId)
                                {
                                    if (lMsgEnv.SendResult == AzureIotConnectorSendResult.NotHandled)
                                    {
                                        try
                                        {
                                            // Blocks on the asynchronous send inside the parallel
                                            // body; any exception leaves the message NotHandled
                                            // for the next run.
                                            parentStateObject.MessageSender.SendToMessageModuleAsync(lMsgEnv.TargetNamespace, deviceId, new List<byte[]>() { lMsgEnv.MsgBytes }).GetAwaiter().GetResult();
                                            lMsgEnv.SendResult = AzureIotConnectorSendResult.Handled;
                                        }
                                        catch (AldatorModuleException)
                                        {
                                            lMsgEnv.SendResult = AzureIotConnectorSendResult.NotHandled;
                                        }
                                        catch (Exception)
                                        {
                                            lMsgEnv.SendResult = AzureIotConnectorSendResult.NotHandled;
                                        }

                                        if (lMsgEnv.SendResult == AzureIotConnectorSendResult.NotHandled)
                                        {
                                            processedMessageSuccessfully = false;
                                            _ = _modelNamesFailedToDeliverTo.AddOrUpdate(lMsgEnv.TargetNamespace, 1, (key, oldValue) => oldValue + 1);
                                        }
                                        else
                                        {
                                            Interlocked.Increment(ref numberOfSuccessfullySentMessages);
                                            _ = successSendTargetModels.TryAdd(lMsgEnv.TargetNamespace, true);
                                        }
                                    }
                                }
                            }
                            );
                        }

                        // Check if we can advance the read-ahead offset for this partition after distirbuting msgs 
                        long maxOffsetForMsgBatchInt = long.Parse(nextMsgWrapper.OffsetString, CultureInfo.InvariantCulture);
                        // The offset string, parsed with the invariant culture, is kept with the
                        // batch for checkpointing and as its priority if the batch goes back into
                        // the queue.
                        lMoveMsgBatches.Add((nextMsgWrapper, maxOffsetForMsgBatchInt));
                        // A partition advances only while all its batches in this run succeed in
                        // dequeue order. For batches at offsets 100 (sent), 200 (failed) and 300
                        // (sent), the entry stays at 100 and the partition is marked failed, so
                        // the batch at 300 cannot move it.
                        if (processedMessageSuccessfully && !lFailedPartitions.ContainsKey(nextMsgWrapper.PartitionId))
                        {
                            // Keeps the larger of the stored and the new offset, so an entry never
                            // goes backwards.
                            _ = lMaxOffsetDict.AddOrUpdate(nextMsgWrapper.PartitionId, maxOffsetForMsgBatchInt, (key, oldValue) => maxOffsetForMsgBatchInt <= oldValue ? oldValue : maxOffsetForMsgBatchInt);
                        }
                        else
                        {
                            _ = lFailedPartitions.TryAdd(nextMsgWrapper.PartitionId, true);
                        }
                    }
                    else
                    {
                        if (!s_suppressTraceMsgOnIdleRun)
                        {
                            _logger.LogDebug("Thread: {ThreadId}, no objects in the pending message queue...", Thread.CurrentThread.ManagedThreadId);
                            s_suppressTraceMsgOnIdleRun = true;
                        }

                        // An empty dequeue ends the drain loop.
                        isPQMessageAvailable = false;
                    }

                } while (isPQMessageAvailable);

                // Set only when no partition advanced at all; then every batch taken out goes back
                // unchanged.
                bool moveIndividualBatches = false;
                if (lMoveMsgBatches.Count > 0)
                {

                    if (lMaxOffsetDict.Count > 0)
                    {
                        string lPartitionId = string.Empty;
                        long lVal = -1;
                        try
                        {
                            foreach (string lId in lMaxOffsetDict.Keys)
                            {
                                lPartitionId = lId;
                                lVal = lMaxOffsetDict[lId];
                                // Checkpoints each advanced partition at its highest offset, given
                                // both as text and as a number. A failure stops the loop, skips
                                // the success alert and is logged with the partition and offset
                                // being written.
                                parentStateObject.UpdateCheckpointAsync(lPartitionId, lVal.ToString(), lVal).GetAwaiter().GetResult();
                            }

                            string notificationMsg = string.Empty;
                            var notifySendTargetModelsString = successSendTargetModels.Keys.ToList();
                            string modelnames = string.Join(", ", notifySendTargetModelsString);
                            string pluralTarget = string.Empty;
                            if (successSendTargetModels.Keys.Count > 1)
                            {
                                pluralTarget = "s";
                            }

                            string pluralMessage = "s";
                            if (numberOfSuccessfullySentMessages == 1)
                            {
                                pluralMessage = "";
                            }

                            // Alert texts say objects for ActiveCaching and twins otherwise, and
                            // name this host's address when more than one gateway is active.
                            string twinOrObject = (Program.ProductName == "ActiveCaching") ? "objects" : "twins";
                            var (lGateways, lLocalDeviceTimestamp) = parentStateObject._aldatorGridConnection.GetActiveGateways();
                            // There could be more than one catalog gateway on Kubernetes (statefulset with more than 1 replica) and/or serverless endpoint
                            if (lGateways.Count > 1)
                            {
                                string localDeviceIp = parentStateObject._aldatorGridConnection.LocalHostIp.ToString();
                                notificationMsg = $"Successfully re-sent {numberOfSuccessfullySentMessages} message{pluralMessage} from Azure IoT Hub connector on host {localDeviceIp} to target {twinOrObject} of the following {Program.ModelOrModule}{pluralTarget}: {modelnames}.";
                            }
                            else  // single catalog gateway host
                            {
                                notificationMsg = $"Successfully re-sent {numberOfSuccessfullySentMessages} message{pluralMessage} to target {twinOrObject} of the following {Program.ModelOrModule}{pluralTarget}: {modelnames}.";
                            }

                            // When Aldatorlogger is null, no alert is raised.
                            parentStateObject.Aldatorlogger?.Log(UIAlertSeverity.Info, notificationMsg);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("Failed to update checkpoint for partition {partNum} to offset value {offset}. Error: {err}", lPartitionId, lVal, ex.Message);
                        }
                    }
                    else
                    {
                        moveIndividualBatches = true;
                    }

                    // The queue is refilled under the parent's lock, the same lock every dequeue
                    // in this class takes.
                    lock (parentStateObject._pqLock)
                    {
                        if (moveIndividualBatches)
                        {
                            // Since next message of this particular partition was not delivered successfully, we need to re-insert all messages into PQ as we popped them out
                            parentStateObject.PendingMessages.EnqueueRange(lMoveMsgBatches);
                        }
                        else
                        {
                            // Batches up to their partition's checkpointed offset count as
                            // delivered and are dropped, while later ones go back with their
                            // offset as priority; in the example above, 100 is dropped and 200 and
                            // 300 return. A partition with no entry gets 0 from TryGetValue, so
                            // its batches with positive offsets return.
                            foreach ((MessageBatchWrapper lMsgBatchWrapper, long lMsgBatchNum) in lMoveMsgBatches)
                            {
                                long partitionMaxCheckpointNumber = -1;
                                _ = lMaxOffsetDict.TryGetValue(lMsgBatchWrapper.PartitionId, out partitionMaxCheckpointNumber);

                                // We cannot move those messages for this particular partition back into the pending because current message batch  hasn't been successfully delivered yet 
                                if (lMsgBatchNum > partitionMaxCheckpointNumber)
                                {
                                    parentStateObject.PendingMessages.Enqueue(lMsgBatchWrapper, lMsgBatchNum);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Unexpected exception during the message delivery retry:  {err}", ex.Message);
                // The error is logged and the method returns, but the finally block still runs, so
                // the alert check and the re-arming of the timer still happen.
                return;
            }
            finally
            {
                // A warning is raised only if some send failed in this run and either the parent's
                // notification interval has passed since the last warning, or
                // FirstTimeRetryNotification is set and more than 10 seconds have passed. With a
                // 5-minute interval, a first warning can come 11 seconds after the last one, while
                // later ones are at least 5 minutes apart.
                if ((((beginProcessingTs - parentStateObject.MsgDeliveryLastTimeNotification) > parentStateObject.MsgDeliveryFailureNotificationFrequency) ||
                     (((beginProcessingTs - parentStateObject.MsgDeliveryLastTimeNotification) > TimeSpan.FromSeconds(10)) && parentStateObject.FirstTimeRetryNotification)) &&
                    _modelNamesFailedToDeliverTo.Count > 0)
                {
                    parentStateObject.FirstTimeRetryNotification = false;
                    // Local time is stored while beginProcessingTs is UTC; DateTimeOffset
                    // subtraction compares absolute instants, so the next difference is
                    // unaffected.
                    parentStateObject.MsgDeliveryLastTimeNotification = DateTimeOffset.Now;

                    string targetModelTimeoutNames = string.Empty;
                    string notificationMsg = string.Empty;

                    // Builds "name (n msgs)" for each failed target; this text is used when more
                    // than one target failed, and a single target uses the plain name.
                    foreach (KeyValuePair<string, int> entry in _modelNamesFailedToDeliverTo)
                    {
                        if (string.IsNullOrEmpty(targetModelTimeoutNames))
                        {
                            targetModelTimeoutNames += $"{entry.Key} ({entry.Value} msgs)";
                            continue;
                        }

                        targetModelTimeoutNames += $", {entry.Key} ({entry.Value} msgs)";
                    }

                    var modelnamesList = _modelNamesFailedToDeliverTo.Keys.ToList();
                    string modelnames = string.Join(", ", modelnamesList);
                    string isOrAre = "are";
                    string pluralMessage = "s";
                    int targetCnt = _modelNamesFailedToDeliverTo.Keys.Count;
                    // The total of failed sends in this run, which also picks singular or plural
                    // wording.
                    int pendingMessages = _modelNamesFailedToDeliverTo.Values.Sum();
                    if (pendingMessages == 1)
                    {
                        isOrAre = "is";
                        pluralMessage = "";
                    }

                    var (lGateways, lLocalDeviceTimestamp) = parentStateObject._aldatorGridConnection.GetActiveGateways();

                    // There could be more than one catalog gateway on Kubernetes (statefulset with more than 1 replica) and/or serverless endpoint
                    if (lGateways.Count > 1)
                    {
                        string localDeviceIp = parentStateObject._aldatorGridConnection.LocalHostIp.ToString();
                        if (targetCnt == 1)
                        {
                            notificationMsg = $"There {isOrAre} {pendingMessages} message{pluralMessage} pending delivery by the Azure IoT Hub connector on host {localDeviceIp} due to a failure sending them to the {modelnames} target {Program.ModelOrModule}. Make sure the {Program.ModelOrModule} is deployed. Message delivery will be retried.";
                        }
                        else
                        {
                            notificationMsg = $"There {isOrAre} {pendingMessages} message{pluralMessage} pending delivery by the Azure IoT Hub connector on host {localDeviceIp} due to a failure sending them to the following target {Program.ModelOrModule}s: {targetModelTimeoutNames}. Make sure all these {Program.ModelOrModule}s are deployed. Message delivery will be retried.";
                        }
                    }
                    else  // single catalog gateway host
                    {
                        if (targetCnt == 1)
                        {
                            notificationMsg = $"There {isOrAre} {pendingMessages} message{pluralMessage} total pending delivery due to a failure sending them to the {modelnames} target {Program.ModelOrModule}. Make sure the {Program.ModelOrModule} is deployed. The message delivery will be retried.";
                        }
                        else
                        {
                            notificationMsg = $"There {isOrAre} {pendingMessages} message{pluralMessage} total pending delivery due to a failure sending them to the following target {Program.ModelOrModule}s: {targetModelTimeoutNames}. Make sure all these {Program.ModelOrModule}s are deployed. The message delivery will be retried.";
                        }
                    }

                    parentStateObject.Aldatorlogger?.Log(UIAlertSeverity.Warning, notificationMsg);
                }

                _logger.LogInformation($"The timer's callback completed at: {beginProcessingTs.ToString("yyyy:MM:dd HH:mm:ss.fff")}, # of tried msg sends: {numberOfMessagesAttemptedToSend}, # of successfully sent: {numberOfSuccessfullySentMessages}");
                // Disposing and clearing the timer lets StartTimer create a new one; advancing the
                // sequence first gives it the next delay in the backoff.
                _timer.Dispose();
                _timer = null;
                _delaySequence.MoveNext();
                StartTimer();
            }
        }

        /// <summary>
        /// The disposed flag is set under the parent's lock, so any later StartTimer call returns
        /// without arming a new timer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            lock (_parentStateObject._pqLock)
            {
                _isDisposed = true;

                if (disposing)
                {
                    _timer?.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stopping is the same as disposing, so the service cannot be started again afterwards.
        /// </summary>
        public void Stop()
        {
            Dispose();
        }
    }
}
