namespace Aldator.Modules.PowerBIExporter.IgHost
{
	/// <summary>
	/// The PowerBIExporter application specific constants.
	/// </summary>
	internal class Constants
	{
		internal static string ResourceUri = "https://analysis.windows.net/powerbi/api";

		internal static string AuthorityCommonUri = "https://login.microsoftonline.com/";

		internal static string PowerBIApiUri = "https://api.powerbi.com/";

		/// <summary>
		/// Returns the cache name that stores objects associated to item properties.
		/// </summary>
		internal static string FormatExportCacheName(string friendlyName)
		{
			return string.Format("__aldator_export_data_{0}", friendlyName);
		}
	}
}
