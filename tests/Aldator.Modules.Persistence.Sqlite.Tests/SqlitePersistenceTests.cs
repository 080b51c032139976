/*
 * Runs the SQLite module-state and message-recording providers against a database file in the temp
 * folder. The file is named from a GUID, so each test instance gets its own file, and Dispose
 * removes it. The tests check per-module keys and overwrites, and the refusal of an unknown schema
 * version. They also check that initialization fails without table creation, and follow a
 * recording through metadata, entries, queries, backup and deletion.
 */
using System.Data.SQLite;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Persistence.Sqlite;
using Aldator.Sql.PersistenceProviders.Provider;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Persistence.Sqlite.Tests;

public class SqlitePersistenceTests : IDisposable
{
    public class Pump
    {
        public string Name { get; set; } = string.Empty;
        public double Pressure { get; set; }
    }

    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"aldator-{Guid.NewGuid():N}.db");

    /// <summary>
    /// Each read builds a new definition, so changing one, as the no-table-creation test does,
    /// affects no other provider.
    /// </summary>
    private SqlitePersistenceProviderDefinition Definition => new() { ConnectionString = $"Data Source={_dbPath}", CreateTableIfMissing = true };

    public void Dispose()
    {
        // Pooled connections can keep the database file open; clearing them first lets File.Delete
        // remove it.
        SQLiteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    private SqlitePersistenceProvider<Pump> NewProvider(string module) =>
        new(module, Definition, DefaultModuleSerialization.Deserialize<Pump>, DefaultModuleSerialization.Serialize, NullLogger.Instance);

    [Fact]
    public async Task ModuleState_IsCreatedSavedLoadedUpdatedAndDeleted()
    {
        var pumps = NewProvider("Pumps");
        var valves = NewProvider("Valves");
        await pumps.InitializeAsync();
        await valves.InitializeAsync();

        await pumps.SaveAsync("p1", new Pump { Name = "north", Pressure = 1.5 });
        // Same key, so the second save replaces the first and 2.5 is read back, while the "Valves"
        // record under "p1" stays separate.
        await pumps.SaveAsync("p1", new Pump { Name = "north", Pressure = 2.5 });
        await valves.SaveAsync("p1", new Pump { Name = "valve" });

        var loaded = await pumps.LoadAsync("p1");
        Assert.Equal(2.5, loaded.Pressure);
        Assert.Equal("valve", (await valves.LoadAsync("p1")).Name);

        await pumps.DeleteAsync("p1");
        Assert.Null(await pumps.LoadAsync("p1"));
        Assert.NotNull(await valves.LoadAsync("p1"));
    }

    [Fact]
    public async Task Initialize_RefusesAnUnknownSchemaVersion()
    {
        await NewProvider("Pumps").InitializeAsync();
        using (var conn = new SQLiteConnection(Definition.ConnectionString))
        {
            conn.Open();
            // Raising the stored schema version to 2 must make a later provider's InitializeAsync
            // on the same file throw AldatorModuleException.
            using var cmd = new SQLiteCommand("UPDATE AldatorModuleSchemaInfo SET SchemaVersion = 2;", conn);
            cmd.ExecuteNonQuery();
        }
        await Assert.ThrowsAsync<AldatorModuleException>(() => NewProvider("Pumps").InitializeAsync());
    }

    [Fact]
    public async Task Initialize_WithoutTableCreation_FailsOnAnEmptyDatabase()
    {
        var def = Definition;
        def.CreateTableIfMissing = false;
        // With table creation off, the fresh file has no tables. Initialization is expected to
        // fail with the driver's SQLiteException, not AldatorModuleException.
        var provider = new SqlitePersistenceProvider<Pump>("Pumps", def, DefaultModuleSerialization.Deserialize<Pump>, DefaultModuleSerialization.Serialize, NullLogger.Instance);
        await Assert.ThrowsAsync<SQLiteException>(() => provider.InitializeAsync());
    }

    [Fact]
    public async Task MessageRecordings_AreStoredQueriedBackedUpAndDeleted()
    {
        IMessagePersistenceProvider store = new MessageSqlitePersistenceProvider(Definition, NullLogger.Instance);
        Assert.True(store.IsActive);
        await store.CreateTablesIfMissingAsync();

        var start = new DateTimeOffset(2026, 3, 1, 8, 0, 0, TimeSpan.Zero);
        await store.SaveMessageRecordingMetadataAsync(new MessageRecordingMetadata { Id = "rec1", Name = "first", StartTime = start, MaxRecordingSize = 10 });
        // Checked right after the first save, because the second save below leaves
        // MaxRecordingSize unset.
        Assert.Equal(10, (await store.GetMessageRecordingMetadataAsync("rec1"))!.MaxRecordingSize);
        // Setting StopTime on this save is what the test expects to turn the status read back into
        // Stopped.
        await store.SaveMessageRecordingMetadataAsync(new MessageRecordingMetadata { Id = "rec1", Name = "renamed", StartTime = start, StopTime = start.AddMinutes(5) });
        Assert.True(await store.DoesMessageRecordingExist("rec1"));
        Assert.False(await store.DoesMessageRecordingExist("rec2"));

        int pk = await store.GetMessageRecordingPrimaryKeyAsync("rec1");
        Assert.True(pk > 0);
        // The string partition "3" comes back as the number 3, and both "t1" entries are stored.
        await store.SaveMessageRecordingEntriesAsync("rec1", pk, "3", new List<MessageRecordingEntry>
        {
            new() { Id = "t1", Model = "Pump", Message = "{\"p\":1}", Timestamp = start.AddSeconds(1) },
            new() { Id = "t2", Model = "Valve", Message = "{\"v\":2}", Timestamp = start.AddSeconds(2) },
            new() { Id = "t1", Model = "Pump", Message = "{\"p\":3}", Timestamp = start.AddSeconds(3) },
        });

        var all = (await store.GetMessageRecordingEntriesAsync("rec1", DateTimeOffset.MinValue, DateTimeOffset.MaxValue)).ToList();
        Assert.Equal(new[] { "{\"p\":1}", "{\"v\":2}", "{\"p\":3}" }, all.Select(e => e.Message));
        Assert.All(all, e => Assert.Equal(3, e.Partition));
        // Pump entries sit at +1 s and +3 s; the +2 s lower bound keeps only the +3 s one.
        var pumpsFromTwo = (await store.GetModelMessageRecordingEntriesAsync("rec1", "Pump", start.AddSeconds(2), DateTimeOffset.MaxValue)).ToList();
        Assert.Equal("{\"p\":3}", Assert.Single(pumpsFromTwo).Message);
        Assert.Equal(start.AddSeconds(3), pumpsFromTwo[0].Timestamp);

        var meta = await store.GetMessageRecordingMetadataAsync("rec1");
        Assert.NotNull(meta);
        Assert.Equal("renamed", meta!.Name);
        Assert.Equal(start.AddMinutes(5), meta.StopTime);
        Assert.Equal(MessageRecordingStatus.Stopped, meta.Status);

        // Marking for deletion keeps the recording under a backup id.
        await store.SaveMessageRecordingMetadataAsync(new MessageRecordingMetadata { Id = "rec1", Name = "renamed", StartTime = start, PersistenceProvider = "mark-for-deletion" });
        Assert.False(await store.DoesMessageRecordingExist("rec1"));
        var backup = await store.GetMessageRecordingMetadataAsync("rec1-b");
        Assert.Equal("renamed (operation backup)", backup!.Name);
        Assert.Equal(3, (await store.GetMessageRecordingEntriesAsync("rec1-b", DateTimeOffset.MinValue, DateTimeOffset.MaxValue)).Count());

        await store.SaveMessageRecordingMetadataAsync(new MessageRecordingMetadata { Id = "rec2", Name = "second", StartTime = start.AddDays(1) });
        // rec2 starts one day after rec1-b and is expected first in the list.
        Assert.Equal(new[] { "rec2", "rec1-b" }, (await store.GetAllMessageRecordingsMetadataAsync()).Select(m => m.Id));

        await store.DeleteMessageRecordingAsync("rec1-b");
        Assert.Null(await store.GetMessageRecordingMetadataAsync("rec1-b"));
        Assert.Empty(await store.GetMessageRecordingEntriesAsync("rec1-b", DateTimeOffset.MinValue, DateTimeOffset.MaxValue));
        // Removes every recording, rec2 included, so the list afterwards is empty.
        await store.DeleteAllMessageRecordingsAsync();
        Assert.Empty(await store.GetAllMessageRecordingsMetadataAsync());
    }
}
