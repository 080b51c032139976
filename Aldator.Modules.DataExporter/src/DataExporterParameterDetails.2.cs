/*
 * Holds one exporter parameter's name, type, description and required flag; required defaults to
 * true.
 */
namespace Aldator.Modules.DataExporter
{
    public class DataExporterParameterDetails
    {
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public bool Required { get; set; } = true;
        public string Description { get; set; } = string.Empty;
    }
}
