/*
 * Hosts one digital twin model in a grid module. It turns posted events, single-object invocations
 * and timer ticks into reads and writes of twin instances in a distributed cache, and runs the
 * model's message processor or timer handler against each instance. Event, invocation and timer
 * paths first take an in-process async lock keyed by instance ID. In exclusive lock mode they also
 * hold the cache's exclusive lock from the read until the final update, release or removal.
 * Instances are created on demand, loaded from a backing store under load-through, and saved by
 * store and erase handlers under write-behind; recording signals toggle copying of processed
 * messages to a recording connector.
 */
using AsyncKeyedLock;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.AzureDigitalTwins.PersistenceProvider;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.Client.MethodInvocation;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static Aldator.Connectors.Common.ConnectorConstants;
using static Aldator.Connectors.Common.Helper;
using static Aldator.Connectors.Common.MessageRecording.MessageRecordingConnectorMetadata;
using static Aldator.Modules.Common.Constants;
using DigitalTwinBaseClass = Aldator.Modules.DigitalTwin.Abstractions.DigitalTwinBase;
using ExpirationType = Aldator.Modules.Abstractions.ExpirationType;
using ProcessingResult = Aldator.Modules.DigitalTwin.Abstractions.ProcessingResult;

namespace Aldator.Modules.Hosting;

/// <summary>
/// This class encapsulates the logic for observing a DigitalTwin model. It manages the AldaTor cache client and the
/// logic for handling messages, SMI calls, and timer callbacks. We use composition instead of multiple inheritance for
/// flexibility, allowing all module types to share the same base logic while still supporting different object managers
/// and processor types.
/// In practice, ModuleObserver is probably a better name for this class, but it's named this way for historical reasons.
/// </summary>
/// <typeparam name="TDigitalTwinModel">The digital twin type managed by this observer.</typeparam>
/// <typeparam name="TMessageProcessor">The message processor type used by this observer.</typeparam>
/// <param name="modelName">The AldaTor grid name or ID of the model.</param>
/// <param name="modulePackage">Package containing all relevant connection objects.</param>
/// <param name="cache">A AldaTor cache instance that supports the <see cref="DigitalTwinBaseClass"/> interface.</param>
internal class DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor>
where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
where TMessageProcessor : Aldator.Modules.DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
{
    /// <summary>
    /// Numeric ID derived from the model name once in the constructor; it does not change for the
    /// observer's lifetime.
    /// </summary>
    public readonly uint ModelAppId;

    public string ModelName { get; }
    public ModulePackage ModulePackage { get; }
    private ILogger Logger { get; }
    /// <summary>
    /// Async locks keyed by instance ID, held in this process only. Posted events, invocations,
    /// timer ticks and write-behind saves take the lock for the same key, so these paths run one at
    /// a time per instance here. Coordination across processes comes only from the cache's
    /// exclusive lock in exclusive mode.
    /// </summary>
    private readonly AsyncKeyedLocker<string> _keyedLocks = new();

    /// <summary>
    /// Model-wide shared data supplied by the package; every init context built here receives it
    /// along with the global shared data.
    /// </summary>
    public ISharedData ModelSharedData { get; }

    public AlertProviderConfig AlertProviderConfig { get; }
    public PersistenceProviderConfig<TDigitalTwinModel> PersistenceProviderConfig { get; }
    /// <summary>
    /// Settable and also filled in place: RefreshAnomalyDetectionProvider registers rebuilt
    /// providers into this same dictionary.
    /// </summary>
    public IDictionary<string, IAnomalyDetectionProvider> AnomalyDetectionProviders { get; set; }
    /// <summary>
    /// Cache over the rules-engine model definitions namespace, built with default module
    /// serialization; BuildRulesBasedModelSchemaInfoForWidgetsAndCsv reads it by model name.
    /// </summary>
    private readonly Cache<string, RuleBasedModelDefinition> _rulesEngineCache;

    /// <summary>
    /// Gets the cache object used to store the digital twin instances.
    /// </summary>
    public Cache<string, TDigitalTwinModel> Cache { get; }

    private readonly Metrics _metrics;
    /// <summary>
    /// Supplies the lock mode, timeout and expiration type that steer every cache call and policy
    /// built below.
    /// </summary>
    private readonly DigitalTwinModuleOptions<TDigitalTwinModel> _moduleOptions;
    private readonly IHttpClientFactory _httpClientFactory;
    public DigitalTwinTimerManager<TDigitalTwinModel> TimerManager { get; }
    /// <summary>
    /// Turned on and off by the grid's recording signals and checked once per processed message in
    /// HandleMessagesAsync.
    /// </summary>
    private bool _isMessageRecordingActive = false;
    /// <summary>
    /// Connector app ID used by CaptureIncomingMessageAsync; it is set only when a recording start
    /// finds the connector object, and until then it holds the default zero.
    /// </summary>
    private uint _msgRecConnectorAppId;

    /// <summary>
    /// Validates the required arguments, builds the rules-engine cache, loads the persistence,
    /// alert and anomaly detection settings for this model, wires the write-behind handlers when
    /// they apply, points the timer manager at this observer and subscribes to the static recording
    /// signals. The settings loaders receive Logger, so Logger must be set before them.
    /// </summary>
    public DigitalTwinObserver(
        string modelName,
        ModulePackage modulePackage,
        Cache<string, TDigitalTwinModel> cache,
        Metrics metrics,
        DigitalTwinTimerManager<TDigitalTwinModel> timerManager,
        DigitalTwinModuleOptions<TDigitalTwinModel> moduleOptions,
        IHttpClientFactory httpClientFactory,
        ISharedData modelSharedData,
        DigitalTwinModelKind kind)
    {
        Kind = kind;
        ModelName = modelName ?? throw new ArgumentNullException(nameof(modelName));
        // Derived from the name after the null check above, so a null name throws
        // ArgumentNullException before it can reach ToAppId.
        ModelAppId = modelName.ToAppId();
        ModulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
        _moduleOptions = moduleOptions ?? throw new ArgumentNullException(nameof(moduleOptions));
        // Logger category carries the model name; for example, model "Pump" logs under
        // DigitalTwinObserver[Pump].
        Logger = ModulePackage.LoggerFactory.CreateLogger($"DigitalTwinObserver[{modelName}]");
        Cache = cache ?? throw new ArgumentNullException(nameof(cache));

        this._rulesEngineCache = new CacheBuilder<string, RuleBasedModelDefinition>(
            RulesEngineModelDefinitionsNamespace, modulePackage.GridConnection)
            .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>)
            .Build();

        _httpClientFactory = httpClientFactory;

        // Loads this model's persistence settings with the default module serializer and
        // deserializer. BackingStorePolicy and WriteBehindInterval from here decide load-through
        // and write-behind everywhere below.
        PersistenceProviderConfig = PersistenceProviderConfig<TDigitalTwinModel>.Retrieve(
            ModelName, ModulePackage, Logger, DefaultModuleSerialization.Deserialize<TDigitalTwinModel>, DefaultModuleSerialization.Serialize, true);

        AlertProviderConfig = AlertProviderConfig.Retrieve(
            ModelName, ModulePackage, Logger, _httpClientFactory);

        AnomalyDetectionProviders = AnomalyDetectionProviderConfig.Retrieve(
            ModelName, ModulePackage, Logger);

        // Handlers are registered only when the policy has the WriteBehind flag and the interval
        // is positive. CreateNewObjectAsync and HandleCreateVerbAsync apply the same test when
        // they build a new object's policy, so the three checks must stay in step.
        if (PersistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            PersistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            ServiceEvents.SetStoreObjectHandler<string, TDigitalTwinModel>(Cache,
                async (instanceId, sydavanObject) =>
                {
                    // SLEs need to be serialized since there can be multiple primary domain simulations running:
                    using var _ = await _keyedLocks.LockAsync(instanceId);
                    // The save waits on the same per-key lock as message, invocation and timer
                    // handling. A save for an ID therefore never overlaps in-process handling of
                    // that ID.
                    await PersistenceProviderConfig.PersistenceProvider.SaveAsync(instanceId, sydavanObject);
                });

            // Erase goes straight to the provider's DeleteAsync, without taking the per-key lock.
            ServiceEvents.SetEraseObjectHandler<string, TDigitalTwinModel>(Cache,
                PersistenceProviderConfig.PersistenceProvider.DeleteAsync);
        }

        this._metrics = metrics;

        // The package builds the timer manager and the model's shared data; ticks outside a simulation come here.
        TimerManager = timerManager;
        // Assigning replaces any callback the timer manager had before. Ticks then go through
        // HandleTimerTickAsync, which locks the key and reads the instance itself.
        TimerManager.ObserverCallback = HandleTimerTickAsync;
        ModelSharedData = modelSharedData;

        // Subscribe to Message Recording handler
        InvocationGridSignals.StartRecording += InvocationGridSignals_StartMessageRecording;
        // Static events hold this observer through its handlers; start sets the recording flag and
        // connector app ID, and stop only clears the flag.
        InvocationGridSignals.StopRecording += InvocationGridSignals_StopMessageRecording;
        // The package registers the "Reload ML Algorithm" handler and calls RefreshAnomalyDetectionProvider(string).
    }

    internal DigitalTwinModelKind Kind { get; }

    public void RefreshAnomalyDetectionProvider(string algorithmReferenceName)
    {
        // Forwards to the three-argument overload with this observer's model name and grid
        // connection.
        RefreshAnomalyDetectionProvider(ModelName, algorithmReferenceName, ModulePackage.GridConnection);
    }

    /// <summary>
    /// Builds the ISharedData implementation for this model.
    /// </summary>
    private ISharedData BuildSharedModelDataAccessor(Microsoft.Extensions.Configuration.IConfiguration configuration)
    {
        // values are still stored as byte[] in the underlying cache
        var cacheBuilder = new CacheBuilder<string, byte[]>($"__aldator_{ModelName}_shared_data",
            ModulePackage.GridConnection, configuration.GetSection($"{ModelName}:SharedCacheConfig"));

        // Each model gets its own byte[] cache namespace and configuration section. For example,
        // model "Pump" uses __aldator_Pump_shared_data and reads settings from
        // Pump:SharedCacheConfig.
        return new AldatorClientSharedData(cacheBuilder.Build());
    }

    /// <summary>
    /// Entry point for posted events. It validates the event info, checks that the target matches
    /// the recipient key, takes the per-key lock and dispatches on verb. Invalid or mismatched
    /// events are logged and dropped without throwing.
    /// </summary>
    public async Task HandlePostEventAsync(string? stringKey, EventPayload postEventPayload)
    {
        // Event info arrives as a JSON string inside the payload; a null result means nothing can
        // be routed.
        var eventInfo = MessageModuleEventInfo.FromJsonString(postEventPayload.EventInfo);

        if (eventInfo == null)
        {
            Logger.LogWarning("MessageModuleEventInfo deserialized to null. Model: {ModelName}", ModelName);
            return;
        }

        // Whitespace-only IDs are rejected as well, before any lock is taken or any cache call is
        // made.
        if (string.IsNullOrWhiteSpace(eventInfo.TargetId))
        {
            Logger.LogWarning("DigitalTwinEventInfo.TargetId is null or empty. Ignoring message for ModuleName: {ModelName}", ModelName);
            return;
        }

        // A null key skips this check. A non-null key must equal TargetId exactly; for example,
        // key "a1" with TargetId "a2" drops the message.
        if (stringKey != null && stringKey != eventInfo.TargetId)
        {
            Logger.LogWarning(
                "DigitalTwinEventInfo.TargetId '{TargetId}' does not match ID of recipient object '{StringKey}'. Ignoring message.",
                eventInfo.TargetId, stringKey);
            return;
        }

        // Note: though all instances are actually created in the primary domain, we still lock the objects here to
        // prevent pre-serialization contention.
        using var _ = await _keyedLocks.LockAsync(eventInfo.TargetId);

        // The per-key lock taken above is held through the whole dispatch. Only a null verb
        // reaches a handler: an empty or any other verb, after lowering, falls to default.
        switch (eventInfo.Verb?.ToLower())
        {
            case null:
                await HandleMessagesAsync(postEventPayload, eventInfo);
                break;
            default:
                Logger.LogError("Unsupported verb '{Verb}' in event info for TargetId: {TargetId} in ModelName: {ModelName}. Ignoring message.",
                    eventInfo.Verb, eventInfo.TargetId, ModelName);
                // The error is logged and then thrown, so the caller sees the failure; the using
                // declaration releases the per-key lock on the way out.
                throw new NotSupportedException($"Unknown verb '{eventInfo.Verb}.");
        }
    }

    /// <summary>
    /// Entry point for single-object invocations. It parses the request, strips an optional
    /// tab-separated simulation timestamp from the operation ID, locks the target key and runs
    /// create or delete. An unknown operation returns an UnknownOperation response instead of
    /// throwing, and the chosen response is returned serialized to bytes.
    /// </summary>
    public async Task<byte[]?> HandleSmiEvalAsync(string? stringKey, SingleObjectInvokeArgs smiArgs)
    {
        if (string.IsNullOrWhiteSpace(smiArgs.OperationId))
            throw new ArgumentException("Operation ID cannot be null or empty.", nameof(smiArgs.OperationId));

        // Process the SMI request payload
        var smiPayload = SmiRequestPayload.ParseSmiRequestPayload(smiArgs.Bytes);

        // Detect and handle simulation timestamp
        var parts = smiArgs.OperationId.Split('\t');
        // Only the text before the first tab names the operation. "create\t0" gives "create" and
        // timestamp 0 and passes silently, while "create\t42" or "create\tx" logs a warning but
        // still runs create.
        var cleanOperationId = parts[0];
        if (parts.Length > 1)
        {
            if (!long.TryParse(parts[1], out var timestamp) || timestamp != 0)
            {
                Logger.LogWarning("Received unexpected SMI eval with simulation timestamp {Timestamp} in operation ID. " +
                    "This model is not currently under simulation, so the simulation timestamp will be ignored. " +
                    "OperationId: {OperationId}, ModelName: {ModelName}",
                    parts[1], smiArgs.OperationId, ModelName);
            }
        }

        // Note: though all instances are actually created in the primary domain, we still lock the objects here to
        // prevent pre-serialization contention.
        using var _ = await _keyedLocks.LockAsync(smiPayload.StringKey);

        // The per-key lock taken just above covers the whole create or delete. Matching uses
        // ToLower, so "Delete" and "DELETE" both reach the delete branch.
        SmiResponsePayload response;
        switch (cleanOperationId.ToLower())
        {
            case "delete":
                response = await HandleDeleteVerbAsync(smiPayload.StringKey);
                break;
            case "create":
                response = await HandleCreateVerbAsync(smiPayload);
                break;
            default:
                response = new SmiResponsePayload
                {
                    ResponseStatus = SmiResponseStatus.UnknownOperation,
                    Payload = null
                };
                break;
        }

        return response.ToBytes();
    }

    /// <summary>
    /// Rebuilds the named algorithm's provider from the store and registers it into this observer's
    /// AnomalyDetectionProviders dictionary.
    /// </summary>
    public void RefreshAnomalyDetectionProvider(string modelName, string algorithmReferenceName, GridConnection conn)
    {
        AnomalyDetectionProviderConfig.CreateAnomalyDetectionProviderFromStoreAndRegister(modelName,
            algorithmReferenceName, this.ModulePackage, conn, AnomalyDetectionProviders, Logger);
    }

    /// <summary>
    /// Runs one batch of messages against a single instance. It gets or creates the instance, feeds
    /// each message to one processor built in a fresh DI scope and folds the per-message results
    /// into one final result. It then updates, releases or removes the instance by lock mode.
    /// Callers hold the per-key lock for TargetId before calling.
    /// </summary>
    private async Task HandleMessagesAsync(
        EventPayload postEventPayload,
        MessageModuleEventInfo eventInfo)
    {
        var messageList = MessageList.ParsePostEventPayload(postEventPayload.Bytes);
        // Unsupported message types return before any cache access, so there is no cache lock to
        // give back.
        if (messageList.MessageType != MessageType.Message)
        {
            Logger.LogWarning("PostEvent message type {MessageType} is not supported. Ignoring message for TargetId: {TargetId} in ModelName: {ModelName}",
                messageList.MessageType, eventInfo.TargetId, ModelName);
            return;
        }

        // Don't acquire the object lock until we're ready to process messages.
        await using var diScope = ModulePackage.ServiceProvider.CreateAsyncScope();

        // One processor serves the whole batch. It comes from a DI scope disposed when this method
        // ends, so scoped services it takes live only for this batch.
        var msgProc = ActivatorUtilities.CreateInstance<TMessageProcessor>(diScope.ServiceProvider);

        // In exclusive mode a good response carries the lock token. Every later exit must hand
        // that token back through an update, a release or a locked remove.
        var resp = await GetOrCreateObjectAsync(eventInfo.TargetId, eventInfo.SenderAppId, msgProc);
        // Any other result, such as a failed exclusive re-read after an add, is logged and the
        // whole batch is dropped without further cache calls.
        if (resp.Result != ServerResult.Retrieved && resp.Result != ServerResult.Added)
        {
            Logger.LogError("Unexpected ServerResult '{ServerResult}' returned from GetOrCreateObjectAsync for objectId '{ObjectId}' in module '{ModelName}'.",
                resp.Result, eventInfo.TargetId, ModelName);
            return;
        }

        TDigitalTwinModel instance = resp.Value!;
        // Zero counts as unset, so the sender's app ID fills in only when the instance has none;
        // an existing nonzero value is kept.
        if (instance.SourceNamespaceAppId == 0)
        {
            // Initialize the SourceNamespaceAppId from the event info;
            // it doesn't persist for the lifetime of the instance:
            instance.SourceNamespaceAppId = eventInfo.SenderAppId;
        }

        // Note: the instance is updated if any message in the batch requested an update. There's no good mechanism
        // for reporting results for batches that contain multiple messages.
        ProcessingResult finalResult = ProcessingResult.NoUpdate;

        // Results fold as follows: Success makes the batch Success, NoUpdate leaves the result as
        // it is, and Delete ends the batch only on the last message. For example, [NoUpdate,
        // NoUpdate] gives NoUpdate, [NoUpdate, Delete] gives Delete, and [Delete, NoUpdate] resets
        // the instance and gives Success.
        for (int i = 0; i < messageList.Messages.Count; i++)
        {
            var message = messageList.Messages[i];
            // A fresh context per message, bound to the current instance, which can be a new blank
            // object after a mid-batch delete.
            var ctx = new DigitalTwinProcessingContextImpl<TDigitalTwinModel, TMessageProcessor>(this, instance);
            ProcessingResult processingResult;
            try
            {
                processingResult = await msgProc.ProcessMessageAsync(ctx, instance, message);
                // The message's byte length is reported only after it was processed without
                // throwing.
                _metrics.ReportMessageProcessed(message.Length, eventInfo.TargetId);

                // If we get this message when recording is active from an sim instance, save both input and output of this
                if (_isMessageRecordingActive && eventInfo.SenderAppId != 0)
                {
                    // Copies the processed message only while recording is active and the sender's
                    // app ID is nonzero.
                    await CaptureIncomingMessageAsync(eventInfo.TargetId, ModelName, message);
                }
            }
            catch (Exception ex)
            {
                // On any failure the client-cached copy is dropped and the error logged. The
                // exclusive lock is released and the exception rethrown, so no cache write happens
                // for this batch, including changes from earlier messages.
                Cache.RemoveFromClientCache(eventInfo.TargetId);
                Logger.LogError(ex, "Error processing message for TargetId '{TargetId}' in model '{ModelName}'.",
                    eventInfo.TargetId, ModelName);

                if (_moduleOptions.LockMode == LockMode.Exclusive)
                    await Cache.ReleaseExclusiveLockAsync(eventInfo.TargetId, resp.LockToken);

                throw;
            }

            switch (processingResult)
            {
                case ProcessingResult.Success:
                    finalResult = ProcessingResult.Success;
                    break;
                case ProcessingResult.Delete:
                    // Delete on the final message is deferred to the lock-mode step below, which
                    // stops the timers and removes the object.
                    if (i == (messageList.Messages.Count - 1))
                    {
                        // If this is the last message, we just handle processing it as a delete from the cache:
                        finalResult = ProcessingResult.Delete;
                    }
                    else
                    {
                        // Otherwise it was combined with some other message in a model that supports combined invokes.
                        // We need to handle that fact here and move the object back to a clean state.

                        // Stop timers before completing all processing for this message; we can't do it after
                        // the lock gets released.
                        var previousInstance = instance;
                        // Timers are stopped while the per-key lock is still held. A blank
                        // instance then replaces the old one, keeps its SourceNamespaceAppId and
                        // is initialized like a newly created object. Later messages in the batch
                        // see the blank instance, and the batch then counts as Success.
                        await TimerManager.StopAllTimersForInstanceAsync(eventInfo.TargetId);

                        instance = new();
                        instance.SourceNamespaceAppId = previousInstance.SourceNamespaceAppId;

                        var initCtx = new DigitalTwinInitContext<TDigitalTwinModel>(TimerManager, instance,
                            eventInfo.TargetId, ModulePackage.GlobalSharedData, ModelSharedData);

                        // Runs the same init as CreateNewObjectAsync, so timers the model starts
                        // in init are set up again for the fresh state.
                        await instance.InitInternalAsync(eventInfo.TargetId, ModelName, initCtx);
                        finalResult = ProcessingResult.Success;
                    }
                    break;
            }
        }

        // In exclusive mode every outcome returns the lock token: Success writes and releases in
        // one call, NoUpdate only releases, and Delete removes under the lock.
        if (_moduleOptions.LockMode == LockMode.Exclusive)
        {
            switch (finalResult)
            {
                case ProcessingResult.Success:
                    await Cache.UpdateAndReleaseExclusiveAsync(eventInfo.TargetId, instance, resp.LockToken);
                    break;
                case ProcessingResult.NoUpdate:
                    await Cache.ReleaseExclusiveLockAsync(eventInfo.TargetId, resp.LockToken);
                    break;
                case ProcessingResult.Delete:
                    // Stop timers before completing all processing for this message; we can't do it after
                    // the lock gets released.
                    await TimerManager.StopAllTimersForInstanceAsync(eventInfo.TargetId);

                    await Cache.RemoveLockedAsync(eventInfo.TargetId, resp.LockToken);
                    break;
                default:
                    throw new NotSupportedException(
                        $"ProcessingResult '{finalResult}' is not supported in Exclusive lock mode.");
            }
        }
        else if (_moduleOptions.LockMode == LockMode.None)
        {
            // Without locking, Success overwrites the cached value, NoUpdate makes no cache call,
            // and Delete stops the timers before removing the object.
            switch (finalResult)
            {
                case ProcessingResult.Success:
                    await Cache.UpdateAsync(eventInfo.TargetId, instance);
                    break;
                case ProcessingResult.NoUpdate:
                    break;
                case ProcessingResult.Delete:
                    // Stop timers before completing all processing for this message; we can't do it after
                    // the object gets deleted.
                    await TimerManager.StopAllTimersForInstanceAsync(eventInfo.TargetId);

                    await Cache.RemoveAsync(eventInfo.TargetId);
                    break;
                default:
                    throw new NotSupportedException(
                        $"ProcessingResult '{finalResult}' is not supported in non-locking mode.");
            }
        }
        else
        {
            throw new NotSupportedException(
                $"Lock mode '{_moduleOptions.LockMode}' is not supported.");
        }
    }

    /// <summary>
    /// Reads the instance or adds one built by CreateNewObjectAsync, which the cache calls only
    /// when the key is absent. In exclusive mode an add leaves the new object unlocked, so it is
    /// read again exclusively. The caller then gets Retrieved plus a lock token.
    /// </summary>
    private async Task<CacheResponse<string, TDigitalTwinModel>> GetOrCreateObjectAsync(string objectId, uint sourceAppId,
        TMessageProcessor msgProc)
    {
        CacheResponse<string, TDigitalTwinModel> resp;
        switch (_moduleOptions.LockMode)
        {
            case LockMode.None:
                resp = await Cache.ReadOrAddAsync(
                    async key => await CreateNewObjectAsync(key, sourceAppId, msgProc), objectId);
                break;
            case LockMode.Exclusive:
                resp = await Cache.ReadExclusiveOrAddAsync(
                    async key => await CreateNewObjectAsync(key, sourceAppId, msgProc), objectId);
                break;
            default:
                throw new NotSupportedException(
                    $"Lock mode '{_moduleOptions.LockMode}' is not supported.");
        }

        // If the object was just added to the cache, we need to read it again to acquire an exclusive lock on the
        // newly created object.
        if (resp.Result == ServerResult.Added && _moduleOptions.LockMode == LockMode.Exclusive)
        {
            resp = await Cache.ReadExclusiveAsync(objectId);
            if (resp.Result != ServerResult.Retrieved)
            {
                Logger.LogError("Failed to retrieve the newly created object '{ObjectId}' after adding it to the cache.", objectId);
                // A failed re-read returns that response as is; HandleMessagesAsync treats
                // anything but Retrieved or Added as failure and drops the batch.
                return resp!;
            }
        }

        return resp;
    }

    /// <summary>
    /// Value factory for cache adds. It prefers the backing-store copy under load-through and
    /// otherwise creates and initializes a fresh instance. It then stamps the sender ID and builds
    /// the expiration and write-behind policy returned with the value.
    /// </summary>
    public async Task<ValueFactoryResult<TDigitalTwinModel>> CreateNewObjectAsync(string objectId,
        uint sourceAppId, TMessageProcessor msgProc)
    {
        TDigitalTwinModel? newInstance = default;

        if (PersistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.LoadThrough))
        {
            // This will return null if the object doesn't exist in the backing store:
            var objFromStore = await PersistenceProviderConfig.PersistenceProvider.LoadAsync(objectId);
            // A store hit is used as is, without InitInternalAsync, so init runs only for
            // instances the store does not have.
            if (objFromStore != null)
            {
                Logger.LogDebug("Loaded object '{ObjectId}' from backing store for model '{ModelName}'.", objectId, ModelName);
                newInstance = objFromStore;
            }
            else
            {
                Logger.LogDebug("No object found in backing store for '{ObjectId}' in model '{ModelName}'. Using the object created by CreateObject.", objectId, ModelName);
            }
        }

        if (newInstance == null)
        {
            // Create an initialize a new instance when needed:
            newInstance = new();
            var initCtx = new DigitalTwinInitContext<TDigitalTwinModel>(TimerManager, newInstance,
                objectId, ModulePackage.GlobalSharedData, ModelSharedData);
            await newInstance.InitInternalAsync(objectId, ModelName, initCtx);
        }

        // Set every time, so this also overwrites the value on an instance loaded from the store.
        newInstance.SourceNamespaceAppId = sourceAppId;

        // Timeout and expiration type come from module options. An expiration type other than
        // Absolute or Sliding throws out of the factory before any value is returned.
        var bld = Cache.GetPolicyBuilder();
        bld.Timeout = _moduleOptions.Timeout;
        switch (_moduleOptions.ExpirationType)
        {
            case ExpirationType.Absolute:
                bld.TimeoutType = TimeoutType.Absolute;
                break;
            case ExpirationType.Sliding:
                bld.TimeoutType = TimeoutType.Sliding;
                break;
            default:
                throw new NotSupportedException($"Unsupported expiration type {_moduleOptions.ExpirationType}");
        }

        // Same write-behind test as the constructor; under it the cache raises backing-store
        // events at WriteBehindInterval for this object.
        if (PersistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            PersistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            bld.BackingStoreEventInterval = PersistenceProviderConfig.WriteBehindInterval;
            bld.BackingStoreMode = BackingStoreMode.WriteBehind;
        }

        return new ValueFactoryResult<TDigitalTwinModel>(newInstance, bld.Build());
    }

    /// <summary>
    /// Timer callback. Under the per-key lock it reads the instance, exclusively in exclusive mode,
    /// runs the timer's handler and then updates, releases or removes the instance as the message
    /// path does. Handler exceptions are logged and not rethrown, and an unsupported result
    /// releases the lock instead of throwing.
    /// </summary>
    private async Task HandleTimerTickAsync(string instanceId, DigitalTwinTimer<TDigitalTwinModel> timerObject)
    {
        using var _ = await _keyedLocks.LockAsync(instanceId);

        CacheResponse<string, TDigitalTwinModel> resp = _moduleOptions.LockMode == LockMode.Exclusive
            ? await Cache.ReadExclusiveAsync(instanceId)
            : await Cache.ReadAsync(instanceId);
        if (resp.Result != ServerResult.Retrieved)
        {
            // A missing instance, for example expired or removed elsewhere, stops all of its
            // timers so they stop firing for it.
            if (resp.Result == ServerResult.NotFound)
            {
                // Object no longer exists so stop the timers associated with the object
                await TimerManager.StopAllTimersForInstanceAsync(instanceId);
                return;
            }

            Logger.LogError("Unexpected ServerResult '{ServerResult}' returned from ReadAsync processing timer for '{ObjectId}' in model '{ModelName}'.",
                resp.Result, instanceId, ModelName);
            return;
        }

        TDigitalTwinModel? instance = resp.Value;
        ProcessingResult processingResult;
        var ctx = new DigitalTwinProcessingContextImpl<TDigitalTwinModel, TMessageProcessor>(this, instance!);
        try
        {
            // The handler receives the timer's name, so one handler can serve several named timers
            // on an instance.
            processingResult = await timerObject.TimerHandler(timerObject.Name, instance!, ctx);
        }
        catch (Exception ex)
        {
            // Same recovery as the message path: the client-cached copy is dropped and the
            // exclusive lock released, but the tick then ends quietly.
            Cache.RemoveFromClientCache(instanceId);
            Logger.LogError(ex, "Error running timer for TargetId '{TargetId}' in model '{ModelName}'.",
                instanceId, ModelName);

            if (_moduleOptions.LockMode == LockMode.Exclusive)
                await Cache.ReleaseExclusiveLockAsync(instanceId, resp.LockToken);

            return;
        }

        if (_moduleOptions.LockMode == LockMode.Exclusive)
        {
            switch (processingResult)
            {
                case ProcessingResult.Success:
                    await Cache.UpdateAndReleaseExclusiveAsync(instanceId, instance!, resp.LockToken);
                    break;
                case ProcessingResult.NoUpdate:
                    await Cache.ReleaseExclusiveLockAsync(instanceId, resp.LockToken);
                    break;
                case ProcessingResult.Delete:
                    // Stop timers before completing all processing for this message; we can't do it after
                    // the lock gets released.
                    await TimerManager.StopAllTimersForInstanceAsync(instanceId);

                    await Cache.RemoveLockedAsync(instanceId, resp.LockToken);
                    break;
                default:
                    // Unlike the message path, an unexpected result here is logged and the lock
                    // released rather than thrown.
                    Logger.LogError("ProcessingResult '{ProcessingResult}' is not supported in Exclusive lock mode.", processingResult);
                    await Cache.ReleaseExclusiveLockAsync(instanceId, resp.LockToken);
                    break;
            }
        }
        else if (_moduleOptions.LockMode == LockMode.None)
        {
            switch (processingResult)
            {
                case ProcessingResult.Success:
                    await Cache.UpdateAsync(instanceId, instance!);
                    break;
                case ProcessingResult.NoUpdate:
                    break;
                case ProcessingResult.Delete:
                    // Stop timers before completing all processing for this message; we can't do it after
                    // the object gets deleted.
                    await TimerManager.StopAllTimersForInstanceAsync(instanceId);

                    await Cache.RemoveAsync(instanceId);
                    break;
                default:
                    Logger.LogError("ProcessingResult '{ProcessingResult}' is not supported in non-locking mode.", processingResult);
                    break;
            }
        }
        else
        {
            Logger.LogError("Lock mode '{LockMode}' is not supported.", _moduleOptions.LockMode);
        }
    }

    /// <summary>
    /// Checks existence through metadata rather than reading the value. It stops the timers,
    /// logging rather than failing on error, and removes the instance. NotFound maps to
    /// ObjectNotFound; any other cache result maps to CacheAccessError with a UTF-8 message.
    /// </summary>
    private async Task<SmiResponsePayload> HandleDeleteVerbAsync(string instanceId)
    {
        var metadataResult = await Cache.GetMetadataAsync(instanceId);
        if (metadataResult.Result == ServerResult.Retrieved)
        {
            try
            {
                await TimerManager.StopAllTimersForInstanceAsync(instanceId);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Error while stopping timers for objectId '{ObjectId}' in model '{ModelName}' during delete handling.",
                    instanceId, ModelName);
            }

            await Cache.RemoveAsync(instanceId);
            return new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.Success,
                Payload = null
            };
        }
        else if (metadataResult.Result == ServerResult.NotFound)
        {
            return new SmiResponsePayload { ResponseStatus = SmiResponseStatus.ObjectNotFound, Payload = null };
        }
        else
        {
            Logger.LogError("Unexpected ServerResult '{ServerResult}' returned from cache read for objectId '{ObjectId}' during delete handling in model '{ModelName}'.",
                metadataResult.Result, instanceId, ModelName);
            return new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.CacheAccessError,
                Payload = Encoding.UTF8.GetBytes($"Unexpected ServerResult '{metadataResult.Result}' " +
                    $"returned from cache read for objectId '{instanceId}' during delete handling in model '{ModelName}'.")
            };
        }
    }

    /// <summary>
    /// Builds an instance from the request payload, runs its init and adds it with the same
    /// expiration and write-behind policy as CreateNewObjectAsync. The add does not overwrite: an
    /// existing ID returns ObjectAlreadyExists.
    /// </summary>
    private async Task<SmiResponsePayload> HandleCreateVerbAsync(SmiRequestPayload smiPayload)
    {
        if (smiPayload.Payload == null)
        {
            Logger.LogWarning("Create payload is null for TargetId: {TargetId} in ModelName: {ModelName}.", smiPayload.StringKey, ModelName);
            return new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.CacheAccessError,
                Payload = Encoding.UTF8.GetBytes("Create payload cannot be null.")
            };
        }

        using var ms = new MemoryStream(smiPayload.Payload);

        // If we are running a rules-based model, we need to deserialize the SMI payload into a RuleBasedDigitalTwin object
        TDigitalTwinModel? instance = ModulePackage.IsRulesBasedModel ? RuleBasedModuleSerialization.Deserialize<TDigitalTwinModel>(ms) :
            DefaultModuleSerialization.Deserialize<TDigitalTwinModel>(ms);
        // Rules-based packages use their own deserializer; in either case a null result is
        // reported as CacheAccessError and nothing is added.
        if (instance == null)
        {
            Logger.LogWarning("Failed to deserialize the digital twin instance from the create message payload for TargetId: {TargetId} in ModelName: {ModelName}.", smiPayload.StringKey, ModelName);
            return new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.CacheAccessError,
                Payload = Encoding.UTF8.GetBytes("Failed to deserialize the digital twin instance from the create message payload.")
            };
        }

        var initCtx = new DigitalTwinInitContext<TDigitalTwinModel>(
            TimerManager, instance, smiPayload.StringKey, ModulePackage.GlobalSharedData, ModelSharedData);

        // If init throws, the response carries the full exception text as UTF-8 and the instance
        // is not added to the cache.
        try
        {
            await instance.InitInternalAsync(smiPayload.StringKey, ModelName, initCtx);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error while running Init for newly created object with TargetId '{TargetId}' in model '{ModelName}'.",
                smiPayload.StringKey, ModelName);
            return new SmiResponsePayload
            {
                ResponseStatus = SmiResponseStatus.MessageProcessingError,
                Payload = Encoding.UTF8.GetBytes(ex.ToString())
            };
        }

        // Duplicates the policy built in CreateNewObjectAsync, so objects made by create and by
        // first message expire and write behind alike.
        var bld = Cache.GetPolicyBuilder();
        bld.Timeout = _moduleOptions.Timeout;
        switch (_moduleOptions.ExpirationType)
        {
            case ExpirationType.Absolute:
                bld.TimeoutType = TimeoutType.Absolute;
                break;
            case ExpirationType.Sliding:
                bld.TimeoutType = TimeoutType.Sliding;
                break;
            default:
                throw new NotSupportedException($"Unsupported expiration type {_moduleOptions.ExpirationType}");
        }

        if (PersistenceProviderConfig.BackingStorePolicy.HasFlag(BackingStorePolicy.WriteBehind) &&
            PersistenceProviderConfig.WriteBehindInterval > TimeSpan.Zero)
        {
            bld.BackingStoreEventInterval = PersistenceProviderConfig.WriteBehindInterval;
            bld.BackingStoreMode = BackingStoreMode.WriteBehind;
        }

        CacheResponse<string, TDigitalTwinModel> resp =
            await Cache.AddAsync(smiPayload.StringKey, instance, policy: bld.Build());

        // Only Added counts as success; AlreadyExistsError is logged at debug level because a
        // repeated create is an expected case.
        switch (resp.Result)
        {
            case ServerResult.Added:
                return new SmiResponsePayload { ResponseStatus = SmiResponseStatus.Success, Payload = null };

            case ServerResult.AlreadyExistsError:
                Logger.LogDebug("Unable to create instance with TargetId '{TargetId}' in model '{ModelName}'. An instance with that ID already exists.",
                    smiPayload.StringKey, ModelName);
                return new SmiResponsePayload { ResponseStatus = SmiResponseStatus.ObjectAlreadyExists, Payload = null };

            default:
                Logger.LogError("Unexpected ServerResult '{ServerResult}' returned from cache AddAsync for objectId '{ObjectId}' during create handling in model '{ModelName}'.",
                    resp.Result, smiPayload.StringKey, ModelName);
                return new SmiResponsePayload
                {
                    ResponseStatus = SmiResponseStatus.CacheAccessError,
                    Payload = Encoding.UTF8.GetBytes(
                        $"Unexpected ServerResult '{resp.Result}' returned from cache AddAsync for objectId '{smiPayload.StringKey}' " +
                        $"during create handling in model '{ModelName}'.")
                };
        }
    }

    /// <summary>
    /// Sets the recording flag and then resolves the connector's app ID from its Id with whitespace
    /// removed, combined with the MessageRecording connection type name.
    /// </summary>
    internal void InvocationGridSignals_StartMessageRecording(object? sender, EventArgs e)
    {
        _isMessageRecordingActive = true;

        var mrc = GetMessageRecordingConnectorObject(ModulePackage.GridConnection);

        if (mrc != null)
        {
            string appName = CreateConnectorIGName(Helper.RemoveWhitespaces(mrc.Id), ConnectionType.MessageRecording.ToString());
            _msgRecConnectorAppId = appName.ToAppId();

            Logger.LogInformation($"[InvocationGridSignals_StartMessageRecording] " +
                $"Constructed Msg Recording Connector App Name: {_msgRecConnectorAppId}");
        }
        else
        {
            Logger.LogError("[InvocationGridSignals_StartMessageRecording] " +
                "Failed to retrieve the msg rec connector object from the store.");
        }
    }

    internal void InvocationGridSignals_StopMessageRecording(object? sender, EventArgs e)
    {
        _isMessageRecordingActive = false;
    }

    /// <summary>
    /// Builds a camel-case JSON cache over the connector metadata namespace on every call and reads
    /// the message recording state object. Retrieved and NotSupported both return the value,
    /// NotFound returns null, and any other result throws.
    /// </summary>
    public static MessageRecordingConnectorMetadata? GetMessageRecordingConnectorObject(GridConnection conn)
    {
        var cache = new CacheBuilder<string, MessageRecordingConnectorMetadata>(
                ConnectorMetadataNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingConnectorMetadata>)
            .Build();

        if (cache is { })
        {
            var mrc = cache.Read(CreateConnectorStateObjectKey(ConnectionType.MessageRecording.ToString()));
            switch (mrc.Result)
            {
                case ServerResult.Retrieved:
                case ServerResult.NotSupported:
                    return mrc.Value!;
                case ServerResult.NotFound:
                    return null;
                default:
                    throw new Exception($"Unexpected response from AldaTor service " +
                                        $"while reading the message recording connector's state object: {mrc.Result}.");
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Sends the message as a one-item list, stamped with the current UTC time in Unix
    /// milliseconds, to the connector app ID captured when recording started.
    /// </summary>
    internal async Task CaptureIncomingMessageAsync(string objectId, string sourceModelName, byte[] message)
    {
        await ModulePackage.MessageSender.SendToMsgRecordingIGAsync(
            _msgRecConnectorAppId,
            sourceModelName,
            objectId,
            new List<byte[]> { message },
            DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    }

    /// <summary>
    /// Builds the schema info for rule-based models, which can be used for widgets and CSV generation in the DTA.
    /// </summary>
    /// <param name="modelName">The name of the digital twin model for which to build the schema info.</param>
    /// <param name="isForCsv">Indicates whether the schema info is being built for CSV generation.</param>
    /// <returns>A dictionary containing the schema properties and their types if the model is stored in the AldaTor rules engine cache; otherwise, null.</returns>
    internal Dictionary<string, string>? BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(string modelName, bool isForCsv)
    {
        // Returns null when the model has no definition in the rules-engine cache or when the read
        // gives any other result.
        var response = _rulesEngineCache.Read(modelName);
        if (response.Result == ServerResult.Retrieved)
        {
            // use the method on the type directly so every caller who needs a definition from this cache shares the
            // same logic:
            return RuleBasedModelDefinition.GetProperties(response.Value!.InstancePropertyDefinitions, isForCsv);
        }

        return null;
    }
}
