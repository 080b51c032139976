/*
 * Builds and runs the generic host for the message-recording player worker. Serilog is set up from
 * configuration and from injected services. A grid connection string must be present, and the
 * connection and a metrics manager built on it are created eagerly. Both are registered as
 * singletons alongside the hosted invocation-grid service and its startup class, and Run blocks
 * until the host shuts down.
 */
using Microsoft.Extensions.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using Serilog;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Aldator.MessageRecording.Player
{
    /// <summary>
    /// Provides AldaTor MessageRecording Player Service start up configuration.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var builder = Host.CreateApplicationBuilder(args);
            // With writeToProviders set to false, events go to Serilog sinks and not to other
            // registered logging providers.
            builder.Services.AddSerilog(
                (services, loggerConfiguration) =>
                    loggerConfiguration
                        .ReadFrom.Configuration(builder.Configuration)
                        .ReadFrom.Services(services)
                        .Enrich.FromLogContext()
                , preserveStaticLogger: false, writeToProviders: false);

            builder.Services.AddSingleton<IConfiguration>(builder.Configuration);

            // A missing, empty or whitespace-only value stops startup before any connection
            // attempt. The throw sits outside the try below, so it is not logged as fatal and the
            // handler there never sets the exit code.
            if (string.IsNullOrWhiteSpace(builder.Configuration.GetValue<string>("AldatorConnString")))
            {
                throw new ArgumentNullException("AldatorConnString", $"The connection string for the AldaTor service is not set.");
            }
            GridConnection gridConnection = GridConnection.Connect(builder.Configuration.GetValue<string>("AldatorConnString"));
            MetricsManager metricsManager = new MetricsManager(gridConnection);

            // Only the first argument is checked, ignoring case, so "--DEBUG" also starts the
            // local debug IG, which is given a null startup parameter.
            if ((args.Length > 0) && (args[0].ToLower() == "--debug"))
            {
                DebugHelper.StartIG("__MessageRecordingPlayer_IG", null, 45846,
                    "bootstrapGateways=localhost;ignoreKeyAppId=true");
            }

            try
            {
                Log.Information("Starting IG worker.");
                builder.Services.AddHttpClient();
                // The ready-made instances are registered, so every consumer gets the same
                // connection and metrics manager.
                builder.Services.AddSingleton(gridConnection);
                builder.Services.AddSingleton(metricsManager);
                builder.Services.AddHostedService<InvocationGridService>();
                builder.Services.AddSingleton<IInvocationGridStartup, Startup>();
                builder.Services.AddSingleton<ModulePackage>();
                // Hosted services get up to 30 seconds to stop after shutdown is requested.
                builder.Services.Configure<HostOptions>(opts => opts.ShutdownTimeout = TimeSpan.FromSeconds(30));

                var ig = builder.Build();
                ig.Run();
            }
            catch (Exception e)
            {
                Log.Fatal(e, "IG worker process terminated unexpectedly");
                Environment.ExitCode = 1;
            }
        }
    }
}
