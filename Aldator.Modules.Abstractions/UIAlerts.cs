using System.Text.Json;
using System.Text.Json.Serialization;

namespace Aldator.Modules.Abstractions;

/// <summary>Severity of a message shown in a module's status section.</summary>
public enum UIAlertSeverity
{
    Error,
    Warning,
    Info,
    Debug
}

/// <summary>A message for a module's status section, kept in the grid's log-message namespace.</summary>
public class AlertMessage
{
    public UIAlertSeverity Severity { get; set; }

    public string Text { get; set; } = string.Empty;
}

/// <summary>Writes and reads an <see cref="AlertMessage"/> as camel-case JSON with the severity by name.</summary>
public static class AlertMessageHelper
{
    private static readonly JsonSerializerOptions _options = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    public static void Serialize(Stream stream, AlertMessage message)
    {
        JsonSerializer.Serialize(stream, message, _options);
    }

    public static AlertMessage Deserialize(Stream stream)
    {
        return JsonSerializer.Deserialize<AlertMessage>(stream, _options)
               ?? throw new JsonException("The stream holds no alert message.");
    }
}
