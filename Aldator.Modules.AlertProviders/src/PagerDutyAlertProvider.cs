/*
 * Sends alerts to PagerDuty as trigger events. The constructor requires a definition with a
 * non-empty integration key, and that key becomes the routing key of every event. SendAlertAsync
 * nests the severity, a combined summary, a fixed source and the instance properties inside an
 * outer record. It serializes the record and posts it through AlertSender, using the definition's
 * URL or the built-in endpoint when that URL is empty. Send failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using System.Net.Http;

namespace Aldator.Modules.AlertProviders
{
    public class PagerDutyAlertProvider : AlertProvider
    {
        private PagerDutyAlertProviderDefinition _providerDef;
        private static readonly string _pagerDutyBaseURL = "https://events.pagerduty.com/v2/enqueue";
        private Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IHttpClientFactory _httpClientFactory;

        public PagerDutyAlertProvider(PagerDutyAlertProviderDefinition providerDefinition, IHttpClientFactory httpClientFactory,
            Microsoft.Extensions.Logging.ILogger logger)
        {
            if (providerDefinition == null)
            {
                throw new ArgumentNullException(nameof(providerDefinition));
            }
            _logger = logger;
            _httpClientFactory = httpClientFactory;
            _providerDef = providerDefinition;
            // This check runs after the fields are set. A null or empty key fails construction, so
            // SendAlertAsync never builds an event without a routing key.
            if (string.IsNullOrEmpty(_providerDef.IntegrationKey))
            {
                throw new ArgumentNullException("IntegrationKey cannot be empty");
            }
        }

        public record PagerDutyPayload(
            NestedPayload payload,
            string event_action,
            string routing_key
        );

        public record NestedPayload(
            string severity,
            string summary,
            string source,
            Dictionary<string, string> custom_details
        );

        public override async System.Threading.Tasks.Task SendAlertAsync(string title, string severity, string message,
            Dictionary<string, string> optionalInstanceProperties)
        {
            // Severity is lower-cased and must not be null, because this runs outside the try
            // block and the exception would reach the caller. Title "Disk" and message "full" give
            // the summary "Disk - full".
            NestedPayload nested = new NestedPayload(severity.ToLower(), title + " - " + message,
                "AldaTor Software", optionalInstanceProperties);
            PagerDutyPayload payload = new PagerDutyPayload(nested, "trigger", _providerDef.IntegrationKey);
            string jsonPayload = CamelCaseJsonSerialization.Serialize(payload);

            // A null or empty definition URL falls back to the default endpoint.
            string url = string.IsNullOrEmpty(_providerDef.Url) ? _pagerDutyBaseURL : _providerDef.Url;
            if (string.IsNullOrEmpty(url))
            {
                _logger.LogError($"The PagerDuty alert provider definition doesn't have a correct URL.");
                return;
            }
            try
            {
                await AlertSender.SendAlertAsync(_httpClientFactory, url, jsonPayload);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Alert could not be sent to PagerDuty: {ex.Message}");
            }
        }
    }
}
