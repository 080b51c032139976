/*
 * Turns a module's stored settings into a ready-to-use persistence provider, along with its
 * write-behind interval and backing-store policy. Retrieve reads the module's config, finds the
 * named provider in the package's directory, and reads that provider's JSON definition into the
 * type-specific definition class. It then builds the matching provider and initializes it
 * synchronously. Every handled failure is logged and yields the shared NullConfig, whose no-op
 * provider lets the module run without a store, while an unrecognized provider type throws.
 * DynamoDB, Cosmos DB and Azure Digital Twins are refused unless the caller reports a JSON
 * serializer.
 */
using Microsoft.Extensions.Logging;
using Aldator.AzureDigitalTwins.PersistenceProvider;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Persistence.CosmosDb;
using Aldator.Modules.Persistence.DynamoDb;
using Aldator.Modules.Persistence.Mssql;
using Aldator.Modules.Persistence.Postgresql;
using Aldator.Modules.Persistence.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Aldator.Modules.Hosting;

/// <summary>
/// Immutable result of Retrieve; the constructor is private, so instances come only from Retrieve
/// or NullConfig.
/// </summary>
internal class PersistenceProviderConfig<TSydavanObject>
{
	/// <summary>
	/// Shared fallback returned on every handled failure: the singleton no-op provider, a zero
	/// write-behind interval and no backing-store policy. The same instance may be handed to many
	/// modules.
	/// </summary>
	private static readonly PersistenceProviderConfig<TSydavanObject> NullConfig = new(NullPersistenceProvider<TSydavanObject>.Instance, TimeSpan.Zero, BackingStorePolicy.None);

	public PersistenceProvider<TSydavanObject> PersistenceProvider { get; }
	public TimeSpan WriteBehindInterval { get; }
	public BackingStorePolicy BackingStorePolicy { get; }

	private PersistenceProviderConfig(
		PersistenceProvider<TSydavanObject> persistenceProvider,
		TimeSpan writeBehindInterval,
		BackingStorePolicy backingStorePolicy)
	{
		// A null provider is rejected here, which is why the fallback uses
		// NullPersistenceProvider.Instance rather than null.
		PersistenceProvider = persistenceProvider ?? throw new ArgumentNullException(nameof(persistenceProvider));
		WriteBehindInterval = writeBehindInterval;
		BackingStorePolicy = backingStorePolicy;
	}

	/// <summary>
	/// The two delegates let the chosen provider convert TSydavanObject to and from streams;
	/// isJsonSerializer tells whether those delegates produce JSON.
	/// </summary>
	public static PersistenceProviderConfig<TSydavanObject> Retrieve(string moduleName, ModulePackage modulePackage, ILogger logger, Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, bool isJsonSerializer)
	{
		// Fetch the I/O settings for this module
		var configResponse = modulePackage.ModuleConfigCache.Read(moduleName);
		// Any result other than Retrieved, such as a missing entry, is treated as running without
		// persistence and is logged only at Information level.
		if (configResponse.Result != Client.ServerResult.Retrieved)
		{
			logger.LogInformation("Unable to read module configuration for module '{ModuleName}' from the AldaTor service. Result: {Result}", moduleName, configResponse.Result);
			return NullConfig;
		}

		// Is there a persistence provider?
		if (string.IsNullOrWhiteSpace(configResponse.Value.PersistenceProviderName))
		{
			logger.LogInformation("No persistence provider has been set for module '{ModuleName}'.", moduleName);
			return NullConfig;
		}

		// Is the persistence provider in the directory?
		var providerItem = modulePackage.PersistenceProviderDirectory.SingleOrDefault(p => string.Equals(p.Name, configResponse.Value.PersistenceProviderName, StringComparison.OrdinalIgnoreCase));
		if (providerItem == null)
		{
			logger.LogWarning("The persistence provider '{providerName}' is not found in the provider directory.", configResponse.Value.PersistenceProviderName);
			return NullConfig;
		}

		// The definition is looked up by the directory entry's own Name, which may differ in
		// casing from the name stored in the module config.
		var providerDefinitionResponse = modulePackage.PersistenceProviderDefinitionCache.Read(providerItem.Name);
		if (providerDefinitionResponse.Result != Client.ServerResult.Retrieved)
		{
			logger.LogError("Failed to read the persistence provider definition '{providerName}' from the AldaTor service. Result: {result}", providerItem.Name, providerDefinitionResponse.Result);
			return NullConfig;
		}

		PersistenceProvider<TSydavanObject> persistenceProvider;

		// Type strings are matched exactly and case-sensitively. Each branch parses the definition
		// with _providerDefJsonOptions: a JSON null literal gives null and the fallback, while
		// malformed JSON throws JsonException out of Retrieve.
		switch (providerItem.Type)
		{
			case "SQLite":
				var sqlitePersistenceProviderDef = JsonSerializer.Deserialize<SqlitePersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (sqlitePersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the SQLite persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}

				persistenceProvider = new SqlitePersistenceProvider<TSydavanObject>(moduleName, sqlitePersistenceProviderDef, deserializer, serializer, modulePackage.LoggerFactory.CreateLogger<SqlitePersistenceProvider<TSydavanObject>>());
				break;

			case "SQL Server":
				var mssqlPersistenceProviderDef = JsonSerializer.Deserialize<MssqlPersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (mssqlPersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the MSSQL persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}

				persistenceProvider = new MssqlPersistenceProvider<TSydavanObject>(moduleName, mssqlPersistenceProviderDef, deserializer, serializer, modulePackage.LoggerFactory.CreateLogger<MssqlPersistenceProvider<TSydavanObject>>());
				break;

			case "Dynamo DB":
				// The serializer check comes before parsing, so a non-JSON serializer returns the
				// fallback even when the definition itself is valid.
				if (!isJsonSerializer)
				{
					logger.LogError("DynamoDB persistence provider requires JSON serialization.");
					return NullConfig;
				}

				var dynamoDbPersistenceProviderDef = JsonSerializer.Deserialize<DynamoDbPersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (dynamoDbPersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the DynamoDB persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}

				persistenceProvider = new DynamoDbPersistenceProvider<TSydavanObject>(
					moduleName,
					dynamoDbPersistenceProviderDef,
					deserializer,
					serializer,
					modulePackage.LoggerFactory.CreateLogger<DynamoDbPersistenceProvider<TSydavanObject>>());
				break;

			case "Cosmos DB":
				if (!isJsonSerializer)
				{
					logger.LogError("CosmosDB persistence provider requires JSON serialization.");
					return NullConfig;
				}

				var cosmosDbPersistenceProviderDef = JsonSerializer.Deserialize<CosmosDbPersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (cosmosDbPersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the CosmosDB persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}

				persistenceProvider = new CosmosDbPersistenceProvider<TSydavanObject>(
					moduleName,
					cosmosDbPersistenceProviderDef,
					deserializer,
					serializer,
					modulePackage.LoggerFactory.CreateLogger<CosmosDbPersistenceProvider<TSydavanObject>>());
				break;

			case "Azure Digital Twins":
				if (!isJsonSerializer)
				{
					logger.LogError("Azure Digital Twins persistence provider requires JSON serialization.");
					return NullConfig;
				}

				var azureDigitalTwinsPersistenceProviderDef = JsonSerializer.Deserialize<AzureDigitalTwinsPersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (azureDigitalTwinsPersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the Azure Digital Twins persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}

				// The model identifier is taken first from the module config cache for the grid
				// connection. If that cache is null this source is skipped, but if it exists and
				// the read fails, Retrieve returns the fallback.
				var modelIdentifier = string.Empty;
				var cache = ModuleConfigs.GetCache(modulePackage.GridConnection);
				if (cache != null)
				{
					var res = cache.Read(moduleName);
					if (res.Result != Client.ServerResult.Retrieved)
					{
						logger.LogError("Unable to retrieve the module configuration object for module '{mName}' while configuring the '{providerName}' persistence provider. Result: {result}", moduleName, providerItem.Name, res.Result);
						return NullConfig;
					}
					modelIdentifier = res.Value.AzureDigitalTwinModelIdentifier ?? string.Empty;
				}

				// This is part of configuration in the module's host app.
				if (string.IsNullOrEmpty(modelIdentifier) && modulePackage.Configuration["AzureDigitalTwinModelName"] != null)
				{
					modelIdentifier = modulePackage.Configuration["AzureDigitalTwinModelName"] ?? string.Empty;
				}

				// With neither the cache nor host configuration supplying an identifier, the
				// provider cannot be built, so the fallback is returned.
				if (string.IsNullOrEmpty(modelIdentifier))
				{
					logger.LogError("Unable to retrieve the Azure Digital Twins model identifier while configuring the '{providerName}' persistence provider for module '{mName}'.", providerItem.Name, moduleName);
					return NullConfig;
				}

				// Unlike the other providers, this one receives the model identifier in place of
				// the module name.
				persistenceProvider = new ADTPersistenceProvider<TSydavanObject>(
					modelIdentifier,
					azureDigitalTwinsPersistenceProviderDef,
					deserializer,
					serializer,
					modulePackage.LoggerFactory.CreateLogger<ADTPersistenceProvider<TSydavanObject>>());
				break;

			case "PostgreSQL":
				var postgreSqlPersistenceProviderDef = JsonSerializer.Deserialize<PostgreSQLPersistenceProviderDefinition>(providerDefinitionResponse.Value, _providerDefJsonOptions);
				if (postgreSqlPersistenceProviderDef == null)
				{
					logger.LogError("Failed to deserialize the PostgreSQL persistence provider definition for '{providerName}'.", providerItem.Name);
					return NullConfig;
				}
				persistenceProvider = new PostgreSQLPersistenceProvider<TSydavanObject>(moduleName, postgreSqlPersistenceProviderDef, deserializer, serializer, modulePackage.LoggerFactory.CreateLogger<PostgreSQLPersistenceProvider<TSydavanObject>>());
				break;

			default:
				// An unrecognized type is the only case here that throws instead of returning
				// NullConfig.
				throw new NotSupportedException($"Unsupported persistence provider type: {providerItem.Type}");
		}

		// Make persistence calls to make sure that the provider is usable, since we don't
		// call it immediately elsewhere in the flow.
		try
		{
			persistenceProvider.InitializeAsync().GetAwaiter().GetResult();
		}
		catch (Exception ex)
		{
			logger.LogError(ex, "Failed to initialize the persistence provider '{providerName}' for module '{ModuleName}'.", providerItem.Name, moduleName);
			// The alert is also awaited synchronously and sits inside the catch block, so an
			// exception from SendAsync itself leaves Retrieve rather than producing the fallback.
			modulePackage.UIAlerter.SendAsync(moduleName, UIAlertSeverity.Error, $"The persistence provider '{providerItem.Name}' failed to initialize for module '{moduleName}': {ex.Message}.").GetAwaiter().GetResult();
			return NullConfig;
		}

		// Apply the write-behind interval if writebehind flag is set
		var wbInterval = TimeSpan.Zero;
		// The configured seconds are used only when the WriteBehind flag is set. For example,
		// WriteBehindIntervalSecs 30 gives 00:00:30; without the flag the interval stays zero,
		// while the full policy is still passed through.
		if (configResponse.Value.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind))
		{
			wbInterval = TimeSpan.FromSeconds(configResponse.Value.WriteBehindIntervalSecs);
		}

		return new PersistenceProviderConfig<TSydavanObject>(persistenceProvider, wbInterval, configResponse.Value.BackingStorePolicy);
	}

	/// <summary>
	/// Definitions use camelCase property names and tolerate trailing commas and comments. This
	/// field is declared after NullConfig, and static initializers run in textual order, but
	/// NullConfig's construction does not use these options.
	/// </summary>
	private static readonly JsonSerializerOptions _providerDefJsonOptions = new JsonSerializerOptions
	{
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		AllowTrailingCommas = true,
		ReadCommentHandling = JsonCommentHandling.Skip
	};
}
