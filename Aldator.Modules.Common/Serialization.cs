using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Aldator.Modules.Common;

/// <summary>
/// The serializer a module uses for its grid objects when it names none: JSON with the
/// property names as declared. A <see cref="ConcurrentBag{T}"/>, such as a rules-based twin's
/// anomaly lists, reads back from the array it is written as.
/// </summary>
public static class DefaultModuleSerialization
{
    private static readonly JsonSerializerOptions _options = new() { Converters = { new ConcurrentBagConverter() } };

    private sealed class ConcurrentBagConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) =>
            typeToConvert.IsGenericType && typeToConvert.GetGenericTypeDefinition() == typeof(ConcurrentBag<>);

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            (JsonConverter)Activator.CreateInstance(typeof(BagConverter<>).MakeGenericType(typeToConvert.GetGenericArguments()))!;

        private sealed class BagConverter<T> : JsonConverter<ConcurrentBag<T>>
        {
            public override ConcurrentBag<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
                new(JsonSerializer.Deserialize<List<T>>(ref reader, options)!);

            public override void Write(Utf8JsonWriter writer, ConcurrentBag<T> value, JsonSerializerOptions options) =>
                JsonSerializer.Serialize(writer, value.ToArray(), options);
        }
    }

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
