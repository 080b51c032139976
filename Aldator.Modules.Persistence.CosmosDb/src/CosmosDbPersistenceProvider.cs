/*
 * Stores and loads objects of one module in an Azure Cosmos DB container, each as a record holding
 * the instance id, the module name and the object's serialized text. InitializeAsync must run
 * first: it creates the client, makes sure the database and container exist, and sets the
 * container that every delete, load and save checks before use. Saving runs the injected
 * serializer into a memory stream and upserts the decoded text, while loading turns the stored
 * text back into a stream for the injected deserializer. Items are partitioned by module name, so
 * each call addresses an item by id within this module's partition.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Azure.Cosmos;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;

namespace Aldator.Modules.Persistence.CosmosDb;

/// <summary>
/// This class implements a persistence provider that loads and saves <see cref="ISydavanStatefulObject"/> instances using Azure CosmosDB.
/// </summary>
/// <typeparam name="TSydavanObject">The SYDAVAN managed object type.</typeparam>
/// <remarks>
/// Constructs a CosmosDb-based persistence provider.
/// </remarks>
/// <param name="moduleName">The managed object module to which the instances being persisted belong</param>
/// <param name="providerDef">The specifications for the CosmosDb table</param>
/// <param name="deserializer">The function for deserializing <see cref="ISydavanStatefulObject"/> instances for the managed object module</param>
/// <param name="serializer">The function for serializing <see cref="ISydavanStatefulObject"/> instances for the managed object module</param>
/// <param name="logger">The SYDAVAN internal logger.</param>
public class CosmosDbPersistenceProvider<TSydavanObject>(string moduleName, CosmosDbPersistenceProviderDefinition providerDef, Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, ILogger logger)
    : PersistenceProvider<TSydavanObject>(moduleName), IDisposable
{
    /// <summary>
    /// The lower-case property names are kept as they stand because Cosmos DB needs an "id"
    /// property and the partition key path set in InitializeAsync points at "moduleName".
    /// </summary>
    private record CosmosDbDigitalTwinRecord(string id, string moduleName, string jsonContent);

    private const string _databaseId = "AldaTorSoftware";
    private CosmosClient? _cosmosDbClient;
    private Database? _database;
    private Container? _container;
    private bool _disposed;
    /// <summary>
    /// Both delegates are checked when the provider is built, so a missing one fails at
    /// construction rather than on the first save or load.
    /// </summary>
    private readonly Func<Stream, TSydavanObject> _deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
    private readonly Action<TSydavanObject, Stream> _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
    private readonly CosmosDbPersistenceProviderDefinition _providerDef = providerDef;
    /// <summary>
    /// A null logger falls back to a no-op logger, so the logging calls below never need null
    /// checks.
    /// </summary>
    private readonly ILogger _logger = logger ?? NullLogger.Instance;

#pragma warning disable S6967
    /// <inheritdoc />
    public override async Task InitializeAsync()
    {
        _logger.LogInformation("Initializing the CosmosDb client with the credentials retrieved from the store.");
        try
        {
            _cosmosDbClient = new CosmosClient(_providerDef.EndpointUri, _providerDef.PrimaryKey);
            // The database name is fixed, and only the container name comes from the definition.
            _database = await _cosmosDbClient.CreateDatabaseIfNotExistsAsync(_databaseId);
            // nameof gives "ModuleName", and camel-casing turns it into "moduleName", so the path
            // is "/moduleName", matching the record property.
            var partitionKeyDefinition = $"/{JsonNamingPolicy.CamelCase.ConvertName(nameof(ModuleName))}";
            _container = await _database.CreateContainerIfNotExistsAsync(_providerDef.TableName, partitionKeyDefinition);
        }
        catch (CosmosException e)
        {
            _logger.LogError("Unable to initialize the connection to Azure Cosmos Db. {Message}", e.Message);
            // The exception is rethrown after logging. If creating the client or the database
            // fails, _container stays null and later calls throw the "not configured" exception.
            throw;
        }
    }
#pragma warning restore S6967

    /// <inheritdoc />
    public override async Task DeleteAsync(string instanceId)
    {
        // This guard catches calls made before InitializeAsync has set the container, or after it
        // failed.
        if (_container == null)
        {
            throw new Exception($"The Cosmos DB client is not configured.");
        }

        try
        {
            _ = await _container.DeleteItemAsync<CosmosDbDigitalTwinRecord>(instanceId, new PartitionKey(ModuleName));
        }
        catch (CosmosException e)
        {
            _logger.LogWarning("Could not delete instance {InstanceId} (module {ModuleName}): {Message}", instanceId, ModuleName, e.Message);
            // A missing item counts as already deleted, though the warning is still logged; any
            // other Cosmos DB error propagates.
            if (e.StatusCode != System.Net.HttpStatusCode.NotFound)
            {
                throw;
            }
        }
    }

    /// <inheritdoc />
    public override async Task<TSydavanObject> LoadAsync(string instanceId)
    {
        if (_container == null)
        {
            throw new Exception($"The Cosmos DB client is not configured.");
        }
        try
        {
            // A read needs both the id and the partition key, so an item saved under another
            // module name is not found here.
            var itemResponse = await _container.ReadItemAsync<CosmosDbDigitalTwinRecord>(instanceId, new PartitionKey(ModuleName));
            if (itemResponse != null)
            {
                if (itemResponse.Resource == null)
                {
                    _logger.LogDebug("Cosmos DB instance {InstanceId} for module {ModuleName} returned null resource.", instanceId, ModuleName);
                }
                else
                {
                    // SaveAsync stored the content by decoding the serializer's bytes as UTF-8, so
                    // encoding it back yields bytes for the deserializer.
                    var byteArray = Encoding.UTF8.GetBytes(itemResponse.Resource.jsonContent);
                    return _deserializer(new MemoryStream(byteArray));
                }
            }
        }
        catch (CosmosException e) when (e.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            _logger.LogDebug("Instance {InstanceId} for module {ModuleName} was not found.", instanceId, ModuleName);
        }
        // A missing item or a null resource gives default instead of an exception, so callers must
        // check for it.
        return default!;
    }

    /// <inheritdoc />
    public override async Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
    {
        if (_container == null)
        {
            throw new Exception($"The Cosmos DB client is not configured.");
        }
        try
        {
            using var mStream = new MemoryStream();
            _serializer(sydavanObject, mStream);
            // ToArray copies everything written, whatever the stream's position, so the serializer
            // need not rewind the stream.
            var content = Encoding.UTF8.GetString(mStream.ToArray());
            var record = new CosmosDbDigitalTwinRecord(instanceId, ModuleName, content);
            // An upsert creates the item or replaces it, so saving the same id again overwrites
            // the earlier content.
            await _container.UpsertItemAsync(record, new PartitionKey(ModuleName));
        }
        catch (CosmosException e)
        {
            _logger.LogError("Failed to save instance {InstanceId} for module {ModuleName}: {Message}", instanceId, ModuleName, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Dispose the provider.
    /// </summary>
    /// <param name="disposing">Set to true if the call comes from the Dispose method.</param>
    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls do nothing after the first.
        if (!_disposed)
        {
            if (disposing)
            {
                // dispose of managed resources
                _cosmosDbClient?.Dispose();
                _cosmosDbClient = null;
            }
            // Indicate that the instance has been disposed.
            _disposed = true;
        }
    }

    /// <summary>
    /// Dispose the provider.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Finalization is suppressed because the managed cleanup has already run.
        GC.SuppressFinalize(this);
    }
}
