/*
 * No-op persistence provider used when a module has no usable store. Initialization, saves and
 * deletes complete at once without doing anything, and loads return default(TSydavanObject), which is
 * null for reference types.
 */
using Aldator.Modules.Abstractions;
using System.Threading.Tasks;

namespace Aldator.Modules.Hosting;

internal class NullPersistenceProvider<TSydavanObject> : PersistenceProvider<TSydavanObject>
{
	public static NullPersistenceProvider<TSydavanObject> Instance { get; } = new(string.Empty);

	public NullPersistenceProvider(string moduleName) : base(moduleName) { }

	public override Task DeleteAsync(string instanceId)
	{
		return Task.CompletedTask;
	}

	public override Task InitializeAsync()
	{
		return Task.CompletedTask;
	}

	public override Task<TSydavanObject> LoadAsync(string instanceId)
	{
		return Task.FromResult<TSydavanObject>(default!);
	}

	public override Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
	{
		return Task.CompletedTask;
	}
}
