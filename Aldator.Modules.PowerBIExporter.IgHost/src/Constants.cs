/*
 * Holds the fixed strings the exporter builds on: the naming rule for the grid cache that carries
 * chart data, plus the token resource, the sign-in authority base and the reporting API address
 * used when the reporting client is created.
 */
namespace Aldator.Modules.PowerBIExporter.IgHost;

internal static class Constants
{
    /// <summary>
    /// Format for full <see cref="VisualizationStore"/> cache name.
    /// </summary>
    /// <param name="friendlyName">Friendly name of <see cref="VisualizationStore"/>.</param>
    /// <returns>Valid cache name for grid to connect.</returns>
    internal static string FormatExportCacheName(string friendlyName) => $"__aldator_export_data_{friendlyName}";

    /// <summary>
    /// Power BI resource URI to acquire access tokens
    /// </summary>
    internal static string ResourceUri = "https://analysis.windows.net/powerbi/api";
    /// <summary>
    /// Default authority URI for login.microsoftonline.com/common
    /// </summary>
    internal static string AuthorityCommonUri = "https://login.microsoftonline.com/";
    /// <summary>
    /// Default URI for the Power BI API. 
    /// </summary>
    internal static string PowerBIApiUri = "https://api.powerbi.com/";
}
