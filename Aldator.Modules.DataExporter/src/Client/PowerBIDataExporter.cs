/*
 * Starts or stops one export host per user on the grid. On start, the supplied settings are
 * checked against the PowerBI definition, and a missing or empty required value throws. The user
 * name is stripped of whitespace to build the grid name. The four setting values are then read by
 * display name, packed into a startup record, serialized to bytes and passed to the preinstalled
 * host. Stop rebuilds the same grid name and needs no settings.
 */
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;

namespace Aldator.Modules.DataExporter.Client;

internal class PowerBIDataExporterStatics
{
    /// <summary>
    /// Each parameter Name here must equal a DisplayName constant below, because GetParameterValue
    /// looks values up by those constants.
    /// </summary>
    internal static DataExporterDefinition PowerBIDataExporter = new DataExporterDefinition()
    {
        Name = "PowerBI Data Exporter",
        ExporterIgAssembly = "Aldator.Modules.PowerBIExporter.IgHost.dll",
        ExporterIgFolder = "Aldator.Modules.PowerBIExporter",
        ParameterDetails = new List<DataExporterParameterDetails>
        {
            new DataExporterParameterDetails { Name = "Azure AD Tenant ID", Description = "The Azure Active Directory Tenant ID of the application registered in the Azure AD security group. The Tenant ID is used to create the Azure AD authentication URI.", Required = true, Type = "text"},
            new DataExporterParameterDetails { Name = "Azure AD Client ID", Description = "The Azure Active Directory Client ID of the application that allows Power BI API access.", Required = true, Type = "text"},
            new DataExporterParameterDetails { Name = "Azure AD Client Secret", Description = "The Azure Active Directory Client secret associated with the application that allows Power BI API access.", Required = true, Type = "text"},
            new DataExporterParameterDetails { Name = "Power BI Workspace ID", Description = "The Power BI Workspace ID that allows applications in the Azure Active Directory security group to access the workspace.", Required = true, Type = "text"}
        }
    };

    internal static async Task StartPowerBiExporterAsync(GridConnection aldatorGridConnection, string powerBiExporterUserName, Dictionary<string, string> parameters)
    {
        List<string>? errors = PowerBIDataExporter.ValidateParameters(parameters);
        // The messages are joined into one exception, so every missing or empty setting is
        // reported at once.
        if (errors?.Count > 0)
        {
            throw new ArgumentException(String.Join(" ", errors));
        }

        // "Jane Doe" and "JaneDoe" normalize alike and therefore share one grid.
        string powerBiExporterUserNameChecked = powerBiExporterUserName.RemoveEmptyEntries();
        // The arguments are positional and must follow the record's order: name, workspace,
        // client, tenant, then secret.
        var startParams = new PowerBIExporterStartupParams(powerBiExporterUserNameChecked,
                                        PowerBIDataExporterStatics.GetParameterValue(StartPowerBIExporterParameters.WorkspaceID.DisplayName, parameters),
                                        PowerBIDataExporterStatics.GetParameterValue(StartPowerBIExporterParameters.ClientID.DisplayName, parameters),
                                        PowerBIDataExporterStatics.GetParameterValue(StartPowerBIExporterParameters.TenantID.DisplayName, parameters),
                                        PowerBIDataExporterStatics.GetParameterValue(StartPowerBIExporterParameters.ClientSecret.DisplayName, parameters));
        // The record is serialized into an in-memory buffer, and ToArray copies out the bytes
        // handed to the host at startup.
        var ms = new MemoryStream();
        CamelCaseJsonSerialization.Serialize<PowerBIExporterStartupParams>(startParams, ms);
        byte[] igStartupBytes = ms.ToArray();
        // Task.Run runs the start call on a thread-pool thread, and any exception it throws
        // surfaces from this await. The host is launched with "dotnet", running the definition's
        // assembly from its folder.
        await Task.Run(() =>
              InvocationGridManager.StartPreinstalledIG(
                           aldatorGridConnection,
                           DataExporterDefinition.FormatExportGridName(powerBiExporterUserNameChecked),
                           "dotnet",                  // ExportIgHostExecutable
                           PowerBIDataExporter.ExporterIgAssembly,       // ExportIgEntryDll
                           PowerBIDataExporter.ExporterIgFolder,
                           igStartupBytes));
    }

    /// <summary>
    /// Returns an empty string when the name is not a defined setting or the key is absent. After
    /// validation, required settings always resolve to non-empty values.
    /// </summary>
    internal static string GetParameterValue(string paramName, Dictionary<string, string> parameters)
    {
        string ret = string.Empty;
        if (PowerBIDataExporter.ParameterDetails.FirstOrDefault(p => p.Name == paramName) != null)
        {
            ret = parameters.ContainsKey(paramName) ? parameters[paramName] : string.Empty;
        }
        return ret;
    }

    /// <summary>
    /// The user name is normalized the same way as in start, so "Jane Doe" stops
    /// "__aldator_export_JaneDoe".
    /// </summary>
    internal static async Task StopPowerBiExporterAsync(GridConnection aldatorGridConnection, string powerBiExporterUserName)
    {
        string powerBiExporterUserNameChecked = powerBiExporterUserName.RemoveEmptyEntries();
        await Task.Run(() => InvocationGridManager.StopIG(aldatorGridConnection, DataExporterDefinition.FormatExportGridName(powerBiExporterUserNameChecked)));
    }
    /// <summary>
    /// The positional property names become the keys in the serialized startup data.
    /// </summary>
    private record PowerBIExporterStartupParams(string Name, string WorkspaceId, string ClientId, string TenantId, string ClientSecret);
}
/// <summary>
/// Dispatch and lookup compare these strings exactly, so ExportName must equal the definition's
/// Name, and each DisplayName must equal a parameter Name.
/// </summary>
public static class StartPowerBIExporterParameters
{
    public static class ExportName
    {
        public const string DisplayName = "PowerBI Data Exporter";
    }
    public static class WorkspaceID
    {
        public const string DisplayName = "Power BI Workspace ID";
        public const string Description = "The Power BI Workspace ID that allows applications in the Azure Active Directory security group to access the workspace.";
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
    public static class TenantID
    {
        public const string DisplayName = "Azure AD Tenant ID";
        public const string Description = "The Azure Active Directory Tenant ID of the application registered in the Azure AD security group. The Tenant ID is used to create the Azure AD authentication URI.";
    }
}
