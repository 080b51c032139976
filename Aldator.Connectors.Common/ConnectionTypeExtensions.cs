namespace Aldator.Connectors.Common;

public static class ConnectionTypeExtensions
{
    /// <summary>The connection type a UI names, such as "Kafka On Prem" for <see cref="ConnectionType.KafkaOnPrem"/>; ArgumentException when none matches.</summary>
    public static ConnectionType FromUiFriendlyString(this ConnectionType type, string uiName)
    {
        var name = (uiName ?? string.Empty).RemoveWhitespaces();
        foreach (var value in Enum.GetValues<ConnectionType>())
        {
            if (string.Equals(value.ToString(), name, StringComparison.OrdinalIgnoreCase)) return value;
        }
        throw new ArgumentException($"Unknown connection type: {uiName}");
    }
}
