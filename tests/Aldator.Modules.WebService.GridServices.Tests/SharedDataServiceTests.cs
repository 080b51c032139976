/*
 * Tests the shared data service against a GridFixture deployment that has one module, Pump, added
 * to its database. Objects are created in Pump's namespace and in the deployment-wide __global
 * namespace. The test checks duplicate and unknown-namespace errors, that the bytes land in the
 * grid namespace the model's host reads, and update, read, metadata listing, single delete and
 * delete-all.
 */
using System.Data;
using System.Text;
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer.SharedData;
using Xunit;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class SharedDataServiceTests
{
    [Fact]
    public async Task Shared_objects_of_a_model_and_of_the_deployment_are_put_read_listed_and_deleted()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        // The Pump module row makes Pump a known namespace for the only deployment in the
        // fixture's database.
        ctx.Modules.Add(new Module { DeploymentId = ctx.Deployments.Single().DeploymentId, Name = "Pump", ModuleType = 1 });
        ctx.SaveChanges();
        var svc = new SharedDataService(ctx);
        string u = GridFixture.User, o = f.Key.ExtOrgId, d = f.Key.ExtDeploymentId;

        await svc.CreateSharedDataObjectAsync(u, o, d, "Pump", "limits", Encoding.UTF8.GetBytes("{\"max\":5}"));
        // __global is accepted without any module row, as the deployment-wide namespace.
        await svc.CreateSharedDataObjectAsync(u, o, d, "__global", "site", Encoding.UTF8.GetBytes("\"north\""));
        // Creating an object name that already exists in a namespace throws
        // DuplicateNameException.
        await Assert.ThrowsAsync<DuplicateNameException>(() => svc.CreateSharedDataObjectAsync(u, o, d, "Pump", "limits", new byte[1]));
        // A namespace with neither a module row nor the __global name throws KeyNotFoundException.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => svc.CreateSharedDataObjectAsync(u, o, d, "Nothing", "x", new byte[1]));

        // What the model's host reads: the model's shared-data namespace.
        var hostView = new CacheBuilder<string, byte[]>("__aldator_Pump_shared_data", f.Grid).Build();
        // The host-side read returns exactly the bytes the service stored.
        Assert.Equal("{\"max\":5}", Encoding.UTF8.GetString((await hostView.ReadAsync("limits")).Value));

        await svc.UpdateSharedDataObjectJSONAsync(u, o, d, "Pump", "limits", Encoding.UTF8.GetBytes("{\"max\":7}"));
        Assert.Equal("{\"max\":7}", Encoding.UTF8.GetString(await svc.GetSharedDataObjectAsync(u, o, d, "Pump", "limits")));
        // Updating a missing object throws ObjectNotFoundException, not KeyNotFoundException.
        await Assert.ThrowsAsync<ObjectNotFoundException>(() => svc.UpdateSharedDataObjectJSONAsync(u, o, d, "Pump", "none", new byte[1]));

        var metadata = await svc.GetAllSharedDataObjectMetadataAsync(u, o, d);
        // Metadata lists __global before Pump. Pump's one object has size 9, the byte length of
        // {"max":7} after the update.
        Assert.Equal(new[] { "__global", "Pump" }, metadata.Select(m => m.ModuleName));
        Assert.Equal("site", Assert.Single(metadata[0].Objects).ObjectName);
        Assert.Equal(9, Assert.Single(metadata[1].Objects).Size);

        await svc.DeleteSharedDataObjectAsync(u, o, d, "Pump", "limits");
        await Assert.ThrowsAsync<ObjectNotFoundException>(() => svc.GetSharedDataObjectAsync(u, o, d, "Pump", "limits"));
        await svc.DeleteAllSharedDataObjectsAsync(u, o, d);
        // Delete-all also clears the __global namespace, so its listing is empty.
        Assert.Empty(await svc.GetSharedDataObjectsForNamespaceAsync(u, o, d, "__global"));
    }
}
