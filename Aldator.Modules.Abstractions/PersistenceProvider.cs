namespace Aldator.Modules.Abstractions;

/// <summary>
/// Base of the stores that keep a module's objects outside the grid (SQLite, SQL Server,
/// PostgreSQL, DynamoDB, Cosmos DB, Azure Digital Twins). One provider serves one module.
/// </summary>
public abstract class PersistenceProvider<TSydavanObject>
{
    protected PersistenceProvider(string moduleName)
    {
        ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
    }

    public string ModuleName { get; }

    public abstract Task InitializeAsync();

    public abstract Task<TSydavanObject> LoadAsync(string instanceId);

    public abstract Task SaveAsync(string instanceId, TSydavanObject sydavanObject);

    public abstract Task DeleteAsync(string instanceId);
}
