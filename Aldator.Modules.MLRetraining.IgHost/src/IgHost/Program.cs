/*
 * Boots a generic host for the ML retraining worker in the invocation grid. It reads the grid
 * connection string from configuration and connects once, and that one connection is shared by the
 * metrics manager and by the services it is registered for. If building or running the host
 * throws, a failure is reported through the metrics manager before the exception propagates.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Serilog;

namespace Aldator.Modules.MLRetraining.IgHost
{
    internal class Program
    {
        static void Main(string[] args)
        {
            var builder = Host.CreateApplicationBuilder(args);

            // Serilog settings come from configuration and from registered services, and log
            // context properties are added to every event.
            builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
               .ReadFrom.Configuration(builder.Configuration)
               .ReadFrom.Services(services)
               .Enrich.FromLogContext());

            string connectionString = builder.Configuration.GetValue<string>("AldatorConnString")!;

            // A missing key and a blank value are treated alike, and either one stops startup
            // before any connection is attempted.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");
            }

            var gridConnection = GridConnection.Connect(connectionString);
            var metrics = new MetricsManager(gridConnection);

            if (args.Length > 0)
            {
                // Only the first argument is checked, and the comparison ignores case, so --DEBUG
                // also takes this path.
                if (args[0].ToLower() == "--debug")
                {
                    DebugHelper.StartIG("__ML_Retraining_IgWorker", null, 19503, connectionString);
                }
            }

            builder.Services.AddSingleton(gridConnection);
            builder.Services.AddHttpClient();
            builder.Services.AddSingleton(metrics);
            builder.Services.AddHostedService<InvocationGridService>();
            builder.Services.AddSingleton<IInvocationGridStartup, Startup>();

            try
            {
                IHost host = builder.Build();
                host.Run();
            }
            catch
            {
                metrics.ReportIgFailure();
                // Rethrowing after the report means the process still ends with the original
                // failure rather than exiting normally.
                throw;
            }
        }
    }
}
