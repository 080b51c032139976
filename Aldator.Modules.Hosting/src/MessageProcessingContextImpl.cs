/*
 * Gives a message processor, for a single message, the module name, the target object id, the
 * module's grid connection and the shared cache. It sends outgoing messages and UI alerts through
 * the module package's message sender and alerter.
 */
using Aldator.Client;
using Aldator.Modules.Abstractions;

namespace Aldator.Modules.Hosting;

internal class MessageProcessingContextImpl<T> : MessageProcessingContext<T>
{
    private readonly ModulePackage _modulePackage;

    public override string ModuleName { get; }

    public override string ObjectId { get; }

    /// <summary>
    /// The connection is read from the package on each access and is not stored in the context.
    /// </summary>
    public override GridConnection GridConnection => _modulePackage.GridConnection;

    public override Cache<string, T> Cache { get; }

    internal MessageProcessingContextImpl(string moduleName, string objectId, ModulePackage modulePackage, Cache<string, T> cache)
    {
        _modulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
        ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
        ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        Cache = cache ?? throw new ArgumentNullException(nameof(cache));
    }

    public override Task SendMessageAsync(string moduleName, string objectId, byte[] message, TimeSpan? timeout = default)
    {
        // The single message is wrapped in a one-element collection, because the sender's call
        // takes a collection of messages.
        return _modulePackage.MessageSender.SendToMessageModuleAsync(moduleName, objectId, [message], timeout);
    }

    /// <inheritdoc />
    public override Task SendUIAlertAsync(UIAlertSeverity severity, string message)
    {
        return _modulePackage.UIAlerter.SendAsync(ModuleName, severity, message);
    }
}
