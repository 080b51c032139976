/*
 * Stores and retrieves caller-serialized objects as blobs in a SQLite table keyed by module name
 * and instance id. The provider holds a connection definition plus serializer and deserializer
 * delegates. Each operation opens its own connection, runs one statement through Dapper, disposes
 * the connection and returns an already-completed task. InitializeAsync may create the tables and
 * seed schema version 1, and it rejects any other version; loading, saving and deleting rely on
 * those tables existing. Serializer and deserializer failures are logged and rethrown as
 * AldatorModuleException wrapping the cause.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Extensions.Logging;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;

namespace Aldator.Modules.Persistence.Sqlite;

public class SqlitePersistenceProvider<TSydavanObject> : PersistenceProvider<TSydavanObject>
{
    /// <summary>
    /// Both CREATE statements use IF NOT EXISTS, and the INSERT fires only when the version table
    /// has zero rows, so running the script again leaves the tables and the single version row as
    /// they were.
    /// </summary>
    private static readonly string _schemaSql = @"
CREATE TABLE IF NOT EXISTS ""AldatorModuleInstances"" (
	""ModuleName""	TEXT NOT NULL,
	""InstanceId""	TEXT NOT NULL,
	""SydavanObject""	BLOB,
	PRIMARY KEY(""ModuleName"",""InstanceId"")
);
CREATE TABLE IF NOT EXISTS ""AldatorModuleSchemaInfo"" (
    ""SchemaVersion""	INTEGER NOT NULL
);
--If the count of rows in the SchemaInfo table is 0, insert the sole version row:
INSERT INTO ""AldatorModuleSchemaInfo"" (""SchemaVersion"") 
    SELECT 1 WHERE (SELECT COUNT(*) FROM ""AldatorModuleSchemaInfo"") = 0;
";
    private readonly SqlitePersistenceProviderDefinition _providerDef;
    private readonly Func<Stream, TSydavanObject> _deserializer;
    private readonly Action<TSydavanObject, Stream> _serializer;
    private readonly ILogger _logger;

    public SqlitePersistenceProvider(string moduleName,
                                     SqlitePersistenceProviderDefinition providerDef,
                                     Func<Stream, TSydavanObject> deserializer,
                                     Action<TSydavanObject, Stream> serializer,
                                     ILogger logger)
    : base(moduleName)
    {
        this._providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
        this._deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
        this._serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        // A null logger falls back to the no-op logger, so later logging calls need no null
        // checks.
        this._logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
    }

    public override Task InitializeAsync()
    {
        using (var dbConnection = new SQLiteConnection(this._providerDef.ConnectionString))
        {
            dbConnection.Open();

            if (this._providerDef.CreateTableIfMissing)
                dbConnection.Execute(_schemaSql);

            // QuerySingle throws when the version table has zero rows or more than one, so an
            // empty or duplicated version table fails here instead of passing as version 1;
            // without CreateTableIfMissing, a missing table also fails at this query.
            var schemaVersion = dbConnection.QuerySingle<int>("SELECT SchemaVersion FROM AldatorModuleSchemaInfo;");
            if (schemaVersion != 1)
            {
                throw new AldatorModuleException($"Unsupported SQLite persistence schema version {schemaVersion}. Current supported version is 1.");
            }
            return Task.CompletedTask;
        }
    }

    public override Task DeleteAsync(string instanceId)
    {
        var sql = @"DELETE FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";
        var affected = 0;
        using (var dbConnection = new SQLiteConnection(this._providerDef.ConnectionString))
        {
            dbConnection.Open();
            // Deleting an instance that was never saved is not an error: affected is 0 and is only
            // logged.
            affected = dbConnection.Execute(sql, new { ModuleName = base.ModuleName, InstanceId = instanceId });
        }
        _logger.LogDebug("Deleted {RowsAffected} rows for {ModuleName}\\{InstanceId}", affected, base.ModuleName, instanceId);
        return Task.CompletedTask;
    }

    public override Task<TSydavanObject> LoadAsync(string instanceId)
    {
        var sql = @"SELECT SydavanObject FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";
        byte[] objectBytes = null;
        using (SQLiteConnection dbConnection = new SQLiteConnection(this._providerDef.ConnectionString))
        {
            dbConnection.Open();
            // The result is null both when no row matches and when the stored blob is NULL; the
            // primary key on ModuleName and InstanceId keeps the match to at most one row.
            objectBytes = dbConnection.QuerySingleOrDefault<byte[]>(sql, new { ModuleName = base.ModuleName, InstanceId = instanceId });
        }
        if (objectBytes == null)
        {
            _logger.LogDebug("No persisted object found for {ModuleName}\\{InstanceId}", base.ModuleName, instanceId);
            // For a value-type TSydavanObject this returns the type's zero value, which callers
            // cannot tell apart from a stored object with that value.
            return Task.FromResult<TSydavanObject>(default(TSydavanObject));
        }

        using (var stream = new MemoryStream(objectBytes))
        {
            try
            {
                var obj = this._deserializer(stream);
                _logger.LogDebug("Loaded object for {ModuleName}\\{InstanceId}", base.ModuleName, instanceId);
                return Task.FromResult(obj);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to deserialize persisted object for {ModuleName}\\{InstanceId}", base.ModuleName, instanceId);
                throw new AldatorModuleException("Failed to deserialize persisted object for " + base.ModuleName + "\\" + instanceId, ex);
            }
        }
    }

    public override Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            try
            {
                // The serializer writes into an in-memory buffer first, so a serialization failure
                // throws before any connection is opened and leaves the stored row untouched.
                this._serializer(sydavanObject, memoryStream);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to serialize object for {ModuleName}\\{InstanceId} while persisting.", base.ModuleName, instanceId);
                throw new AldatorModuleException($"Failed to serialize object for {base.ModuleName}\\{instanceId} while persisting", ex);
            }
            // ToArray copies the whole buffer regardless of where the serializer left the stream
            // position, so no rewind is needed.
            byte[] objectBytes = memoryStream.ToArray();
            // On a repeat save for the same module and instance, the primary key conflict turns
            // the insert into an update that replaces only the blob.
            string sql = @"
INSERT INTO AldatorModuleInstances (ModuleName, InstanceId, SydavanObject)
VALUES (@ModuleName, @InstanceId, @SydavanObject)
  ON CONFLICT(ModuleName, InstanceId) DO UPDATE SET SydavanObject = @SydavanObject;";
            int affected = 0;
            using (SQLiteConnection dbConnection = new SQLiteConnection(this._providerDef.ConnectionString))
            {
                dbConnection.Open();
                affected = dbConnection.Execute(sql, new { ModuleName = base.ModuleName, InstanceId = instanceId, SydavanObject = objectBytes });
            }
            if (affected > 0)
            {
                _logger.LogDebug("Saved object for {ModuleName}\\{InstanceId}", base.ModuleName, instanceId);
            }
            else
            {
                // Zero affected rows is logged as a warning but not thrown, so the caller still
                // sees a completed save.
                _logger.LogWarning("No rows affected while persisting object for {ModuleName}\\{InstanceId}", base.ModuleName, instanceId);
            }
            return Task.CompletedTask;
        }
    }
}
