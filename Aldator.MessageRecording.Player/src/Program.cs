/*
 * Builds and runs the generic host for the worker. It sets up Serilog from configuration, requires
 * a grid connection string, opens the connection and creates a metrics manager. It registers both
 * as singletons along with the hosted invocation-grid service and its startup class, then blocks
 * in Run until shutdown.
 */
using Microsoft.Extensions.Configuration;
using Aldator.Client;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using Serilog;
using Serilog.Extensions.Hosting;

namespace Aldator.MessageRecording.Player
{
    internal class Program
    {
        static void Main(string[] args)
        {
            var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(args);

            builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
                .ReadFrom.Configuration(builder.Configuration)
                .ReadFrom.Services(services)
                .Enrich.FromLogContext());
                
            builder.Services.AddSingleton<IConfiguration>(builder.Configuration);
			// A missing, empty or whitespace-only value stops startup before any connection
			// attempt. The exception is thrown outside the try block below, so it is not logged as
			// fatal.
			var aldatorConnString = builder.Configuration.GetValue<string>("AldatorConnString");

			if (string.IsNullOrWhiteSpace(aldatorConnString))
				throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");

			var conn = GridConnection.Connect(aldatorConnString);
			var metricsManager = new MetricsManager(conn);

			//The AldaTor IG initialization
			// Startup demands a serialized MessagePlayerCommandParameter as the IG's startup parameter, as the
			// recording client gives it; a debug start gives one that names no recording.
			if (args.Length > 0 && args[0].ToLower() == "--debug")
			{
				var debugStartupParam = new MemoryStream();
				CamelCaseJsonSerialization.Serialize(new MessagePlayerCommandParameter { RecordingId = string.Empty, CommandId = MessagePlayerCommand.StartMessagePlayback }, debugStartupParam);
				DebugHelper.StartIG("__MessageRecordingPlayer_IG", debugStartupParam.ToArray(), 45846, "bootstrapGateways=localhost;ignoreKeyAppId=true");
			}
			
			// Exceptions from registering services, building or running the host are logged as
			// fatal, and the process exit code is set to signal failure.
			try
			{
				Log.Information("Starting IG worker.");

				// Add services to the container.
                builder.Services.AddHttpClient();
	            // The connection and metrics manager created above are registered as ready-made
	            // instances, so every consumer receives those same objects.
	            builder.Services.AddSingleton<GridConnection>(conn);
                builder.Services.AddSingleton<MetricsManager>(metricsManager);
                builder.Services.AddHostedService<InvocationGridService>()
                    .AddSingleton<IInvocationGridStartup, Startup>()
                    .AddSingleton<ModulePackage>();

                // To handle extended shutdown governed by the opt.ShutdownTimeout parameter
                builder.Services.Configure<HostOptions>(opts => opts.ShutdownTimeout = TimeSpan.FromSeconds(30));

                var host = builder.Build();
                host.Run();
			}
			catch (Exception ex)
			{
				Log.Fatal(ex, "IG worker process terminated unexpectedly");
				Environment.ExitCode = 1;
			}
		}
    }
}
