/*
 * Sends alerts to Splunk On-Call. SendAlertAsync maps the title, severity and message onto the
 * payload fields and adds a fixed monitoring tool name and the optional instance properties. It
 * serializes the record and posts it through AlertSender. The target URL comes from GetUrl, which
 * joins the definition's URL with its routing key. Any failure to build the URL or to send is
 * logged, and the method returns without throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using System.Net.Http;

namespace Aldator.Modules.AlertProviders
{
    public class SplunkAlertProvider : AlertProvider
    {
        private readonly SplunkAlertProviderDefinition _providerDef;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IHttpClientFactory _httpClientFactory;

        public SplunkAlertProvider(SplunkAlertProviderDefinition providerDefinition, IHttpClientFactory httpClientFactory,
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

        public record SplunkPayload(
            string entity_display_name,
            string message_type,
            string state_message,
            string monitoring_tool,
            Dictionary<string, string> message_data
        );

        public override async Task SendAlertAsync(string title, string severity, string message,
            Dictionary<string, string>? optionalInstanceProperties)
        {
            SplunkPayload payload = new SplunkPayload(
                entity_display_name: title,
                message_type: severity,
                state_message: message,
                "AldaTor Software",
                optionalInstanceProperties
            );
            string jsonPayload = CamelCaseJsonSerialization.Serialize(payload);

            string url;
            try
            {
                // GetUrl throws when the definition has no URL. The exception becomes an empty
                // URL, so both cases take the single logged-error path below.
                url = GetUrl();
            }
            catch (Exception)
            {
                url = string.Empty;
            }
            if (string.IsNullOrEmpty(url))
            {
                _logger.LogError($"The Splunk On-Call alert provider definition doesn't have a correct URL.");
                return;
            }

            try
            {
                await AlertSender.SendAlertAsync(_httpClientFactory, url, jsonPayload);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Alert could not be sent to Splunk On-Call: {ex.Message}");
            }
        }
        /// <summary>
        /// Returns the definition URL, with the routing key appended as a final path segment when
        /// one is set; an empty URL throws.
        /// </summary>
        private string GetUrl()
        {
            string url = _providerDef.Url;
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("The provided alerting provider definition does not contain all the required information to send an alert.");
            }
            if (!string.IsNullOrEmpty(_providerDef.RoutingKey))
            {
                // Append routing key to the URL:
                string key = _providerDef.RoutingKey;
                // A slash is added only when needed, so base "U/" or "U" with key "k1" both give
                // "U/k1". The URL is known to be non-empty here, so reading its last character
                // stays in range.
                if (url[url.Length - 1] == '/')
                {
                    url = url + key;
                }
                else
                {
                    url = url + '/' + key;
                }
            }
            return url;
        }
    }
}
