/*
 * Resolves which alert provider a module should use. It reads the module's configuration from the
 * grid, matches its provider name against the package's alert provider directory, reads that
 * provider's stored definition and builds the matching provider object from it. Every failure
 * along that chain is logged and returns the shared fallback instance that wraps
 * NullAlertProvider.Instance, so callers always receive a usable AlertProvider and never a null.
 * The static Retrieve method is the only way in, and an instance never changes once it is built.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.AlertProviders;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Represents the configuration of the Alert provider defined in the module
    /// </summary>
    internal class AlertProviderConfig
    {
        /// <summary>
        /// Single shared fallback returned for every failure or missing setting. Because all such
        /// cases return this one instance, callers always get a non-null provider without a new
        /// object per call.
        /// </summary>
        private static readonly AlertProviderConfig NullConfig = new AlertProviderConfig(NullAlertProvider.Instance);

        /// <summary>
        /// Gets the alert provider defined for the module
        /// </summary>
        public AlertProvider AlertProvider { get; }

        /// <summary>
        /// Private, so instances come only from Retrieve or the fallback field. A null provider is
        /// rejected here, which keeps the AlertProvider property non-null.
        /// </summary>
        private AlertProviderConfig(AlertProvider alertProvider)
        {
            AlertProvider = alertProvider ?? throw new ArgumentNullException(nameof(alertProvider));
        }

        /// <summary>
        /// Retrieves the alert provider configuration from the distributed grid object cache
        /// </summary>
        public static AlertProviderConfig Retrieve(string moduleName, ModulePackage modulePackage, ILogger logger, IHttpClientFactory httpClientFactory)
        {
            // Keyed by module name. Any result other than Retrieved, such as a missing entry, is
            // treated as "no configuration" rather than as an error.
            var configResponse = modulePackage.ModuleConfigCache.Read(moduleName);
            if (configResponse.Result != ServerResult.Retrieved)
            {
                logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}", moduleName, configResponse.Result);
                return NullConfig;
            }

            // alert provider is optional
            if (string.IsNullOrWhiteSpace(configResponse.Value.AlertProviderName))
            {
                logger.LogInformation("No alert provider has been set for module '{ModuleName}'.", moduleName);
                return NullConfig;
            }

            logger.LogInformation($"Searching for Alert provider directory item among {modulePackage.AlertProviderDirectory.Count} directory items.");
            
            // looks up the defined alert provider in the module config, in the alert provider directory
            var providerDirectoryEntry = modulePackage.AlertProviderDirectory.SingleOrDefault(p => string.Equals(p.Name, configResponse.Value.AlertProviderName, StringComparison.OrdinalIgnoreCase));
            if (providerDirectoryEntry == null)
            {
                logger.LogWarning("The alert provider '{providerName}' is not found in the provider directory.", configResponse.Value.AlertProviderName);
                return NullConfig;
            }

            // The definition is read under the directory entry's own name, not the config's
            // spelling, so the cache key keeps the directory's casing.
            var providerDefinitionResponse = modulePackage.AlertProviderDefinitionCache.Read(providerDirectoryEntry.Name);
            if (providerDefinitionResponse.Result != ServerResult.Retrieved)
            {
                logger.LogError("Failed to read the alert provider definition '{providerName}' from the AldaTor service ({count} item(s) found). Result: {result}",
                                providerDirectoryEntry.Name, modulePackage.AlertProviderDefinitionCache.QueryObjectCount(), providerDefinitionResponse.Result);
                return NullConfig;
            }

            AlertProvider alertProvider;
            // The directory entry's Type chooses both the definition class to deserialize and the
            // provider to build. The match is exact and case-sensitive, so a type string with
            // other casing falls to the default branch.
            switch (providerDirectoryEntry.Type)
            {
                case "PagerDuty":
                    // Deserialization uses camel-case JSON naming, and a null result is treated
                    // like a read failure. Each provider receives the shared HTTP client factory
                    // and its own typed logger from the package's logger factory.
                    var pagerDutyDefinition = CamelCaseJsonSerialization.Deserialize<PagerDutyAlertProviderDefinition>(providerDefinitionResponse.Value);
                    if (pagerDutyDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the PagerDuty alert definition for '{providerName}'.", providerDirectoryEntry.Name);
                        return NullConfig;
                    }
                    
                    alertProvider = new PagerDutyAlertProvider(pagerDutyDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<PagerDutyAlertProvider>());
                    break;
                case "Slack":
                        var slackDefinition = CamelCaseJsonSerialization.Deserialize<SlackAlertProviderDefinition>(providerDefinitionResponse.Value);
                    if (slackDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the Slack alert definition for '{providerName}'.", providerDirectoryEntry.Name);
                        return NullConfig;
                    }

                    alertProvider = new SlackAlertProvider(slackDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<SlackAlertProvider>());
                    break;
                case "Splunk On-Call":
                        var splunkDefinition = CamelCaseJsonSerialization.Deserialize<SplunkAlertProviderDefinition>(providerDefinitionResponse.Value);
                    if (splunkDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the Splunk On-Call alert definition for '{providerName}'.", providerDirectoryEntry.Name);
                        return NullConfig;
                    }

                    alertProvider = new SplunkAlertProvider(splunkDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<SplunkAlertProvider>());
                    break;
                default:
                    logger.LogError("Unsupported alert provider type: " + providerDirectoryEntry.Type);
                    return NullConfig;
            }

            return new AlertProviderConfig(alertProvider);
        }
    }
}
