/*
 * Provides a grid server in this process on a free port and an in-memory SQLite database holding
 * one account, its organization and one deployment that points at that server. NewContext opens
 * every context over the same open connection, so all of them see the same database while the
 * fixture lives. RunRulesEngineWorkerWhenDeployedAsync is started before a model is added. It
 * waits for the model's invocation grid to appear and then registers the rules-engine module in
 * this process. Dispose closes the database, which discards it, and then stops the server.
 */
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime;
using Aldator.Modules.Hosting;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.WebService.GridServices.Tests;

/// <summary>A grid stand-in in this process, a SQLite database with one user, organization and deployment on that grid.</summary>
public sealed class GridFixture : IDisposable
{
    public const string User = "user@example.test";
    public readonly ExternalDeploymentKey Key = new("org1", "dep1");
    public readonly StateServer.Server Server;
    public readonly GridConnection Grid;
    private readonly SqliteConnection _db;

    public GridFixture()
    {
        // Port 0 lets the server choose any free port. ConnectionString reads the chosen port from
        // Server, so Grid can only connect after this line.
        Server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        Grid = GridConnection.Connect(ConnectionString);
        // An in-memory SQLite database exists only while a connection to it stays open. The
        // connection is therefore opened here and held in _db until Dispose.
        _db = new SqliteConnection("Data Source=:memory:");
        _db.Open();
        using var ctx = NewContext();
        // EnsureCreated builds the schema directly from the EF model without running migrations.
        ctx.Database.EnsureCreated();
        var account = new Account { AccountName = User };
        var org = new Organization { OrgName = "Org", ExternalId = Key.ExtOrgId };
        // The deployment's connection string targets this fixture's server, so services that
        // resolve the deployment reach the same grid as Grid.
        org.Deployments.Add(new Deployment { Name = "Default", ExternalId = Key.ExtDeploymentId, AldatorConnectionString = ConnectionString });
        // Adding the accepted join row also adds the linked account, organization and deployment
        // in one graph, which SaveChanges then writes.
        ctx.AccountOrganizations.Add(new AccountOrganization { Account = account, Organization = org, InvitationStatus = InvitationStatus.Accepted });
        ctx.SaveChanges();
    }

    public string ConnectionString => $"bootstrapGateways=127.0.0.1:{Server.Port}";

    public DataContext NewContext() => new(new DbContextOptionsBuilder<DataContext>().UseSqlite(_db).Options);

    /// <summary>Does what the rules-engine worker does when the grid starts it for a model's invocation grid, once Aldator.Modules.DigitalTwin.RulesEngine.Client has deployed it.</summary>
    public Task RunRulesEngineWorkerWhenDeployedAsync(string modelName) => Task.Run(async () =>
    {
        // The invocation grid id is derived from the model name, the same way the module
        // deployment names it.
        var igId = Constants.CreateModuleIGName(modelName).ToInvocationGridId();
        Aldator.Client.GridDeployment.InvocationGrid? ig = null;   // Aldator.Modules.DigitalTwin.RulesEngine.Client has deployed the IG: the grid would now start the worker
        // Polls up to 400 times, 50 ms apart (about 20 seconds). The loop ends as soon as
        // retrieval succeeds; each ObjectNotFoundException only causes a wait before the next try.
        for (int i = 0; i < 400 && ig == null; i++)
        {
            try { ig = InvocationGridManager.RetrieveInvocationGridObject(Grid, igId); }
            catch (ObjectNotFoundException) { await Task.Delay(50); }
        }
        // Builds the container the module package is resolved from: an HTTP client, this grid
        // connection, a metrics manager over it, an empty configuration and logging.
        var services = new ServiceCollection().AddHttpClient().AddSingleton(Grid).AddSingleton(new MetricsManager(Grid))
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build()).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        // The three static settings are assigned before the module is added, so they are already
        // in place when AddRuleBasedDigitalTwinModule runs for this model.
        RulesEngineEnvironmentStatics.HostEnvironment = RulesEngineHostEnvironment.AldatorClientInvocationGrid;
        RulesEngineEnvironmentStatics.ConnectionStringToCache = Grid.ConnectionString;
        RulesEngineEnvironmentStatics.ModelName = modelName;
        services.GetRequiredService<ModulePackage>()
            .AddRuleBasedDigitalTwinModule<RuleBasedDigitalTwinModel, RuleBasedTwinMessageProcessor>(modelName);
    });

    public void Dispose()
    {
        // The tests declare their contexts after the fixture with using, so those contexts are
        // disposed before this closes the shared connection.
        _db.Dispose();
        Server.Dispose();
    }
}
