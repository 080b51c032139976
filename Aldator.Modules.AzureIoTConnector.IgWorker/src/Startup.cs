using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.AzureIoTConnector.Client;
using Aldator.Modules.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// Starts the connector's event listener with the settings the invocation grid was deployed with. The connector's
    /// namespace, whose messages go back to devices, is named after its invocation grid.
    /// </summary>
    internal class Startup(EventListenerConfiguration listenerConfiguration, IConfiguration configuration, ILoggerFactory loggerFactory) : IInvocationGridStartup
    {
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
        {
            var param = CamelCaseJsonSerialization.Deserialize<EventListenerConfigurationParameter>(new MemoryStream(startupParam));
            listenerConfiguration.StartEventListener(param, configuration, gridConnection, igName.ToAppId(), loggerFactory);
            listenerConfiguration.RefreshState();
            listenerConfiguration.StartMessageProcessing().GetAwaiter().GetResult();
            logger.LogInformation("Azure IoT connector {ConnectorId} is listening to Event Hub '{EventHub}'.", param.ConnectorId, param.EventHubName);
        }
    }
}
