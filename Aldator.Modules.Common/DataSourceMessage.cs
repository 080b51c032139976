using System.Text;

namespace Aldator.Modules.Common;

/// <summary>
/// A message that a module instance sent back to its data source (the REST connector), read by the messaging API.
/// The connector keeps an instance's pending messages as a <see cref="MessageList"/> of UTF-8 JSON texts.
/// </summary>
public class DataSourceMessage
{
    public string Message { get; set; } = string.Empty;

    public static IEnumerable<DataSourceMessage> DeserializeMessages(byte[] messageList) =>
        MessageList.ParsePostEventPayload(messageList).Messages
            .Select(m => new DataSourceMessage { Message = Encoding.UTF8.GetString(m) }).ToList();
}
