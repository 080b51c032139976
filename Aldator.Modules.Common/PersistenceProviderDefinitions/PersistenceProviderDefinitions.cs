/*
 * Declares the settings class for each supported persistence provider, plus a case-insensitive
 * table from provider type name to class. The web service describes a class's public properties
 * through ProviderParameter.Describe, which reads the Description attributes here. The chosen
 * class is later looked up again with GetProviderDefinitionType.
 */
using System.ComponentModel;

namespace Aldator.Modules.Common.PersistenceProviderDefinitions;

/// <summary>Settings shared by the providers that keep objects in a SQL database.</summary>
public abstract class SqlPersistenceProviderDefinition
{
    /// <summary>
    /// Describe reports this setting as a required string, because it is a non-nullable reference
    /// type.
    /// </summary>
    [Description("The connection string of the database.")]
    public string ConnectionString { get; set; } = string.Empty;

    /// <summary>
    /// This is a bool, so Describe lists it as optional.
    /// </summary>
    [Description("Whether the provider creates its tables when they are missing.")]
    public bool CreateTableIfMissing { get; set; } = true;

    /// <summary>Describes the definition for logs without its connection string, which may hold a password.</summary>
    public override string ToString()
    {
        return $"{GetType().Name} (CreateTableIfMissing: {CreateTableIfMissing})";
    }
}

/// <summary>
/// The three SQL classes add nothing; their type alone picks the database. Describe lists inherited
/// public properties, so each of them gets the same two settings.
/// </summary>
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
    [Description("The AWS access key id.")]
    public string AccessKeyId { get; set; } = string.Empty;

    [Description("The AWS secret access key.")]
    public string SecretAccessKey { get; set; } = string.Empty;

    [Description("The AWS region of the table, such as us-east-1.")]
    public string AwsRegion { get; set; } = string.Empty;

    [Description("The name of the table (or container) that keeps the objects.")]
    public string TableName { get; set; } = string.Empty;

    /// <summary>
    /// Shown as an "enum" setting that is not required; if it is left out, PayPerRequest applies.
    /// </summary>
    [Description("Provisioned or PayPerRequest.")]
    public DynamoDbBillingMode BillingMode { get; set; } = DynamoDbBillingMode.PayPerRequest;
}

public class CosmosDbPersistenceProviderDefinition
{
    [Description("The URI of the Cosmos DB account.")]
    public string EndpointUri { get; set; } = string.Empty;

    [Description("The primary key of the Cosmos DB account.")]
    public string PrimaryKey { get; set; } = string.Empty;

    [Description("The name of the table (or container) that keeps the objects.")]
    public string TableName { get; set; } = string.Empty;
}

public class AzureDigitalTwinsPersistenceProviderDefinition
{
    [Description("The Azure tenant id of the app registration.")]
    public string TenantId { get; set; } = string.Empty;

    [Description("The client id of the app registration.")]
    public string ClientId { get; set; } = string.Empty;

    [Description("The client secret of the app registration.")]
    public string ClientSecret { get; set; } = string.Empty;

    /// <summary>
    /// This is a non-nullable Uri, so Describe reports it as a required "string" setting, even
    /// though it is null until set.
    /// </summary>
    [Description("The URL of the Azure Digital Twins instance.")]
    public Uri EndpointUrl { get; set; } = null!;

    /// <summary>
    /// An int, so it is optional; if left out, it stays 0.
    /// </summary>
    [Description("The least time between two writes of a twin, in milliseconds.")]
    public int PersistenceIntervalMilliseconds { get; set; }
}

/// <summary>The persistence provider types that a module can be given, and the settings of each.</summary>
public static class PersistenceProviderStatics
{
    /// <summary>
    /// Keys are matched ignoring case, so "sqlite" and "SQLite" find the same class.
    /// </summary>
    private static readonly Dictionary<string, Type> _definitions = new(StringComparer.OrdinalIgnoreCase)
    {
        ["SQLite"] = typeof(SqlitePersistenceProviderDefinition),
        ["SQL Server"] = typeof(MssqlPersistenceProviderDefinition),
        ["PostgreSQL"] = typeof(PostgreSQLPersistenceProviderDefinition),
        ["Dynamo DB"] = typeof(DynamoDbPersistenceProviderDefinition),
        ["Cosmos DB"] = typeof(CosmosDbPersistenceProviderDefinition),
        ["Azure Digital Twins"] = typeof(AzureDigitalTwinsPersistenceProviderDefinition),
    };

    public static IEnumerable<string> GetAvailableProviders() => _definitions.Keys;

    /// <summary>
    /// A null type is looked up as the empty string, so the method returns false instead of the
    /// dictionary throwing ArgumentNullException.
    /// </summary>
    public static bool IsPersistenceProvider(string providerType) => _definitions.ContainsKey(providerType ?? string.Empty);

    /// <summary>
    /// An unknown type throws KeyNotFoundException here and in GetProviderDefinitionType;
    /// IsPersistenceProvider tells whether a type is known.
    /// </summary>
    public static IEnumerable<ProviderParameter> GetProviderParameters(string providerType) =>
        ProviderParameter.Describe(_definitions[providerType]);

    public static Type GetProviderDefinitionType(string providerType) => _definitions[providerType];
}
