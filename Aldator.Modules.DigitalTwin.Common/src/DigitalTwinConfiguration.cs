/*
 * Describes how one digital twin type is hosted. It names the assembly and the model, message
 * processor and message types, the Azure Digital Twins model name, and the persistence provider,
 * and it holds any alert providers. Newtonsoft.Json maps the JSON keys given in the attributes, so
 * "PersistenceProvider" in the JSON fills PersistenceProviderName. ToJson writes the object as
 * UTF-8 bytes to a stream, and FromJson reads it back from the stream's start.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Aldator.Modules.DigitalTwin.Common;

/// <summary>
/// This class stores all necessary config details of this type DigitalTwin, including alert provider(s) definition(s).
/// </summary>
[JsonObject]
[Serializable]
public sealed class DigitalTwinConfiguration
{
    [JsonProperty("assemblyName")]
    public required string AssemblyName { get; set; }

    [JsonProperty("modelType")]
    public required string ModelType { get; set; }

    [JsonProperty("messageProcessorType")]
    public required string MessageProcessorType { get; set; }

    [JsonProperty("messageType")]
    public required string MessageType { get; set; }
    
    [JsonProperty("azureDigitalTwinModelName")]
    public required string AzureDigitalTwinModelName { get; set; }
    
    [JsonProperty("PersistenceProvider")]
    public required string PersistenceProviderName { get; set; }
    
    [JsonProperty("alertProviders", NullValueHandling = NullValueHandling.Ignore)]
    public List<AlertProviderDefinition> AlertProviders { get; set; } = new List<AlertProviderDefinition>();

    [JsonProperty("EnablePersistence")]
    public bool EnablePersistence { get; set; } = true;

    /// <summary>
    /// Newtonsoft.Json calls a ShouldSerialize method named after the property, so an empty
    /// provider list is left out of the output.
    /// </summary>
    public bool ShouldSerializeAlertProviders()
    {
        return AlertProviders.Count > 0;
    }

    public static void ToJson(Stream stream, DigitalTwinConfiguration obj)
    {
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        // The stream is written at its current position and is neither rewound nor closed.
        stream.Write(bytes, 0, bytes.Length);
    }

    public static DigitalTwinConfiguration FromJson(Stream stream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (stream.CanSeek)
        {
            // Rewinding lets a stream that was just written be read from its start. A non-seekable
            // stream is read from wherever it stands.
            stream.Position = 0;
        }

        // The reader detects a byte-order mark, if present, and leaves the caller's stream open
        // after disposal.
        using var sr = new StreamReader(stream, Encoding.UTF8, true, 1024, leaveOpen: true);
        using var reader = new JsonTextReader(sr);

        var serializer = JsonSerializer.CreateDefault();
        var result = serializer.Deserialize<DigitalTwinConfiguration>(reader);

        // The JSON literal null deserializes to null, which is turned into Newtonsoft's
        // JsonException.
        return result ?? throw new JsonException("Failed to deserialize the Json-based stream to DigitalTwinConfiguration (result was null).");
    }
}
