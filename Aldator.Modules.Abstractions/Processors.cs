using Aldator.Client;

namespace Aldator.Modules.Abstractions;

/// <summary>Handles the messages sent to the objects of one message module.</summary>
public abstract class MessageProcessor<TSydavanObject>
{
    public abstract Task<ProcessingResult> ProcessMessageAsync(MessageProcessingContext<TSydavanObject> context,
        TSydavanObject sydavanObject, byte[] message);

    /// <summary>Makes the object for an id that is neither in the grid nor in the store; null creates none.</summary>
    public abstract TSydavanObject CreateObject(string moduleName, string objectId);

    public virtual NewObjectPolicy GetNewObjectPolicy(string moduleName, string objectId, TSydavanObject newObject)
    {
        return new NewObjectPolicy();
    }
}

/// <summary>
/// Handles the calls of one API module: each operation is a method marked with
/// <see cref="SydavanApiMethodAttribute"/> taking an <see cref="ApiProcessingContext{T}"/>, the object and the call's bytes.
/// </summary>
public abstract class ApiProcessor<TSydavanObject>
{
    public abstract TSydavanObject CreateObject(string moduleName, string objectId);

    public virtual NewObjectPolicy GetNewObjectPolicy(string moduleName, string objectId, TSydavanObject newObject)
    {
        return new NewObjectPolicy();
    }
}

/// <summary>Runs once for every object of an API module; Evaluate is marked with <see cref="SydavanEvalMethodAttribute"/>.</summary>
public abstract class ForEachApiProcessor<TSydavanObject>
{
    public abstract ProcessingResult Evaluate(ApiProcessingContext<TSydavanObject> context, TSydavanObject sydavanObject, byte[] param);
}

/// <summary>What a message processor's code may use while it handles one object.</summary>
public abstract class MessageProcessingContext<TSydavanObject>
{
    public abstract string ModuleName { get; }

    public abstract string ObjectId { get; }

    public abstract GridConnection GridConnection { get; }

    public abstract Cache<string, TSydavanObject> Cache { get; }

    public abstract Task SendMessageAsync(string moduleName, string objectId, byte[] message, TimeSpan? timeout = default);

    public abstract Task SendUIAlertAsync(UIAlertSeverity severity, string message);
}

/// <summary>What an API processor's code may use while it handles one call.</summary>
public abstract class ApiProcessingContext<TSydavanObject>
{
    public abstract string ModuleName { get; }

    public abstract string ObjectId { get; }

    public abstract GridConnection GridConnection { get; }

    public abstract Cache<string, TSydavanObject> Cache { get; }

    public abstract Task SendUIAlertAsync(UIAlertSeverity severity, string message);
}
