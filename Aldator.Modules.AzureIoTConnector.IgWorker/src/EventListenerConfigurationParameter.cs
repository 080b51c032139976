namespace Aldator.Modules.AzureIoTConnector.Client
{
    /// <summary>
    /// The connector's settings, handed to its invocation grid as the startup parameter (camel-case JSON).
    /// </summary>
    public class EventListenerConfigurationParameter
    {
        public string ConnectorId { get; set; }
        public string EventHubName { get; set; }
        public string EventHubEventsEndpoint { get; set; }
        public string EventHubConnectionString { get; set; }
        public string StorageConnectionString { get; set; }
        public string ConsumerGroupName { get; set; }
        public int MaxBatchSize { get; set; }
    }
}
