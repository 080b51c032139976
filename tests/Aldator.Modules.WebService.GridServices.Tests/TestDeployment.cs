/*
 * Builds, for one test, a grid server in this process and an in-memory SQLite database holding one
 * account linked to an active organization with a single deployment on that server. Unlike
 * GridFixture, it keeps one DataContext open and exposes it to the tests. PutPumps publishes the
 * Pump model's property types and writes pumps into the grid, and the query, widget and exporter
 * tests build on those pumps. Dispose releases the context, then the database connection, then the
 * server.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.GridServices.Tests;

/// <summary>A user with one deployment whose grid is the stand-in, and a SQLite database in memory.</summary>
public sealed class TestDeployment : IDisposable
{
    public const string User = "user@example.test";
    public readonly ExternalDeploymentKey Key = new("org1", "dep1");
    /// <summary>The grid stand-in, starting no worker programs: the workers a test needs run in its own process.</summary>
    public readonly StateServer.Server Server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
    /// <summary>
    /// The in-memory database lives only while this connection stays open; it is opened in the
    /// constructor and closed in Dispose.
    /// </summary>
    private readonly SqliteConnection _db = new("DataSource=:memory:");
    public readonly DataContext Context;
    public readonly GridConnection Grid;

    public TestDeployment()
    {
        _db.Open();
        Context = new DataContext(new DbContextOptionsBuilder<DataContext>().UseSqlite(_db).Options);
        // EnsureCreated builds the schema from the EF model without migrations.
        Context.Database.EnsureCreated();
        // The deployment's connection string and Grid both target this server's chosen port.
        string connectionString = $"bootstrapGateways=127.0.0.1:{Server.Port}";
        // The organization is marked Active, and the account's invitation is Accepted.
        var org = new Organization { OrgName = "Org", ExternalId = Key.ExtOrgId, ActivationStatus = ActivationStatus.Active };
        org.Deployments.Add(new DataLayer.EfClasses.Deployment { Name = "Dep", ExternalId = Key.ExtDeploymentId, AldatorConnectionString = connectionString });
        var account = new Account { AccountName = User };
        account.AccountOrganizations.Add(new AccountOrganization { Organization = org, InvitationStatus = InvitationStatus.Accepted });
        Context.Accounts.Add(account);
        Context.SaveChanges();
        Grid = GridConnection.Connect(connectionString);
    }

    /// <summary>
    /// Pump is the shape stored in the grid; Temperature is a double, although query results return
    /// decimal values.
    /// </summary>
    public class Pump
    {
        public string Site { get; set; } = "";
        public double Temperature { get; set; }
        public bool Running { get; set; }
    }

    /// <summary>Publishes the Pump module's properties and puts its objects into the grid, as a hosted module does.</summary>
    public void PutPumps(params (string Id, Pump Pump)[] pumps)
    {
        // Publishes the property type names for Pump on every call, replacing any earlier entry.
        SydavanObjectPropertyInfo.GetCache(Grid).AddOrUpdate("Pump",
            new Dictionary<string, string> { ["Site"] = "String", ["Temperature"] = "Double", ["Running"] = "Boolean" });
        // Pumps are stored in the namespace named Pump, using the module serialization.
        var cache = new CacheBuilder<string, Pump>("Pump", Grid)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Pump>).Build();
        // AddOrUpdate replaces a pump that reuses an existing id, so tests can call PutPumps more
        // than once.
        foreach (var (id, pump) in pumps) cache.AddOrUpdate(id, pump);
    }

    public void Dispose()
    {
        Context.Dispose();
        _db.Dispose();
        Server.Dispose();
    }
}
