/*
 * Wires the exporter to the grid when the module starts. It reads the exporter settings from the
 * startup bytes and builds one PowerBiExporter. It then opens the export cache, whose name is
 * derived from the exporter name, and registers a handler that exports each stored object under
 * its key. Any failure during this setup is logged and rethrown, so the grid does not run the
 * worker with an incomplete setup.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.Exporters;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;

namespace Aldator.Modules.PowerBIExporter.IgHost;

internal class Startup : IInvocationGridStartup
{
    public Startup()
    {
    }

    public void Configure(GridConnection gridConnection, ILogger logger, byte[] reservedParam, string igName)
    {
        try
        {
            var memoryStream = new MemoryStream(reservedParam);
            var powerBiExporterStartupParams = CamelCaseJsonSerialization.Deserialize<PowerBIExporterStartupParams>(memoryStream);

            logger.LogInformation("Initializing PowerBI backing store.");
            // The with expression logs a copy whose secret is masked, because a record's ToString
            // prints every property.
            logger.LogDebug("Power BI parameters: {Params}", (powerBiExporterStartupParams with { ClientSecret = "***" }).ToString());
            var powerBiExporter =
                new PowerBiExporter(powerBiExporterStartupParams.Name, powerBiExporterStartupParams.WorkspaceId,
                    powerBiExporterStartupParams.ClientId, powerBiExporterStartupParams.TenantId,
                    powerBiExporterStartupParams.ClientSecret, logger);

            // create a store for the widget, for deploying new Power BI streaming dataset(s)

            var friendlyName =
                Helper.RemoveWhitespaces(powerBiExporterStartupParams.Name); //Stripping of the white spaces that come with friendlyName. i.e. "PowerBI Exporter" becomes "PowerBIExporter"
            // Whitespace is stripped first, so the name "PowerBI Exporter" gives the cache name
            // "__aldator_export_data_PowerBIExporter".
            var store = new CacheBuilder<string, object>(Constants.FormatExportCacheName(friendlyName), gridConnection)
                .SetSerialization(CamelCaseJsonSerialization.Serialize<object>,
                    CamelCaseJsonSerialization.Deserialize<object>).Build();

            ServiceEvents.SetStoreObjectHandler<string, object>(store, (id, jsonObj) =>
            {
                logger.LogDebug("Event received for key: {Key}", id);

                // The key serves as the widget name, and the cast expects the store's deserializer
                // to yield a JsonElement for the stored object.
                var json = (JsonElement)jsonObj;
                var workItem = new ExporterWorkItem(json);

                // This runs later, once per event, outside the surrounding try, so its exceptions
                // are not caught by this method.
                powerBiExporter.Export(id, workItem);

                logger.LogDebug("Event handled.");
            });
        }
        catch (Exception exc)
        {
            logger.LogError(exc, "The Aldator.Modules.PowerBIExporter initialization failure.");
            throw;
        }
    }
}
