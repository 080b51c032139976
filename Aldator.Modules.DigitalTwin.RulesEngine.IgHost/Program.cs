/*
 * The rules-engine worker: the grid starts it for a rule model's invocation grid (Aldator.Modules.DigitalTwin.RulesEngine.Client's deployment).
 * It connects to the grid named by AldatorConnString and runs the invocation-grid service, whose
 * startup registers the model with the module package.
 */
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Aldator.Modules.DigitalTwin.RulesEngine.IgHost;

internal class Program
{
    static void Main(string[] args)
    {
        var builder = Host.CreateApplicationBuilder(args);
        builder.Services.AddSerilog((services, loggerConfiguration) => loggerConfiguration
            .ReadFrom.Configuration(builder.Configuration)
            .ReadFrom.Services(services));

        var connectionString = builder.Configuration.GetValue<string>("AldatorConnString");
        if (string.IsNullOrWhiteSpace(connectionString))
            throw new ArgumentNullException("AldatorConnString", "The connection string for the AldaTor service is not set.");

        var gridConnection = GridConnection.Connect(connectionString);
        var metrics = new MetricsManager(gridConnection);

        builder.Services.AddHttpClient();
        builder.Services.AddSingleton(gridConnection);
        builder.Services.AddSingleton(metrics);
        builder.Services.AddSingleton<ModulePackage>();
        builder.Services.AddSingleton<IInvocationGridStartup, Startup>();
        builder.Services.AddHostedService<InvocationGridService>();

        try
        {
            builder.Build().Run();
        }
        catch
        {
            metrics.ReportIgFailure();
            throw;
        }
    }
}
