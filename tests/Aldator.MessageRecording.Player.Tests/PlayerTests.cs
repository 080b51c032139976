using System.Text;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Hosting;
using Aldator.Sql.PersistenceProviders.Provider;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aldator.MessageRecording.Player.Tests;

/// <summary>A grid stand-in, a recording on disk and the player's own startup, as the grid runs it.</summary>
public sealed class PlayerGrid : IDisposable
{
    public const string IgName = "__MessageRecordingPlayer_IG";
    public StateServer.Server Server { get; } = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
    public GridConnection Connection { get; }
    public string BaseFolder { get; } = Directory.CreateTempSubdirectory("msgrec").FullName;
    public IConfiguration Configuration { get; }
    public DateTimeOffset Start { get; } = DateTimeOffset.FromUnixTimeMilliseconds(1_700_000_000_000);
    public ModulePackage? Package { get; private set; }

    public PlayerGrid()
    {
        Connection = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{Server.Port}");
        Configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PathToBaseRecordingFolderLinux"] = BaseFolder,
            ["ModelName"] = "MessageRecordingPlayer",
            ["NumberOfMessagesInReadingChunk"] = "2",
            ["IGLiveTrackerObjectTimeoutSecs"] = "60",
        }).Build();
    }

    /// <summary>Writes recording "rec1": partition 3 holds five messages to twin "p1" of model Pumps, 400 ms apart.</summary>
    public void WriteRecording()
    {
        var folder = Directory.CreateDirectory(Path.Combine(BaseFolder, "rec1")).FullName;
        var meta = new MessageRecordingHostMetadata { Id = "rec1", Name = "first", StartTime = Start, StopTime = Start.AddSeconds(2), Status = MessageRecordingStatus.Stopped };
        File.WriteAllText(Path.Combine(folder, "rec-metadata-rec1.json"), MessageRecordingHostMetadata.ToJson(meta));
        var entries = Enumerable.Range(0, 5).Select(i => new MessageRecordingEntry
        {
            Id = "p1", Model = "Pumps", Message = "m" + i, Timestamp = Start.AddMilliseconds(400 * i), Partition = 3
        });
        File.WriteAllText(Path.Combine(folder, "msg-0003.json"), JsonConvert.SerializeObject(entries));
    }

    /// <summary>Builds the worker's services and runs its startup, with the startup parameter the player is deployed with.</summary>
    public void StartPlayer(Action<ModulePackage>? moreModules = null)
    {
        var services = new ServiceCollection().AddHttpClient().AddSingleton(Connection).AddSingleton(new MetricsManager(Connection))
            .AddSingleton(Configuration).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        Package = services.GetRequiredService<ModulePackage>();
        moreModules?.Invoke(Package);
        new Startup(Package, null!, Configuration, NullLogger<Startup>.Instance, NullLoggerFactory.Instance)
            .Configure(Connection, NullLogger.Instance, Parameter(MessagePlayerCommand.Prepare, "rec1"), IgName);
    }

    public static byte[] Parameter(MessagePlayerCommand command, string recordingId, object? parameter = null)
    {
        using var ms = new MemoryStream();
        CamelCaseJsonSerialization.Serialize(new MessagePlayerCommandParameter { CommandId = command, RecordingId = recordingId, Parameter = parameter! }, ms);
        return ms.ToArray();
    }

    /// <summary>Sends a player command to every worker of the player's invocation grid.</summary>
    public void Command(MessagePlayerCommand command, string recordingId, object? parameter = null)
    {
        var response = Connection.InvokeOnce(IgName, "Message Player Command Handler", Parameter(command, recordingId, parameter), TimeSpan.FromSeconds(30));
        Assert.Equal(ServerResult.InvokeCompleted, response.Result);
        Assert.Contains("\"result\":true", Encoding.UTF8.GetString(response.ResultObject));
    }

    public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition, int seconds = 15)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < deadline)
        {
            if (await condition()) return true;
            await Task.Delay(100);
        }
        return await condition();
    }

    public void Dispose()
    {
        Server.Dispose();
        Directory.Delete(BaseFolder, true);
    }
}

public class PersistenceTests
{
    [Fact]
    public async Task ARecordingIsPersistedInChunksToSqliteAndListedFromIt()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording();
        string dbFile = Path.Combine(grid.BaseFolder, "recordings.db");
        var definition = new SqlitePersistenceProviderDefinition { ConnectionString = $"Data Source={dbFile}", CreateTableIfMissing = true };
        ProviderDirectory.GetCache(grid.Connection).AddOrUpdate(Constants.PersistenceProviderDirectoryKey,
            [new ProviderDirectoryItem { Name = "recdb", Type = "SQLite" }]);
        ProviderDefinitions.GetCache(grid.Connection, ProviderType.Persistence).AddOrUpdate("recdb", CamelCaseJsonSerialization.Serialize(definition));
        grid.StartPlayer();

        grid.Command(MessagePlayerCommand.PersistMessages, "rec1", "recdb");

        IMessagePersistenceProvider store = new MessageSqlitePersistenceProvider(definition, NullLogger.Instance, false);
        async Task<List<MessageRecordingEntry>> EntriesAsync() =>
            (await store.GetMessageRecordingEntriesAsync("rec1", grid.Start.AddDays(-1), grid.Start.AddDays(1))).ToList();
        Assert.True(await PlayerGrid.EventuallyAsync(async () => (await EntriesAsync()).Count == 5));
        Assert.Equal(new[] { "m0", "m1", "m2", "m3", "m4" }, (await EntriesAsync()).OrderBy(e => e.Timestamp).Select(e => e.Message));

        // Listing publishes the persisted recordings' metadata to the grid for the web service.
        var control = new CacheBuilder<Guid, byte[]>("__aldator_msg_rec_persisted_ctl", grid.Connection).Build();
        var response = await control.SingleObjectInvokeAsync(ConnectorConstants.PersistedMessagesSMIObjectKey, "persisted_msgs_smi_call",
            PlayerGrid.Parameter(MessagePlayerCommand.GetAllPersistedMessageRecordings, "", "recdb"));
        Assert.Equal(ServerResult.InvokeCompleted, response.Result);
        var listed = new CacheBuilder<string, MessageRecordingMetadata>("__aldator_persisted_msg_recordings", grid.Connection)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingMetadata>).Build();
        Assert.Equal("first", (await listed.ReadAsync("rec1")).Value.Name);
    }
}
