namespace Aldator.Connectors.Common;

/// <summary>The kinds of connector; the name goes into the connector's IG name and state-object key.</summary>
public enum ConnectionType
{
    Undefined,
    EventHubs,
    KafkaNativeAzure,
    KafkaOnPrem,
    AmazonSimpleQueueService,
    MessageRecording,
    File,
    ResourceFile,
    GridPropagation
}

[Flags]
public enum ConnectorState
{
    Stopped = 0,
    Enabled = 1
}

public static class ConnectorConstants
{
    /// <summary>The grid namespace holding each connector's state object.</summary>
    public const string ConnectorMetadataNamespace = "__aldator_connector_metadata";
}

/// <summary>The state object a connector keeps in <see cref="ConnectorConstants.ConnectorMetadataNamespace"/>.</summary>
public class ConnectorMetadata
{
    public string Id { get; set; } = string.Empty;

    public ConnectorState ConnectorState { get; set; }
}

public static class Helper
{
    public static string RemoveWhitespaces(this string value)
    {
        return string.Concat(value.Where(c => !char.IsWhiteSpace(c)));
    }

    /// <summary>The name of a connector's invocation grid, which is also the name of the namespace its messages come from.</summary>
    public static string CreateConnectorIGName(string connectorId, string connectionType)
    {
        return $"__aldator_connector_{connectionType}_{connectorId}";
    }

    /// <summary>The key of a connector type's state object in <see cref="ConnectorConstants.ConnectorMetadataNamespace"/>.</summary>
    public static string CreateConnectorStateObjectKey(string connectionType)
    {
        return $"{connectionType}_state";
    }
}
