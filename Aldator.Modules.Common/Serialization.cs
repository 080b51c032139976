using System.Text.Json;

namespace Aldator.Modules.Common;

/// <summary>
/// The serializer a module uses for its grid objects when it names none: JSON with the
/// property names as declared.
/// </summary>
public static class DefaultModuleSerialization
{
    private static readonly JsonSerializerOptions _options = new();

    public static void Serialize<T>(T obj, Stream stream)
    {
        JsonSerializer.Serialize(stream, obj, _options);
    }

    public static T Deserialize<T>(Stream stream)
    {
        return JsonSerializer.Deserialize<T>(stream, _options)!;
    }

    public static T Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, _options)!;
    }
}

/// <summary>
/// JSON with camel-case property names, used for settings, metadata and messages that other
/// programs read. An <c>object</c> reads back as a <see cref="JsonElement"/>.
/// </summary>
public static class CamelCaseJsonSerialization
{
    private static readonly JsonSerializerOptions _options = new(JsonSerializerDefaults.Web);

    public static void Serialize<T>(T obj, Stream stream)
    {
        JsonSerializer.Serialize(stream, obj, _options);
    }

    public static string Serialize(object obj)
    {
        return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), _options);
    }

    public static T Deserialize<T>(Stream stream)
    {
        return JsonSerializer.Deserialize<T>(stream, _options)!;
    }

    public static T Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, _options)!;
    }
}
