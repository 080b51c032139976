/*
 * Gives callers one entry point that lists the exporters and sends start and stop requests, chosen
 * by exporter name, to the PowerBI routines. Both routines derive the grid name from the user name
 * with all whitespace removed.
 */
using Aldator.Client;

namespace Aldator.Modules.DataExporter.Client;

public class DataExporterManager
{
    /// <summary>
    /// Builds a new list on every call, but it holds the shared static definition, so any change to
    /// that object affects every caller.
    /// </summary>
    public static IEnumerable<DataExporterDefinition> GetDataExporterDefinitions()
    {
        return new List<DataExporterDefinition> { PowerBIDataExporterStatics.PowerBIDataExporter };
    }

    /// <summary>
    /// The exporter name must match the constant exactly, case included. Any other name throws
    /// before the grid is contacted.
    /// </summary>
    public static async Task StartExporterAsync(GridConnection aldatorGridConnection, string exporterType, string powerBiExporterUserName, Dictionary<string, string> parameters)
    {
        if (exporterType == StartPowerBIExporterParameters.ExportName.DisplayName)
        {
            await PowerBIDataExporterStatics.StartPowerBiExporterAsync(aldatorGridConnection, powerBiExporterUserName, parameters);
        }
        else
        {
            throw new ArgumentException("Unsupported Data Exporter");
        }
    }

    public static async Task StopExporterAsync(GridConnection aldatorGridConnection, string exporterType, string powerBiExporterUserName)
    {
        if (exporterType == StartPowerBIExporterParameters.ExportName.DisplayName)
        {
            await PowerBIDataExporterStatics.StopPowerBiExporterAsync(aldatorGridConnection, powerBiExporterUserName);
        }
        else
        {
            throw new ArgumentException("Unsupported Data Exporter");
        }
    }
}

public static class LocalHelper
{
    /// <summary>
    /// Splitting with an empty separator array splits on whitespace. For example, "Jane Doe\t2"
    /// joins back as "JaneDoe2".
    /// </summary>
    public static string RemoveEmptyEntries(this string str)
    {
        return String.Join("", str.Split(Array.Empty<string>(), StringSplitOptions.RemoveEmptyEntries));
    }
}
