using System.Text.Json;

namespace Aldator.Connectors.Common.Exporters;

/// <summary>Sends the data of a widget to an outside service.</summary>
public abstract class Exporter
{
    public abstract string Name { get; set; }

    public abstract void Export(string widgetName, ExporterWorkItem workItem);
}

/// <summary>
/// One row of widget data to export, read from its JSON: <c>timestamp</c> (Unix seconds) and
/// <c>values</c>, an object of value names and numbers.
/// </summary>
public class ExporterWorkItem
{
    public ExporterWorkItem(JsonElement json)
    {
        foreach (var property in json.EnumerateObject())
        {
            if (string.Equals(property.Name, "timestamp", StringComparison.OrdinalIgnoreCase))
            {
                Timestamp = property.Value.GetDouble();
            }
            else if (string.Equals(property.Name, "values", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var value in property.Value.EnumerateObject())
                {
                    Values.Add((value.Name, value.Value.GetDouble()));
                }
            }
        }
    }

    public double Timestamp { get; }

    public IList<(string, double)> Values { get; } = new List<(string, double)>();
}
