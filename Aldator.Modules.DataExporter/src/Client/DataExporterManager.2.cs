/*
 * Lists the available exporters and starts or stops them by type name; Power BI is the only type
 * matched. A start validates the parameters against the Power BI definition, packs them into a
 * startup record, serializes it to JSON bytes and hands it to InvocationGridManager to launch a
 * preinstalled grid. A stop asks the same manager to stop that grid. Both derive the grid name
 * from the definition's Name, so a stop reaches the grid a start created.
 */
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using static Aldator.Modules.DataExporter.Client.PowerBIDataExporterStatics;

namespace Aldator.Modules.DataExporter.Client
{
    public class DataExporterManager
    {
        /// <summary>
        /// Builds a new list on each call, but it holds the shared static definition, so changes to
        /// its properties are seen by every caller.
        /// </summary>
        public static IEnumerable<DataExporterDefinition> GetDataExporterDefinitions()
        {
            return new List<DataExporterDefinition> { PowerBIDataExporterStatics.PowerBIDataExporter };
        }

        public static async Task StartExporterAsync(Aldator.Client.GridConnection aldatorGridConnection, string exporterType, Dictionary<string, string> parameters)
        {
            // The match is exact and case-sensitive and must equal PowerBIDataExporter.Name. Any
            // other string, null included, throws ArgumentException before anything starts.
            if (exporterType == "PowerBI Data Exporter")
            {
                await PowerBIDataExporterStatics.StartPowerBiExporterAsync(aldatorGridConnection, parameters);
            }
            else
            {
                throw new ArgumentException("Unsupported Data Exporter");
            }
        }


        public static async Task StopExporterAsync(Aldator.Client.GridConnection aldatorGridConnection, string exporterType)
        {
            if (exporterType == "PowerBI Data Exporter")
            {
                await PowerBIDataExporterStatics.StopPowerBiExporterAsync(aldatorGridConnection);
            }
            else
            {
                throw new ArgumentException("Unsupported Data Exporter");
            }
        }
    }

    internal class PowerBIDataExporterStatics
    {
        /// <summary>
        /// The Name feeds both the type match and the grid name. Each parameter Name is a
        /// dictionary key read in StartPowerBiExporterAsync, so it must stay equal to the matching
        /// StartPowerBIExporterParameters DisplayName.
        /// </summary>
        internal static DataExporterDefinition PowerBIDataExporter = new DataExporterDefinition()
        {
            Name = "PowerBI Data Exporter",
            ExporterIgAssembly = "Aldator.Modules.PowerBIExporter.IgHost.dll",
            ExporterIgFolder = "Aldator.Modules.PowerBIExporter",
            ParameterDetails =
            [
                new DataExporterParameterDetails
                {
                    Name = "Azure AD Tenant ID",
                    Description = "The Azure Active Directory Tenant ID of the application registered in the Azure AD security group. The Tenant ID is used to create the Azure AD authentication URI.",
                    Required = true,
                    Type = "text"
                },
                new DataExporterParameterDetails
                {
                    Name = "Azure AD Client ID",
                    Description = "The Azure Active Directory Client ID of the application that allows Power BI API access.",
                    Required = true,
                    Type = "text"
                },
                new DataExporterParameterDetails
                {
                    Name = "Azure AD Client Secret",
                    Description = "The Azure Active Directory Client secret associated with the application that allows Power BI API access.",
                    Required = true,
                    Type = "text"
                },
                new DataExporterParameterDetails
                {
                    Name = "Power BI Workspace ID",
                    Description = "The Power BI Workspace ID that allows applications in the Azure Active Directory security group to access the workspace.",
                    Required = true,
                    Type = "text"
                },
            ],
        };

        /// <summary>
        /// Positional record used as the grid's startup payload. All five fields are strings, so
        /// construction arguments must follow this declaration order; a swap would not be caught.
        /// </summary>
        private record PowerBIExporterStartupParams(string Name, string WorkspaceId, string ClientId, string TenantId, string ClientSecret);

        internal static async Task StartPowerBiExporterAsync(Aldator.Client.GridConnection aldatorGridConnection, Dictionary<string, string> parameters)
        {
            // Validating first means the indexer reads below find every key, since each key they
            // read is a required parameter. Example: tenant ID missing and workspace ID empty
            // gives two messages, joined into one ArgumentException, and no grid is started.
            var validationErrors = PowerBIDataExporter.ValidateParameters(parameters);
            if (validationErrors?.Count > 0)
            {
                throw new ArgumentException(string.Join(" ", validationErrors));
            }

            var igParameters = new PowerBIExporterStartupParams(
                PowerBIDataExporter.Name,
                parameters[StartPowerBIExporterParameters.WorkspaceID.DisplayName],
                parameters[StartPowerBIExporterParameters.ClientID.DisplayName],
                parameters[StartPowerBIExporterParameters.TenantID.DisplayName],
                parameters[StartPowerBIExporterParameters.ClientSecret.DisplayName]);

            // ToArray copies everything written to the stream, whatever the current position.
            var stream = new MemoryStream();
            CamelCaseJsonSerialization.Serialize(igParameters, stream);
            var igStartupBytes = stream.ToArray();

            // The start call runs on a thread-pool thread through Task.Run. Exceptions thrown
            // inside it surface at this await.
            await Task.Run(() =>
            {
                InvocationGridManager.StartPreinstalledIG(
                   aldatorGridConnection,
                   DataExporterDefinition.FormatExportGridName(PowerBIDataExporter.Name),
                   "dotnet",
                   PowerBIDataExporter.ExporterIgAssembly,
                   PowerBIDataExporter.ExporterIgFolder,
                   igStartupBytes);
            });
        }

        internal static async Task StopPowerBiExporterAsync(Aldator.Client.GridConnection aldatorGridConnection)
        {
            // Uses the same derived grid name as the start path, e.g. "__aldator_export_PowerBI
            // Data Exporter".
            await Task.Run(
                    () => InvocationGridManager.StopIG(aldatorGridConnection, DataExporterDefinition.FormatExportGridName(PowerBIDataExporter.Name)));
        }
    }

    /// <summary>
    /// Each DisplayName equals the Name of a PowerBIDataExporter parameter and is used as the
    /// lookup key into the caller's dictionary. ExportName equals the definition's Name.
    /// </summary>
    public static class StartPowerBIExporterParameters
    {
        public static class ExportName
        {
            public const string DisplayName = "PowerBI Data Exporter";
        }

        public static class TenantID
        {
            public const string DisplayName = "Azure AD Tenant ID";
            public const string Description = "The Azure Active Directory Tenant ID of the application registered in the Azure AD security group. The Tenant ID is used to create the Azure AD authentication URI.";
        }

        public static class ClientID
        {
            public const string DisplayName = "Azure AD Client ID";
            public const string Description = "The Azure Active Directory Client ID of the application that allows Power BI API access.";
        }

        public static class ClientSecret
        {
            public const string DisplayName = "Azure AD Client Secret";
            public const string Description = "The Azure Active Directory Client secret associated with the application that allows Power BI API access.";
        }

        public static class WorkspaceID
        {
            public const string DisplayName = "Power BI Workspace ID";
            public const string Description = "The Power BI Workspace ID that allows applications in the Azure Active Directory security group to access the workspace.";
        }
    }
}
