/*
 * Routes named operations on cached objects to handler methods that are found by reflection on the
 * processor type. The constructor loads the persistence settings and, when write-behind is active,
 * attaches store and erase handlers to the cache. It then builds a table mapping each operation id
 * to its handler, locking mode and not-found behavior. Each HandleSmiEvalAsync call parses the
 * request, creates a processor in a fresh DI scope and gets or creates the object, possibly under
 * an exclusive lock. It runs the handler, then updates, releases or removes the cache entry
 * according to the returned ProcessingResult. New objects are built by CreateNewObjectAsync, which
 * loads from the backing store or asks the processor, then attaches expiration and write-behind
 * policy.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using ExpirationType = Aldator.Modules.Abstractions.ExpirationType;
using Aldator.Modules.Common;
using System.Buffers.Text;
using System.Reflection;
using System.Text;


namespace Aldator.Modules.Hosting;

/// <summary>
/// TApiProcessor must derive from ApiProcessor of the same object type, so its attributed methods
/// can be bound as handlers that take that object type.
/// </summary>
internal class ApiModuleObserver<TSydavanObject, TApiProcessor> where TApiProcessor : ApiProcessor<TSydavanObject>
{
    public string ModuleName { get; }
    public ModulePackage ModulePackage { get; }
    private ILogger Logger { get; }

    /// <summary>
    /// Passed to every ApiProcessContextImpl, so handlers and this observer work on the same cache
    /// instance and its lock tokens.
    /// </summary>
    private Cache<string, TSydavanObject> _cache;
    private readonly ApiModuleOptions<TSydavanObject> _moduleOptions;

    private record OperationHandlerRegistration(
        Func<TApiProcessor, ApiProcessingContext<TSydavanObject>, TSydavanObject, byte[]?, Task<InvokeResult>> Handler,
        ApiProcessorLockingMode LockingMode,
        ObjNotFoundBehavior ObjNotFoundBehavior);

    /// <summary>
    /// Lookups ignore case, so "Increment" and "increment" reach the same handler, and two methods
    /// whose names differ only in case are rejected as duplicates during registration.
    /// </summary>
    private readonly Dictionary<string, OperationHandlerRegistration> _opRegistrations = new(
        StringComparer.OrdinalIgnoreCase);

    private readonly PersistenceProviderConfig<TSydavanObject> _persistenceProviderConfig;

    private readonly Metrics _metrics;

    public ApiModuleObserver(
        string moduleName,
        ModulePackage modulePackage,
        Cache<string, TSydavanObject> cache,
        ApiModuleOptions<TSydavanObject> moduleOptions,
        Metrics metrics)
    {
        ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
        ModulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
        Logger = ModulePackage.LoggerFactory.CreateLogger($"MessageObserver[{moduleName}]");
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        _moduleOptions = moduleOptions ?? throw new ArgumentNullException(nameof(moduleOptions));

        // Retrieve decides the backing store policy, the write-behind interval and the persistence
        // provider that the rest of the class relies on.
        _persistenceProviderConfig = PersistenceProviderConfig<TSydavanObject>.Retrieve(
            ModuleName, ModulePackage, Logger, _moduleOptions.Deserializer, _moduleOptions.Serializer, _moduleOptions.IsJsonSerializer);

        // Both the WriteBehind flag and a positive interval are required, which is the same test
        // CreateNewObjectAsync uses before marking new entries as write-behind.
        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            _persistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            ServiceEvents.SetStoreObjectHandler(_cache,
                new Func<string, TSydavanObject, Task>(_persistenceProviderConfig.PersistenceProvider.SaveAsync));
            ServiceEvents.SetEraseObjectHandler(_cache,
                new Func<string, Task>(_persistenceProviderConfig.PersistenceProvider.DeleteAsync));
        }

        // Throws if the processor type has no valid handlers, so a misconfigured processor fails
        // at construction rather than on the first request.
        RegisterOperationHandlers();
        _metrics = metrics;
    }

    public async Task<byte[]> HandleSmiEvalAsync(
        string stringKey, SingleObjectInvokeArgs invokeArgs)
    {        
        // The handler is chosen by OperationId, while the object key and the handler argument both
        // come from the payload parsed out of invokeArgs.Bytes.
        var invokeOpName = invokeArgs.OperationId;
        if (string.IsNullOrWhiteSpace(invokeOpName))
        {
            throw new ArgumentException("Operation ID cannot be null or empty.", nameof(invokeArgs.OperationId));
        }

        var smiRequestPayload = SmiRequestPayload.ParseSmiRequestPayload(invokeArgs.Bytes);        

        // The scope is created before the try block and disposed in the finally block, so the
        // processor and its scoped services live for exactly one call, early returns included.
        var scope = ModulePackage.ServiceProvider.CreateAsyncScope();

        CacheResponse<string, TSydavanObject>? cacheResponse = default;
        TSydavanObject? sydavanObject = default;

        try
        {
            var apiProc = ActivatorUtilities.CreateInstance<TApiProcessor>(scope.ServiceProvider);

            // An unknown operation is reported to the caller through a status code instead of an
            // exception, and the scope is still disposed.
            if (!_opRegistrations.TryGetValue(invokeOpName, out var operationHandlerRegistration))
            {
                return new SmiResponsePayload
                {
                    Payload = null,
                    ResponseStatus = SmiResponseStatus.UnknownOperation
                }.ToBytes();
            }

            try
            {
                // For Exclusive operations the returned response carries the lock token, which
                // every exit path below must pass back to the cache.
                cacheResponse = await GetOrCreateObjectAsync(
                    smiRequestPayload.StringKey, apiProc, operationHandlerRegistration.LockingMode, operationHandlerRegistration.ObjNotFoundBehavior);
            }
            catch (AldatorException)
            {
                throw;  // Aldator exceptions should not be caught and will signal in a fatal termination of the gRPC stream.
            }
            catch (Exception ex)
            {
                // Any other lookup or creation failure becomes an AppLogicError response whose
                // payload is the exception text encoded as UTF-8.
                Logger.LogError(ex,
                    "Error retrieving or creating object '{ObjectId}' in module '{ModuleName}'.",
                    smiRequestPayload.StringKey, ModuleName);

                return new SmiResponsePayload
                {
                    Payload = Encoding.UTF8.GetBytes(ex.ToString()),
                    ResponseStatus = SmiResponseStatus.AppLogicError
                }.ToBytes();
            }

            // Only Retrieved and Added continue to the handler. NotFound is answered as
            // ObjectNotFound without creating anything, and any other result is treated as fatal.
            switch (cacheResponse.Result)
            {
                case ServerResult.Retrieved:
                case ServerResult.Added:
                    break;
                case ServerResult.NotFound:
                    Logger.LogDebug(
                        "{OperationId} for objectId '{ObjectId}' in module '{ModuleName}' returned NotFound. No object created.",
                        invokeOpName, smiRequestPayload.StringKey, ModuleName);

                    return new SmiResponsePayload
                    {
                        Payload = default,
                        ResponseStatus = SmiResponseStatus.ObjectNotFound
                    }.ToBytes();
                default: // Unexpected result
                    Logger.LogError(
                        "Unexpected ServerResult '{ServerResult}' returned from GetOrCreateObjectAsync for objectId '{ObjectId}' in module '{ModuleName}'.",
                        cacheResponse.Result, smiRequestPayload.StringKey, ModuleName);

                    throw new AldatorModuleException($"Unexpected ServerResult '{cacheResponse.Result}' returned from GetOrCreateObjectAsync for objectId '{smiRequestPayload.StringKey}' in module '{ModuleName}'.");
            }

            // The handler receives this exact instance, and the same instance is written back
            // later, so handlers must change it in place for the change to persist.
            sydavanObject = cacheResponse!.Value!;

            var context = new ApiProcessContextImpl<TSydavanObject>(this.ModuleName, smiRequestPayload.StringKey, this.ModulePackage, _cache);

            InvokeResult invokeResult;

            try
            {
                invokeResult = await operationHandlerRegistration.Handler(apiProc, context, sydavanObject, smiRequestPayload.Payload);
                // A null payload counts as size 0. Metrics are reported only when the handler
                // returns without throwing.
                var opPayloadSize = smiRequestPayload.Payload == null ? 0 : smiRequestPayload.Payload.Length;

                _metrics.ReportMessageProcessed(opPayloadSize);
            }
            catch (Exception ex)
            {
                // Drops the local copy of the object, which the handler may have altered before it
                // threw, so the next read does not see a half-applied change.
                _cache.RemoveFromClientCache(smiRequestPayload.StringKey);

                Logger.LogError(ex,
                    "Error processing operation '{OperationId}' for object '{ObjectId}' in module '{ModuleName}'.",
                    invokeOpName, smiRequestPayload.StringKey, ModuleName);

                // Without this release the key would stay locked after a failed handler. None mode
                // holds no lock, so it has nothing to release.
                if (operationHandlerRegistration.LockingMode == ApiProcessorLockingMode.Exclusive)
                {
                    await _cache.ReleaseExclusiveLockAsync(smiRequestPayload.StringKey, cacheResponse.LockToken);
                }

                return new SmiResponsePayload
                {
                    Payload = Encoding.UTF8.GetBytes(ex.ToString()),
                    ResponseStatus = SmiResponseStatus.AppLogicError
                }.ToBytes();
            }

            // In Exclusive mode, Success writes the object and releases the lock in one call,
            // NoChanges only releases, and Delete removes the entry while it is still locked. Any
            // other result releases the lock before throwing, so the lock is never left held.
            if (operationHandlerRegistration.LockingMode == ApiProcessorLockingMode.Exclusive)
            {
                switch (invokeResult.ProcessingResult)
                {
                    case ProcessingResult.Success:
                        await _cache.UpdateAndReleaseExclusiveAsync(smiRequestPayload.StringKey, sydavanObject, cacheResponse.LockToken);
                        break;
                    case ProcessingResult.NoChanges:
                        await _cache.ReleaseExclusiveLockAsync(smiRequestPayload.StringKey, cacheResponse.LockToken);
                        break;
                    case ProcessingResult.DeleteObjectAndAbortProcessing:
                        await _cache.RemoveLockedAsync(smiRequestPayload.StringKey, cacheResponse.LockToken);
                        break;
                    default:
                        await _cache.ReleaseExclusiveLockAsync(smiRequestPayload.StringKey, cacheResponse.LockToken);
                        throw new NotSupportedException($"ProcessingResult '{invokeResult.ProcessingResult}' is not supported in Exclusive lock mode.");
                }
            }
            else if (operationHandlerRegistration.LockingMode == ApiProcessorLockingMode.None)
            {
                // Without a lock, Success overwrites the entry and Delete removes it. NoChanges
                // leaves the cache untouched, and any other result propagates as an exception
                // rather than as an error response.
                switch (invokeResult.ProcessingResult)
                {
                    case ProcessingResult.Success:
                        await _cache.UpdateAsync(smiRequestPayload.StringKey, sydavanObject);
                        break;
                    case ProcessingResult.DeleteObjectAndAbortProcessing:
                        await _cache.RemoveAsync(smiRequestPayload.StringKey);
                        break;
                    case ProcessingResult.NoChanges:
                        break;
                    default:
                        throw new NotSupportedException($"ProcessingResult '{invokeResult.ProcessingResult}' is not supported in non-locking mode.");
                }

            }
            else 
                throw new NotSupportedException($"Lock mode '{operationHandlerRegistration.LockingMode}' is not supported.");       

            // The handler's ResultBytes are returned unchanged, and they may be null.
            return new SmiResponsePayload
            {
                Payload = invokeResult.ResultBytes,
                ResponseStatus = SmiResponseStatus.Success
            }.ToBytes();
        }
        finally
        {
            await scope.DisposeAsync();
        }
    }

    /// <summary>
    /// Picks one of four cache calls from the locking mode and the not-found behavior. For example,
    /// Exclusive with Create on a missing key calls ReadExclusiveOrAddAsync, gets Added, and then
    /// reads again to obtain a lock.
    /// </summary>
    private async Task<CacheResponse<string, TSydavanObject>> GetOrCreateObjectAsync(
        string objectId,
        TApiProcessor apiProc,
        ApiProcessorLockingMode lockingMode,
        ObjNotFoundBehavior objNotFoundBehavior)
    {
        CacheResponse<string, TSydavanObject> cacheResponse;

        switch (lockingMode)
        {
            case ApiProcessorLockingMode.None:
                // The factory lambda captures this request's processor, so CreateObject and
                // GetNewObjectPolicy run on the same instance that will later run the handler.
                cacheResponse = objNotFoundBehavior switch 
                {
                    ObjNotFoundBehavior.ReturnError => await _cache.ReadAsync(objectId),
                    ObjNotFoundBehavior.Create => await _cache.ReadOrAddAsync(
                        valueFactory: key => CreateNewObjectAsync(key, apiProc),
                        key: objectId),
                    _ => throw new NotSupportedException($"ObjNotFoundBehavior mode '{objNotFoundBehavior}' is not supported."),
                };
                break;
            case ApiProcessorLockingMode.Exclusive:
                cacheResponse = objNotFoundBehavior switch
                {
                    ObjNotFoundBehavior.ReturnError => await _cache.ReadExclusiveAsync(objectId),
                    ObjNotFoundBehavior.Create => await _cache.ReadExclusiveOrAddAsync(
                        valueFactory: key => CreateNewObjectAsync(key, apiProc),
                        key: objectId),
                    _ => throw new NotSupportedException($"ObjNotFoundBehavior mode '{objNotFoundBehavior}' is not supported."),
                };
                break;
            default:
                throw new NotSupportedException($"Lock mode '{lockingMode}' is not supported.");
        }

        // If the follow-up read does not return Retrieved, that response goes back to
        // HandleSmiEvalAsync as-is. There NotFound becomes ObjectNotFound and any other result
        // throws AldatorModuleException.
        if (cacheResponse.Result == ServerResult.Added && lockingMode == ApiProcessorLockingMode.Exclusive)
        {
            // We need to do a new read exclusive to get the lock token.
            cacheResponse = await _cache.ReadExclusiveAsync(objectId);
            if (cacheResponse.Result != ServerResult.Retrieved)
            {
                Logger.LogError("Failed to retrieve the newly created object '{ObjectId}' after adding it to the cache.", objectId);
                return cacheResponse;
            }
        }

        return cacheResponse;
    }

    /// <summary>
    /// Creates a new object in the cache/backing store if ReadOrAdd or ReadExclusiveOrAdd is used.
    /// </summary>
    /// <returns>
    /// Return null to indicate that the object should not be created in the cache/backing store.
    /// </returns>
    public async Task<ValueFactoryResult<TSydavanObject>?> CreateNewObjectAsync(string objectId, TApiProcessor apiProc)
    {
        // The backing store is tried first when LoadThrough is set, and the processor's
        // CreateObject is used only if no object was loaded.
        TSydavanObject? sydavanObject = default;

        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.LoadThrough))
        {
            // We are able to load.
            sydavanObject = await _persistenceProviderConfig.PersistenceProvider.LoadAsync(objectId);

            if (sydavanObject != null)
            {
                Logger.LogDebug("Loaded object '{ObjectId}' from backing store for module '{ModuleName}'.", objectId, ModuleName);
            }
            else
            {
                Logger.LogDebug("No object found in backing store for '{ObjectId}' in module '{ModuleName}'. Using the object created by CreateObject.", objectId, ModuleName);
            }
        }

        if (sydavanObject == null)
        {
            sydavanObject = apiProc.CreateObject(ModuleName, objectId);
            if (sydavanObject == null)
            {
                Logger.LogWarning("CreateObject returned null for objectId '{ObjectId}' in module '{ModuleName}'. No object will be created.", objectId, ModuleName);
                // A null factory result tells the cache not to add any entry for this key.
                return null;
            }
        }

        // The policy is computed from the final object, whether it was loaded or freshly created.
        var newObjectPolicy = apiProc.GetNewObjectPolicy(ModuleName, objectId, sydavanObject);

        // Use an explicit policy to include write-behind configuration.
        var createOptionsBuilder = _cache.GetPolicyBuilder();
        createOptionsBuilder.Timeout = newObjectPolicy.Expiration;  // Set Expiration as the Timeout of the object

        // Maps the module's ExpirationType onto the cache's TimeoutType, and any other value
        // throws from inside the value factory.
        switch (newObjectPolicy.ExpirationType)
        {
            case ExpirationType.Sliding:
                createOptionsBuilder.TimeoutType = TimeoutType.Sliding;
                break;
            case ExpirationType.Absolute:
                createOptionsBuilder.TimeoutType = TimeoutType.Absolute;
                break;
            default:
                throw new NotSupportedException($"Unsupported expiration type {newObjectPolicy.ExpirationType}");
        }

        // Mirrors the constructor test, so entries are marked write-behind only when the store and
        // erase handlers have been attached to the cache.
        if (_persistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            _persistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            createOptionsBuilder.BackingStoreEventInterval = _persistenceProviderConfig.WriteBehindInterval;
            createOptionsBuilder.BackingStoreMode = BackingStoreMode.WriteBehind;
        }

        return new ValueFactoryResult<TSydavanObject>(
            sydavanObject,
            createOptionsBuilder.Build());
    }

    private void RegisterOperationHandlers()
    {
        // GetMethods with Public and Instance also returns public methods inherited from base
        // classes, so attributed methods declared on a base processor are registered too.
        var methods = typeof(TApiProcessor).GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.GetCustomAttribute<SydavanApiMethodAttribute>() is not null);

        foreach (var method in methods)
        {
            // The return type must be exactly Task<InvokeResult>; a derived or differently wrapped
            // task type is rejected.
            if (method.ReturnType != typeof(Task<InvokeResult>))
            {
                throw new InvalidOperationException(
                    $"Method '{method.Name}' in on class '{typeof(TApiProcessor).Name}' " +
                    $"does not have the correct signature. " +
                    $"It must return Task<InvokeResult> and accept ApiProcessingContext<TSydavanObject>, TSydavanObject, byte[] parameters.");
            }

            // Requires exactly three parameters of exactly these types in this order, which the
            // delegate created below depends on.
            if (method.GetParameters().Length != 3
                || method.GetParameters()[0].ParameterType != typeof(ApiProcessingContext<TSydavanObject>)
                || method.GetParameters()[1].ParameterType != typeof(TSydavanObject)
                || method.GetParameters()[2].ParameterType != typeof(byte[]))
            {
                throw new InvalidOperationException(
                    $"Method '{method.Name}' in on class '{typeof(TApiProcessor).Name}' " +
                    $"does not have the correct signature. " +
                    $"It must return Task<InvokeResult> and accept ApiProcessingContext<TSydavanObject>, TSydavanObject, byte[] parameters.");
            }

            var apiMethodAttribute = method.GetCustomAttribute<SydavanApiMethodAttribute>();
            if (apiMethodAttribute is null)
            {
                throw new InvalidOperationException(
                    $"Method '{method.Name}' in class '{typeof(TApiProcessor).Name}' is not marked with the [SydavanApiMethod] attribute.");
            }

            string opName;
            // The operation name defaults to the method name with a trailing "Async" removed, so
            // IncrementAsync registers as "Increment". An explicit OperationId such as "inc" is
            // used as written.
            if (string.IsNullOrWhiteSpace(apiMethodAttribute.OperationId))
            {
                if (method.Name.EndsWith("Async"))
                {
                    opName = method.Name.Substring(0, method.Name.Length - "Async".Length);
                }
                else
                {
                    opName = method.Name;
                }
            }
            else
            {
                opName = apiMethodAttribute.OperationId;
            }

            if (_opRegistrations.ContainsKey(opName))
            {
                throw new InvalidOperationException(
                    $"Duplicate operation name '{opName}' found on class '{typeof(TApiProcessor).Name}'.");
            }

            // The first delegate parameter is TApiProcessor, so this is an open-instance delegate
            // that is called with the per-request processor created in HandleSmiEvalAsync.
            var handler = method.CreateDelegate<Func<TApiProcessor, ApiProcessingContext<TSydavanObject>, TSydavanObject, byte[], Task<InvokeResult>>>();

            _opRegistrations[opName] = new OperationHandlerRegistration(
                handler, apiMethodAttribute.LockingMode, apiMethodAttribute.ObjNotFoundBehavior);
        }

        // At least one valid handler is required, otherwise construction fails.
        if (_opRegistrations.Count == 0)
        {
            throw new InvalidOperationException(
                $"No operation handlers found in SYDAVAN API processor class '{typeof(TApiProcessor).Name}'. Ensure that at least one method is marked with the [SydavanApiMethod] attribute and has the correct signature.");
        }
    }

}
