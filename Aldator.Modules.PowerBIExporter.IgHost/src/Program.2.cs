/*
 * Builds and runs a generic host for an invocation-grid service. It requires a connection string
 * from configuration, opens one grid connection and shares it, with its metrics manager, as
 * container singletons. It then registers HTTP clients, the hosted grid service and Startup. Any
 * exception while building or running the host is reported as a failure before rethrowing.
 */
using System;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Serilog;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Aldator.Modules.PowerBIExporter.IgHost
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var builder = Host.CreateApplicationBuilder(args);
            builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
                .ReadFrom.Configuration(builder.Configuration)
                .ReadFrom.Services(services)
                .Enrich.FromLogContext());
            var ConnectionString = builder.Configuration.GetValue<string>("AldatorConnString");

            // Stops before any connection attempt when the value is missing, empty or only
            // whitespace.
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");
            }

            // Connected before the container is built, so the same instance is registered below
            // and reachable from the catch block.
            var gridConnection = GridConnection.Connect(ConnectionString);
            var metricsManager = new MetricsManager(gridConnection);

            // Only an exact first argument of --debug, in any letter case, takes this branch.
            if ((args.Length != 0) && (args[0].ToLower() == "--debug"))
            {
                DebugHelper.StartIG("Aldator.Modules.PowerBIExporter.IgHost", null, 13078, ConnectionString);
            }

            builder.Services.AddSingleton<GridConnection>(gridConnection);
            builder.Services.AddHttpClient();
            builder.Services.AddSingleton<MetricsManager>(metricsManager);
            builder.Services.AddHostedService<InvocationGridService>();
            builder.Services.AddSingleton<IInvocationGridStartup, Startup>();

            try
            {
                var app = builder.Build();
                app.Run();
            }
            catch
            {
                // Rethrowing afterwards keeps the original exception and stack trace.
                metricsManager.ReportIgFailure();
                throw;
            }
        }
    }
}
