using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.InvocationGrid.Hosting;
using Aldator.MessageRecording.Client;
using Microsoft.Extensions.Logging;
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

    /// <summary>Writes recording "rec1": partition 3 holds messages to twin "p1" of model Pumps, by default five 400 ms apart.</summary>
    public void WriteRecording(params int[] millis)
    {
        var folder = Directory.CreateDirectory(Path.Combine(BaseFolder, "rec1")).FullName;
        var meta = new MessageRecordingHostMetadata { Id = "rec1", Name = "first", StartTime = Start, StopTime = Start.AddSeconds(2), Status = MessageRecordingStatus.Stopped };
        File.WriteAllText(Path.Combine(folder, "rec-metadata-rec1.json"), MessageRecordingHostMetadata.ToJson(meta));
        var entries = (millis.Length > 0 ? millis : [0, 400, 800, 1200, 1600]).Select((ms, i) => new MessageRecordingEntry
        {
            Id = "p1", Model = "Pumps", Message = "m" + i, Timestamp = Start.AddMilliseconds(ms), Partition = 3
        });
        File.WriteAllText(Path.Combine(folder, "msg-0003.json"), JsonConvert.SerializeObject(entries));
    }

    /// <summary>A dispenser over recording "rec1" that reads two messages a chunk.</summary>
    public MessageDispenser Dispenser(MessagePlayerCommand command) =>
        new(FileManagerReader.CreateInstance(Connection, "rec1", Path.Combine(BaseFolder, "rec1"), 2, NullLogger.Instance), Connection, command, NullLogger.Instance);

    /// <summary>Registers the SQLite provider "recdb" in the grid; with stored, its database holds recording "rec1", with no messages.</summary>
    public async Task<IMessagePersistenceProvider> StoreAsync(bool stored, bool createTables = true)
    {
        var definition = new SqlitePersistenceProviderDefinition { ConnectionString = $"Data Source={Path.Combine(BaseFolder, "recordings.db")}", CreateTableIfMissing = createTables };
        ProviderDirectory.GetCache(Connection).AddOrUpdate(Constants.PersistenceProviderDirectoryKey,
            [new ProviderDirectoryItem { Name = "recdb", Type = "SQLite" }]);
        ProviderDefinitions.GetCache(Connection, ProviderType.Persistence).AddOrUpdate("recdb", CamelCaseJsonSerialization.Serialize(definition));
        IMessagePersistenceProvider store = new MessageSqlitePersistenceProvider(definition, NullLogger.Instance, false);
        if (stored)
        {
            await store.CreateTablesIfMissingAsync();
            await store.SaveMessageRecordingMetadataAsync(new MessageRecordingMetadata { Id = "rec1", Name = "first", StartTime = Start, StopTime = Start.AddSeconds(2) });
        }
        return store;
    }

    public MessageRecordingStatus? Status(string recordingId) => ServiceManager.GetMsgRecControlObject(Connection, recordingId)?.Status;

    /// <summary>Builds the worker's services and runs its startup, with the startup parameter the player is deployed with.</summary>
    public void StartPlayer(Action<ModulePackage>? moreModules = null, byte[]? startupParam = null)
    {
        var services = new ServiceCollection().AddHttpClient().AddSingleton(Connection).AddSingleton(new MetricsManager(Connection))
            .AddSingleton(Configuration).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        Package = services.GetRequiredService<ModulePackage>();
        moreModules?.Invoke(Package);
        new Startup(Package, null!, Configuration, NullLogger<Startup>.Instance, NullLoggerFactory.Instance)
            .Configure(Connection, NullLogger.Instance, startupParam ?? Parameter(MessagePlayerCommand.StartMessagePlayback, "rec1"), IgName);
    }

    sealed class DeployedPlayer(PlayerGrid grid, Action<ModulePackage>? moreModules) : IInvocationGridStartup
    {
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) =>
            grid.StartPlayer(moreModules, startupParam);
    }

    /// <summary>
    /// Stands in for the grid's start of the worker process: once the recording client has deployed the player's
    /// invocation grid, its worker joins it in this process, with the startup parameter the client gave.
    /// </summary>
    public Task JoinWhenDeployedAsync(Action<ModulePackage>? moreModules = null) => Task.Run(async () =>
    {
        uint igId = IgName.ToInvocationGridId();
        while (true)
        {
            try { InvocationGridManager.RetrieveInvocationGridObject(Connection, igId); break; }
            catch (ObjectNotFoundException) { await Task.Delay(20); }
        }
        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString());
        await new InvocationGridService(Connection, new DeployedPlayer(this, moreModules), NullLogger<InvocationGridService>.Instance).StartAsync(default);
    });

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
        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", null);
        // The signals are process-wide, and each grid here stands for a worker process of its own: its modules stop listening.
        foreach (var signal in typeof(InvocationGridSignals).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
            signal.SetValue(null, null);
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
        IMessagePersistenceProvider store = await grid.StoreAsync(stored: false);
        var worker = grid.JoinWhenDeployedAsync();

        // The recording client starts the player with its first command and sends the command to it.
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.PersistMessages, "recdb", grid.Connection);
        await worker;

        async Task<List<MessageRecordingEntry>> EntriesAsync() =>
            (await store.GetMessageRecordingEntriesAsync("rec1", grid.Start.AddDays(-1), grid.Start.AddDays(1))).ToList();
        Assert.True(await PlayerGrid.EventuallyAsync(async () => (await EntriesAsync()).Count == 5));
        Assert.Equal(new[] { "m0", "m1", "m2", "m3", "m4" }, (await EntriesAsync()).OrderBy(e => e.Timestamp).Select(e => e.Message));

        // Listing publishes the persisted recordings' metadata to the grid for the web service.
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("", MessagePlayerCommand.GetAllPersistedMessageRecordings, "recdb", grid.Connection);
        var listed = new CacheBuilder<string, MessageRecordingMetadata>("__aldator_persisted_msg_recordings", grid.Connection)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingMetadata>).Build();
        Assert.Equal("first", (await listed.ReadAsync("rec1")).Value.Name);
        // A provider that is not in the grid's directory fails the listing.
        await Assert.ThrowsAnyAsync<Exception>(() =>
            ServiceManager.StartMessageRecordingPlayerAndProcessCommand("", MessagePlayerCommand.GetAllPersistedMessageRecordings, "nodb", grid.Connection));
        // It fails the persisting of each recording too.
        await ServiceManager.AddOrUpdateMsgRecControlObject(grid.Connection, new MessageRecordingStateControl { Id = "rec1", Status = MessageRecordingStatus.Stopped }, "rec1");
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.PersistMultipleRecordings, "nodb", grid.Connection);
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(grid.Status("rec1") == MessageRecordingStatus.Error)));
    }

    [Fact]
    public async Task AFailedSaveOfTheRecordingsMetadataStillLetsTheOtherHostsGoOn()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording();
        // The provider makes no tables, so the partition-0 host fails to save the recording's metadata.
        await grid.StoreAsync(stored: false, createTables: false);
        var worker = grid.JoinWhenDeployedAsync();
        await Assert.ThrowsAnyAsync<Exception>(() =>
            ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.PersistMessages, "recdb", grid.Connection));
        await worker;
        // The hosts of the other partitions wait until the recording's lock object reads completed.
        Assert.Equal("completed", ServiceManager.GetMsgRecControlObject(grid.Connection, "rec1-lock")?.StatusMessage);
    }

    [Fact]
    public async Task AFailedSaveOfAChunkFailsThePersisting()
    {
        using var grid = new PlayerGrid();
        grid.WriteRecording(0, 400);
        using var dispenser = grid.Dispenser(MessagePlayerCommand.PersistMessages);
        // The database lacks the recordings' tables, so the save of the one chunk fails.
        dispenser.MessagePersistenceProvider = await grid.StoreAsync(stored: false);
        Assert.ThrowsAny<Exception>(() => dispenser.ProcessMessages(null!, 3, "msg-0003.json", 0, DateTimeOffset.Now, null!));
    }

    [Fact]
    public async Task AStoredRecordingIsStagedWithOrWithoutAStateInTheGrid()
    {
        using var grid = new PlayerGrid();
        var store = await grid.StoreAsync(stored: true);
        await store.SaveMessageRecordingEntriesAsync("rec1", await store.GetMessageRecordingPrimaryKeyAsync("rec1"), "3",
            [new() { Id = "p1", Model = "Pumps", Message = "m0", Timestamp = grid.Start, Partition = 3 },
             new() { Id = "p1", Model = "Pumps", Message = "m1", Timestamp = grid.Start.AddSeconds(1), Partition = 3 }]);
        var worker = grid.JoinWhenDeployedAsync();

        // Nothing in this grid recorded rec1, so it has no state object yet. A file in the place of its folder fails the staging.
        var file = Path.Combine(grid.BaseFolder, "rec1");
        File.WriteAllText(file, "");
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.StageMessages, "recdb", grid.Connection);
        await worker;
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(grid.Status("rec1") == MessageRecordingStatus.Error)));

        // Without it, the recording is staged where playback reads it.
        File.Delete(file);
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.StageMessages, "recdb", grid.Connection);
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(grid.Status("rec1") == MessageRecordingStatus.Staged)));
        file = Path.Combine(grid.BaseFolder, "rec1", "msg-0003.json");
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(File.ReadAllText(file).EndsWith(']'))));
        Assert.Equal("first", FileManagerReader.GetRecordingFolders(grid.BaseFolder, NullLogger.Instance).Single().Name);
        Assert.Equal(new[] { "m0", "m1" }, JsonConvert.DeserializeObject<List<MessageRecordingEntry>>(File.ReadAllText(file))!.Select(e => e.Message));

        // rec2 is known to the grid but not in the database: it is staged as failed, and rec1 after it again as staged.
        await ServiceManager.AddOrUpdateMsgRecControlObject(grid.Connection, new MessageRecordingStateControl { Id = "rec2", Status = MessageRecordingStatus.Stopped }, "rec2");
        await ServiceManager.AddOrUpdateMsgRecControlObject(grid.Connection, new MessageRecordingStateControl { Id = "rec1", Status = MessageRecordingStatus.Stopped }, "rec1");
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec2,rec1", MessagePlayerCommand.StageMultipleRecordings, "recdb", grid.Connection);
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(grid.Status("rec1") == MessageRecordingStatus.Staged)));
        Assert.Equal(MessageRecordingStatus.Error, grid.Status("rec2"));

        // A provider that is not in the grid's directory fails the staging of each recording.
        await ServiceManager.StartMessageRecordingPlayerAndProcessCommand("rec1", MessagePlayerCommand.StageMultipleRecordings, "nodb", grid.Connection);
        Assert.True(await PlayerGrid.EventuallyAsync(() => Task.FromResult(grid.Status("rec1") == MessageRecordingStatus.Error)));
    }
}
