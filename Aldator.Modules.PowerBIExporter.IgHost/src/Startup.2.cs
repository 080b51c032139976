/*
 * Reads the exporter settings from the startup bytes and builds one PowerBiExporter. It then opens
 * a cache named after the exporter's Name as given and registers a handler. That handler turns
 * each stored object into an ExporterWorkItem and exports it under its key. Setup failures are
 * logged and rethrown.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Connectors.Common.Exporters;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using System;
using System.IO;

namespace Aldator.Modules.PowerBIExporter.IgHost
{
	internal class Startup : IInvocationGridStartup
	{
        public Startup()
        {
        }

        public void Configure(GridConnection gridConnection, ILogger logger, byte[] reservedParam, string igName)
        {
			try
			{
				var exporterParameters = CamelCaseJsonSerialization.Deserialize<PowerBIExporterStartupParams>(new MemoryStream(reservedParam));

				logger.LogInformation("Initializing PowerBI backing store.");
				// The doubled braces inside the interpolated string leave a literal {Params}
				// template. The with copy masks ClientSecret before the record's ToString prints
				// it.
				logger.LogInformation($"Power BI parameters: {{Params}}", (exporterParameters with { ClientSecret = "***" }).ToString());

				// Create this here.
				var powerBiExporter = new PowerBiExporter(exporterParameters.Name, exporterParameters.WorkspaceId, exporterParameters.ClientId, exporterParameters.TenantId, exporterParameters.ClientSecret, logger);

				// The name is used unchanged, so "Exporter1" gives the cache
				// "__aldator_export_data_Exporter1".
				var updateObjects = new CacheBuilder<string, object>(Constants.FormatExportCacheName(exporterParameters.Name), gridConnection)
					.SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<object>)
					.Build();

				var writeBehindLogger = logger;

				updateObjects.SetStoreObjectHandler((string id, object jsonObj) =>
				{
					writeBehindLogger.LogDebug("Event recieved for key: {Key}", id);
                    // Through dynamic, the ExporterWorkItem constructor is chosen at run time by
                    // the object's actual type.
                    dynamic json = jsonObj;

                    ExporterWorkItem workItem = new(json);

                    powerBiExporter.Export(id, workItem);

                    writeBehindLogger.LogDebug("Event handled.");
                });
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "The AldaTor.AzureIoTConnector.IgWorker initialization failure.");
				throw;
			}
		}
	}
}
