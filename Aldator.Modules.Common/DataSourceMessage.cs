namespace Aldator.Modules.Common;

/// <summary>
/// A message that a twin sent back to its data source, waiting in the grid until the source
/// fetches it through the messaging web service. The grid keeps a twin's waiting messages as one
/// camel-case JSON array of these.
/// </summary>
public class DataSourceMessage
{
    /// <summary>When the twin sent the message.</summary>
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>The message as the twin sent it, read as UTF-8 text.</summary>
    public string Message { get; set; } = string.Empty;

    public static IEnumerable<DataSourceMessage> DeserializeMessages(byte[] messages)
    {
        if (messages == null || messages.Length == 0)
        {
            return Enumerable.Empty<DataSourceMessage>();
        }
        return CamelCaseJsonSerialization.Deserialize<List<DataSourceMessage>>(new MemoryStream(messages)) ?? new List<DataSourceMessage>();
    }
}
