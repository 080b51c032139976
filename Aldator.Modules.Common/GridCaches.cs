using Aldator.Client;

namespace Aldator.Modules.Common;

/// <summary>The settings of each module, under the module's name.</summary>
public static class ModuleConfigs
{
    public static Cache<string, ModuleConfig> GetCache(GridConnection conn) =>
        new CacheBuilder<string, ModuleConfig>(Constants.ModuleConfigsNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<ModuleConfig>)
            .Build();
}

/// <summary>The persistence and alert provider directories, under <see cref="Constants.PersistenceProviderDirectoryKey"/> and <see cref="Constants.AlertProviderDirectoryKey"/>.</summary>
public static class ProviderDirectory
{
    public static Cache<string, List<ProviderDirectoryItem>> GetCache(GridConnection conn) =>
        new CacheBuilder<string, List<ProviderDirectoryItem>>(Constants.ProviderDirectoryNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<List<ProviderDirectoryItem>>)
            .Build();
}

/// <summary>Each provider's definition as JSON, under the provider's name.</summary>
public static class ProviderDefinitions
{
    public static Cache<string, string> GetCache(GridConnection conn, ProviderType providerType) =>
        new CacheBuilder<string, string>(providerType == ProviderType.Persistence
                ? Constants.PersistenceProviderDefinitionsNamespace
                : Constants.AlertProviderDefinitionsNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<string>)
            .Build();
}

/// <summary>The property names and types of each module's objects, for the tools that show or load them.</summary>
public static class SydavanObjectPropertyInfo
{
    public static Cache<string, Dictionary<string, string>> GetCache(GridConnection conn) =>
        Build(Constants.SydavanObjectPropertyInfoNamespace, conn);

    /// <summary>The properties a CSV file may set when it creates twins.</summary>
    public static Cache<string, Dictionary<string, string>> GetCsvInitCache(GridConnection conn) =>
        Build(Constants.CsvPropertyInfoNamespace, conn);

    private static Cache<string, Dictionary<string, string>> Build(string name, GridConnection conn) =>
        new CacheBuilder<string, Dictionary<string, string>>(name, conn)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Dictionary<string, string>>)
            .Build();
}

/// <summary>A module's description for the AI assistant: what it is, its key properties and each property.</summary>
public class ModuleAiMetadata
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public List<string> KeyProperties { get; set; } = new();

    public List<PropertyAiMetadata> Properties { get; set; } = new();
}

public class PropertyAiMetadata
{
    public string Name { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string? Units { get; set; }

    public string? MinValue { get; set; }

    public string? MaxValue { get; set; }
}

/// <summary>Describes a module's class to the AI assistant; <see cref="KeyProperties"/> is a comma-separated list.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class ModuleAiMetadataAttribute : Attribute
{
    public string? Description { get; set; }

    public string? KeyProperties { get; set; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class PropertyAiMetadataAttribute : Attribute
{
    public string? Description { get; set; }

    public string? Units { get; set; }

    public string? MinValue { get; set; }

    public string? MaxValue { get; set; }
}

public static class ModuleAiMetadataStatics
{
    public static Cache<string, ModuleAiMetadata> GetCache(GridConnection conn) =>
        new CacheBuilder<string, ModuleAiMetadata>(Constants.ModuleAiMetadataNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<ModuleAiMetadata>)
            .Build();
}
