/*
 * The Azure IoT connector's invocation-grid worker: the grid starts it for a connector's invocation
 * grid with the connector's settings as startup parameter. It connects to the grid named by
 * AldatorConnString and runs the invocation-grid service, whose startup starts the event listener.
 */
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    internal class Program
    {
        /// <summary>The product this connector feeds; "ActiveCaching" feeds objects, the others twins.</summary>
        internal static string ProductName = "Aldator";

        /// <summary>What the messages are addressed to, in log and alert texts.</summary>
        internal static string ModelOrModule => ProductName == "ActiveCaching" ? "module" : "model";

        static void Main(string[] args)
        {
            var builder = Host.CreateApplicationBuilder(args);
            builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
                .ReadFrom.Configuration(builder.Configuration)
                .ReadFrom.Services(services));

            var connectionString = builder.Configuration.GetValue<string>("AldatorConnString");
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");
            ProductName = builder.Configuration.GetValue("ProductName", ProductName);

            var gridConnection = GridConnection.Connect(connectionString);
            builder.Services.AddSingleton(gridConnection);
            builder.Services.AddSingleton<EventListenerConfiguration>();
            builder.Services.AddSingleton<IInvocationGridStartup, Startup>();
            builder.Services.AddHostedService<InvocationGridService>();
            builder.Build().Run();
        }
    }
}
