/*
 * Provides the processing context for a single object in an API module. It keeps the module name,
 * object id and cache it is given, and hands grid connection lookups and UI alerts to the wrapped
 * module package.
 */
using Aldator.Client;
using Aldator.Modules.Abstractions;

namespace Aldator.Modules.Hosting;

internal class ApiProcessContextImpl<TSydavanObject> : ApiProcessingContext<TSydavanObject>
{
    private readonly ModulePackage _modulePackage;

    public override string ModuleName { get; }

    public override string ObjectId { get; }

    /// <summary>
    /// Read from the package on every access rather than copied in the constructor, so it returns
    /// whatever the package holds at that moment.
    /// </summary>
    public override GridConnection GridConnection
    {
        get { return _modulePackage.GridConnection; }
    }

    public override Cache<string, TSydavanObject> Cache { get; }

    internal ApiProcessContextImpl(
        string moduleName,
        string objectId,
        ModulePackage modulePackage,
        Cache<string, TSydavanObject> cache)
    {
        if (modulePackage is null)
        {
            throw new ArgumentNullException(nameof(modulePackage));
        }

        _modulePackage = modulePackage;
        ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
        ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        Cache = cache ?? throw new ArgumentNullException(nameof(cache));
    }

    public override Task SendUIAlertAsync(UIAlertSeverity severity, string message)
    {
        // Each alert is tagged with this context's module name.
        return _modulePackage.UIAlerter.SendAsync(ModuleName, severity, message);
    }
}
