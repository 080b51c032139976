/*
 * Builds the persistence settings for one module: it reads the module's configuration and its
 * provider definition from Aldator caches, constructs the matching storage provider and
 * initializes it. Retrieve walks a chain of lookups: module config, then provider directory entry,
 * then provider definition. Where a step is missing or unreadable, it logs and returns a shared
 * fallback holding the null provider, a zero interval and BackingStorePolicy.None. On success the
 * result bundles the provider with the write-behind interval and the policy from the module
 * config. Retrieve blocks on its async calls, so it runs synchronously.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Persistence.CosmosDb;
using Aldator.Modules.Persistence.DynamoDb;
using Aldator.Modules.Persistence.Mssql;
using Aldator.Modules.Persistence.Sqlite;
using Aldator.AzureDigitalTwins.PersistenceProvider;

namespace Aldator.Modules.Hosting;

/// <summary>
/// An immutable bundle that can only be created through Retrieve, because the constructor is
/// private.
/// </summary>
internal class PersistenceProviderConfig<TSydavanObject>
{
    private PersistenceProviderConfig(PersistenceProvider<TSydavanObject> pp, TimeSpan writeBehindInterval,
        BackingStorePolicy backingStorePolicy)
    {
        // A null provider is rejected here, which is why even the fallback uses the
        // NullPersistenceProvider instance rather than null.
        PersistenceProvider = pp ?? throw new ArgumentNullException(nameof(pp));
        WriteBehindInterval = writeBehindInterval;
        BackingStorePolicy = backingStorePolicy;
    }

    public PersistenceProvider<TSydavanObject> PersistenceProvider { get; }

    public TimeSpan WriteBehindInterval { get; }

    public BackingStorePolicy BackingStorePolicy { get; }

    /// <summary>
    /// One shared instance per type argument, returned by the failure paths of Retrieve.
    /// </summary>
    private static readonly PersistenceProviderConfig<TSydavanObject> NullConfig =
        new(NullPersistenceProvider<TSydavanObject>.Instance, TimeSpan.Zero, BackingStorePolicy.None);

    /// <summary>
    /// Provider definitions are parsed as camelCase JSON, and they may contain comments and
    /// trailing commas.
    /// </summary>
    private static readonly JsonSerializerOptions _providerDefJsonOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        AllowTrailingCommas = true,
        ReadCommentHandling = JsonCommentHandling.Skip
    };

    /// <summary>
    /// The module's stream serializer pair is passed through to the provider. isJsonSerializer
    /// tells whether that pair produces JSON, which the DynamoDB, Cosmos DB and Azure Digital Twins
    /// branches require.
    /// </summary>
    public static PersistenceProviderConfig<TSydavanObject> Retrieve(string moduleName, 
        ModulePackage modulePackage, ILogger logger, 
        Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, bool isJsonSerializer)
    {
        var configResponse = modulePackage.ModuleConfigCache.Read(moduleName);
        // Any result other than Retrieved, such as NotFound, is treated as having no configuration
        // and is logged only at information level.
        if (configResponse.Result != ServerResult.Retrieved)
        {
            logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}",
                moduleName, configResponse.Result);
            return NullConfig;
        }

        if (string.IsNullOrWhiteSpace(configResponse.Value.PersistenceProviderName))
        {
            logger.LogInformation("No persistence provider has been set for module '{ModuleName}'.", moduleName);
            return NullConfig;
        }

        // Names are matched ignoring case, so a config naming 'mydb' finds a directory entry
        // 'MyDb'. SingleOrDefault throws if two entries match that way.
        var ppdItem = modulePackage.PersistenceProviderDirectory.SingleOrDefault(p =>
            string.Equals(p.Name, configResponse.Value.PersistenceProviderName, StringComparison.OrdinalIgnoreCase));
        if (ppdItem is null)
        {
            logger.LogWarning("The persistence provider '{providerName}' is not found in the provider directory.", configResponse.Value.PersistenceProviderName);
            return NullConfig;
        }

        // The definition is read under the directory entry's own spelling of the name, not the
        // spelling used in the module config.
        var ppdRes = modulePackage.PersistenceProviderDefinitionCache.Read(ppdItem.Name);
        if (ppdRes.Result != ServerResult.Retrieved)
        {
            logger.LogError("Failed to read the persistence provider definition '{providerName}' from the AldaTor service. Result: {result}",
                ppdItem.Name, ppdRes.Result);
            return NullConfig;
        }

        PersistenceProvider<TSydavanObject> pp;
        // Type strings must match exactly, including case and spaces. An unknown type throws
        // NotSupportedException instead of returning the fallback.
        switch (ppdItem.Type)
        {
            case "SQLite":
                // Deserialize yields null when the JSON is the literal null, and that case is
                // handled below. Malformed JSON throws JsonException, which is not caught here.
                var sqlitePpd = JsonSerializer.Deserialize<SqlitePersistenceProviderDefinition>(ppdRes.Value, _providerDefJsonOptions);
                if (sqlitePpd is null)
                {
                    logger.LogError("Failed to deserialize the SQLite persistence provider definition for '{providerName}'.", ppdItem.Name);
                    return NullConfig;
                }
                pp = new SqlitePersistenceProvider<TSydavanObject>(moduleName,
                    sqlitePpd, deserializer, serializer,
                    modulePackage.LoggerFactory.CreateLogger<SqlitePersistenceProvider<TSydavanObject>>());
                break;
            case "SQL Server":
                var mssqlPpd = JsonSerializer.Deserialize<MssqlPersistenceProviderDefinition>(ppdRes.Value, _providerDefJsonOptions);
                if (mssqlPpd is null)
                {
                    logger.LogError("Failed to deserialize the MSSQL persistence provider definition for '{providerName}'.", ppdItem.Name);
                    return NullConfig;
                }
                pp = new MssqlPersistenceProvider<TSydavanObject>(moduleName,
                    mssqlPpd, deserializer, serializer,
                    modulePackage.LoggerFactory.CreateLogger<MssqlPersistenceProvider<TSydavanObject>>());
                break;
            case "Dynamo DB":
                // The serializer check runs before the definition is parsed, so a module that does
                // not use JSON fails without any deserialization.
                if (!isJsonSerializer)
                {
                    logger.LogError("DynamoDB persistence provider requires JSON serialization.");
                    return NullConfig;
                }
                var dynamoPpd = JsonSerializer.Deserialize<DynamoDbPersistenceProviderDefinition>(ppdRes.Value, _providerDefJsonOptions);
                if (dynamoPpd is null)
                {
                    logger.LogError("Failed to deserialize the DynamoDB persistence provider definition for '{providerName}'.", ppdItem.Name);
                    return NullConfig;
                }
                pp = new DynamoDbPersistenceProvider<TSydavanObject>(moduleName,
                    dynamoPpd, deserializer, serializer,
                    modulePackage.LoggerFactory.CreateLogger<DynamoDbPersistenceProvider<TSydavanObject>>());
                break;
            case "Cosmos DB":
                if (!isJsonSerializer)
                {
                    logger.LogError("CosmosDB persistence provider requires JSON serialization.");
                    return NullConfig;
                }
                var cosmosPpd = JsonSerializer.Deserialize<CosmosDbPersistenceProviderDefinition>(ppdRes.Value, _providerDefJsonOptions);
                if (cosmosPpd is null)
                {
                    logger.LogError("Failed to deserialize the CosmosDB persistence provider definition for '{providerName}'.", ppdItem.Name);
                    return NullConfig;
                }
                pp = new CosmosDbPersistenceProvider<TSydavanObject>(moduleName,
                    cosmosPpd, deserializer, serializer,
                    modulePackage.LoggerFactory.CreateLogger<CosmosDbPersistenceProvider<TSydavanObject>>());
                break;
            case "Azure Digital Twins":
                if (!isJsonSerializer)
                {
                    logger.LogError("Azure Digital Twins persistence provider requires JSON serialization.");
                    return NullConfig;
                }
                var adtPpd = JsonSerializer.Deserialize<AzureDigitalTwinsPersistenceProviderDefinition>(ppdRes.Value, _providerDefJsonOptions);
                if (adtPpd is null)
                {
                    logger.LogError("Failed to deserialize the Azure Digital Twins persistence provider definition for '{providerName}'.", ppdItem.Name);
                    return NullConfig;
                }
                // Unlike the other providers, this one takes its first argument from the host's
                // AzureDigitalTwinModelName setting instead of the module name.
                pp = new ADTPersistenceProvider<TSydavanObject>(modulePackage.Configuration["AzureDigitalTwinModelName"], 
                    adtPpd, deserializer, serializer,
                    modulePackage.LoggerFactory.CreateLogger<ADTPersistenceProvider<TSydavanObject>>());
                break;
            default:
                throw new NotSupportedException("Unsupported persistence provider type: " + ppdItem.Type);
        }

        // Initialization is waited on synchronously. If it fails, the method logs, sends an error
        // alert to the module's UI status and returns the fallback. An exception thrown by the
        // alert send itself escapes Retrieve.
        try { pp.InitializeAsync().GetAwaiter().GetResult(); }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to initialize the persistence provider '{providerName}' for module '{ModuleName}'.",
                ppdItem.Name, moduleName);
            modulePackage.UIAlerter.SendAsync(moduleName, UIAlertSeverity.Error, 
                $"The persistence provider '{ppdItem.Name}' failed to initialize for module '{moduleName}': {ex.Message}.")
                .GetAwaiter().GetResult();
            return NullConfig;
        }

        // The interval stays zero unless the WriteBehind flag is set. For example,
        // WriteBehindIntervalSecs of 30 with WriteBehind gives 00:00:30, while the same 30 without
        // the flag gives zero.
        var wbi = TimeSpan.Zero;
        if (configResponse.Value.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind))
        {
            wbi = TimeSpan.FromSeconds(configResponse.Value.WriteBehindIntervalSecs);
        }

        // The policy is passed on unchanged, so its other flags are kept even when the interval is
        // zero.
        return new PersistenceProviderConfig<TSydavanObject>(pp, wbi, configResponse.Value.BackingStorePolicy);
    }
}
