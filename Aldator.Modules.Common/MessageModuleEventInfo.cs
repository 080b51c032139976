using System.Text.Json;

namespace Aldator.Modules.Common;

/// <summary>
/// The event info sent with each posted message batch: which module and object the messages
/// go to, who sent them and, for twins, the verb and simulation time.
/// </summary>
public class MessageModuleEventInfo
{
    private static readonly JsonSerializerOptions _options = new(JsonSerializerDefaults.Web);

    public string TargetModuleName { get; set; } = string.Empty;

    public string TargetId { get; set; } = string.Empty;

    public string? Verb { get; set; }

    public uint SenderAppId { get; set; }

    /// <summary>Simulation time of the messages in Unix milliseconds; 0 outside of a simulation.</summary>
    public long Timestamp { get; set; }

    public string ToJsonString()
    {
        return JsonSerializer.Serialize(this, _options);
    }

    public static MessageModuleEventInfo? FromJsonString(string json)
    {
        return JsonSerializer.Deserialize<MessageModuleEventInfo>(json, _options);
    }
}
