/*
 * Settings that Startup deserializes from the module's startup bytes.
 */
namespace Aldator.Modules.PowerBIExporter.IgHost;

internal record PowerBIExporterStartupParams(string Name, string WorkspaceId, string ClientId, string TenantId,
    string ClientSecret);
