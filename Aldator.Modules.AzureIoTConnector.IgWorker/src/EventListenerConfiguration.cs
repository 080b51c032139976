/*
 * Connects one connector to Azure Event Hubs and to the grid. StartEventListener builds the
 * MessageSender and the EventListener, and sets up a byte-array cache whose posted-event handler
 * sends grid messages on to devices. StartMessageProcessing then validates the Event Hub settings
 * and registers the listener. RefreshState reads the connector metadata object from the grid into
 * SDTEventProcessor.CurrentState. DisposeAsync marks the instance disposed, so HandleMessageAsync
 * rejects late events, and then unregisters the listener. StartEventListener must run first,
 * because the other methods read the fields it sets.
 */
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Modules.Abstractions;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.InvocationGrid.Hosting;
using System;
using System.Threading.Tasks;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// Contains information for registering the event listener with AldaTor on behalf of a ConnectedModel.
    /// </summary>
    internal class EventListenerConfiguration : IAsyncDisposable
    {
        /// <summary>
        /// Created in StartEventListener and set to null by StopListeningAsync after a successful
        /// unregister, so a repeated stop does nothing.
        /// </summary>
        private EventListener _eventListener;
        private MessageSender _messageSender;
        private GridConnection _gridConnection;
        /// <summary>
        /// Key of the connector metadata object that RefreshState reads, built from the EventHubs
        /// connection type.
        /// </summary>
        private string _stateObjKey;
        private ILogger<EventListenerConfiguration> _logger;
        private IConfiguration _config;
        /// <summary>
        /// Volatile, so the write in DisposeAsync is visible to HandleMessageAsync calls running on
        /// other threads.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// StartEventListener replaces this logger with one created from the supplied factory.
        /// </summary>
        public EventListenerConfiguration(ILogger<EventListenerConfiguration> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Start listening to Azure IoT events on behalf of this ConnectedModel and processes them by calling the dtHandler event
        /// handler.
        /// </summary>
        public void StartEventListener(EventListenerConfigurationParameter param, IConfiguration config, GridConnection conn, uint appId, ILoggerFactory loggerFactory)
        {
            _gridConnection = conn;
            _config = config;
            _stateObjKey = Helper.CreateConnectorStateObjectKey(ConnectionType.EventHubs.ToString());
            // Replaces the injected logger, so all later logging uses loggerFactory, including the
            // logger passed to the EventListener below.
            _logger = loggerFactory.CreateLogger<EventListenerConfiguration>();
            _messageSender = new MessageSender(conn);

            // The listener shares the grid connection and the MessageSender built above;
            // SetMessageSenderService returns the EventListener, which is why the chained result
            // is assigned.
            _eventListener = new EventListener(param.ConnectorId, param.EventHubName, param.EventHubEventsEndpoint, param.EventHubConnectionString,
                param.StorageConnectionString, param.ConsumerGroupName, param.MaxBatchSize, conn, _config, _logger, appId)
                   .SetMessageSenderService(_messageSender);

            // Byte-array cache scoped to appId; only its posted-event handler is used here, and it
            // routes messages posted through the grid to HandleMessageAsync.
            CacheBuilder<string, byte[]> cb = new CacheBuilder<string, byte[]>(appId, _gridConnection).SetClientCache("none", 0);
            Cache<string, byte[]> cc = cb.Build();
            cc.SetPostedEventHandler(HandleMessageAsync);
            _logger.LogDebug("_stateObjKey: {ld}, _gridConnection.ConnectionString: {cs}", _stateObjKey, _gridConnection.ConnectionString);
        }

        /// <summary>
        /// Validates the Event Hub parameters and calls the RegisterAsync() method of the event listener. The event listener instance will listen to
        /// Azure IoT Hub events.
        /// </summary>
        public async Task StartMessageProcessing()
        {
            _logger.LogInformation($"Registering the Azure IoT event listener.");

            try
            {
                _logger.LogInformation(">>> Validating the Event Hub parameters...");
                // Validation runs before registration; if it throws, RegisterAsync is never called
                // and the catch below reports the failure.
                await _eventListener.ValidateEventHubConfigAsync().ConfigureAwait(false);
                _logger.LogInformation("The validation of passed Azure IoT Hub parameters has completed successfully!");
                // Registers the receiver callback.
                if (_eventListener != null)
                {
                    await _eventListener.RegisterAsync().ConfigureAwait(false);
                }
                else
                {
                    _logger.LogInformation($"Azure IoT event listener is null.");
                }


            }
            catch (Exception ex)
            {
                // A failure is written both to the grid log cache and to the local logger, then
                // rethrown with its original stack so the caller sees it.
                GridLogger logger = new GridLogger(_gridConnection, _logger);
                logger?.Log(UIAlertSeverity.Error, $"Failed to initialize Azure IoT Hub Connector: {ex.Message}");
                // With an empty prefix the text begins with ": " followed by the outer message and
                // each inner message in parentheses.
                var errMsg = GridLogger.MessageBuilder(String.Empty, ex);
                _logger.LogError(errMsg);
                throw;
            }
        }

        /// <summary>
        /// Get latest state from the state object in the AldaTor Data Grid.
        /// </summary>
        public void RefreshState()
        {
            // A NotFound read returns null, which leaves CurrentState unchanged; unexpected server
            // results throw from GetConnectorStateObject.
            ConnectorMetadata state = GetConnectorStateObject(_stateObjKey, _gridConnection);
            if (state != null)
            {
                // CurrentState is set through the type, so it is shared by every
                // SDTEventProcessor.
                SDTEventProcessor.CurrentState = state.ConnectorState;
            }
        }

        /// <summary>
        /// Will be called when there is a new message from AldaTor is sent to a DeviceId associated with this event listener.
        /// </summary>
        private async Task HandleMessageAsync(string key, EventPayload eventPayload)
        { 
            // Events that arrive after DisposeAsync throw rather than use a listener that may
            // already be unregistered.
            if (_disposed) throw new ObjectDisposedException(nameof(EventListenerConfiguration));

            // Declared outside the try so the catch can log the target; the null-conditional
            // access there covers failures before parsing succeeds.
            MessageModuleEventInfo eventInfo = null;
            try
            {
                eventInfo = MessageModuleEventInfo.FromJsonString(eventPayload.EventInfo);
                if (eventInfo == null)
                {
                    _logger.LogError("Failed to deserialize the incoming message event info JSON string: '{jsonString}'", eventPayload.EventInfo);
                    return;
                }

                _logger.LogInformation($"Message received for device '{eventInfo.TargetId}' from the counterpart twin of '{eventInfo.TargetModuleName}' module.");

                // Payloads that are null or only zero or one byte long are logged as empty and not
                // forwarded.
                if (eventPayload.Bytes != null && eventPayload.Bytes.Length > 1)
                {
                    MessageList msgList = MessageList.ParsePostEventPayload(eventPayload.Bytes);

                    // Only Connect-type lists are forwarded; every other type is logged and
                    // dropped.
                    if (msgList.MessageType != MessageType.Connect)
                    {
                        _logger.LogWarning("PostEvent message type {MessageType} is not supported. Ignoring message for TargetId: {TargetId} in ModelName: {ModelName}", msgList.MessageType, eventInfo.TargetId, eventInfo.TargetModuleName);
                        return;
                    }

                    if (msgList != null)
                    {
                        //send to device
                        foreach (byte[] message in msgList.Messages)
                        {
                            // Messages go out one at a time in list order, each send awaited
                            // before the next; an exception ends the loop, and later messages are
                            // not sent.
                            _logger.LogDebug("Forwarding received message to '{twinId}' (model name: {modelName})", eventInfo.TargetId, eventInfo.TargetModuleName);
                            await _eventListener.SendMessageToDeviceAsync(eventInfo.TargetId, message);
                        }
                    }
                }
                else
                {
                    _logger.LogWarning("The incoming message payload is empty. Ignoring message for TargetId: {TargetId} in ModelName: {ModelName}", eventInfo.TargetId, eventInfo.TargetModuleName);
                }
            }
            catch (Exception ex)
            {
                // Send failures are logged and not rethrown, so the cache's event handler call
                // completes normally.
                _logger.LogError(ex, "Exception occurred while sending message back to Azure IoT device '{id}' for {model_or_module} '{model}' ({error}).",
                    eventInfo?.TargetId, Program.ModelOrModule, eventInfo?.TargetModuleName, ex.Message);
            }
        }

        private static ConnectorMetadata GetConnectorStateObject(string objKey, GridConnection conn)
        {
            // A new metadata cache is built on every call and reads and writes values as
            // camel-case JSON.
            CacheBuilder<string, ConnectorMetadata> cb = new CacheBuilder<string, ConnectorMetadata>(
                ConnectorConstants.ConnectorMetadataNamespace, conn);
            cb.SetSerialization(CamelCaseJsonSerialization.Serialize<ConnectorMetadata>, CamelCaseJsonSerialization.Deserialize<ConnectorMetadata>);
            Cache<string, ConnectorMetadata> stateCache = cb.Build();
            CacheResponse<string, ConnectorMetadata> resp = stateCache.Read(objKey, new ReadOptions());
            // Retrieved and NotModified both return resp.Value, NotFound returns null, and any
            // other result falls through to the exception.
            switch (resp.Result)
            {
                case ServerResult.Retrieved:
                    return resp.Value;
                case ServerResult.NotFound:
                    return null;
                case ServerResult.NotModified:
                    return resp.Value;
            }
            throw new Exception($"Unexpected response from AldaTor service while reading Azure IoT connector state object: {resp.Result}.");
        }

        /// <summary>
        /// Stop listening to Azure IoT events on behalf of this ConnectedModel.
        /// </summary>
        public async Task StopListeningAsync()
        {
            try
            {
                if (_eventListener != null)
                {
                    _logger.LogInformation($"Unregistering the Azure IoT event listener.");
                    await _eventListener.UnregisterAsync();
                    _eventListener = null;
                }
            }
            catch (Exception ex)
            {
                // Unregister failures are logged and swallowed, so DisposeAsync still completes;
                // in that case _eventListener keeps its old value.
                _logger.LogError(ex, "Exception occurred while unregistering the Azure IoT event listener. ({error}).", ex.Message);
            }
        }

        public async ValueTask DisposeAsync()
        {
            if (_disposed) return;

            // The flag is set before stopping, so HandleMessageAsync rejects events both during
            // and after unregistration.
            _disposed = true;
            await StopListeningAsync();
        }
    }
}
