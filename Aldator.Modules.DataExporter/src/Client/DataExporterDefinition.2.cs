/*
 * Describes one data exporter: its name, the parameters it accepts, and the assembly and folder
 * its grid runs from. It checks a caller's parameter dictionary against the required entries and
 * builds the grid name used to start and stop it.
 */
using Aldator.Client;
using Aldator.Modules.DataExporter;

namespace Aldator.Modules.DataExporter.Client
{
    public class DataExporterDefinition
    {
        public string Name { get; set; } = string.Empty;
        public List<DataExporterParameterDetails> ParameterDetails { get; set; } = [];
        public string ExporterIgAssembly { get; set; } = string.Empty;
        public string ExporterIgFolder { get; set; } = string.Empty;
        /// <summary>
        /// Only required parameters are checked. A key that is absent and a key whose value is null
        /// or empty give different messages. Whitespace values pass, and extra keys are ignored.
        /// </summary>
        public List<string> ValidateParameters(Dictionary<string, string> parameters)
        {
            var errors = new List<string>();

            foreach (var param in ParameterDetails.Where(p => p.Required))
            {
                if (!parameters.ContainsKey(param.Name))
                {
                    errors.Add($"Missing required parameter: {param.Name}. ");
                }
                else if (string.IsNullOrEmpty(parameters[param.Name]))
                {
                    errors.Add($"Required parameter cannot be empty: {param.Name}. ");
                }
            }

            return errors;
        }
        internal static string FormatExportGridName(string friendlyName)
        {
            return $"__aldator_export_{friendlyName}";
        }
    }
}
