/*
 * Sends alerts to Slack as a single text field. SendAlertAsync flattens the severity, title,
 * message and any instance properties into one line. It serializes that line and posts it through
 * AlertSender to the definition's URL. A missing URL or a failed send is logged, and the method
 * returns normally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using System.Net.Http;

namespace Aldator.Modules.AlertProviders
{
    public class SlackAlertProvider : AlertProvider
    {
        private readonly SlackAlertProviderDefinition _providerDef;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IHttpClientFactory _httpClientFactory;

        public SlackAlertProvider(SlackAlertProviderDefinition providerDefinition, IHttpClientFactory httpClientFactory,
            Microsoft.Extensions.Logging.ILogger logger)
        {
            if (providerDefinition == null)
            {
                throw new ArgumentNullException(nameof(providerDefinition));
            }
            _logger = logger;
            _httpClientFactory = httpClientFactory;
            _providerDef = providerDefinition;
        }

        public record SlackPayload(string text);

        public override async Task SendAlertAsync(string title, string severity, string message,
            Dictionary<string, string> optionalInstanceProperties)
        {
            String fullMessage = String.Format("{0} - {1}: {2}", severity, title, message);
            // Properties are appended only when there is at least one. For severity "High", title
            // "Disk", message "full" and properties host=a and zone=b, the text becomes "High -
            // Disk: full (host: a,zone: b)", with pairs joined by a comma and no space.
            if (optionalInstanceProperties != null && optionalInstanceProperties.Count > 0)
            {
                string props = string.Join(",",
                    optionalInstanceProperties.Keys.Select(k => k + ": " + optionalInstanceProperties[k]));
                fullMessage += " (" + props + ")";
            }
            SlackPayload payload = new SlackPayload(fullMessage);
            string jsonPayload = CamelCaseJsonSerialization.Serialize(payload);

            // There is no default endpoint here, unlike PagerDuty, so the URL must come from the
            // definition.
            string url = _providerDef.Url;
            if (string.IsNullOrEmpty(url))
            {
                _logger.LogError($"The Slack alert provider definition doesn't have a correct URL.");
                return;
            }
            try
            {
                await AlertSender.SendAlertAsync(_httpClientFactory, url, jsonPayload);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Alert could not be sent to Slack: {ex.Message}");
            }
        }
    }
}
