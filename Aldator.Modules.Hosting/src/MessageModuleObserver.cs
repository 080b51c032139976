/*
 * Handles posted events for one named module: it checks that each event targets this module and a
 * valid object id, then runs each message in the event through a message processor created in a
 * new DI scope, against the object held in the shared cache. The object is fetched or created
 * through the cache. If the backing store policy includes load-through, it is loaded from the
 * store first. In exclusive lock mode it stays locked for the whole batch. After the batch, the
 * combined result decides whether the cache entry is updated, left as it is, or removed. The
 * constructor reads the persistence settings once and, for write-behind, registers store and erase
 * handlers on the cache. CreateNewObjectAsync is the value factory that GetOrCreateObjectAsync
 * passes to the cache's read-or-add calls.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using ExpirationType = Aldator.Modules.Abstractions.ExpirationType;
using Aldator.Modules.Common;

namespace Aldator.Modules.Hosting;

internal class MessageModuleObserver<TSydavanObject, TMessageProcessor>
    where TMessageProcessor : MessageProcessor<TSydavanObject>
{
    private readonly Cache<string, TSydavanObject> _cache;

    private readonly MessageModuleOptions<TSydavanObject> _moduleOptions;

    private readonly PersistenceProviderConfig<TSydavanObject> _persistenceProviderConfig;

    private readonly Metrics _metrics;

    public string ModuleName { get; }

    public ModulePackage ModulePackage { get; }

    private ILogger Logger { get; }

    public MessageModuleObserver(string moduleName, ModulePackage modulePackage, Cache<string, TSydavanObject> cache, MessageModuleOptions<TSydavanObject> moduleOptions, Metrics metrics)
    {
        ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
        ModulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
        Logger = ModulePackage.LoggerFactory.CreateLogger($"MessageObserver[{moduleName}]");
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        _moduleOptions = moduleOptions ?? throw new ArgumentNullException(nameof(moduleOptions));
        // Persistence settings are resolved once per observer from the module name and package and
        // the serializer choices in the options. They are reused later by CreateNewObjectAsync
        // when it loads objects and builds the write-behind policy.
        _persistenceProviderConfig = PersistenceProviderConfig<TSydavanObject>.Retrieve(ModuleName, ModulePackage, Logger,
                _moduleOptions.Deserializer, _moduleOptions.Serializer, _moduleOptions.IsJsonSerializer);

        // Write-behind needs both the flag and an interval above zero. With a zero interval no
        // handlers are registered here, and CreateNewObjectAsync makes the same check before it
        // sets a write-behind policy, so the two conditions must stay the same.
        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            _persistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            ServiceEvents.SetStoreObjectHandler(_cache, _persistenceProviderConfig.PersistenceProvider.SaveAsync);
            ServiceEvents.SetEraseObjectHandler(_cache, _persistenceProviderConfig.PersistenceProvider.DeleteAsync);
        }
        _metrics = metrics;
    }

    /// <summary>
    /// Each check below that rejects the event logs a warning and returns without throwing, so the
    /// caller sees a rejected event as handled.
    /// </summary>
    public async Task HandlePostEventAsync(string? stringKey, EventPayload eventWithMessages)
    {
        // Parse the eventInfo which should be a MessagModuleEventInfo
        var eventInfo = MessageModuleEventInfo.FromJsonString(eventWithMessages.EventInfo);

        if (eventInfo == null)
        {
            Logger.LogWarning("MessageModuleEventInfo deserialized to null. Module: {ModuleName}", ModuleName);
            return;
        }

        if (eventInfo.TargetModuleName != ModuleName)
        {
            Logger.LogWarning(
                "MessageModuleEventInfo.TargetModuleName '{TargetModuleName}' does not match ModuleName '{ModuleName}'. Ignoring message.",
                eventInfo.TargetModuleName, ModuleName);
            return;
        }

        if (string.IsNullOrWhiteSpace(eventInfo.TargetId))
        {
            Logger.LogWarning(
                "MessageModuleEventInfo.TargetId is null or empty. Ignoring message for ModuleName: {ModuleName}", ModuleName);
            return;
        }

        // A null stringKey skips this check and the event's own TargetId is used. A non-null key
        // must equal TargetId exactly; for example, key "a1" with TargetId "A1" is ignored.
        if (stringKey != null && stringKey != eventInfo.TargetId)
        {
            Logger.LogWarning(
                "MessageModuleEventInfo.TargetId '{TargetId}' does not match ID of recipient object '{StringKey}'. Ignoring message.",
                eventInfo.TargetId, stringKey);
            return;
        }

        // Parse message into a message list
        MessageList messageList = MessageList.ParsePostEventPayload(eventWithMessages.Bytes);

        // For now we only support Messages and not Notifications.
        if (messageList.MessageType != MessageType.Message)
        {
            Logger.LogWarning(
                "PostEvent message type {MessageType} is not supported. Ignoring message for TargetId: {TargetId} in ModuleName: {ModuleName}",
                messageList.MessageType, eventInfo.TargetId, ModuleName);
            return;
        }
        // Each event gets its own async DI scope, and the finally block disposes it. Scoped
        // services injected into the processor therefore last only for this batch, including when
        // processing throws.
        var diScope = ModulePackage.ServiceProvider.CreateAsyncScope();

        try
        {
            // Create an instance of our message processor in the DI context.
            // Some message processors may have constructor dependencies which
            // otherwise need to be provided in the DI context.
            var msgProc = ActivatorUtilities.CreateInstance<TMessageProcessor>(diScope.ServiceProvider);

            // Get (or create) the state object
            CacheResponse<string, TSydavanObject> response = await GetOrCreateObjectAsync(eventInfo.TargetId, msgProc);

            // Only Added and Retrieved go on to process messages. Timeout ends handling silently,
            // and any other result is logged as an error. In both of those cases no lock release
            // is attempted here.
            switch (response.Result)
            {
                default:
                    Logger.LogError(
                        "Unexpected ServerResult '{ServerResult}' returned from GetOrCreateObjectAsync for objectId '{ObjectId}' in module '{ModuleName}'.",
                        response.Result, eventInfo.TargetId, ModuleName);
                    break;
                case ServerResult.Timeout:
                    break;
                case ServerResult.Added:
                case ServerResult.Retrieved:
                    TSydavanObject obj = response.Value;
                    // finalResult starts as Failure and can only change to Success or
                    // DeleteObjectAndAbortProcessing. A result the inner switch does not handle
                    // leaves it as it was, so a batch of Success followed by Failure still ends as
                    // Success, and an empty message list ends as Failure.
                    ProcessingResult finalResult = ProcessingResult.Failure;

                    for (var i = 0; i < messageList.Messages.Count; i++)
                    {
                        byte[] message = messageList.Messages[i];

                        // Create message processing context
                        var context = new MessageProcessingContextImpl<TSydavanObject>(ModuleName, eventInfo.TargetId, ModulePackage, this._cache);

                        // Invoke the user-provided message handler with the current in-memory object.
                        ProcessingResult result;

                        try
                        {
                            result = await msgProc.ProcessMessageAsync(context, obj, message);
                            // The processed-message metric records the message's byte length, and
                            // only after the processor returns without throwing.
                            _metrics.ReportMessageProcessed(message.Length);
                        }
                        catch (Exception e)
                        {
                            // On processing failure, release the lock, refresh the object from cache,
                            // and rethrow so the handler system is aware of the failure.

                            //clear the local cache version of the object instance so that a retry will load the persisted version
                            _cache.RemoveFromClientCache(eventInfo.TargetId);

                            Logger.LogError(e, "Error processing message for TargetId '{TargetId}' in module '{ModuleName}'.",
                                eventInfo.TargetId, ModuleName);

                            // Only exclusive mode holds a lock token that must be released. In
                            // None mode the exception propagates with no further cache change,
                            // apart from dropping the client-side copy above.
                            if (_moduleOptions.LockMode == LockMode.Exclusive)
                            {
                                await _cache.ReleaseExclusiveLockAsync(eventInfo.TargetId, response.LockToken);
                            }
                            // Rethrowing ends the batch: later messages are not processed, no
                            // cache update happens, and the finally block still disposes the
                            // scope.
                            throw;
                        }
                        switch (result)
                        {
                            case ProcessingResult.Success:
                                finalResult = ProcessingResult.Success;
                                break;

                            case ProcessingResult.DeleteObjectAndAbortProcessing:
                                // A delete on a message that is not the last replaces obj with a
                                // fresh CreateObject instance and counts as Success, so the later
                                // messages act on the new object and it is stored at the end. For
                                // example, with three messages a delete at index 0 recreates the
                                // object, while a delete at index 2 (Count - 1) leaves the delete
                                // result for the cache step below.
                                if (i == messageList.Messages.Count - 1)
                                    // if this is the last message message.
                                    finalResult = ProcessingResult.DeleteObjectAndAbortProcessing;
                                else
                                {
                                    // if there are more messages, re-create the object
                                    obj = msgProc.CreateObject(ModuleName, eventInfo.TargetId);
                                    finalResult = ProcessingResult.Success;
                                }
                                break;
                        }
                    }

                    // Clean up / update the cache.
                    if (_moduleOptions.LockMode == LockMode.Exclusive)
                    {
                        // In exclusive mode the lock taken in GetOrCreateObjectAsync is released
                        // in every handled case. Success writes obj and releases in one call,
                        // Failure only releases, and a delete removes the entry while it is still
                        // locked.
                        switch (finalResult)
                        {
                            case ProcessingResult.Success:
                                await _cache.UpdateAndReleaseExclusiveAsync(eventInfo.TargetId, obj, response.LockToken);
                                break;
                            case ProcessingResult.Failure:
                                await _cache.ReleaseExclusiveLockAsync(eventInfo.TargetId, response.LockToken);
                                break;
                            case ProcessingResult.DeleteObjectAndAbortProcessing:
                                // Delete the object from the cache.
                                await _cache.RemoveLockedAsync(eventInfo.TargetId, response.LockToken);
                                break;
                            default:
                                throw new NotSupportedException($"ProcessingResult '{finalResult}' is not supported in Exclusive lock mode.");
                        }
                    }
                    else if (_moduleOptions.LockMode == LockMode.None)
                    {
                        // Without locking, Failure leaves the cached entry untouched, Success
                        // writes obj back, and a delete removes the key.
                        switch (finalResult)
                        {
                            case ProcessingResult.Failure:
                                break;
                            case ProcessingResult.Success:
                                await _cache.UpdateAsync(eventInfo.TargetId, obj);
                                break;
                            case ProcessingResult.DeleteObjectAndAbortProcessing:
                                // Delete the object from the cache.
                                await _cache.RemoveAsync(eventInfo.TargetId);
                                break;
                            default:
                                throw new NotSupportedException($"ProcessingResult '{finalResult}' is not supported in non-locking mode.");
                        }
                    }
                    else
                    {
                        throw new NotSupportedException($"Lock mode '{_moduleOptions.LockMode}' is not supported.");
                    }

                    break;
            }
        }
        finally
        {
            await diScope.DisposeAsync();
        }
    }

    /// <summary>
    /// Picks the plain or exclusive read-or-add call by lock mode. CreateNewObjectAsync is passed
    /// as the value factory, bound to this event's processor instance.
    /// </summary>
    private async Task<CacheResponse<string, TSydavanObject>> GetOrCreateObjectAsync(string objectId, TMessageProcessor msgProc)
    {
        var response = _moduleOptions.LockMode switch
        {
            LockMode.None => await _cache.ReadOrAddAsync(key => CreateNewObjectAsync(key, msgProc), objectId),
            LockMode.Exclusive => await _cache.ReadExclusiveOrAddAsync(key => CreateNewObjectAsync(key, msgProc), objectId),
            _ => throw new NotSupportedException($"Lock mode '{_moduleOptions.LockMode}' is not supported.")
        };

        // Special Exclusive case:
        // If the object was just created,
        // we need to acquire the exclusive lock to do subsequent exclusive updates.
        if (response.Result == ServerResult.Added && _moduleOptions.LockMode == LockMode.Exclusive)
        {
            // An object that was just added is read again exclusively so that the response carries
            // a lock token for the later update or release. If that read is not Retrieved, its
            // response is returned, and the caller's result switch handles it.
            response = await _cache.ReadExclusiveAsync(objectId);
            if (response.Result != ServerResult.Retrieved)
            {
                Logger.LogError(
                    "Failed to retrieve the newly created object '{ObjectId}' after adding it to the cache.",
                    objectId);
                return response;
            }
        }

        return response;
    }

    /// <summary>
    /// Returns null when neither the backing store nor CreateObject gives an object, and leaves it
    /// to the cache call to handle that case.
    /// </summary>
    public async Task<ValueFactoryResult<TSydavanObject>> CreateNewObjectAsync(string objectId, TMessageProcessor msgProc)
    {
        TSydavanObject? newObj = default;
        // Check backing store if configured
        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.LoadThrough))
        {
            // With load-through, the backing store is checked first, and a stored object takes
            // precedence over a new one from CreateObject.
            TSydavanObject? loaded = await _persistenceProviderConfig.PersistenceProvider.LoadAsync(objectId);
            if (loaded != null)
            {
                Logger.LogDebug("Loaded object '{ObjectId}' from backing store for module '{ModuleName}'.",
                    objectId, ModuleName);
                newObj = loaded;
            }
            else
            {
                Logger.LogDebug(
                    "No object found in backing store for '{ObjectId}' in module '{ModuleName}'. Using the object created by CreateObject.",
                    objectId, ModuleName);
            }
        }

        // If no object found in backing store, create a new one using the message processor's CreateObject method
        if (newObj == null)
        {
            newObj = msgProc.CreateObject(ModuleName, objectId);
            if (newObj == null)
            {
                Logger.LogWarning(
                    "CreateObject returned null for objectId '{ObjectId}' in module '{ModuleName}'. No object will be created.",
                    objectId, ModuleName);
                return null;
            }
        }

        // Create the timeout policy.
        NewObjectPolicy np = msgProc.GetNewObjectPolicy(ModuleName, objectId, newObj);
        // The processor's NewObjectPolicy sets the expiration length and type. An ExpirationType
        // other than Sliding or Absolute throws out of the factory, and no object is created.
        CreatePolicyBuilder policyBuilder = _cache.GetPolicyBuilder();
        policyBuilder.Timeout = np.Expiration;

        // Set the expiration type
        switch (np.ExpirationType)
        {
            case ExpirationType.Sliding:
                policyBuilder.TimeoutType = TimeoutType.Sliding;
                break;
            case ExpirationType.Absolute:
                policyBuilder.TimeoutType = TimeoutType.Absolute;
                break;
            default:
                throw new NotSupportedException($"Unsupported expiration type {np.ExpirationType}");
        }

        // Set the backing store policy if needed
        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            _persistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            // Applied only under the same write-behind condition as in the constructor, so new
            // entries get write-behind only when the store and erase handlers were registered.
            policyBuilder.BackingStoreEventInterval = _persistenceProviderConfig.WriteBehindInterval;
            policyBuilder.BackingStoreMode = BackingStoreMode.WriteBehind;
        }

        return new ValueFactoryResult<TSydavanObject>(newObj, policyBuilder.Build());
    }
}
