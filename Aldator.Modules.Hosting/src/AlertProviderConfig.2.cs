/*
 * Turns a module's stored configuration into a single alert provider. It reads the module's config
 * entry, finds the named provider in the package's provider directory, reads that provider's
 * definition from the definition cache, and builds the concrete provider that matches the
 * directory item's type. Every failure along this path logs and returns one shared fallback
 * config, so callers always get a non-null AlertProvider and never an exception for missing or bad
 * settings.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.AlertProviders;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using System;
using System.Linq;
using System.Net.Http;

namespace Aldator.Modules.Hosting;

/// <summary>
/// Creates the <see cref="Abstractions.AlertProvider"/> for the module from the configuration stored in the AldaTor service.
/// </summary>
public class AlertProviderConfig
{
    /// <summary>
    /// Alert provider.
    /// </summary>
    public Abstractions.AlertProvider AlertProvider { get; }

    /// <summary>
    /// Shared fallback returned on every failure path. Because it wraps the null provider instance,
    /// callers hold a non-null provider even when none is configured or lookup fails.
    /// </summary>
    static readonly AlertProviderConfig NullConfig = new(NullAlertProvider.Instance);

    /// <summary>
    /// Private, so instances come only from Retrieve or the fallback above; the null check keeps
    /// AlertProvider non-null for every instance.
    /// </summary>
    private AlertProviderConfig(Abstractions.AlertProvider alertProvider)
    {
        this.AlertProvider = alertProvider ?? throw new ArgumentNullException(nameof(alertProvider));
    }

    /// <summary>
    /// Creates the <see cref="Abstractions.AlertProvider"/> object.
    /// </summary>
    /// <param name="moduleName">The name of the module.</param>
    /// <param name="modulePackage">The module package.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="httpClientFactory">The HTTP client factory.</param>
    /// <returns>The <see cref="AlertProviderConfig"/> object.</returns>
    public static AlertProviderConfig Retrieve(string moduleName, ModulePackage modulePackage, ILogger logger, IHttpClientFactory httpClientFactory)
    {
        // The config cache is keyed by module name. Any non-success result ends the lookup with
        // the fallback instead of throwing.
        var configResponse = modulePackage.ModuleConfigCache.Read(moduleName);

        if (configResponse.Result != ServerResult.Success)
        {
            logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}",
            moduleName, configResponse.Result);

            return NullConfig;
        }

        // An empty or whitespace-only provider name is treated as no provider configured, so it is
        // logged at information level rather than as an error.
        if (string.IsNullOrWhiteSpace(configResponse.Value.AlertProviderName))
        {
            logger.LogInformation("No alert provider has been set for module '{ModuleName}'.", moduleName);
            return NullConfig;
        }

        // Retrieve the matching directory item
        logger.LogInformation($"Searching for Alert provider directory item among {modulePackage.AlertProviderDirectory.Count} directory items.");

        // Names match ignoring case, so a configured "ops-pager" finds a directory item named
        // "Ops-Pager". SingleOrDefault throws if two items match, so directory names must be
        // unique regardless of case.
        var providerDirectoryItem = modulePackage.AlertProviderDirectory.SingleOrDefault(p => string.Equals(p.Name, configResponse.Value.AlertProviderName, StringComparison.OrdinalIgnoreCase));

        if (providerDirectoryItem == null)
        {
            logger.LogWarning("The alert provider '{providerName}' is not found in the provider directory.", configResponse.Value.AlertProviderName);
            return NullConfig;
        }
        
        // Retrieve the alert provider definition from the cache

        var alertProviderCacheResponse = modulePackage.AlertProviderDefinitionCache.Read(providerDirectoryItem.Name);

        // The definition cache is read with the directory item's own name, not the configured
        // string, so the directory's casing is what is looked up. The error log adds the cache's
        // item count, which helps tell an empty cache from a missing entry.
        if (alertProviderCacheResponse.Result != ServerResult.Success)
        {
            logger.LogError("Failed to read the alert provider definition '{providerName}' from the AldaTor service ({count} item(s) found). Result: {result}",
            providerDirectoryItem.Name, modulePackage.AlertProviderDefinitionCache.QueryObjectCount(), alertProviderCacheResponse.Result);

            return NullConfig;
        }

        // Create the provider instance

        Abstractions.AlertProvider alertProvider;

        // Dispatch compares the directory item's Type exactly and case-sensitively. Each branch
        // deserializes the cached JSON text into that type's definition and returns the fallback
        // if the result is null. Each provider gets its own typed logger from the package's
        // factory and shares the injected HTTP client factory.
        switch (providerDirectoryItem.Type)
        {
            case "PagerDuty":
                {
                    var providerDefinition = CamelCaseJsonSerialization.Deserialize<PagerDutyAlertProviderDefinition>(alertProviderCacheResponse.Value);

                    if (providerDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the PagerDuty alert definition for '{providerName}'.", providerDirectoryItem.Name);
                        return NullConfig;
                    }

                    alertProvider = new PagerDutyAlertProvider(providerDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<PagerDutyAlertProvider>());
                    break;
                }

            case "Slack":
                {
                    var providerDefinition = CamelCaseJsonSerialization.Deserialize<SlackAlertProviderDefinition>(alertProviderCacheResponse.Value);

                    if (providerDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the Slack alert definition for '{providerName}'.", providerDirectoryItem.Name);
                        return NullConfig;
                    }

                    alertProvider = new SlackAlertProvider(providerDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<SlackAlertProvider>());

                    break;
                }

            case "Splunk On-Call":
                {
                    var providerDefinition = CamelCaseJsonSerialization.Deserialize<SplunkAlertProviderDefinition>(alertProviderCacheResponse.Value);

                    if (providerDefinition == null)
                    {
                        logger.LogError("Failed to deserialize the Splunk On-Call alert definition for '{providerName}'.", providerDirectoryItem.Name);
                        return NullConfig;
                    }

                    alertProvider = new SplunkAlertProvider(providerDefinition, httpClientFactory, modulePackage.LoggerFactory.CreateLogger<SplunkAlertProvider>());
                    break;
                }


            // Any other type string, including one that differs from a supported type only in
            // casing, is unsupported and yields the fallback.
            default:
                logger.LogError("Unsupported alert provider type: " + providerDirectoryItem.Type);
                return NullConfig;
        }

        // Reached only after one of the three branches has built a provider.
        return new AlertProviderConfig(alertProvider);
    }
}
