/*
 * A fluent builder collects the lock mode and serialization delegates and builds a
 * MessageModuleOptions whose properties have only private setters. Unless they are set, the lock
 * mode is the enum's default value, serialization uses DefaultModuleSerialization, and
 * IsJsonSerializer is true.
 */
namespace Aldator.Modules.Hosting;

public class MessageModuleOptionsBuilder<TSydavanObject>
{
    private LockMode LockMode { get; set; }
    private Func<Stream, TSydavanObject?> Deserializer { get; set; } = Common.DefaultModuleSerialization.Deserialize<TSydavanObject>;
    private Action<TSydavanObject?, Stream> Serializer { get; set; } = Common.DefaultModuleSerialization.Serialize<TSydavanObject>;

    private bool IsJsonSerializer { get; set; } = true;

    public MessageModuleOptionsBuilder<TSydavanObject> SetLockMode(LockMode lockMode)
    {
        LockMode = lockMode;
        return this;
    }

    /// <summary>
    /// The deserializer, serializer and JSON flag are set together, so a custom pair must also say
    /// whether it produces JSON. A null delegate throws here, before Build runs.
    /// </summary>
    public MessageModuleOptionsBuilder<TSydavanObject> SetSerialization(
        Func<Stream, TSydavanObject?> deserializer,
        Action<TSydavanObject?, Stream> serializer,
        bool isJsonSerializer)
    {
        Deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer), "Deserializer cannot be null.");
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer), "Serializer cannot be null.");
        IsJsonSerializer = isJsonSerializer;
        return this;
    }

    public MessageModuleOptions<TSydavanObject> Build()
    {
        return new MessageModuleOptions<TSydavanObject>(LockMode, Deserializer, Serializer, IsJsonSerializer);
    }
}

public class MessageModuleOptions<TSydavanObject>
{
    /// <summary>
    /// The constructor repeats the null checks, so an options object always holds both delegates,
    /// whichever caller creates it.
    /// </summary>
    internal MessageModuleOptions(LockMode lockMode, Func<Stream, TSydavanObject?> deserializer, Action<TSydavanObject?, Stream> serializer, bool isJsonSerializer)
    {
        LockMode = lockMode;
        Deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer), "Deserializer cannot be null.");
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer), "Serializer cannot be null.");
        IsJsonSerializer = isJsonSerializer;
    }

    public LockMode LockMode { get; private set; }
    public Func<Stream, TSydavanObject?> Deserializer { get; private set; }
    public Action<TSydavanObject?, Stream> Serializer { get; private set; }
    public bool IsJsonSerializer { get; private set; }
}
