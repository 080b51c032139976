namespace Aldator.Modules.Common.PersistenceProviderDefinitions;

/// <summary>Settings shared by the providers that keep objects in a SQL database.</summary>
public abstract class SqlPersistenceProviderDefinition
{
    public string ConnectionString { get; set; } = string.Empty;

    public bool CreateTableIfMissing { get; set; } = true;

    /// <summary>Describes the definition for logs without its connection string, which may hold a password.</summary>
    public override string ToString()
    {
        return $"{GetType().Name} (CreateTableIfMissing: {CreateTableIfMissing})";
    }
}

public class SqlitePersistenceProviderDefinition : SqlPersistenceProviderDefinition
{
}

public class MssqlPersistenceProviderDefinition : SqlPersistenceProviderDefinition
{
}

public class PostgreSQLPersistenceProviderDefinition : SqlPersistenceProviderDefinition
{
}

public enum DynamoDbBillingMode
{
    Provisioned,
    PayPerRequest
}

public class DynamoDbPersistenceProviderDefinition
{
    public string AccessKeyId { get; set; } = string.Empty;

    public string SecretAccessKey { get; set; } = string.Empty;

    public string AwsRegion { get; set; } = string.Empty;

    public string TableName { get; set; } = string.Empty;

    public DynamoDbBillingMode BillingMode { get; set; } = DynamoDbBillingMode.PayPerRequest;
}

public class CosmosDbPersistenceProviderDefinition
{
    public string EndpointUri { get; set; } = string.Empty;

    public string PrimaryKey { get; set; } = string.Empty;

    public string TableName { get; set; } = string.Empty;
}

public class AzureDigitalTwinsPersistenceProviderDefinition
{
    public string TenantId { get; set; } = string.Empty;

    public string ClientId { get; set; } = string.Empty;

    public string ClientSecret { get; set; } = string.Empty;

    public Uri? EndpointUrl { get; set; }

    public int PersistenceIntervalMilliseconds { get; set; }
}
