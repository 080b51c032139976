/*
 * Drives the provider, connection and module services against a grid fixture and checks what they
 * leave on the grid. The first test adds persistence providers and reads them back from the
 * provider directory and definition caches, the way a module host would. It then takes a messaging
 * connection through deploy, disable, enable and delete, watching the connector's invocation grid
 * and the state in its metadata. The second test uses Package to build module zips and checks how
 * a package is named, deployed, configured, rejected, restarted and removed.
 */
using System.Data;
using System.IO.Compression;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer.Connection;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.Providers;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class ConnectionServiceTests
{
    [Fact]
    public async Task Providers_go_to_the_grids_directory_and_connections_are_deployed_disabled_enabled_and_deleted()
    {
        // The fixture and the context are both disposed when the test ends.
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var providers = new ProviderService(ctx);
        var connections = new ConnectionService(ctx);
        string u = GridFixture.User;

        // SQLite and Slack count as persistence and alert provider types. Kafka is not a
        // persistence type and is added further down as a messaging connection.
        Assert.True(providers.IsPersistenceProviderByType("SQLite"));
        Assert.True(providers.IsAlertProviderByType("Slack"));
        Assert.False(providers.IsPersistenceProviderByType("Kafka"));
        await providers.AddProviderAsync(u, f.Key, new ConnectionDetails { ConnectionName = "store", Type = "SQLite",
            Parameters = { ["ConnectionString"] = "Data Source=x.db", ["CreateTableIfMissing"] = "true" } });

        // What a module host reads to build its persistence provider.
        var directory = (await ProviderDirectory.GetCache(f.Grid).ReadAsync(Constants.PersistenceProviderDirectoryKey)).Value;
        Assert.Equal("SQLite", Assert.Single(directory, p => p.Name == "store").Type);
        // Web defaults map the camelCase JSON onto the definition's properties.
        var definition = System.Text.Json.JsonSerializer.Deserialize<Aldator.Modules.Common.PersistenceProviderDefinitions.SqlitePersistenceProviderDefinition>(
            (await ProviderDefinitions.GetCache(f.Grid, ProviderType.Persistence).ReadAsync("store")).Value, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web))!;
        Assert.Equal("Data Source=x.db", definition.ConnectionString);
        Assert.True(definition.CreateTableIfMissing);

        // Each setting as its definition declares it, read as the module host reads a definition (no enum names); the type as spelled there.
        await providers.AddProviderAsync(u, f.Key, new ConnectionDetails { ConnectionName = "table", Type = "dynamo db",
            Parameters = { ["tableName"] = "2024", ["billingMode"] = "Provisioned" } });
        // The type was given as "dynamo db" but the directory holds the spelling "Dynamo DB".
        directory = (await ProviderDirectory.GetCache(f.Grid).ReadAsync(Constants.PersistenceProviderDirectoryKey)).Value;
        Assert.Equal("Dynamo DB", Assert.Single(directory, p => p.Name == "table").Type);
        var dynamo = System.Text.Json.JsonSerializer.Deserialize<Aldator.Modules.Common.PersistenceProviderDefinitions.DynamoDbPersistenceProviderDefinition>(
            (await ProviderDefinitions.GetCache(f.Grid, ProviderType.Persistence).ReadAsync("table")).Value, new System.Text.Json.JsonSerializerOptions { PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase })!;
        // "2024" stays a string table name rather than turning into a number.
        Assert.Equal(("2024", Aldator.Modules.Common.PersistenceProviderDefinitions.DynamoDbBillingMode.Provisioned), (dynamo.TableName, dynamo.BillingMode));
        await providers.DeleteProviderAsync(u, f.Key, providers.GetProviderByName(u, f.Key, "table")!);

        await connections.AddNewConnection(u, f.Key, new ConnectionDetails { ConnectionName = "feed", Type = "Kafka", Status = ConnectionStatus.Deployed,
            Parameters = { ["Bootstrap Servers"] = "127.0.0.1:9092" } });
        // A second connection with the same name throws DuplicateNameException, even though it
        // carries no parameters.
        await Assert.ThrowsAsync<DuplicateNameException>(() => connections.AddNewConnection(u, f.Key, new ConnectionDetails { ConnectionName = "feed", Type = "Kafka" }));
        var summary = connections.GetConnectionsSummary(u, f.Key)!;
        // The summary lists the providers as persistence connections, apart from the messaging
        // ones.
        Assert.Equal("store", Assert.Single(summary.PersistenceConnections).ConnectionName);
        Assert.Equal("feed", Assert.Single(summary.MessagingConnections).ConnectionName);

        // The connector's invocation grid is deployed with the connection's parameters, and its state follows enable and disable.
        string igName = Helper.CreateConnectorIGName("feed", ConnectionType.KafkaOnPrem.ToString());
        var ig = InvocationGridManager.RetrieveInvocationGridObject(f.Grid, igName.ToInvocationGridId());
        Assert.Equal("Aldator.Connectors.KafkaOnPrem", ig.CodeLocation);
        // Connector metadata is read with camelCase JSON and keyed by the invocation grid name.
        var states = new CacheBuilder<string, ConnectorMetadata>(ConnectorConstants.ConnectorMetadataNamespace, f.Grid)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<ConnectorMetadata>).Build();
        // DisableAllConnections returns the names it disabled; the connector state becomes Stopped
        // and the stored status becomes Disabled.
        Assert.Equal(new[] { "feed" }, await connections.DisableAllConnections(u, f.Key));
        Assert.Equal(ConnectorState.Stopped, (await states.ReadAsync(igName)).Value.ConnectorState);
        Assert.Equal(ConnectionStatus.Disabled, connections.GetConnection(u, f.Key, "feed").Status);
        await connections.EnableConnection(u, f.Key, "feed");
        Assert.Equal(ConnectorState.Enabled, (await states.ReadAsync(igName)).Value.ConnectorState);
        // Enabling again keeps the parameters the connection was created with.
        Assert.Equal("127.0.0.1:9092", connections.GetConnection(u, f.Key, "feed").Parameters["Bootstrap Servers"]);

        await connections.DeleteConnection(u, f.Key, "feed");
        // Deleting a connection removes its invocation grid as well as its record.
        Assert.Throws<ObjectNotFoundException>(() => InvocationGridManager.RetrieveInvocationGridObject(f.Grid, igName.ToInvocationGridId()));
        Assert.Throws<KeyNotFoundException>(() => connections.GetConnection(u, f.Key, "feed"));
        await providers.DeleteProviderAsync(u, f.Key, providers.GetProviderByName(u, f.Key, "store")!);
        // Once the last provider is deleted there are no connections left, so the summary is null
        // and the directory is empty.
        Assert.Null(connections.GetConnectionsSummary(u, f.Key));
        Assert.Empty((await ProviderDirectory.GetCache(f.Grid).ReadAsync(Constants.PersistenceProviderDirectoryKey)).Value);
    }

    /// <summary>
    /// Builds a module zip in memory that holds an appsettings.json with the given text and, unless
    /// withProgram is false, a Pumps.Worker runtime config.
    /// </summary>
    internal static ResourceFile Package(string settingsJson, bool withProgram = true)
    {
        using var zip = new MemoryStream();
        // leaveOpen is true, so the memory stream stays usable after the archive is disposed. The
        // archive must be disposed before ToArray, or the zip bytes are incomplete.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            using (var w = new StreamWriter(archive.CreateEntry("appsettings.json").Open())) w.Write(settingsJson);
            // The test expects Pumps.Worker.dll as the worker's argument, which matches this
            // entry's name.
            if (withProgram) using (var w = new StreamWriter(archive.CreateEntry("Pumps.Worker.runtimeconfig.json").Open())) w.Write("{}");
        }
        return new ResourceFile { Filename = "Pumps.zip", FileContents = zip.ToArray(), ResourceFileType = ResourceFileType.Module };
    }

    [Fact]
    public async Task A_module_package_names_its_modules_and_is_deployed_as_the_workers_zip()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var modules = new ModuleService(ctx, NullLogger<ModuleService>.Instance);
        string u = GridFixture.User;
        // The settings name two modules, Pump and Valve, under AldatorModules.
        var package = Package("{\"AldatorModules\":{\"Pump\":{},\"Valve\":{}}}");

        var added = await modules.AddNewModulePackage(u, f.Key, package, ModuleStatus.Added, "store", 3, 10);
        Assert.Equal(new[] { "Pump", "Valve" }, added.Select(m => m.Name));
        // The package is requested with status Added, yet every module reports Deployed
        // afterwards.
        Assert.All(modules.GetModuleDetails(u, f.Key), m => Assert.Equal(ModuleStatus.Deployed, m.Status));
        var ig = InvocationGridManager.RetrieveInvocationGridObject(f.Grid, Constants.CreateModuleIGName("Pumps").ToInvocationGridId());
        Assert.Equal(IgDeploymentType.ZipArchive, ig.IgDeploymentType);
        Assert.Equal("Pumps.Worker.dll", ig.Arguments);
        // The invocation grid keeps the package's zip bytes unchanged.
        Assert.Equal(package.FileContents, InvocationGridManager.RetrieveZipFile(ig, f.Grid));
        var config = (await ModuleConfigs.GetCache(f.Grid).ReadAsync("Valve")).Value;
        Assert.Equal(("store", BackingStorePolicy.LoadThrough | BackingStorePolicy.WriteBehind, 10), (config.PersistenceProviderName, config.BackingStorePolicy, config.WriteBehindIntervalSecs));

        // Adding the same package again throws DuplicateNameException.
        await Assert.ThrowsAsync<DuplicateNameException>(() => modules.AddNewModulePackage(u, f.Key, package, ModuleStatus.Stored, "", 0, 0));
        // Empty settings are rejected with a message saying the package names no modules.
        var error = await Assert.ThrowsAsync<ApplicationException>(() => modules.AddNewModulePackage(u, f.Key, Package("{}"), ModuleStatus.Stored, "", 0, 0));
        Assert.Contains("names no modules", error.Message);
        // A package without the runtime config entry is rejected even though it names a module.
        await Assert.ThrowsAsync<ApplicationException>(() => modules.AddNewModulePackage(u, f.Key, Package("{\"AldatorModules\":{\"X\":{}}}", withProgram: false), ModuleStatus.Stored, "", 0, 0));
        await Assert.ThrowsAsync<KeyNotFoundException>(() => modules.RestartModule(u, f.Key, "Nothing"));

        await modules.RestartModule(u, f.Key, "Pump");
        // Deleting all modules returns their names and removes the package's invocation grid.
        Assert.Equal(new[] { "Pump", "Valve" }, await modules.DeleteAllModules(u, f.Key, removeInstances: true));
        Assert.Empty(modules.GetModuleDetails(u, f.Key));
        Assert.Throws<ObjectNotFoundException>(() => InvocationGridManager.RetrieveInvocationGridObject(f.Grid, Constants.CreateModuleIGName("Pumps").ToInvocationGridId()));
    }
}
