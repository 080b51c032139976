namespace Aldator.Modules.Hosting
{
    using System.Threading.Tasks;
    using Aldator.Modules.Abstractions;

    /// <summary>
    /// This null persistence provider doesn't do anything and is used when no persistence is configured.
    /// </summary>
    /// <typeparam name="TSydavanObject">The sos type being persisted.</typeparam>
    internal class NullPersistenceProvider<TSydavanObject> : PersistenceProvider<TSydavanObject>
    {
        public NullPersistenceProvider(string moduleName) : base(moduleName)
        {
        }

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
            return Task.FromResult(default(TSydavanObject));
        }

        public override Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Static instance of the NullPersistenceProvider.
        /// </summary>
        public static NullPersistenceProvider<TSydavanObject> Instance { get; } = new(string.Empty);
    }
}
