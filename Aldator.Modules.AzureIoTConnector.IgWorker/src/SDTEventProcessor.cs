/*
 * Reads batches of device events from IoT Hub partitions through the Event Hubs processor base
 * class, groups each batch by device id and sends every message to its target namespace through
 * MessageSender, one device per parallel task. A batch advances its partition's checkpoint only
 * when all its attempted messages were handled; otherwise the whole grouping is wrapped, queued in
 * PendingMessages under _pqLock and the MessageReposterTimerService timer is started. The
 * constructor must run first because it reads configuration, creates the reposter with the
 * configured interval and starts metrics, which StopProcessingAsync disposes. A static
 * CurrentState gates processing for every instance.
 */
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.Abstractions;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.Common;
using Azure;
using Azure.Messaging.EventHubs.Processor;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Primitives;
using System.Collections.Concurrent; // Don't remove this one
using System.Globalization;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// The SDTEventProcessor class reads device messages from the Event Hub partitions of an Azure IoT Hub, forwards them
    /// to the targeted twins and updates the checkpoint of a partition once its messages have been delivered.
    /// Batches that could not be delivered are queued and resent by the message reposter timer service.
    /// </summary>
    public class SDTEventProcessor : PluggableCheckpointStoreEventProcessor<EventProcessorPartition>
    {     
        /// <summary>
        /// Used from the parallel send loop; each call is awaited synchronously there, so one
        /// device's messages go out strictly in order.
        /// </summary>
        internal MessageSender MessageSender { get; private set; } // Set in constructor
        private ILogger _logger;
        private IConfiguration _config;
        private MessageReposterTimerService _pendingMsgReposterService;
        /// <summary>
        /// Both intervals keep these defaults unless configuration supplies a positive whole number
        /// of seconds.
        /// </summary>
        internal TimeSpan MsgDeliveryFailureNotificationFrequency = TimeSpan.FromMinutes(1);
        internal TimeSpan MaxRetryDeliveryTimerInterval = TimeSpan.FromSeconds(5);
        internal DateTimeOffset MsgDeliveryLastTimeNotification = DateTimeOffset.Now;
        internal bool FirstTimeRetryNotification = true;
        /// <summary>
        /// A min-heap keyed by the batch's highest offset, so the batch with the lowest offset is
        /// dequeued first; for example, batches keyed 250 and 400 come out as 250, then 400.
        /// </summary>
        internal PriorityQueue<MessageBatchWrapper, long> PendingMessages = new PriorityQueue<MessageBatchWrapper, long>();
        internal GridConnection _aldatorGridConnection;
        private string _connectorId;
        private MetricsManager _metricsManager;
        private Aldator.Modules.Common.Metrics _metrics;
        /// <summary>
        /// Stays null when no grid connection is given, which is why every use goes through the
        /// null-conditional operator.
        /// </summary>
        internal GridLogger Aldatorlogger;
        private uint _connectorAppId;

        /// <summary>
        /// The batch size, consumer group, connection string and hub name all come from
        /// processorInitData and go straight to the base processor.
        /// </summary>
        public SDTEventProcessor(CheckpointStore checkpointStore, STDEventProcessorData processorInitData, string connectorId,
            uint appId, ILogger logger, IConfiguration config, MessageSender messageSender, GridConnection aldatorGridConnection, EventProcessorOptions options = null)
            : base(checkpointStore, processorInitData.EventBatchMaximumCount, processorInitData.ConsumerGroup,
                  processorInitData.EventHubConnectionString, processorInitData.EventHubName, options)
        {
            _logger = logger;
            _config = config;
            _connectorId = connectorId;
            _connectorAppId = appId;
            _logger.LogInformation("SDTEventProcessor constructor; eventHubName: '{eventHubName}'", processorInitData.EventHubName);

            MessageSender = messageSender;
            _aldatorGridConnection = aldatorGridConnection;
            if (_aldatorGridConnection != null)
            {
                Aldatorlogger = new GridLogger(_aldatorGridConnection, _logger);
            }

            if (_config != null)
            {
                string strMsgDeliveryFailureNotificationFrequency = _config["MsgDeliveryFailureNotificationFrequencyInSeconds"];
                // A missing, non-numeric, zero or negative value leaves the default; for example,
                // "30" gives 30 seconds while "0" or "abc" keeps one minute.
                if (!String.IsNullOrEmpty(strMsgDeliveryFailureNotificationFrequency) && int.TryParse(strMsgDeliveryFailureNotificationFrequency, out int freq))
                {
                    if (freq > 0)
                    {
                        MsgDeliveryFailureNotificationFrequency = TimeSpan.FromSeconds(freq);
                    }
                }

                string strMaxRetryDeliveryTimerInterval = _config["MaxRetryDeliveryTimerIntervalInSeconds"];
                // Reuses freq from the previous parse; the same rules apply, so "10" gives a 10
                // second retry interval.
                if (!String.IsNullOrEmpty(strMaxRetryDeliveryTimerInterval) && int.TryParse(strMaxRetryDeliveryTimerInterval, out freq))
                {
                    if (freq > 0)
                    {
                        MaxRetryDeliveryTimerInterval = TimeSpan.FromSeconds(freq);
                    }
                }
            }

            // Created after the configuration is read so that the reposter gets the configured
            // retry interval rather than the default.
            _pendingMsgReposterService = new MessageReposterTimerService(this, MaxRetryDeliveryTimerInterval, _logger);
            _metricsManager = new MetricsManager(_aldatorGridConnection);
            _metrics = _metricsManager.CreateConnectorMetrics(_connectorId); // Start tracking metrics            
        }

        /// <summary>
        /// Static, so disabling it stops event handling for every processor in the process; it is
        /// tested as a flag, so other flags may be set alongside Enabled.
        /// </summary>
        public static ConnectorState CurrentState = ConnectorState.Enabled;

        public async Task UpdateCheckpointAsync(string partitionId, string offsetString, long sequenceNumber)
        {        
            // Writes the checkpoint with no cancellation token, so the write cannot be cut short
            // by the caller.
            await UpdateCheckpointAsync(partitionId, new CheckpointPosition(offsetString, sequenceNumber), default);
            _logger.LogDebug("Set a new checkpoint for partition '{partitionId}': offset: {num}, seq number: {sNum}", partitionId, offsetString, sequenceNumber);
        }

        /// <summary>
        /// Override this method to add code to process events hubs received in the specified partition. 
        /// </summary>
        /// <param name="events">The events that were received by the partition, if any.</param>
        /// <returns>A <see cref="Task" /> to allow the event processor to perform asynchronous operations as part of the processing of a batch of events.</returns> 
        protected override async Task OnProcessingEventBatchAsync(IEnumerable<EventData> events, EventProcessorPartition partition, CancellationToken cancellationToken)
        {
            // Returning here leaves the checkpoint where it was, so the skipped events are read
            // again once the processor restarts from its stored position.
            if (!CurrentState.HasFlag(ConnectorState.Enabled))
            {
                _logger.LogInformation("New messages are available in partition '{partitionId}', but they will not be processed since the Azure IoT Hub Connector is disabled.", partition.PartitionId);
                Aldatorlogger?.Log(UIAlertSeverity.Warning, $"New messages are available in partition '{partition.PartitionId}', but they will not be processed since the Azure IoT Hub Connector is disabled.");
                return;
            }

            if (cancellationToken.IsCancellationRequested) return;

            try
            {
                if (events.Any())
                {
                    // Runs synchronously despite its name; an empty offset with sequence -1 means
                    // nothing may be checkpointed.
                    var (offsetString, sequenceNumber) = ProcessEventsAsync(partition, events, cancellationToken);

                    // Update the checkpoint only if the message delivery was successful for at least for one or more messages
                    if (!String.IsNullOrEmpty(offsetString) || sequenceNumber >= 0)
                    {
                        // A failed checkpoint write is only logged; the events stay delivered but
                        // may be read and sent again after a restart.
                        try
                        {
                            await UpdateCheckpointAsync(partition.PartitionId, new CheckpointPosition(offsetString, sequenceNumber), cancellationToken);
                            _logger.LogDebug("Check-pointed the latest messages for partition '{partitionId}': offset: {num}, seq number: {sNum}", partition.PartitionId, offsetString, sequenceNumber);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(GridLogger.MessageBuilder($"Failed to update checkpoint for partition '{partition.PartitionId}' to (offset:{offsetString}/seqNum:{sequenceNumber})", ex));
                        }
                    }
                }
                else
                {
                    _logger.LogDebug("OnProcessingEventBatchAsync is called, no messages, partition: '{partitionId}'", partition.PartitionId);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(GridLogger.MessageBuilder("Exception while processing messages for '" + partition.PartitionId + "'", ex));
            }
        }

        /// <summary>
        /// Always returns a completed task and swallows its own failures, so an error in logging
        /// cannot surface back into the processor.
        /// </summary>
        protected override Task OnProcessingErrorAsync(Exception exception, EventProcessorPartition partition, string operationDescription, CancellationToken cancellationToken)
        {
            try
            {
                string errorMessage = string.Empty;
                if (partition != null)
                {
                    errorMessage = "Exception on partition " + partition.PartitionId + " while performing " + operationDescription;
                }
                else
                {
                    errorMessage = "Exception while performing " + operationDescription;
                }
                _logger.LogError(GridLogger.MessageBuilder(errorMessage, exception));
                Aldatorlogger?.Log(UIAlertSeverity.Error, $"[{EventListener.GridLoggerCategory}] Azure IoT Hub error while processing incoming messages", exception);
            }
            catch
            {
                // Even error logging could fail
            }
            return Task.CompletedTask;
        }

#region Undocumented semi-optional methods

        /// <summary>
        /// Override this method if you want to add custom code that will be executed by the event processor when it
        /// starts processing events on the specified partition.
        /// </summary>
        protected override Task OnInitializingPartitionAsync(EventProcessorPartition partition, CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogInformation("EventProcessor is initialized for partition '{partitionId}'.", partition.PartitionId);
            }
            catch (Exception ex)
            {
                _logger.LogError("Exception while initializing partition '{partitionId}': {error}", partition.PartitionId, ex.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Override this method if you want to add custom code that will be executed by the event processor when 
        /// it stops processing events on the specified partition.
        /// </summary>       
        protected override Task OnPartitionProcessingStoppedAsync(EventProcessorPartition partition, ProcessingStoppedReason reason, CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogInformation("EventProcessor for partition '{partitionId}' is shutting down. Reason: '{reason}'.", partition.PartitionId, reason);
            }
            catch (Exception ex)
            {
                _logger.LogError("Exception while stopping processing for partition '{partitionId}': {error}", partition.PartitionId, ex.Message);
            }
            return Task.CompletedTask;
        }
        #endregion

        #region SendMessages to Aldator from Azure IoT Hub using Parallel.Foreach

        protected (string offsetString, long sequenceNumber) ProcessEventsAsync(EventProcessorPartition partition, IEnumerable<EventData> messages, CancellationToken cancellationToken)
        {
            // Returning (empty, -1) tells the caller not to checkpoint.
            if (cancellationToken.IsCancellationRequested) return (String.Empty, -1);

            try
            {
                // Groups envelopes by device id; each list keeps the order in which that device's
                // events appeared in the batch.
                ConcurrentDictionary<string, List<MessageEnvelope>> msgToSend = new ConcurrentDictionary<string, List<MessageEnvelope>>();
                string targetNamespace = "__aldator_default"; // Default target namespace
                int msgCount = 0;
                // -1 and the empty string are the "nothing to checkpoint" markers, matching what
                // the caller tests.
                long highestSeqNum = -1;
                long highestOffsetNum = -1;
                string offsetString = String.Empty;

                // Populate device messages
                foreach (EventData eventData in messages)
                {
                    if (cancellationToken.IsCancellationRequested) return (String.Empty, -1);

                    //To extract the messageType from eventData SystemProperties
                    string deviceId = eventData.SystemProperties["iothub-connection-device-id"].ToString();
                    byte[] messageBody = eventData.EventBody.ToArray();

                    // The module name property wins over the digital twin model property when a
                    // message has both; with neither, the default namespace is used and a warning
                    // is logged.
                    if (eventData.Properties.ContainsKey(EventListener.ModuleNameProperty))
                    {
                        targetNamespace = eventData.Properties[EventListener.ModuleNameProperty] as string;
                    }
                    else if (eventData.Properties.ContainsKey(EventListener.DTModelNameProperty))
                    {
                        targetNamespace = eventData.Properties[EventListener.DTModelNameProperty] as string; // This is here to support old connector telemetry messages generated from DMPoPU
                    }
                    else
                    {
                        targetNamespace = "__aldator_default"; // Default target namespace
                        _logger.LogWarning("Message received on partition '{partitionId}' from device '{deviceId}' did not have either '{ModuleNameProperty}' or '{DTModelNameProperty}' property.",
                            partition.PartitionId, deviceId, EventListener.ModuleNameProperty, EventListener.DTModelNameProperty);
                        Aldatorlogger?.Log(UIAlertSeverity.Warning, $"[{EventListener.GridLoggerCategory}] The received message from device '{deviceId}' did not have required '{EventListener.ModuleNameProperty}' or '{EventListener.DTModelNameProperty}' application property specified");
                    }

                    if (eventData.OffsetString == null && eventData.SequenceNumber < 0)
                    {
                        throw new InvalidOperationException($"EventData.OffsetString was null (partitionId: {partition.PartitionId}, device: {deviceId}, target namespace: {targetNamespace}");
                    }

                    // Offsets are compared as numbers, not strings: for offsets "99" and "100" a
                    // string comparison would pick "99", whereas this picks 100 and records that
                    // event's offset string and sequence number together.
                    long offsetLong = Int64.Parse(eventData.OffsetString, CultureInfo.InvariantCulture);
                    if (offsetLong > highestOffsetNum)
                    {
                        highestOffsetNum = offsetLong;
                        offsetString = eventData.OffsetString;
                        highestSeqNum = eventData.SequenceNumber;
                    }

                    // Every envelope starts as NotHandled and is switched to Handled only after
                    // its send returns without throwing.
                    MessageEnvelope envelope = new MessageEnvelope
                    {
                        TargetNamespace = targetNamespace,
                        MsgBytes = messageBody,
                        SendResult = AzureIotConnectorSendResult.NotHandled
                    };

                    _logger.LogDebug("Message received on partition '{partitionId}'\n\tdevice Id: '{deviceId}'\n", partition.PartitionId, deviceId);
                    // The fill loop runs on one thread, so checking and then adding the key cannot
                    // race.
                    if (!msgToSend.ContainsKey(deviceId))
                    {
                        msgToSend.TryAdd(deviceId, new List<MessageEnvelope>() { envelope });
                    }
                    else
                    {
                        msgToSend[deviceId].Add(envelope);
                    }
                    msgCount++;
                }

                if (msgCount > 1)
                {
                    _logger.LogDebug("Total for partition {partitionId}: {messageCount} messages were received.", partition.PartitionId, msgCount);
                }
                else if (msgCount == 1)
                {
                    _logger.LogDebug("Total for partition {partitionId}: 1 message was received.", partition.PartitionId);
                }

                bool failedToDeliver = false;
                // Devices are sent in parallel, but each device's messages are sent one at a time
                // in order; the failedToDeliver flag is shared by all iterations.
                Parallel.ForEach(msgToSend.Keys, (deviceId, state) =>
                {
                    List<MessageEnvelope> messagesForDeviceId = msgToSend[deviceId];
                    string errMsg = String.Empty;

                    foreach (MessageEnvelope message in messagesForDeviceId)
                    {
                        try
                        {
                            // Blocks this worker thread until the send finishes, which keeps the
                            // per-device order and lets an exception be caught here.
                            MessageSender.SendMessagesFromConnectorAsync(message.TargetNamespace, deviceId, new List<byte[]>{ message.MsgBytes }, _connectorAppId).GetAwaiter().GetResult();
                            // Only successful sends are counted, by their body length in bytes.
                            _metrics.ReportMessageProcessed(message.MsgBytes.Length);
                            message.SendResult = AzureIotConnectorSendResult.Handled;
                        }
                        catch (AldatorModuleException cex)
                        {
                            message.SendResult = AzureIotConnectorSendResult.NotHandled;
                            // errMsg keeps only the latest failure, which is what the trace line
                            // below reports.
                            errMsg = cex.Message;
                        }
                        catch (Exception ex)
                        {
                            message.SendResult = AzureIotConnectorSendResult.NotHandled;
                            errMsg = ex.Message;
                        }

                        if (message.SendResult == AzureIotConnectorSendResult.NotHandled)
                        {
                            if (!failedToDeliver)
                            {
                                failedToDeliver = true;
                            }
                            _logger.LogTrace("[Partition: {part}] Failed to send message originated by device id '{deviceId}', target {model_or_module}: {model}. {error}",
                                partition.PartitionId, deviceId, Program.ModelOrModule, message.TargetNamespace, errMsg);
                        }
                    }

                    // After any failure, Break tells Parallel.ForEach to start no later
                    // iterations; devices never attempted keep their envelopes at NotHandled and
                    // travel in the queued batch.
                    if (failedToDeliver) state.Break();
                });
                
                if (failedToDeliver)
                {
                    // The wrapper receives the whole grouping, with each envelope's SendResult
                    // showing which were delivered, plus the partition and the checkpoint position
                    // this batch would have written.
                    MessageBatchWrapper msgBatch = new MessageBatchWrapper(msgToSend, partition.PartitionId, offsetString, highestSeqNum);
                    // PriorityQueue is not thread-safe, so enqueueing holds _pqLock, the lock
                    // object declared at the end of the class.
                    lock (_pqLock)
                    {
                        PendingMessages.Enqueue(msgBatch, highestOffsetNum);
                    }
                    // Starts the reposter timer so the queued batch gets retried on the configured
                    // interval.
                    _pendingMsgReposterService.StartTimer();

                    // If there's at least one pending message, don't update the checkpoint
                    return (string.Empty, -1);
                }

                return (offsetString, highestSeqNum);
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown for an event with neither offset nor
                // sequence number, ends up here and prevents the checkpoint.
                _logger.LogError(ex, "Exception while processing messages for partition '{partition}': {exception}.", partition.PartitionId, ex.Message);
                Aldatorlogger?.Log(UIAlertSeverity.Error, $"[{EventListener.GridLoggerCategory}] Exception occurred while processing messages received from IoT Hub", ex);
                return (String.Empty, -1);
            }
        }
        #endregion

        public override Task StopProcessingAsync(CancellationToken cancellationToken = default)
        {
            // Metrics tracking stops before the base processor stops reading partitions.
            _metricsManager?.Dispose(); // Stop tracking metrics
            return base.StopProcessingAsync(cancellationToken);
        }
        /// <summary>
        /// Shared with other internal code so that every access to PendingMessages can use the same
        /// lock.
        /// </summary>
        internal readonly object _pqLock = new object();
    }
}
