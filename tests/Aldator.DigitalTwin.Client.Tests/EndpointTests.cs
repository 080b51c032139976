/*
 * Tests of DigitalTwinModelEndpoint against a ThermostatWorker grid. They cover creating,
 * messaging and deleting a twin, the error returned for a message to a missing twin, and reads and
 * writes of shared model data. Each test starts its own worker and disposes it on exit, and test
 * parallelization is turned off for the assembly so no two workers run at once.
 */
using System.Text;
using Aldator.Modules.Abstractions;
using Aldator.Modules.DigitalTwin.Abstractions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aldator.DigitalTwin.Client.Tests;

public class EndpointTests
{
    /// <summary>
    /// Builds a JSON message with one Temp property of type Number, whose value is carried as a
    /// string.
    /// </summary>
    private static byte[] Message(string temp) =>
        Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}");

    [Fact]
    public async Task TwinsAreCreatedMessagedAndDeleted()
    {
        using var worker = new ThermostatWorker();
        var endpoint = new DigitalTwinModelEndpoint(worker.Connection, "Thermostat");

        Assert.Equal(CreateResult.Created, await endpoint.CreateTwinAsync("t1", new { Temperature = 22.5, Alarm = false }));
        // A second create for t1 reports Updated, yet the stored Temperature stays 22.5 from the
        // first create.
        Assert.Equal(CreateResult.Updated, await endpoint.CreateTwinAsync("t1", new { Temperature = 0.0, Alarm = false }));
        Assert.Equal("22.5", worker.Twins["t1"].InstanceProperties["Temperature"].Value);

        await endpoint.SendAsync("t1", new[] { Message("25"), Message("31") });
        // Messages with 25 and then 31 set Alarm to True and raise exactly one alert, titled Too
        // hot.
        Assert.Equal("True", worker.Twins["t1"].InstanceProperties["Alarm"].Value);
        Assert.Equal("Too hot", Assert.Single(worker.Context.Alerts).Title);

        Assert.Equal(DeleteResult.Deleted, await endpoint.DeleteTwinAsync("t1"));
        Assert.Equal(DeleteResult.NotFound, await endpoint.DeleteTwinAsync("t1"));
    }

    [Fact]
    public async Task ErrorOfTheTwinsWorkerReachesTheSender()
    {
        using var worker = new ThermostatWorker();
        var endpoint = new DigitalTwinModelEndpoint(worker.Connection, "Thermostat");

        // No twin "t9" exists, so the worker's handler fails.
        var error = await Assert.ThrowsAsync<AldatorModuleException>(() => endpoint.SendAsync("t9", Message("20")));
        Assert.Contains("'t9'", error.Message);
    }

    [Fact]
    public async Task SharedModelDataIsReadBackAndMissingKeysAreReported()
    {
        using var worker = new ThermostatWorker();
        var endpoint = new DigitalTwinModelEndpoint(worker.Connection, "Thermostat");

        Assert.Equal(CacheOperationStatus.ObjectPut, (await endpoint.SharedModelData.PutAsync("limit", new byte[] { 30 })).Status);
        var read = await endpoint.SharedModelData.GetAsync("limit");
        Assert.Equal(new byte[] { 30 }, read.Value);

        var missing = await endpoint.SharedModelData.GetAsync("other");
        Assert.Equal(CacheOperationStatus.NotFound, missing.Status);
        // A NotFound result still comes back normally; only reading its Value throws.
        Assert.Throws<KeyNotFoundException>(() => missing.Value);
        // Shared global data is a separate store: the key put into the model data is not found
        // there.
        Assert.Equal(CacheOperationStatus.NotFound, (await endpoint.SharedGlobalData.GetAsync("limit")).Status);
    }
}
