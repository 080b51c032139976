namespace Aldator.Modules.Common;

/// <summary>When a module's objects are loaded from and written to its persistence provider.</summary>
[Flags]
public enum BackingStorePolicy
{
    None = 0,
    /// <summary>An object missing from the grid is looked for in the store.</summary>
    LoadThrough = 1,
    /// <summary>Changed objects are written to the store at the write-behind interval.</summary>
    WriteBehind = 2
}

/// <summary>The settings of one module, kept in the grid under the module's name.</summary>
public class ModuleConfig
{
    public string? AlertProviderName { get; set; }

    public string? PersistenceProviderName { get; set; }

    public List<string> MachineLearningAlgorithms { get; set; } = new();

    public BackingStorePolicy BackingStorePolicy { get; set; }

    public int WriteBehindIntervalSecs { get; set; }

    public string? AzureDigitalTwinModelIdentifier { get; set; }
}

public enum ProviderType
{
    Persistence,
    Alerting
}

/// <summary>One entry of the persistence or alert provider directory: the provider's name and its type ("SQLite", "Slack", ...).</summary>
public class ProviderDirectoryItem
{
    public string Name { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;
}
