using System.Text.Json;
using System.Text.Json.Serialization;
using Aldator.Modules.WebService.ServiceLayer.Grid;

namespace Aldator.Modules.WebService.ServiceLayer.Query
{
    /// <summary>What a query reads: a model's objects, the properties returned, a where clause and a row limit, plus how the UI shows it.</summary>
    public class QuerySpecDetails
    {
        public string ModelName { get; set; } = string.Empty;
        public string QueryName { get; set; } = string.Empty;
        public int RowLimit { get; set; }
        public List<string> PropertyNames { get; set; } = new();
        public string? Where { get; set; }
        public bool Continuous { get; set; }
        public string? IconShape { get; set; }
        public string? IconColor { get; set; }
        public string? IconName { get; set; }
        public string? IconUrl { get; set; }
        public string? ResultsType { get; set; }
        public string? AnomalyPropertyNames { get; set; }
        public int SaveAnomalyDataIntervalSec { get; set; }
        public int MaxAnomalyDataPoints { get; set; }
        public long LastAnomalyCaptureTime { get; set; }
        public bool AnomalyDetectionEnabled { get; set; }
        public bool AIGenerated { get; set; }
        public string? AnomalyPrompt { get; set; }
    }

    /// <summary>A query as the service stores and runs it.</summary>
    public class QuerySpec : QuerySpecDetails
    {
        public bool IsRunning { get; set; }
        public bool RelatesToDigitalTwin { get; set; }
    }

    public class QuerySpecDetailsAndStatus
    {
        public QuerySpecDetails QuerySpec { get; set; } = new();
        public bool IsRunning { get; set; }
    }

    public class QuerySpecSummary
    {
        public string QueryName { get; set; } = string.Empty;
        public bool IsContinuous { get; set; }
        public bool IsRunning { get; set; }
        public bool IsAIGenerated { get; set; }
    }

    /// <summary>The rows a query found: each the object's key (Id) and the chosen properties, at a time (Unix seconds).</summary>
    public class QueryResult
    {
        public string QueryName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public long Timestamp { get; set; }
        [JsonConverter(typeof(PlainItemsConverter))]
        public List<Dictionary<string, object?>> Items { get; set; } = new();
    }

    /// <summary>Reads the items kept in the grid back with plain values (an object would read back as a JsonElement).</summary>
    internal class PlainItemsConverter : JsonConverter<List<Dictionary<string, object?>>>
    {
        public override List<Dictionary<string, object?>> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(ref reader, options)!
                .Select(item => item.ToDictionary(p => p.Key, p => DeploymentGrid.ToPlainValue(p.Value))).ToList();

        public override void Write(Utf8JsonWriter writer, List<Dictionary<string, object?>> value, JsonSerializerOptions options) =>
            JsonSerializer.Serialize(writer, value, options);
    }
}
