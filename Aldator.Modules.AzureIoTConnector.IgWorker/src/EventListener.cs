/*
 * Connects a connector's device-event stream to the grid. The constructor fills the processor
 * settings and picks the source: a local event folder when the setting "LocalEventSourceFolder" is
 * set, otherwise Event Hubs with a Blob checkpoint container for each connector. Callers set the
 * message sender and may validate the source. They then call RegisterAsync, which builds the
 * processor with that sender, and later UnregisterAsync to stop it. For the local folder, a nested
 * processor subclass polls each partition from its stored checkpoint and hands the events to the
 * batch handler it inherits from SDTEventProcessor.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Azure.Messaging.EventHubs.Consumer;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Storage.Blobs;
using AzureEventHubs.LocalSource;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// Reads the device events of an IoT hub's Event Hubs endpoint with an <see cref="SDTEventProcessor"/>, checkpointed in
    /// Blob storage, and sends device-bound messages. The setting "LocalEventSourceFolder" selects the stand-in event source
    /// (stubs/AzureEventHubs.LocalSource) in place of Event Hubs and Blob storage.
    /// </summary>
    internal class EventListener
    {
        /// <summary>The application property of a device event naming the module that receives it.</summary>
        public static readonly string ModuleNameProperty = "ModuleName";

        /// <summary>The application property of a device event naming the digital twin model that receives it.</summary>
        public static readonly string DTModelNameProperty = "DigitalTwinModelName";

        public static readonly string GridLoggerCategory = "Azure IoT Hub Connector";

        private readonly string _connectorId;
        /// <summary>
        /// Settings shared with whichever processor RegisterAsync builds; the constructor fills
        /// them and, for Event Hubs, adds the checkpoint container.
        /// </summary>
        private readonly STDEventProcessorData _processorData;
        private readonly GridConnection _gridConnection;
        private readonly IConfiguration _config;
        private readonly ILogger _logger;
        private readonly uint _appId;
        /// <summary>
        /// Non-null exactly when the local folder setting was given; every public method branches
        /// on it.
        /// </summary>
        private readonly LocalEventSource _localSource;
        /// <summary>
        /// RegisterAsync passes whatever this holds at that moment to the processor, so
        /// SetMessageSenderService has to be called first.
        /// </summary>
        private MessageSender _messageSender;
        private SDTEventProcessor _processor;

        public EventListener(string connectorId, string eventHubName, string eventHubEventsEndpoint, string eventHubConnString, string storageConnString,
            string consumerGroup, int maxBatchSize, GridConnection conn, IConfiguration config, ILogger logger, uint appId)
        {
            _connectorId = connectorId;
            _gridConnection = conn;
            _config = config;
            _logger = logger;
            _appId = appId;
            // A batch size of zero or less falls back to 100, and an empty consumer group to the
            // Event Hubs default group; for example, maxBatchSize -1 gives batches of up to 100
            // events.
            _processorData = new STDEventProcessorData
            {
                EventBatchMaximumCount = maxBatchSize > 0 ? maxBatchSize : 100,
                ConsumerGroup = string.IsNullOrEmpty(consumerGroup) ? EventHubConsumerClient.DefaultConsumerGroupName : consumerGroup,
                EventHubEventsEndpoint = eventHubEventsEndpoint,
                EventHubConnectionString = eventHubConnString,
                EventHubName = eventHubName,
            };
            // When config is null no folder is read, so the Event Hubs branch is taken.
            string localFolder = config?["LocalEventSourceFolder"];
            // With a folder set, no Blob container is made and StorageContainer stays unset, so
            // only the local branches of the other methods may run. Otherwise the container is
            // named "aldator-" plus the lower-cased connector id, because Blob container names
            // must be lower case; connector "Plant1" uses "aldator-plant1".
            if (!string.IsNullOrEmpty(localFolder))
            {
                _localSource = new LocalEventSource(localFolder);
            }
            else
            {
                // One checkpoint container per connector.
                _processorData.StorageContainer = new BlobContainerClient(storageConnString, "aldator-" + connectorId.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Returns this instance so the call can be chained after the constructor.
        /// </summary>
        public EventListener SetMessageSenderService(MessageSender messageSender)
        {
            _messageSender = messageSender;
            return this;
        }

        /// <summary>Checks that the event source can be read: the hub's partitions, or the stand-in's folder.</summary>
        public async Task ValidateEventHubConfigAsync()
        {
            if (_localSource != null)
            {
                // For the local source, validation only checks that the folder exists; its
                // contents are not read.
                if (!Directory.Exists(_localSource.Folder)) throw new DirectoryNotFoundException($"The local event source folder '{_localSource.Folder}' does not exist.");
                return;
            }
            // Reading the hub's properties makes a bad connection string or hub name fail here,
            // before any processing starts; the client is disposed when the method returns.
            await using var client = new EventHubConsumerClient(_processorData.ConsumerGroup, _processorData.EventHubConnectionString, _processorData.EventHubName);
            var properties = await client.GetEventHubPropertiesAsync().ConfigureAwait(false);
            _logger.LogInformation("Event Hub '{name}' has {count} partitions.", properties.Name, properties.PartitionIds.Length);
        }

        /// <summary>Starts reading device events and forwarding them to the grid.</summary>
        public async Task RegisterAsync()
        {
            if (_localSource != null)
            {
                // The local processor keeps its checkpoints in the same folder and runs on a
                // background loop, so this branch returns without awaiting anything.
                var processor = new LocalSourceEventProcessor(_localSource, new LocalCheckpointStore(_localSource.Folder), _processorData,
                    _connectorId, _appId, _logger, _config, _messageSender, _gridConnection);
                _processor = processor;
                processor.Start();
                return;
            }
            // The checkpoint container is created if needed before the processor that writes
            // checkpoints into it starts.
            await _processorData.StorageContainer.CreateIfNotExistsAsync().ConfigureAwait(false);
            _processor = new SDTEventProcessor(new BlobCheckpointStore(_processorData.StorageContainer), _processorData, _connectorId, _appId,
                _logger, _config, _messageSender, _gridConnection);
            await _processor.StartProcessingAsync().ConfigureAwait(false);
        }

        public async Task UnregisterAsync()
        {
            // The local processor has its own polling loop; its StopAsync ends that loop and then
            // also calls the base StopProcessingAsync.
            if (_processor is LocalSourceEventProcessor local)
            {
                await local.StopAsync().ConfigureAwait(false);
            }
            else if (_processor != null)
            {
                await _processor.StopProcessingAsync().ConfigureAwait(false);
            }
            // Clearing the field makes a second UnregisterAsync call do nothing.
            _processor = null;
        }

        /// <summary>
        /// Sends a twin's message to its device. Only the stand-in source can deliver it: the IoT hub's service client
        /// is not available here.
        /// </summary>
        public Task SendMessageToDeviceAsync(string deviceId, byte[] message)
        {
            // Without the local source the method throws at once, as the caller invokes it, rather
            // than returning a faulted task.
            if (_localSource == null)
            {
                throw new NotSupportedException("Sending to an IoT hub device needs the IoT hub service client, which is not available.");
            }
            _localSource.SendToDevice(deviceId, message);
            return Task.CompletedTask;
        }

        /// <summary>Feeds the stand-in source's events to the processor's batch handling, from each partition's checkpoint on.</summary>
        private sealed class LocalSourceEventProcessor : SDTEventProcessor
        {
            private readonly LocalEventSource _source;
            private readonly LocalCheckpointStore _checkpoints;
            private readonly int _maxBatch;
            private readonly CancellationTokenSource _stop = new();
            /// <summary>
            /// Starts as a completed task so StopAsync can await it even if Start was never called.
            /// </summary>
            private Task _loop = Task.CompletedTask;

            public LocalSourceEventProcessor(LocalEventSource source, LocalCheckpointStore checkpoints, STDEventProcessorData data, string connectorId,
                uint appId, ILogger logger, IConfiguration config, MessageSender messageSender, GridConnection conn)
                : base(checkpoints, data, connectorId, appId, logger, config, messageSender, conn)
            {
                _source = source;
                _checkpoints = checkpoints;
                _maxBatch = data.EventBatchMaximumCount;
            }

            /// <summary>
            /// Runs the polling loop on the thread pool and keeps its task for StopAsync to await.
            /// </summary>
            public void Start() => _loop = Task.Run(LoopAsync);

            private async Task LoopAsync()
            {
                // A partition object is created on the first non-empty read of each id and reused
                // afterwards, so the batch handler sees one instance per partition.
                var partitions = new Dictionary<string, LocalPartition>();
                while (!_stop.IsCancellationRequested)
                {
                    foreach (var id in _source.GetPartitionIds())
                    {
                        // Each read starts at the partition's checkpointed sequence number and
                        // returns at most the batch size. If the handler stores no checkpoint, the
                        // next pass reads the same events again; with a batch size of 100 and 250
                        // new events, each pass hands over 100.
                        var events = _source.ReadEvents(id, _checkpoints.GetCheckpointedSequenceNumber(id), _maxBatch);
                        if (events.Count > 0)
                        {
                            if (!partitions.TryGetValue(id, out var partition)) partitions[id] = partition = new LocalPartition(id);
                            await OnProcessingEventBatchAsync(events, partition, _stop.Token).ConfigureAwait(false);
                        }
                    }
                    // Polls every 200 ms. A cancellation during the delay is swallowed, so the
                    // while condition ends the loop instead of faulting its task.
                    try { await Task.Delay(200, _stop.Token).ConfigureAwait(false); } catch (OperationCanceledException) { }
                }
            }

            public async Task StopAsync()
            {
                // Cancels first, then waits for the loop to finish its current batch, and only
                // then stops the base processor, so no batch is handed over after the stop.
                _stop.Cancel();
                await _loop.ConfigureAwait(false);
                await base.StopProcessingAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gives the local loop a partition carrying only an id, which is the type the inherited
        /// batch handler expects.
        /// </summary>
        private sealed class LocalPartition : EventProcessorPartition
        {
            public LocalPartition(string partitionId)
            {
                PartitionId = partitionId;
            }
        }
    }
}
