namespace Aldator.Modules.WebService.DataLayer.GridModels
{
    /// <summary>One value of a widget's datum: the group (a value of the group-by property, or the state property's name) and its aggregate.</summary>
    public class WidgetDatumValue
    {
        public string Group { get; set; } = string.Empty;
        public decimal Value { get; set; }
    }

    /// <summary>A widget's values at one time (Unix seconds).</summary>
    public class WidgetDatum
    {
        public long Timestamp { get; set; }
        public List<WidgetDatumValue> Values { get; set; } = new();
    }

    /// <summary>The recent data of a widget, kept in the deployment's grid.</summary>
    public class WidgetData
    {
        public string Name { get; set; } = string.Empty;
        public List<WidgetDatum> Data { get; set; } = new();
    }

    /// <summary>The data of a widget kept over time for anomaly detection.</summary>
    public class WidgetHistoricalData
    {
        public string Name { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public List<WidgetDatum> Data { get; set; } = new();
    }
}
