/*
 * Holds one exporter's display name, the host assembly and folder it starts from, and its list of
 * settings. It also checks supplied values against the settings marked required.
 */
using Aldator.Client;
using Aldator.Client.GridDeployment;


namespace Aldator.Modules.DataExporter.Client;

public class DataExporterDefinition
{
    public string Name { get; set; } = string.Empty;
    public List<DataExporterParameterDetails> ParameterDetails { get; set; } = new();
    public string ExporterIgAssembly { get; set; } = string.Empty;
    public string ExporterIgFolder { get; set; } = string.Empty;
    /// <summary>
    /// Adds one message for each required setting whose key is missing or whose value is null or
    /// empty. An empty list means the values are valid, and extra keys are ignored.
    /// </summary>
    public List<string> ValidateParameters(Dictionary<string, string> parameters)
    {
        var validationErrors = new List<string>();

        var requiredParameters = ParameterDetails.Where(p => p.Required);
        foreach (DataExporterParameterDetails parameter in requiredParameters)
        {
            if (!parameters.ContainsKey(parameter.Name))
            {
                validationErrors.Add($"Missing required parameter: {parameter.Name}. ");
            }
            else if (string.IsNullOrEmpty(parameters[parameter.Name]))
            {
                validationErrors.Add($"Required parameter cannot be empty: {parameter.Name}. ");
            }
        }
        return validationErrors;
    }
    /// <summary>
    /// Builds one grid name per user. For example, "alice" becomes "__aldator_export_alice", so
    /// start and stop must pass the same name to reach the same grid.
    /// </summary>
    internal static string FormatExportGridName(string friendlyName)
    {
        return $"__aldator_export_{friendlyName}";
    }
}
