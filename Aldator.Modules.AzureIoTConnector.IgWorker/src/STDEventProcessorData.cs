/*
 * Settable holder for SDTEventProcessor start-up values: maximum batch count, consumer group,
 * Event Hub endpoint, connection string and name, and the blob container client.
 */
using Azure.Storage.Blobs;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// Holds init parameters for SDTEventProcessor
    /// </summary>
    public class STDEventProcessorData
    {
        public int EventBatchMaximumCount { get; set; }
        public string ConsumerGroup { get; set; }
        public string EventHubEventsEndpoint { get; set; }
        public string EventHubConnectionString { get; set; }
        public string EventHubName { get; set; }
        public BlobContainerClient StorageContainer { get; set; }
    }
}
