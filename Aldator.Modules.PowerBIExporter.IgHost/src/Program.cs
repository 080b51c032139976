/*
 * Builds and runs the generic host for this grid module. It configures Serilog and connects to the
 * grid with the required connection string. It then registers the grid connection, the metrics
 * manager, the HTTP client factory and the grid hosting service, with Startup as the startup
 * implementation. Any failure while building or running the host is reported to metrics before
 * being rethrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Serilog;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Aldator.Modules.Common;

namespace Aldator.Modules.PowerBIExporter.IgHost;

/**
 * 
 * This program depends on the Serilog and the Microsoft.Extension.Logging.Abstractions packages
 * 
 */

class Program
{
    static void Main(string[] args)
    {
        var builder = Host.CreateApplicationBuilder(args);
        builder.Services.AddSerilog((services, lc) => lc
            .ReadFrom.Configuration(builder.Configuration)
            .ReadFrom.Services(services)
            .Enrich.FromLogContext());
        var aldaTorConnString = builder.Configuration.GetValue<string>("AldatorConnString");
        // A missing or blank connection string stops start-up here, before any grid connection is
        // attempted.
        if (string.IsNullOrWhiteSpace(aldaTorConnString))
        {
            throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");
        }

        // The sign-in and Power BI addresses are settings, defaulting to the services' own.
        Constants.AuthorityCommonUri = builder.Configuration.GetValue("PowerBIAuthorityUri", Constants.AuthorityCommonUri)!;
        Constants.PowerBIApiUri = builder.Configuration.GetValue("PowerBIApiUri", Constants.PowerBIApiUri)!;

        var gridConnection = GridConnection.Connect(aldaTorConnString);
        var metricsManager = new MetricsManager(gridConnection);

        //Check if the Debug Mode build variable "--debug" exists
        if (args.Length > 0 && args[0].ToLower() == "--debug")
        {
            DebugHelper.StartIG("Aldator.Modules.PowerBIExporter.IgHost", null, 13078, aldaTorConnString); //For Backing Store, in port 13078 for debug

        }

        builder.Services
            .AddSingleton(gridConnection)
            .AddHttpClient()
            .AddSingleton(metricsManager)
            .AddHostedService<InvocationGridService>()
            .AddSingleton<IInvocationGridStartup, Startup>();

        try
        {
            var host = builder.Build();
            host.Run();
        }
        catch  // https://rules.sonarsource.com/csharp/RSPEC-2139
        {
            metricsManager.ReportIgFailure();
            // The bare throw keeps the original stack trace after the failure is reported.
            throw;
        }
    }
}
