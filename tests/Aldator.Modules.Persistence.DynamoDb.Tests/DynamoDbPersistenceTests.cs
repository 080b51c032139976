/*
 * Runs the DynamoDB persistence provider against a local endpoint that the class fixture starts
 * once per test class and publishes through AWS_ENDPOINT_URL. Each test builds providers with
 * NewProvider and must call InitializeAsync before any load, save or delete. The tests check
 * per-module keys in a shared table, a save after its table is deleted, and a load before
 * initialization.
 */
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Persistence.DynamoDb;
using AwsEc2.Tests;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Persistence.DynamoDb.Tests;

/// <summary>
/// Starts moto_server (linked from AwsEc2.Tests) and points the AWS SDK at it with its
/// AWS_ENDPOINT_URL setting, so no run reaches AWS.
/// </summary>
public sealed class MotoEndpoint : IDisposable
{
    private readonly MotoServer _moto = new();

    /// <summary>
    /// The variable is process-wide, so every AWS SDK client created after the fixture goes to the
    /// same local server, including the one the second test builds directly.
    /// </summary>
    public MotoEndpoint() => Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", _moto.Endpoint);

    public void Dispose() => _moto.Dispose();
}

public class DynamoDbPersistenceTests : IClassFixture<MotoEndpoint>
{
    public class Pump
    {
        public string Name { get; set; } = string.Empty;
        public double Pressure { get; set; }
    }

    private static DynamoDbPersistenceProvider<Pump> NewProvider(string module, string table) =>
        new(module,
            new DynamoDbPersistenceProviderDefinition { AccessKeyId = "test", SecretAccessKey = "test", AwsRegion = "us-east-1", TableName = table },
            CamelCaseJsonSerialization.Deserialize<Pump>, CamelCaseJsonSerialization.Serialize, NullLogger.Instance);

    [Fact]
    public async Task ModuleState_IsCreatedSavedLoadedUpdatedAndDeleted()
    {
        // Both modules share one table, and the test expects keys to be kept apart per module, so
        // "p1" holds a separate record for each.
        using var pumps = NewProvider("Pumps", "AldatorState");
        using var valves = NewProvider("Valves", "AldatorState");
        await pumps.InitializeAsync();
        await valves.InitializeAsync();

        Assert.Null(await pumps.LoadAsync("p1"));
        await pumps.SaveAsync("p1", new Pump { Name = "north", Pressure = 1.5 });
        await pumps.SaveAsync("p1", new Pump { Name = "north", Pressure = 2.5 });
        await valves.SaveAsync("p1", new Pump { Name = "valve" });

        Assert.Equal(2.5, (await pumps.LoadAsync("p1")).Pressure);
        Assert.Equal("valve", (await valves.LoadAsync("p1")).Name);

        await pumps.DeleteAsync("p1");
        Assert.Null(await pumps.LoadAsync("p1"));
        Assert.NotNull(await valves.LoadAsync("p1"));
    }

    [Fact]
    public async Task Save_ToATableThatIsGone_Throws()
    {
        // This test uses a table of its own, so deleting it leaves the shared table of the other
        // tests untouched.
        using var pumps = NewProvider("Pumps", "GoneState");
        await pumps.InitializeAsync();
        using var client = new Amazon.DynamoDBv2.AmazonDynamoDBClient("test", "test", Amazon.RegionEndpoint.USEast1);
        await client.DeleteTableAsync("GoneState");

        await Assert.ThrowsAnyAsync<Exception>(() => pumps.SaveAsync("p1", new Pump { Name = "north" }));
    }

    [Fact]
    public async Task Operations_BeforeInitialize_Throw()
    {
        using var pumps = NewProvider("Pumps", "AldatorState");
        // ThrowsAsync matches the exact type, so the provider has to throw a plain Exception here,
        // not a subclass.
        await Assert.ThrowsAsync<Exception>(() => pumps.LoadAsync("p1"));
    }
}
