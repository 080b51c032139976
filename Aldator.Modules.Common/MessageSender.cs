/*
 * Sends byte messages to a module or twin namespace by posting an event: its JSON info names the
 * target object, and its payload is a packed MessageList. Verbs are instead invoked on twins
 * directly. Each public method fills in a MessageModuleEventInfo and hands it to PostAsync, which
 * throws AldatorModuleException unless the grid answers Delivered. Namespaces are reached through
 * caches that are built on first use, by name or by app id. The caches are kept in two
 * dictionaries for the sender's lifetime.
 */
using Aldator.Client;
using Aldator.Modules.Abstractions;

namespace Aldator.Modules.Common;

/// <summary>
/// Sends messages to modules and twins as posted events: the event info names the target and
/// the messages travel as one <see cref="MessageList"/>. Verbs go to twins as single-object invokes.
/// </summary>
public class MessageSender
{
    /// <summary>
    /// This timeout applies whenever a caller passes none.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);

    private readonly GridConnection _conn;
    /// <summary>
    /// Each dictionary has its own lock, so a namespace requested once by name and once by app id
    /// gets two separate cache objects.
    /// </summary>
    private readonly Dictionary<string, Cache<string, byte[]>> _cachesByName = new();
    private readonly Dictionary<uint, Cache<string, byte[]>> _cachesByAppId = new();

    public MessageSender(GridConnection conn)
    {
        _conn = conn ?? throw new ArgumentNullException(nameof(conn));
    }

    public Task SendToMessageModuleAsync(string moduleName, string objectId, IList<byte[]> messages, TimeSpan? timeout = null)
    {
        var info = new MessageModuleEventInfo { TargetModuleName = moduleName, TargetId = objectId };
        return PostAsync(GetCache(moduleName), objectId, info, messages, timeout);
    }

    /// <summary>Sends messages that a connector brought in, marked as coming from the connector's namespace.</summary>
    public Task SendMessagesFromConnectorAsync(string moduleName, string objectId, List<byte[]> messages, uint connectorAppId)
    {
        var info = new MessageModuleEventInfo { TargetModuleName = moduleName, TargetId = objectId, SenderAppId = connectorAppId };
        return PostAsync(GetCache(moduleName), objectId, info, messages, null);
    }

    /// <summary>Hands messages that a twin received to the message-recording connector's namespace.</summary>
    public Task SendToMsgRecordingIGAsync(uint recordingAppId, string modelName, string objectId, List<byte[]> messages, long timestampUnixMs)
    {
        // The cache is the recording connector's namespace, while TargetModuleName keeps the twin
        // model's name, so the info still names the model the messages were for.
        var info = new MessageModuleEventInfo { TargetModuleName = modelName, TargetId = objectId, Timestamp = timestampUnixMs };
        return PostAsync(GetCache(recordingAppId), objectId, info, messages, null);
    }

    /// <summary>Sends messages to a twin, or, packed as <see cref="MessageType.Connect"/>, back to the namespace of its data source.</summary>
    public Task SendToDigitalTwinModelAsync(uint targetAppId, string objectId, string? verb, IList<byte[]> messages,
        long simulationTimestamp, uint senderAppId, TimeSpan? timeout = null, MessageType messageType = MessageType.Message)
    {
        // TargetModuleName is taken from the name that the app id's cache reports, and an empty
        // verb becomes null.
        var info = new MessageModuleEventInfo
        {
            TargetModuleName = GetCache(targetAppId).Name, TargetId = objectId, Verb = NullIfEmpty(verb),
            Timestamp = simulationTimestamp, SenderAppId = senderAppId
        };
        return PostAsync(GetCache(targetAppId), objectId, info, messages, timeout, messageType);
    }

    public Task SendToDigitalTwinModelAsync(string modelName, string objectId, string? verb, List<byte[]> messages, long simulationTimestamp)
    {
        var info = new MessageModuleEventInfo
        {
            TargetModuleName = modelName, TargetId = objectId, Verb = NullIfEmpty(verb), Timestamp = simulationTimestamp
        };
        return PostAsync(GetCache(modelName), objectId, info, messages, null);
    }

    /// <summary>Invokes a verb ("create", "delete") on a twin; the operation id is the verb and the timestamp, tab-separated.</summary>
    public async Task SendDTVerbAsync(string modelName, string objectId, string verb, byte[]? payload, long simulationTimestamp, TimeSpan? timeout = null)
    {
        var request = new SmiRequestPayload { StringKey = objectId, Payload = payload };
        // The operation id carries the verb and the timestamp, for example "create\t5000".
        var response = await GetCache(modelName).SingleObjectInvokeAsync(objectId, $"{verb}\t{simulationTimestamp}",
            request.ToBytes(), timeout ?? DefaultTimeout).ConfigureAwait(false);
        // Two checks are needed. InvokeCompleted only says the invoke ran; the twin's own
        // SmiResponsePayload status must then also be Success.
        if (response.Result != ServerResult.InvokeCompleted)
        {
            throw new AldatorModuleException($"Sending the verb '{verb}' to '{objectId}' of model '{modelName}' failed: {response.Result} {ErrorText(response)}");
        }
        var answer = SmiResponsePayload.ParseSmiResponsePayload(response.ResultObject);
        if (answer.ResponseStatus != SmiResponseStatus.Success)
        {
            throw new AldatorModuleException($"The verb '{verb}' sent to '{objectId}' of model '{modelName}' answered {answer.ResponseStatus}.");
        }
    }

    private static async Task PostAsync(Cache<string, byte[]> cache, string objectId, MessageModuleEventInfo info,
        IEnumerable<byte[]> messages, TimeSpan? timeout, MessageType messageType = MessageType.Message)
    {
        // Pack takes a List, so the messages are copied into one. More than 32767 messages make
        // Pack throw before anything is posted.
        var response = await cache.PostEventAsync(objectId, info.ToJsonString(), MessageList.Pack(messages.ToList(), messageType),
            timeout ?? DefaultTimeout).ConfigureAwait(false);
        if (response.Result != ServerResult.Delivered)
        {
            throw new AldatorModuleException($"Posting messages to '{objectId}' in '{cache.Name}' failed: {response.Result} {ErrorText(response)}");
        }
    }

    /// <summary>
    /// Error bytes from the grid are decoded as UTF-8 and appended to exception messages; when
    /// there are none, the text is empty.
    /// </summary>
    private static string ErrorText(InvokeResponse response) =>
        response.ErrorData is { Length: > 0 } data ? System.Text.Encoding.UTF8.GetString(data) : string.Empty;

    /// <summary>
    /// Because of this, the JSON info carries a null verb rather than an empty string.
    /// </summary>
    private static string? NullIfEmpty(string? verb) => string.IsNullOrEmpty(verb) ? null : verb;

    private Cache<string, byte[]> GetCache(string name)
    {
        lock (_cachesByName)
        {
            // A cache is built on the first request for a name and reused afterwards; the lock
            // keeps two threads from building one for the same name.
            if (!_cachesByName.TryGetValue(name, out var cache))
            {
                cache = new CacheBuilder<string, byte[]>(name, _conn).SetClientCache("none", 0).Build();
                _cachesByName[name] = cache;
            }
            return cache;
        }
    }

    private Cache<string, byte[]> GetCache(uint appId)
    {
        lock (_cachesByAppId)
        {
            if (!_cachesByAppId.TryGetValue(appId, out var cache))
            {
                cache = new CacheBuilder<string, byte[]>(appId, _conn).SetClientCache("none", 0).Build();
                _cachesByAppId[appId] = cache;
            }
            return cache;
        }
    }
}
