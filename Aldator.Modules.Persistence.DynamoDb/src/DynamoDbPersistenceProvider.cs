/*
 * Stores objects as serialized text in a DynamoDB table whose composite key is the module name
 * (partition key) plus an instance id (sort key). InitializeAsync must run first: it builds the
 * client from the definition's credentials and region, checks whether the table exists, and
 * creates it if missing, then polls until it is active. LoadAsync, SaveAsync and DeleteAsync throw
 * if the client is null, which is the case before initialization and after Dispose. SaveAsync runs
 * the injected serializer into a memory stream, decodes the bytes as UTF-8 and writes them to a
 * JsonContent string attribute; LoadAsync re-encodes that string and hands it to the deserializer.
 */
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Aldator.Modules.Persistence.DynamoDb
{
/// <summary>
/// DynamoDB persistence provider for Aldator objects.
/// </summary>
/// <typeparam name="TSydavanObject">Type of object.</typeparam>
public class DynamoDbPersistenceProvider<TSydavanObject>
    : PersistenceProvider<TSydavanObject>,
      IDisposable
{
    private readonly DynamoDbPersistenceProviderDefinition _providerDef;
    private readonly Func<System.IO.Stream, TSydavanObject> _deserializer;
    private readonly Action<TSydavanObject, System.IO.Stream> _serializer;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    /// <summary>
    /// Null until InitializeAsync assigns it and again after Dispose; the data methods test it
    /// before every request.
    /// </summary>
    private AmazonDynamoDBClient _dynamoDBClient;
    private bool _disposed;

    public DynamoDbPersistenceProvider(
        string moduleName,
        DynamoDbPersistenceProviderDefinition providerDef,
        Func<System.IO.Stream, TSydavanObject> deserializer,
        Action<TSydavanObject, System.IO.Stream> serializer,
        Microsoft.Extensions.Logging.ILogger logger
    )
        : base(moduleName)
    {
        // The definition is stored without a null check, unlike the two delegates, so a null
        // definition only surfaces when InitializeAsync reads from it.
        this._providerDef = providerDef;
        this._deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
        this._serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        // A missing logger is replaced by the no-op logger, so the log calls below never need null
        // checks.
        this._logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
    }

    public override async Task InitializeAsync()
    {
        _logger.LogInformation("Initializing the DynamoDB client with the credentials retrieved from the store.");
        // The region is resolved from its system name, such as "us-east-1", taken as given from
        // the definition.
        this._dynamoDBClient = new AmazonDynamoDBClient(
            this._providerDef.AccessKeyId,
            this._providerDef.SecretAccessKey,
            RegionEndpoint.GetBySystemName(this._providerDef.AwsRegion)
        );

        bool tableExists = false;

        var describeTableRequest = new DescribeTableRequest { TableName = this._providerDef.TableName };

        // Only ResourceNotFoundException is caught here; any other failure of the existence check
        // propagates out of InitializeAsync without logging. A non-OK status without an exception
        // also leaves tableExists false, so creation is attempted.
        try
        {
            DescribeTableResponse describeTableResponse =
                await this._dynamoDBClient.DescribeTableAsync(
                    describeTableRequest
                );

            if (describeTableResponse.HttpStatusCode == HttpStatusCode.OK)
            {
                tableExists = true;
            }
        }
        catch (ResourceNotFoundException)
        {
            tableExists = false;
        }

        if (!tableExists)
        {
            try
            {
                this._logger.LogInformation("The persistence table does not exist in DynamoDB, creating.");

                // Only the key attributes are declared; JsonContent needs no definition because
                // DynamoDB does not require schemas for non-key attributes. The pair of strings
                // identifies one item, and all instances of a module share a partition.
                var keySchemas = new List<KeySchemaElement>(2)
                    {
                        new() 
                        {
                            AttributeName = "ModuleName", 
                            KeyType = Amazon.DynamoDBv2.KeyType.HASH // Partition key
                        },
                        new()
                        {
                            AttributeName = "InstanceId", 
                            KeyType = Amazon.DynamoDBv2.KeyType.RANGE // Sort key
                        }
                    };

                var attributeDefinitions = new List<AttributeDefinition>();
                attributeDefinitions.Add(new AttributeDefinition()
                {
                    AttributeName = "ModuleName", 
                    AttributeType = Amazon.DynamoDBv2.ScalarAttributeType.S
                });
                attributeDefinitions.Add(new AttributeDefinition()
                {
                    AttributeName = "InstanceId", 
                    AttributeType = Amazon.DynamoDBv2.ScalarAttributeType.S
                });

                // Any billing mode other than Provisioned, including an unset enum value, maps to
                // pay-per-request.
                var createTableRequest = new CreateTableRequest
                {
                    TableName = this._providerDef.TableName,
                    BillingMode = this._providerDef.BillingMode switch
                    {
                        Aldator.Modules.Common.PersistenceProviderDefinitions.DynamoDbBillingMode.Provisioned => BillingMode.PROVISIONED,
                        _ => BillingMode.PAY_PER_REQUEST,
                    },
                    KeySchema = keySchemas,
                    AttributeDefinitions = attributeDefinitions
                };

                var createResponse =
                    await this._dynamoDBClient.CreateTableAsync(createTableRequest);
                // A non-OK creation status is logged and turned into an exception, which the outer
                // catch logs again and rethrows.
                if (createResponse.HttpStatusCode != HttpStatusCode.OK)
                {
                    this._logger.LogError(
                        "Unable to create the persistence table in DynamoDB: {HttpStatusCode}.",
                        createResponse.HttpStatusCode
                    );
                    throw new Exception("Unable to create the persistence table in DynamoDB.");
                }

                // The table is not usable until ACTIVE. counter-- > 0 tests and then decrements,
                // so counter 60 allows exactly 60 describe calls, spaced by 1-second delays, about
                // a minute. If the table never becomes active, the loop ends and InitializeAsync
                // returns normally. An OK response is not required: a non-OK one without an
                // exception loops again at once, with no delay.
                var counter = 60;
                while (!tableExists && counter-- > 0)
                {
                    try
                    {
                     var describeTableResponse =
                          await this._dynamoDBClient.DescribeTableAsync(
                              describeTableRequest
                          );

                        if (describeTableResponse.HttpStatusCode == HttpStatusCode.OK)
                        {
                            if (describeTableResponse.Table.TableStatus == TableStatus.ACTIVE)
                            {
                                tableExists = true;
                            }
                            else
                            {
                                await Task.Delay(1000);
                            }
                        }
                    }
                    catch (ResourceNotFoundException)
                    {
                        tableExists = false;
                        await Task.Delay(1000);
                    }
                }
             }
             catch (Exception e)
             {
                 this._logger.LogError(
                    "An exception was thrown while attempting to create a DynamoDB table: {Message}",
                    e.Message
                );
                 throw;
             }
        }
    }

    /// <summary>
    /// Deletes by the same two-part key that SaveAsync writes; DynamoDB reports no error when no
    /// item matches that key.
    /// </summary>
    public override async Task DeleteAsync(string instanceId)
    {
        if (this._dynamoDBClient == null)
        {
            throw new Exception("The DynamoDB client is not configured.");
        }

        var key = new Dictionary<string, AttributeValue>()
        {
            { "InstanceId",  new AttributeValue() { S = instanceId } },
            { "ModuleName",  new AttributeValue() { S = this.ModuleName } }
        };

        var request = new DeleteItemRequest()
        {
            TableName = this._providerDef.TableName,
            Key = key
        };

        try
        {
            await this._dynamoDBClient.DeleteItemAsync(request);
        }
        catch(Exception e)
        {
            this._logger.LogError("An error occurred while updating the item {InstanceId} for module {ModuleName}: {Message}",
                instanceId,
                this.ModuleName,
                e.Message
            );
            throw;
        }
    }

    /// <summary>
    /// Every failure path ends in default: a non-OK status, no stored item, an item without
    /// JsonContent, and any exception, including one thrown by the deserializer. Callers therefore
    /// cannot tell an absent item from a failed read. Only the unconfigured-client check throws.
    /// </summary>
    public override async Task<TSydavanObject> LoadAsync(string instanceId)
    {
        if (this._dynamoDBClient == null)
        {
            throw new Exception("The DynamoDB client is not configured.");
        }

        var key = new Dictionary<string, AttributeValue>()
        {
            { "InstanceId",  new AttributeValue() { S = instanceId } },
            { "ModuleName",  new AttributeValue() { S = this.ModuleName } }
        };

        var request = new GetItemRequest()
        {
            TableName = this._providerDef.TableName,
            Key = key
        };

        try
        {
            var response = await this._dynamoDBClient.GetItemAsync(request);
            if (response.HttpStatusCode == HttpStatusCode.OK)
            {
                // A key with no stored item still returns status OK, just without an item, so this
                // branch is the usual outcome for an id that was never saved.
                if (!response.IsItemSet)
                {
                    this._logger.LogWarning("Instance {InstanceId} for module {ModuleName} was found but the result does not contain data.",
                        instanceId,
                        this.ModuleName
                    );
                }
                else
                {
                    if (response.Item.ContainsKey("JsonContent"))
                    {
                        // If JsonContent is not a string attribute, S is null and GetBytes throws
                        // ArgumentNullException, which the catch below logs before returning
                        // default.
                        var content = response.Item["JsonContent"].S;
                        return this._deserializer(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(content)));
                    }
                    else
                    {
                        this._logger.LogError("Instance {InstanceId} for ModuleName {ModuleName} does not include JSON content.",
                            instanceId,
                            this.ModuleName
                        );
                    }
                }
            }
            else
            {
                this._logger.LogInformation("Instance {InstanceId} for module {ModuleName} was not found.",
                    instanceId,
                    this.ModuleName
                );
            }
        }
        catch (Exception e)
        {
            this._logger.LogError("An error occurred while retrieving the item {InstanceId} of module {ModuleName}: {Message}",
                instanceId,
                this.ModuleName,
                e.Message
            );
        }

        // Returns the default value if the load operation fails.
        return default!;
    }

    /// <summary>
    /// The serializer runs before the try, so its exceptions reach the caller without being logged.
    /// </summary>
    public override async Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
    {
        if (this._dynamoDBClient == null)
        {
            throw new Exception("The DynamoDB client is not configured.");
        }

        using var memStream = new System.IO.MemoryStream();
        // ToArray copies the whole buffer regardless of the stream position, so the serializer
        // does not need to rewind the stream.
        this._serializer(sydavanObject, memStream);

        // This assumes the serializer writes UTF-8; LoadAsync encodes the text back with the same
        // encoding.
        var jsonContent = Encoding.UTF8.GetString(memStream.ToArray());

        var key = new Dictionary<string, AttributeValue>()
        {
            { "InstanceId",  new AttributeValue() { S = instanceId } },
            { "ModuleName",  new AttributeValue() { S = this.ModuleName } }
        };

        // UpdateItem with SET works as an upsert: it creates the item when the key is absent, and
        // otherwise replaces only JsonContent, keeping any other attributes.
        string updateExpression = "SET JsonContent = :newJsonContent";
        var expressionAttributes = new Dictionary<string, AttributeValue>();
        expressionAttributes.Add(":newJsonContent", new AttributeValue() { S = jsonContent });

        var request = new UpdateItemRequest()
        {
            TableName = this._providerDef.TableName,
            Key = key,
            UpdateExpression = updateExpression,
            ExpressionAttributeValues = expressionAttributes,
            ReturnValues = "NONE"
        };

        try
        {
            await this._dynamoDBClient.UpdateItemAsync(request);
        }
        catch(Exception e)
        {
            this._logger.LogError("An error occurred while updating the item {InstanceId} of module {ModuleName}: {Message}",
                instanceId,
                this.ModuleName,
                e.Message
            );
            throw;
        }
    }

    #region IDisposable Support
    /// <summary>
    /// Release the resources held by the provider.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls no-ops.
        if (!_disposed)
        {
            if (disposing)
            {
                this._dynamoDBClient?.Dispose();
                // Nulling the field makes later LoadAsync, SaveAsync and DeleteAsync calls fail
                // with the not-configured exception instead of using a disposed client.
                this._dynamoDBClient = null;
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        // Passes true so the managed client is released; the runtime is then told finalization is
        // unnecessary.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
}
