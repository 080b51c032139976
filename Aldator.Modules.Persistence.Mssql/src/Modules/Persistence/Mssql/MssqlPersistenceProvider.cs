/*
 * Stores serialized module instance objects in SQL Server as raw bytes, keyed by module name plus
 * instance id. InitializeAsync is meant to run first: it can create the instance and
 * schema-version tables, and it stops with an exception unless the stored schema version is 1.
 * Load, save and delete each open their own connection from the definition's connection string and
 * dispose it before logging. Objects pass through the caller-supplied serializer and deserializer
 * delegates by way of a memory stream. A failure in either delegate is logged and rethrown as
 * AldatorModuleException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;

namespace Aldator.Modules.Persistence.Mssql;

public class MssqlPersistenceProvider<TSydavanObject> : PersistenceProvider<TSydavanObject>
{
    private readonly MssqlPersistenceProviderDefinition _providerDef;
    private readonly Func<Stream, TSydavanObject> _deserializer;
    private readonly Action<TSydavanObject, Stream> _serializer;
    private readonly ILogger _logger;
// Auto declaration of initial version = 1
    private static readonly string _schemaSql = @"
IF OBJECT_ID(N'dbo.AldatorModuleInstances', N'U') IS NULL
BEGIN
    CREATE TABLE [AldatorModuleInstances] (
        [ModuleName] NVARCHAR(255) NOT NULL,
        [InstanceId] NVARCHAR(255) NOT NULL,
        [SydavanObject] VARBINARY(MAX),
        CONSTRAINT PK_AldatorModuleInstances PRIMARY KEY NONCLUSTERED ([ModuleName], [InstanceId])
    );
END;

IF OBJECT_ID(N'dbo.AldatorModuleSchemaInfo', N'U') IS NULL
BEGIN
    CREATE TABLE [AldatorModuleSchemaInfo] (
        [SchemaVersion] INT NOT NULL
    );
END;

-- If the count of rows in the SchemaInfo table is 0, insert the sole version row:
INSERT INTO [AldatorModuleSchemaInfo] ([SchemaVersion])
    SELECT 1 WHERE (SELECT COUNT(*) FROM [AldatorModuleSchemaInfo]) = 0;
";

    public MssqlPersistenceProvider(string moduleName, MssqlPersistenceProviderDefinition providerDef,
        Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, ILogger? logger) : base(moduleName)
    {
        // Any of the three required arguments being null throws ArgumentNullException here;
        // moduleName goes to the base constructor without a check in this class.
        _providerDef = providerDef ?? throw new ArgumentNullException(nameof(providerDef));
        _deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
        _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        // With no logger passed in, NullLogger.Instance is used, so the log calls below need no
        // null checks.
        _logger = logger ?? NullLogger.Instance;
    }
    public override async Task InitializeAsync()
    {
        await using var conn = new SqlConnection(_providerDef.ConnectionString);
        await conn.OpenAsync();
        if (_providerDef.CreateTableIfMissing)
        {
            // Create the table if it does not exist using a super simple table creation script
            await conn.ExecuteAsync(_schemaSql);
        }

        // QuerySingleAsync throws when the version table holds zero rows or more than one row, so
        // those cases also fail initialization. If CreateTableIfMissing is false and the table is
        // absent, the query itself fails.
        var schemaVersion = await conn.QuerySingleAsync<int>("SELECT SchemaVersion FROM AldatorModuleSchemaInfo;");
        if (schemaVersion != 1) throw new AldatorModuleException($"Unsupported MSSQL persistence schema version {schemaVersion}. Current supported version is 1.");

    }

    public override async Task DeleteAsync(string instanceId)
    {
        const string sql = "DELETE FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";
        int rowsAffected = 0;
        await using (var conn = new SqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            // ModuleName comes from the base class, and the anonymous object's property names must
            // match the @ parameters in the SQL.
            rowsAffected = await conn.ExecuteAsync(sql, new { ModuleName, InstanceId = instanceId });
        }

        // Deleting an id that has no row gives a count of 0 and is only logged, not treated as an
        // error.
        _logger.LogDebug("Deleted {RowsAffected} rows for {ModuleName}\\{InstanceId}", rowsAffected, ModuleName, instanceId);
    }

    public override async Task<TSydavanObject?> LoadAsync(string instanceId)
    {
        const string sql = "SELECT SydavanObject FROM AldatorModuleInstances WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;";

        byte[]? sydavanObjBytes = null;
        await using (var conn = new SqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            // A missing row and a row whose SydavanObject column is NULL both come back as null
            // here, so both take the not-found path below.
            sydavanObjBytes = await conn.QuerySingleOrDefaultAsync<byte[]>(sql, new { ModuleName, InstanceId = instanceId });
        }

        if (sydavanObjBytes == null)
        {
            _logger.LogDebug("No persisted object found for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
            return default;
        }

        using var memory = new MemoryStream(sydavanObjBytes);
        try
        {
            var value = _deserializer(memory);

            _logger.LogDebug("Loaded object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);

            return value;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to deserialize persisted object for {ModuleName}\\{InstanceId}", ModuleName, instanceId);
            // The deserializer's exception is kept as the inner exception, so the caller sees the
            // original cause.
            throw new AldatorModuleException("Failed to deserialize persisted object for " + ModuleName + "\\" + instanceId, ex);
        }
    }

    public override async Task SaveAsync(string instanceId, TSydavanObject? sydavanObject)
    {
        using var memoryStream = new MemoryStream();
        try
        {
            // The null-forgiving operator lets a null object reach the serializer unchanged, and
            // what happens then is up to that delegate.
            _serializer(sydavanObject!, memoryStream);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to serialize object for {ModuleName}\\{InstanceId} while persisting.", ModuleName, instanceId);
            throw new AldatorModuleException($"Failed to serialize object for {ModuleName}\\{instanceId} while persisting", e);
        }

        // ToArray copies every written byte whatever the stream position, so the serializer does
        // not need to rewind the stream.
        var sydavanObjBytes = memoryStream.ToArray();

        // Works as an upsert: UPDLOCK with SERIALIZABLE holds a key-range lock until commit, so
        // two concurrent saves of a new id cannot both see zero updated rows and both insert.
        // @@ROWCOUNT must be read straight after the UPDATE.
        const string sql = @"
BEGIN TRANSACTION;

UPDATE dbo.AldatorModuleInstances WITH (UPDLOCK, SERIALIZABLE) SET SydavanObject = @SydavanObject WHERE ModuleName = @ModuleName AND InstanceId = @InstanceId;

IF @@ROWCOUNT = 0
BEGIN
  INSERT dbo.AldatorModuleInstances(ModuleName, InstanceId, SydavanObject) VALUES(@ModuleName, @InstanceId, @SydavanObject);
END

COMMIT TRANSACTION;
";
        int rowsAffected;
        await using (var conn = new SqlConnection(_providerDef.ConnectionString))
        {
            await conn.OpenAsync();
            rowsAffected = await conn.ExecuteAsync(sql, new { ModuleName, InstanceId = instanceId, SydavanObject = sydavanObjBytes });
        }


        // A zero count is only logged as a warning, and the method returns normally in that case.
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
