/*
 * Keeps a module's objects in PostgreSQL, one row per module and instance id, as the SQLite
 * and SQL Server providers do: the same two tables (instances and schema version), created on
 * start when the definition asks for it, and an upsert on save.
 */
using Dapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;

namespace Aldator.Modules.Persistence.Postgresql;

/// <summary>
/// Opens and disposes a fresh connection from ConnectionString for each operation, and keys rows by
/// the base class's ModuleName plus the instance id. Objects are stored only as the bytes the
/// serializer delegate writes.
/// </summary>
public class PostgreSQLPersistenceProvider<TSydavanObject> : PersistenceProvider<TSydavanObject>
{
    /// <summary>
    /// Safe to run on every start: the tables are created only if absent, and the insert adds the
    /// version row only while the table is empty, so repeated runs leave exactly one row holding 1.
    /// </summary>
    private static readonly string _schemaSql = @"
CREATE TABLE IF NOT EXISTS AldatorModuleInstances (
    ModuleName    TEXT NOT NULL,
    InstanceId    TEXT NOT NULL,
    SydavanObject BYTEA,
    PRIMARY KEY (ModuleName, InstanceId)
);
CREATE TABLE IF NOT EXISTS AldatorModuleSchemaInfo (
    SchemaVersion INTEGER NOT NULL
);
-- If the count of rows in the SchemaInfo table is 0, insert the sole version row:
INSERT INTO AldatorModuleSchemaInfo (SchemaVersion)
    SELECT 1 WHERE (SELECT COUNT(*) FROM AldatorModuleSchemaInfo) = 0;
";
    private readonly PostgreSQLPersistenceProviderDefinition _providerDef;
    /// <summary>
    /// Must be the inverse of the serializer: it reads from a stream positioned at the start of the
    /// stored bytes.
    /// </summary>
    private readonly Func<Stream, TSydavanObject> _deserializer;
    private readonly Action<TSydavanObject, Stream> _serializer;
    private readonly ILogger _logger;

    public PostgreSQLPersistenceProvider(string moduleName,
                                         PostgreSQLPersistenceProviderDefinition providerDef,
                                         Func<Stream, TSydavanObject> deserializer,
                                         Action<TSydavanObject, Stream> serializer,
                                         ILogger? logger)
    : base(moduleName)
    {
        _providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
        _deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
        _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        // Falling back to NullLogger lets every method log without null checks.
        _logger = logger ?? NullLogger.Instance;
    }

    public override async Task InitializeAsync()
    {
        await using var conn = new NpgsqlConnection(_providerDef.ConnectionString);
        await conn.OpenAsync();
        // With this flag off, the tables must already exist, or the SELECT below fails.
        if (_providerDef.CreateTableIfMissing)
        {
            await conn.ExecuteAsync(_schemaSql);
        }

        // Dapper's QuerySingleAsync throws unless exactly one row comes back, so an empty table or
        // a duplicated version row fails start-up here.
        var schemaVersion = await conn.QuerySingleAsync<int>("SELECT SchemaVersion FROM AldatorModuleSchemaInfo;");
        if (schemaVersion != 1)
        {
            throw new AldatorModuleException($"Unsupported PostgreSQL persistence schema version {schemaVersion}. Current supported version is 1.");
        }
    }

    public override async Task DeleteAsync(string instanceId)
    {
        const string sql = "DELETE FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";
        int rowsAffected;
        await using (var conn = new NpgsqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            // The anonymous object's property names bind to @ModuleName and @InstanceId. Deleting
            // a missing row affects 0 rows and is only logged.
            rowsAffected = await conn.ExecuteAsync(sql, new { ModuleName, InstanceId = instanceId });
        }
        _logger.LogDebug("Deleted {RowsAffected} rows for {ModuleName}\\{InstanceId}", rowsAffected, ModuleName, instanceId);
    }

    public override async Task<TSydavanObject> LoadAsync(string instanceId)
    {
        const string sql = "SELECT SydavanObject FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";
        byte[]? bytes;
        await using (var conn = new NpgsqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            // Returns null when no row matches or the stored column is NULL. More than one row is
            // ruled out by the primary key.
            bytes = await conn.QuerySingleOrDefaultAsync<byte[]>(sql, new { ModuleName, InstanceId = instanceId });
        }

        if (bytes == null)
        {
            _logger.LogDebug("No persisted object found for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
            // The caller receives default(TSydavanObject), which is null for reference types, when
            // nothing is stored.
            return default!;
        }

        using var memory = new MemoryStream(bytes);
        try
        {
            var value = _deserializer(memory);
            _logger.LogDebug("Loaded object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
            return value;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to deserialize persisted object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
            // The error names the module and instance, keeping the original exception as the inner
            // one.
            throw new AldatorModuleException("Failed to deserialize persisted object for " + ModuleName + "\\" + instanceId, ex);
        }
    }

    public override async Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
    {
        using var memoryStream = new MemoryStream();
        try
        {
            // The whole object is buffered in memory before any connection is opened.
            _serializer(sydavanObject, memoryStream);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to serialize object for {ModuleName}\\{InstanceId} while persisting.", ModuleName, instanceId);
            throw new AldatorModuleException($"Failed to serialize object for {ModuleName}\\{instanceId} while persisting", ex);
        }

        // A single upsert statement: an existing (ModuleName, InstanceId) row has only its blob
        // replaced, so no prior read is needed.
        const string sql = @"
INSERT INTO AldatorModuleInstances (ModuleName, InstanceId, SydavanObject)
VALUES (@ModuleName, @InstanceId, @SydavanObject)
  ON CONFLICT (ModuleName, InstanceId) DO UPDATE SET SydavanObject = EXCLUDED.SydavanObject;";
        int rowsAffected;
        await using (var conn = new NpgsqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            // ToArray copies the whole buffer whatever the stream's position after serializing.
            rowsAffected = await conn.ExecuteAsync(sql, new { ModuleName, InstanceId = instanceId, SydavanObject = memoryStream.ToArray() });
        }

        // PostgreSQL reports 1 for both the insert and the conflict update, so 0 is unexpected and
        // only logged as a warning.
        if (rowsAffected > 0)
        {
            _logger.LogDebug("Saved object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
        }
        else
        {
            _logger.LogWarning("No rows affected while persisting object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
        }
    }
}
