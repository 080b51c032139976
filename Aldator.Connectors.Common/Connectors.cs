using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Aldator.Connectors.Common;

/// <summary>The kinds of connector; the name goes into the connector's IG name and state-object key, the display name is what users see.</summary>
public enum ConnectionType
{
    [Display(Name = "Undefined")] Undefined,
    [Display(Name = "Azure Event Hubs")] EventHubs,
    [Display(Name = "Kafka (Azure Event Hubs)")] KafkaNativeAzure,
    [Display(Name = "Kafka")] KafkaOnPrem,
    [Display(Name = "Amazon SQS")] AmazonSimpleQueueService,
    [Display(Name = "Message Recording")] MessageRecording,
    [Display(Name = "File")] File,
    [Display(Name = "Resource File")] ResourceFile,
    [Display(Name = "Grid Propagation")] GridPropagation
}

/// <summary>A group of connection types as the web service lists them.</summary>
public class ConnectionCategory
{
    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public List<ConnectionTypeDescription> AvailableConnectionTypes { get; set; } = new();
}

public class ConnectionTypeDescription
{
    public string Name { get; set; } = string.Empty;

    public int Value { get; set; }
}

public static class ConnectionTypeExtensions
{
    public static string GetDisplayName(this ConnectionType type)
    {
        var member = typeof(ConnectionType).GetMember(type.ToString()).FirstOrDefault();
        return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? type.ToString();
    }

    /// <summary>The type whose display name or name is <paramref name="text"/>, ignoring case.</summary>
    public static ConnectionType FromUiFriendlyString(this ConnectionType type, string text)
    {
        foreach (ConnectionType candidate in Enum.GetValues(typeof(ConnectionType)))
        {
            if (string.Equals(candidate.GetDisplayName(), text, StringComparison.OrdinalIgnoreCase)
                || string.Equals(candidate.ToString(), text, StringComparison.OrdinalIgnoreCase))
            {
                return candidate;
            }
        }
        throw new ArgumentException($"'{text}' is not a connection type.", nameof(text));
    }

    public static List<ConnectionCategory> GetConnectionCategories()
    {
        return new List<ConnectionCategory>
        {
            Category("Messaging", "A messaging connector brings the messages of an event stream or queue to the twins.",
                ConnectionType.EventHubs, ConnectionType.KafkaNativeAzure, ConnectionType.KafkaOnPrem, ConnectionType.AmazonSimpleQueueService),
            Category("Message Recording", "A message recording keeps the messages the twins receive, to be replayed later.",
                ConnectionType.MessageRecording),
            Category("File", "A file connector loads twins or messages from a file.",
                ConnectionType.File, ConnectionType.ResourceFile, ConnectionType.GridPropagation)
        };
    }

    private static ConnectionCategory Category(string name, string description, params ConnectionType[] types) => new()
    {
        Name = name,
        Description = description,
        AvailableConnectionTypes = types.Select(t => new ConnectionTypeDescription { Name = t.GetDisplayName(), Value = (int)t }).ToList()
    };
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

    /// <summary>The key of the message-recording player's object that answers the persisted-recording calls.</summary>
    public static readonly Guid PersistedMessagesSMIObjectKey = new("6d1c9a52-0b7e-4c61-9f0e-5a3b2d8e4f17");
}

/// <summary>A change asked of a connector.</summary>
public enum ConnectorControlCommand
{
    Start,
    Suspend,
    Resume
}

/// <summary>The state a connector starts in.</summary>
public enum InitialConnectorState
{
    Enabled,
    Suspended
}

/// <summary>The state object a connector keeps in <see cref="ConnectorConstants.ConnectorMetadataNamespace"/>.</summary>
public class ConnectorMetadata
{
    public string Id { get; set; } = string.Empty;

    public ConnectorState ConnectorState { get; set; }

    /// <summary>Start and Resume enable the connector; Suspend disables it.</summary>
    public static void ModifyConnectorState(ConnectorControlCommand command, ConnectorMetadata metadata)
    {
        metadata.ConnectorState = command switch
        {
            ConnectorControlCommand.Suspend => metadata.ConnectorState & ~ConnectorState.Enabled,
            _ => metadata.ConnectorState | ConnectorState.Enabled
        };
    }
}

/// <summary>What one host answers to an invoke-once call: whether it did the work, its message, its address and when it finished.</summary>
public class InvokeOnceEvalHostResult
{
    public InvokeOnceEvalHostResult()
    {
    }

    public InvokeOnceEvalHostResult(bool result, string resultMessage, string hostIP, DateTimeOffset completionTimestamp)
    {
        Result = result;
        ResultMessage = resultMessage;
        HostIP = hostIP;
        CompletionTimestamp = completionTimestamp;
    }

    public bool Result { get; set; }

    public string ResultMessage { get; set; } = string.Empty;

    public string HostIP { get; set; } = string.Empty;

    public DateTimeOffset CompletionTimestamp { get; set; }
}

/// <summary>What a single-object invoke on a connector's object answers.</summary>
public class SMIOperationResult
{
    public SMIOperationResult()
    {
    }

    public SMIOperationResult(bool result, string resultMessage, string hostIP, DateTimeOffset completionTimestamp)
    {
        Result = result;
        ResultMessage = resultMessage;
        HostIP = hostIP;
        CompletionTimestamp = completionTimestamp;
    }

    public bool Result { get; set; }

    public string ResultMessage { get; set; } = string.Empty;

    public string HostIP { get; set; } = string.Empty;

    public DateTimeOffset CompletionTimestamp { get; set; }
}

/// <summary>When an invocation grid last showed it was alive.</summary>
public class IGLiveTracker
{
    public string IGName { get; set; } = string.Empty;

    public DateTimeOffset LastActivityTime { get; set; }
}

public static class Helper
{
    public static string RemoveWhitespaces(string value)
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
