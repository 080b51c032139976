/*
 * Drives the message recording service and the persisted-recording service against a grid server
 * in this process. The first test registers a connector worker as the invoke-once handler of the
 * recording's connector invocation grid; the worker logs each command and answers with success.
 * The recording is then followed through validation, start, duplicate rejection, rename, stop and
 * delete. The second test writes a finished recording into a temporary folder and registers a
 * SQLite persistence provider in the grid's provider directory. It then runs the player's startup
 * in this process, and persists, lists, deletes, re-persists and stages the recording through the
 * player, polling the SQLite store because these steps finish asynchronously.
 */
using System.Data;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.MethodInvocation;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Player;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Hosting;
using Aldator.Modules.WebService.ServiceLayer.Recording;
using Aldator.Sql.PersistenceProviders.Provider;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class MessageRecordingTests : IDisposable
{
    private readonly TestDeployment _d = new();
    private readonly MessageRecordingService _recordings;
    private readonly PersistedMessageRecordingService _persisted;
    /// <summary>
    /// Each test instance gets its own temporary folder. It serves both as the player's base
    /// recording folder and as the home of the SQLite file.
    /// </summary>
    private readonly string _baseFolder = Directory.CreateTempSubdirectory("msgrec").FullName;
    /// <summary>
    /// A fixed start time keeps every timestamp in the metadata, in the message files and in the
    /// store's query window predictable.
    /// </summary>
    private readonly DateTimeOffset _start = DateTimeOffset.FromUnixTimeSeconds(1_700_000_000);

    public MessageRecordingTests()
    {
        // Null loggers keep the service and its connector service from needing any logging setup.
        _recordings = new MessageRecordingService(_d.Context, new MessageRecordingConnectorService(NullLogger<MessageRecordingConnectorService>.Instance),
            NullLogger<MessageRecordingService>.Instance);
        _persisted = new PersistedMessageRecordingService(_d.Context);
    }

    public void Dispose()
    {
        _d.Dispose();
        // The player may still be writing into the folder it was given; a leftover temporary folder is no failure.
        try { Directory.Delete(_baseFolder, true); } catch (IOException) { }
    }

    /// <summary>Stands for the recording connector's worker: every host answers each state change as done.</summary>
    private sealed class ConnectorWorker : InvokeOnceHandler
    {
        /// <summary>
        /// Evaluate appends each received command in arrival order; the test checks the first entry
        /// after an add and the last one after a stop.
        /// </summary>
        public readonly List<MessageRecordingCommand> Commands = new();
        public ConnectorWorker(GridConnection conn) : base(conn, NullLogger.Instance) { }
        public override byte[] Evaluate(byte[] param)
        {
            // The parameter carries the command as a 4-byte Int32 in the machine's byte order.
            // ToInt32 reads the first four bytes and throws if fewer arrive.
            Commands.Add((MessageRecordingCommand)BitConverter.ToInt32(param));
            using var ms = new MemoryStream();
            // Answers with one host result marked successful, with an empty message, the loopback
            // address and the current time, serialized as camel-case JSON.
            CamelCaseJsonSerialization.Serialize(new List<InvokeOnceEvalHostResult> { new(true, "", "127.0.0.1", DateTimeOffset.UtcNow) }, ms);
            return ms.ToArray();
        }
        /// <summary>
        /// Only one host answers in this process, so merging just keeps the first result.
        /// </summary>
        public override byte[] Merge(byte[] result1, byte[] result2) => result1;
    }

    /// <summary>
    /// Builds recording metadata for the given id and a duration in seconds. The status is
    /// Recording, the size limit is 10, and StopTime and ExportTime are set to
    /// DateTimeOffset.MinValue. Tests change Name or Status on the returned object as they need.
    /// </summary>
    private MessageRecordingMetadata Recording(string id, int duration) => new()
    {
        Id = id, Name = "first", StartTime = _start, Duration = duration, TimeUnit = TimeIntervalUnit.Seconds,
        Status = MessageRecordingStatus.Recording, MaxRecordingSize = 10, StopTime = DateTimeOffset.MinValue, ExportTime = DateTimeOffset.MinValue
    };

    [Fact]
    public async Task RecordingsAreStartedListedUpdatedStoppedAndDeleted()
    {
        // A zero duration is rejected with ArgumentOutOfRangeException, and the empty listing that
        // follows shows that nothing was stored.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => _recordings.AddNewMessageRecording(TestDeployment.User, _d.Key, Recording("rec0", 0)));
        Assert.Empty(await _recordings.GetAllMessageRecordings(TestDeployment.User, _d.Key));

        var worker = new ConnectorWorker(_d.Grid);
        // The worker is registered before rec1 is added, so the LOAD_CONFIG command that the add
        // sends reaches it. The handler is keyed by the invocation grid id built from the
        // recording id and the connector kind.
        ServiceEvents.SetInvokeOnceHandler(Helper.CreateConnectorIGName("rec1", "MessageRecording").ToInvocationGridId(), ServiceManager.ConnectorStateChangedOperationId, worker);
        await _recordings.AddNewMessageRecording(TestDeployment.User, _d.Key, Recording("rec1", 60));
        // Adding sends exactly one command, LOAD_CONFIG.
        Assert.Equal(MessageRecordingCommand.LOAD_CONFIG, Assert.Single(worker.Commands));
        // The add also publishes rec1 as the grid's message recording connector object.
        Assert.Equal("rec1", ServiceManager.GetMessageRecordingConnectorObject(_d.Grid).Id);
        Assert.Equal(MessageRecordingStatus.Recording, (await _recordings.GetMessageRecordingOperationStatus(TestDeployment.User, _d.Key, "rec1")).Status);
        // An entity-only add with an existing id throws DuplicateNameException.
        await Assert.ThrowsAsync<DuplicateNameException>(() => _recordings.AddNewMessageRecordingEntityOnly(TestDeployment.User, _d.Key, Recording("rec1", 60)));

        var update = Recording("rec1", 60);
        update.Name = "renamed";
        // The update finds the recording by Id; here only Name differs from the stored copy.
        await _recordings.UpdateMessageRecording(TestDeployment.User, _d.Key, update);
        Assert.Equal("renamed", Assert.Single(await _recordings.GetAllMessageRecordings(TestDeployment.User, _d.Key)).Name);

        // Stopping must send STOP as the last command, set the status to Stopped with a stop time,
        // and remove the connector object from the grid.
        await _recordings.StopMessageRecording(TestDeployment.User, _d.Key, "rec1", string.Empty);
        Assert.Equal(MessageRecordingCommand.STOP, worker.Commands[^1]);
        var stopped = await _recordings.GetMessageRecording(TestDeployment.User, _d.Key, "rec1");
        Assert.Equal(MessageRecordingStatus.Stopped, stopped.Status);
        Assert.NotNull(stopped.StopTime);
        Assert.Null(ServiceManager.GetMessageRecordingConnectorObject(_d.Grid));

        // After delete, a read by id throws KeyNotFoundException.
        await _recordings.DeleteMessageRecording(TestDeployment.User, _d.Key, "rec1");
        await Assert.ThrowsAsync<KeyNotFoundException>(() => _recordings.GetMessageRecording(TestDeployment.User, _d.Key, "rec1"));
    }

    /// <summary>Recording "rec1" on disk, as the connector's worker leaves it: five messages to twin p1 of model Pumps.</summary>
    private void WriteRecordingFiles()
    {
        // The files go in a folder named after the recording id, under the base folder the player
        // is configured with.
        var folder = Directory.CreateDirectory(Path.Combine(_baseFolder, "rec1")).FullName;
        // The recording is stopped two seconds after _start, which brackets every entry written
        // below.
        var meta = new MessageRecordingHostMetadata { Id = "rec1", Name = "first", StartTime = _start, StopTime = _start.AddSeconds(2), Status = MessageRecordingStatus.Stopped };
        File.WriteAllText(Path.Combine(folder, "rec-metadata-rec1.json"), MessageRecordingHostMetadata.ToJson(meta));
        // Five entries for twin p1, 400 ms apart: at 0, 400, 800, 1200 and 1600 ms after _start,
        // all inside the two seconds. Each entry carries partition 3, the same number as in the
        // file name.
        var entries = Enumerable.Range(0, 5).Select(i => new MessageRecordingEntry { Id = "p1", Model = "Pumps", Message = "m" + i, Timestamp = _start.AddMilliseconds(400 * i), Partition = 3 });
        // The entries are written with Newtonsoft.Json, while the metadata uses its own ToJson.
        File.WriteAllText(Path.Combine(folder, "msg-0003.json"), JsonConvert.SerializeObject(entries));
    }

    /// <summary>Runs the message recording player's startup in this process, as the grid runs its worker.</summary>
    private void StartPlayer()
    {
        // This in-memory configuration is what the player's startup reads: the base folder, the
        // model name, a reading chunk of two messages (fewer than the five written), and a tracker
        // timeout of 60 seconds.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PathToBaseRecordingFolderLinux"] = _baseFolder, ["ModelName"] = "MessageRecordingPlayer",
            ["NumberOfMessagesInReadingChunk"] = "2", ["IGLiveTrackerObjectTimeoutSecs"] = "60",
        }).Build();
        // Registers the same kinds of services as the rules-engine worker setup, here over this
        // deployment's grid connection and the player configuration.
        var services = new ServiceCollection().AddHttpClient().AddSingleton(_d.Grid).AddSingleton(new MetricsManager(_d.Grid))
            .AddSingleton<IConfiguration>(configuration).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        // The startup parameter is a Probe command with an empty recording id, serialized as
        // camel-case JSON.
        using var ms = new MemoryStream();
        CamelCaseJsonSerialization.Serialize(new Aldator.MessageRecording.Client.Parameters.MessagePlayerCommandParameter { CommandId = MessagePlayerCommand.Probe, RecordingId = "" }, ms);
        // null! is passed as the second constructor argument. Configure receives the grid, the
        // serialized parameter and the player's invocation grid name.
        new Startup(services.GetRequiredService<ModulePackage>(), null!, configuration, NullLogger<Startup>.Instance, NullLoggerFactory.Instance)
            .Configure(_d.Grid, NullLogger.Instance, ms.ToArray(), "__MessageRecordingPlayer_IG");
    }

    [Fact]
    public async Task RecordingsArePersistedToSqliteListedAndDeletedThroughThePlayer()
    {
        WriteRecordingFiles();
        // The SQLite file lives in the temporary folder. CreateTableIfMissing lets the first write
        // create its tables.
        var definition = new SqlitePersistenceProviderDefinition { ConnectionString = $"Data Source={Path.Combine(_baseFolder, "recordings.db")}", CreateTableIfMissing = true };
        // The directory entry and the definition are both registered under the name recdb, before
        // the player starts and before any persist request names that provider.
        ProviderDirectory.GetCache(_d.Grid).AddOrUpdate(Constants.PersistenceProviderDirectoryKey, [new ProviderDirectoryItem { Name = "recdb", Type = "SQLite" }]);
        ProviderDefinitions.GetCache(_d.Grid, ProviderType.Persistence).AddOrUpdate("recdb", CamelCaseJsonSerialization.Serialize(definition));
        StartPlayer();
        var stopped = Recording("rec1", 2);
        stopped.Status = MessageRecordingStatus.Stopped;
        // An entity-only add puts the stopped recording in the database without sending any
        // command; no connector worker is registered in this test.
        await _recordings.AddNewMessageRecordingEntityOnly(TestDeployment.User, _d.Key, stopped);

        // Persisting runs in the player, so completion is detected by polling the store rather
        // than by this call returning.
        await _recordings.ProcessMessageRecordingAction(TestDeployment.User, _d.Key, "recdb", "rec1", MessageRecordingAction.Persist);
        IMessagePersistenceProvider store = new MessageSqlitePersistenceProvider(definition, NullLogger.Instance, false);
        // Polls up to 150 times, 100 ms apart (about 15 seconds), until the store holds five
        // entries for rec1 within one day on either side of _start.
        for (int i = 0; i < 150 && (await store.GetMessageRecordingEntriesAsync("rec1", _start.AddDays(-1), _start.AddDays(1))).Count() < 5; i++) await Task.Delay(100);
        // All five written messages must be stored, whatever chunk size was used to read them.
        Assert.Equal(5, (await store.GetMessageRecordingEntriesAsync("rec1", _start.AddDays(-1), _start.AddDays(1))).Count());
        // After persisting, the recording's database row names the provider it was persisted to.
        Assert.Equal("recdb", (await _recordings.GetMessageRecording(TestDeployment.User, _d.Key, "rec1")).PersistenceProvider);

        // The listing goes through the provider, and must show rec1 under the name taken from its
        // metadata.
        var listed = Assert.Single(await _persisted.GetAllMessageRecordingsFromPersistenceStorage(TestDeployment.User, _d.Key, _recordings, "recdb", true));
        Assert.Equal(("rec1", "first"), (listed.Id, listed.Name));
        Assert.Equal("first", (await _persisted.GetMessageRecordingFromPersistenceStorage(TestDeployment.User, _d.Key, _recordings, "recdb", "rec1"))!.Name);
        // Deleting from persistence storage empties the listing and removes the recording from the
        // store itself.
        await _persisted.DeleteMessageRecordingFromPersistenceStorage(TestDeployment.User, _d.Key, _recordings, "recdb", "rec1");
        Assert.Empty(await _persisted.GetAllMessageRecordingsFromPersistenceStorage(TestDeployment.User, _d.Key, _recordings, "recdb", true));
        Assert.False(await store.DoesMessageRecordingExist("rec1"));

        // Persisting all the deployment's recordings brings rec1 back; staging all of them back from the store is then accepted.
        await _recordings.PersistAllMessageRecordings(TestDeployment.User, _d.Key, "recdb");
        // The player keeps an operation backup ("rec1-b") until the persist is done.
        for (int i = 0; i < 150 && (!await store.DoesMessageRecordingExist("rec1") || await store.DoesMessageRecordingExist("rec1-b")); i++) await Task.Delay(100);
        // Exactly one recording is listed once the wait sees rec1 present and its backup gone. If
        // the wait timed out, this assert can fail.
        Assert.Single(await _persisted.GetAllMessageRecordingsFromPersistenceStorage(TestDeployment.User, _d.Key, _recordings, "recdb", true));
        // The test passes if staging every recording back from recdb completes without throwing.
        await _recordings.StageAllMessageRecordings(TestDeployment.User, _d.Key, "recdb", _persisted);
    }
}
