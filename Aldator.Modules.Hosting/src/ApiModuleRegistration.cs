/*
 * Holds what ModulePackage.AddApiModule registered for one module. The name and typed cache are
 * public, while the metrics and the owning package are internal. The internal constructor limits
 * creation to this assembly and the test assemblies named in its InternalsVisibleTo attributes.
 */
using Aldator.Client;
using Aldator.Modules.Common;

namespace Aldator.Modules.Hosting;

/// <summary>What <see cref="ModulePackage.AddApiModule{TSydavanObject, TApiProcessor}"/> registered: the module's name, cache and metrics.</summary>
public class ApiModuleRegistration<TSydavanObject>
{
    internal ApiModuleRegistration(string moduleName, Cache<string, TSydavanObject> cache, Metrics metrics, ModulePackage modulePackage)
    {
        ModuleName = moduleName;
        Cache = cache;
        Metrics = metrics;
        ModulePackage = modulePackage;
    }

    public string ModuleName { get; }

    public Cache<string, TSydavanObject> Cache { get; }

    internal Metrics Metrics { get; }

    internal ModulePackage ModulePackage { get; }
}
