/*
 * The message recording connector's worker program: a generic host that joins the invocation grid
 * the grid started it for (see Aldator.MessageRecording.Client's ServiceManager.StartMessageRecordingConnector) and runs Startup.
 */
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Aldator.MessageRecording.IgWorker
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // The builder loads configuration from its default sources and the command-line
            // arguments. Serilog takes its settings from that same configuration.
            var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(args);
            builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
                .ReadFrom.Configuration(builder.Configuration)
                .Enrich.FromLogContext());

            var aldatorConnString = builder.Configuration.GetValue<string>("AldatorConnString");
            // A missing or blank connection string stops startup before any grid connection is
            // attempted.
            if (string.IsNullOrWhiteSpace(aldatorConnString))
                throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");

            // The connection is made here, once, before the host is built, and shared as a
            // singleton. A connection failure throws out of Main.
            builder.Services.AddSingleton(GridConnection.Connect(aldatorConnString));
            // InvocationGridService runs as the hosted service and gets Startup through the
            // IInvocationGridStartup registration.
            builder.Services.AddHostedService<InvocationGridService>()
                .AddSingleton<IInvocationGridStartup, Startup>();
            // Run blocks until the host shuts down.
            builder.Build().Run();
        }
    }
}
