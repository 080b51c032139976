/*
 * Checks that a twin's public properties survive the trip through the persistence mapping.
 * SerializeToPersistenceDTO turns a Boiler into a DTO, and the DTO's PropertyValues are serialized
 * to one JSON object and parsed back. Each value then goes into a fresh AzureDigitalTwinDTO as its
 * JSON text, and UpdateRTDTFromPersistenceDTO writes those values into a new Boiler. The same
 * PropertyInfo array drives both directions.
 */
using System.Text.Json;
using Aldator.AzureDigitalTwins.PersistenceProvider;
using Xunit;

namespace Aldator.AzureDigitalTwins.PersistenceProvider.Tests;

/// <summary>
/// Holds scalars, a UTC date, a list, a dictionary, a stack, a linked list and a nullable, so each
/// kind of property goes through the mapping.
/// </summary>
public class Boiler
{
    public int Level { get; set; }
    public double Temperature { get; set; }
    public bool Running { get; set; }
    public string Site { get; set; } = string.Empty;
    public DateTime Serviced { get; set; }
    public List<int> Readings { get; set; } = new();
    public Dictionary<string, double> Limits { get; set; } = new();
    public Stack<int> Steps { get; set; } = new();
    public LinkedList<string> Route { get; set; } = new();
    public double? Setpoint { get; set; }
}

/// <summary>
/// The twin-to-DTO mapping as the provider uses it: SaveAsync sends the DTO's values to Azure
/// Digital Twins as JSON, and LoadAsync hands each stored value back as its JSON text.
/// </summary>
public class SerializationHandlerTests
{
    [Fact]
    public void ATwin_SurvivesTheTripThroughAzureDigitalTwinsJson()
    {
        var props = typeof(Boiler).GetProperties();
        var original = new Boiler
        {
            Level = 3, Temperature = 71.25, Running = true, Site = "north",
            Serviced = new DateTime(2026, 5, 1, 12, 30, 0, DateTimeKind.Utc),
            Readings = new() { 4, 5, 6 }, Limits = new() { ["max"] = 90.5 },
            Steps = new(new[] { 1, 2, 3 }), Route = new(new[] { "pump", "valve", "tank" }), Setpoint = 62.5
        };

        var dto = SerializationHandler.SerializeToPersistenceDTO(original, "dtmi:boiler;1", "b1", props);
        Assert.Equal(SerializationHandler.ADT_RTDT_COMPONENT, dto.ComponentName);

        // The DTO's values go out as a single JSON object and come back as elements, as they would
        // from the service.
        var stored = JsonDocument.Parse(JsonSerializer.Serialize(dto.PropertyValues)).RootElement;
        var loaded = new AzureDigitalTwinDTO();
        // Cleared so that the handler reads only the values taken from the stored JSON.
        loaded.PropertyValues.Clear();
        foreach (var p in stored.EnumerateObject())
        {
            // JsonElement.ToString gives a string element's value without quotes and the raw JSON
            // text of numbers, objects and arrays.
            loaded.PropertyValues.Add(p.Name, p.Value.ToString());
        }
        var back = new Boiler();
        SerializationHandler.UpdateRTDTFromPersistenceDTO(back, loaded, props);

        // The serialized JSON is compared because the collection properties are reference types,
        // and plain equality would compare references. The comparison is order-sensitive, so Steps
        // and Route must come back in their original order.
        Assert.Equal(JsonSerializer.Serialize(original), JsonSerializer.Serialize(back));
    }
}
