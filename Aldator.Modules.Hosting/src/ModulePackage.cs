/*
 * Registers application modules against a distributed in-memory data grid connection. Each
 * Add*Module call builds a typed cache for the module and wires an observer to the grid's
 * posted-event or single-object-invoke callbacks. It then writes the model's property schema, and
 * for non-rules-based digital twins its AI metadata, into shared caches for tooling. The
 * constructor opens the shared caches, reads the persistence and alert provider directories once
 * and, inside an Invocation Grid, subscribes to simulation run and rekey signals and to ML
 * retraining notifications. Digital twin and simulation handlers check SimRuntime on every event,
 * so a run started by a signal takes over event routing until a stop signal disposes it.
 * Retraining notifications reach each model's observer through AnomalyDetectionReloadCallbacks,
 * keyed by model name.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.KeyEncoding;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.Hosting.Simulation;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;

namespace Aldator.Modules.Hosting;

/// <summary>
/// One instance owns every cache and handler registration for the hosted modules. The Add*Module
/// methods depend on the caches, the metrics manager and the callback dictionary that the
/// constructor sets up, so they are called on a fully constructed instance.
/// </summary>
public class ModulePackage
{
    /// <summary>
    /// Holds provider directory lists keyed by directory key. GetProviderDirectory reads it during
    /// construction to fill PersistenceProviderDirectory and AlertProviderDirectory.
    /// </summary>
    private readonly Cache<string, List<ProviderDirectoryItem>> _providerDirectoryCache;
    /// <summary>
    /// Schema cache keyed by module name that maps member names to coarse type names such as
    /// "string", "number" and "boolean". Message, API, digital twin and simulation registrations
    /// write to it.
    /// </summary>
    private readonly Cache<string, Dictionary<string, string>> _sydavanObjectPropertyInfoCache;
    /// <summary>
    /// Schema cache keyed by model name for CSV initialization, holding finer type names such as
    /// "integer", "double" and "unsupported". Only digital twin and simulation registrations write
    /// to it.
    /// </summary>
    private readonly Cache<string, Dictionary<string, string>> _csvInitPropertyInfoCache;
    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// Module configuration cache keyed by string. The constructor opens it from the grid
    /// connection, and it is visible to other types in the assembly.
    /// </summary>
    internal Cache<string, ModuleConfig> ModuleConfigCache;
    /// <summary>
    /// Creates the per-module metrics objects used by every Add*Module call. The constructor
    /// assigns its Logger, so the instance passed in must not be null.
    /// </summary>
    private MetricsManager _metricsManager;
    /// <summary>
    /// Rule-based model definitions keyed by string. They are stored in the rules-engine namespace
    /// with the default module serializer and no configuration section.
    /// </summary>
    public readonly Cache<string, RuleBasedModelDefinition> RulesEngineCache;

    internal GridConnection GridConnection { get; }

    internal IServiceProvider ServiceProvider { get; }
    internal uint? IgId { get; }
    internal ILoggerFactory LoggerFactory { get; }
    internal ILogger Logger { get; }
    internal IConfiguration Configuration { get; }

    internal UIAlerter UIAlerter { get; }

    internal MessageSender MessageSender { get; }

    /// <summary>
    /// Snapshots of the provider directories taken once at construction. A directory object that
    /// does not exist yields an empty list rather than null.
    /// </summary>
    internal IReadOnlyList<ProviderDirectoryItem> PersistenceProviderDirectory { get; private set; }
    internal IReadOnlyList<ProviderDirectoryItem> AlertProviderDirectory { get; private set; }

    /// <summary>
    /// One provider definition cache per provider type, persistence and alerting, both opened from
    /// the grid connection at construction.
    /// </summary>
    internal Cache<string, string> PersistenceProviderDefinitionCache { get; }
    internal Cache<string, string> AlertProviderDefinitionCache { get; }

    /// <summary>
    /// Maps a model name to the callback that reloads that model's anomaly-detection provider.
    /// HandleMLAlgorithmRetrainedEvent looks up the model name here and passes the retrained
    /// algorithm name to the callback.
    /// </summary>
    internal IDictionary<string, Action<string>> AnomalyDetectionReloadCallbacks { get; set; }

    /// <summary>
	/// By default, a DigitalTwin module refers to an ML provider as its <c>anomalyDetectionProvider</c>.
	/// The ML provider evaluates data submitted to its <c>Evaluate</c> method and keeps track of data points
	/// that are deemed outliers.
    /// 
	/// If the module's model type derives from <c>RuleBasedDigitalTwinBase</c>, however, the outlier detection
	/// logic is not driven by a separate ML provider. Instead, each model has access to an <c>ILogAggregator</c>
	/// object that provides the functionality of both an ML provider and a companion log/alert file. In this case,
	/// the logic of which data values are considered "interesting" to record, and when to publish aggregated
	/// statistics about them, is dictated by the module's rules.
    /// 
	/// This property is set to <c>true</c> if the model type derives from <c>RuleBasedDigitalTwinBase</c>, and
	/// <c>false</c> otherwise. Client tools (e.g., LiveUX) that need to know whether the model is rules-based
	/// can check this property to decide whether to show the ML-related widgets or not.
	/// </summary>
    public bool IsRulesBasedModel { get; set; }

    /// <summary>
    /// Model registrations for both real-time digital twin and simulation modules, keyed by the Id
    /// of each module's cache. Adding a registration whose cache Id is already present makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    internal IDictionary<uint, ModelRegistration> SimRegistrations { get; } = new Dictionary<uint, ModelRegistration>();

    /// <summary>
    /// The single active simulation run, or null. Start and rekey signals set it, a stop signal
    /// clears it, and the digital twin handlers read it on every event to choose between simulation
    /// and observer routing.
    /// </summary>
    internal SimulationRuntime? SimRuntime { get; private set; } = null;

    /// <summary>
    /// Holds SimulationMergeObject values under string keys. The constructor builds it with that
    /// type's own serialize and deserialize pair.
    /// </summary>
    internal Cache<string, SimulationMergeObject> SimulationMergeCache { get; }

    /// <summary>
    /// Shared byte-array data for the whole namespace. It is separate from the per-model shared
    /// data that BuildSharedModelDataAccessor creates for each digital twin or simulation module.
    /// </summary>
    internal ISharedData GlobalSharedData { get; }

    public ModulePackage(GridConnection gridConnection, IServiceProvider serviceProvider,
        IHttpClientFactory httpClientFactory, IConfiguration configuration, 
        ILoggerFactory loggerFactory, MetricsManager metricsManager)
    {
        GridConnection = gridConnection;
        Configuration = configuration;

        // A null logger factory is replaced by the no-op factory, so Logger and every logger
        // created later from LoggerFactory are non-null.
        LoggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        Logger = LoggerFactory.CreateLogger<ModulePackage>();

        ServiceProvider = serviceProvider;
        // IgId is resolved before the signal subscriptions and the retraining handler below, which
        // are set up only when it has a value. An invalid SYDAVAN_IG_ID makes the constructor throw.
        IgId = GetIgId();
        _httpClientFactory = httpClientFactory;
        MessageSender = new MessageSender(GridConnection);
        UIAlerter = new UIAlerter(gridConnection, LoggerFactory.CreateLogger<UIAlerter>());
        // The schema caches are opened here, before any Add*Module call can write to them.
        _sydavanObjectPropertyInfoCache = SydavanObjectPropertyInfo.GetCache(GridConnection);
        _csvInitPropertyInfoCache = SydavanObjectPropertyInfo.GetCsvInitCache(GridConnection);
        _providerDirectoryCache = ProviderDirectory.GetCache(GridConnection);

        // Provider directories are read synchronously during construction. Any server result other
        // than retrieved or not found throws and aborts construction.
        PersistenceProviderDirectory = GetProviderDirectory(Constants.PersistenceProviderDirectoryKey);
        AlertProviderDirectory = GetProviderDirectory(Constants.AlertProviderDirectoryKey);

        PersistenceProviderDefinitionCache = ProviderDefinitions.GetCache(gridConnection, ProviderType.Persistence);
        AlertProviderDefinitionCache = ProviderDefinitions.GetCache(GridConnection, ProviderType.Alerting);

        // Run and rekey signals are subscribed only inside an Invocation Grid. Outside one,
        // SimRuntime stays null and the digital twin handlers always route events to their
        // observers.
        if (IgId.HasValue)
        {
            InvocationGridSignals.RunSimulation += HandleRunSimulationEvent;
            InvocationGridSignals.RekeySimulation += HandleRekeySimulationEvent;
        }
        else
        {
            Logger.LogInformation("IG ID is not available, module is not running in an Invocation Grid.");
        }

        ModuleConfigCache = ModuleConfigs.GetCache(GridConnection);
        _metricsManager = metricsManager;
        // The metrics manager receives a logger from this package's factory, replacing whatever it
        // held before.
        _metricsManager.Logger = LoggerFactory.CreateLogger<MetricsManager>();

        // The cache name is fixed in code, while the cache settings come from the
        // GlobalSharedCacheConfig configuration section.
        var sharedDataBuilder = new CacheBuilder<string, byte[]>("__aldator_shared_data", gridConnection, Configuration.GetSection("GlobalSharedCacheConfig"));
        GlobalSharedData = new AldatorClientSharedData(sharedDataBuilder.Build());

        // Dedicated cache for simulation timestamp property merges
        var mergeCacheBuilder = new CacheBuilder<string, SimulationMergeObject>(
            "__aldator_simulation_merge", gridConnection)
            .SetSerialization(SimulationMergeObject.Serialize, SimulationMergeObject.Deserialize)
            .SetClientCache("none", 0);
        // Unlike module caches, this one reads no configuration section and fixes its client cache
        // arguments in code.
        SimulationMergeCache = mergeCacheBuilder.Build();

        this.RulesEngineCache = new CacheBuilder<string, RuleBasedModelDefinition>(Constants.RulesEngineModelDefinitionsNamespace, GridConnection).SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>).Build();

        // The callback dictionary must exist before any Add*Module call, since each digital twin
        // and simulation registration adds an entry to it.
        AnomalyDetectionReloadCallbacks = new Dictionary<string, Action<string>>();

        // The retraining handler is registered for this Invocation Grid under the name "Reload ML
        // Algorithm". Its MLAlgorithmRetrained event feeds HandleMLAlgorithmRetrainedEvent.
        if (IgId != null)
        {
            var retrainHandler = new MLRetrainingInvokeOnceHandler(GridConnection, Logger);
            retrainHandler.MLAlgorithmRetrained += HandleMLAlgorithmRetrainedEvent;
            ServiceEvents.SetInvokeOnceHandler((uint)IgId, "Reload ML Algorithm", retrainHandler);
        }
    }

    private uint? GetIgId()
    {
        // Reads SYDAVAN_IG_ID. Unset, empty or whitespace returns null, and "42" returns 42. "abc",
        // "-1" or a value above uint.MaxValue fails to parse and throws ArgumentException, so a
        // bad value stops construction instead of being treated as absent.
        var id = Environment.GetEnvironmentVariable("SYDAVAN_IG_ID");
        if (string.IsNullOrWhiteSpace(id)) { 
            return null;
        }
        if (uint.TryParse(id, out uint result)) 
        {
            return result;
        }
        
        throw new ArgumentException($"Invalid Invocation Grid ID '{id}' was assigned to the SYDAVAN_IG_ID environment variable.");
    }

    /// <summary>
    /// Builds the module's cache under the module name, with settings from the
    /// AldatorModules:{moduleName}:CacheConfig section; module "Orders" reads
    /// AldatorModules:Orders:CacheConfig. The caller supplies the serializer pair, which is how
    /// rules-based and plain digital twins get different encodings.
    /// </summary>
    private Cache<string, T> BuildModuleCache<T>(string moduleName, Action<T, Stream> serializer, Func<Stream, T> deserializer)
    {
        var builder = new CacheBuilder<string, T>(moduleName, GridConnection, Configuration.GetSection($"AldatorModules:{moduleName}:CacheConfig"));
        builder.SetSerialization(serializer, deserializer);

        // Only the module named exactly MessageRecordingPlayer (ordinal, case-sensitive
        // comparison) gets a PartitionObjectStringKeyEncoder. Every other module keeps the
        // builder's default key encoding.
        if (moduleName == "MessageRecordingPlayer")
        {
            builder.SetKeyEncoder(new PartitionObjectStringKeyEncoder());
        }

        return builder.Build();
    }

    private ISharedData BuildSharedModelDataAccessor(string modelName, IConfiguration configuration)
    {
        // Creates per-model shared data in a cache named __aldator_{modelName}_shared_data,
        // configured from {modelName}:SharedCacheConfig at the configuration root rather than
        // under AldatorModules. For model "Pump" these are __aldator_Pump_shared_data and
        // Pump:SharedCacheConfig.
        var cacheBuilder = new CacheBuilder<string, byte[]>($"__aldator_{modelName}_shared_data", GridConnection, configuration.GetSection($"{modelName}:SharedCacheConfig"));
        return new AldatorClientSharedData(cacheBuilder.Build());
    }

    private void HandleMLAlgorithmRetrainedEvent(object sender, MLAlgorithmRetrainedEventArgs e)
    {
        // A notification for a model with no registered callback is ignored. Otherwise the
        // callback receives the name of the retrained algorithm.
        if (AnomalyDetectionReloadCallbacks.TryGetValue(e.ModelName, out Action<string>? callback))
        {
            callback.Invoke(e.AlgorithmName);
        }
    }

    /// <summary>
    /// Configures the Message module which handles processing event messages.
    /// The module configuration is registered with the AldaTor service instance.
    /// </summary>
    /// <typeparam name="TSydavanObject">The AldaTor Smart Object (SYDAVAN) type for the new Message module.</typeparam>
    /// <typeparam name="TMessageProcessor">The <see cref="IMessageProcessor"/> class for the new Message module.</typeparam>
    /// <param name="moduleName">The module name.</param>
    /// <param name="options"></param>
    public void AddMsgModule<TSydavanObject, TMessageProcessor>(string moduleName, MessageModuleOptions<TSydavanObject>? options = null) where TMessageProcessor : Aldator.Modules.Abstractions.MessageProcessor<TSydavanObject>
    {
        // Null options fall back to builder defaults, so the serializer pair used for the cache
        // and the IsJsonSerializer check below are always defined.
        var resolvedOptions = options ?? new MessageModuleOptionsBuilder<TSydavanObject>().Build();
        var messageCache = BuildModuleCache(moduleName, resolvedOptions.Serializer, resolvedOptions.Deserializer);
        var metrics = _metricsManager.CreateModuleMetrics(moduleName);
        var observer = new MessageModuleObserver<TSydavanObject, TMessageProcessor>(moduleName, this, messageCache, resolvedOptions, metrics);
        
        // The schema is published only for JSON-serialized objects. Any other serializer leaves
        // the schema cache without an entry for this module.
        if (resolvedOptions.IsJsonSerializer)
        {
            var objectPropertyInfo = GetSydavanObjectPropertyInfo<TSydavanObject>();
            var sydavanObjectInfoResponse = _sydavanObjectPropertyInfoCache.AddOrUpdate(moduleName, objectPropertyInfo);
            // Any outcome other than added or updated throws before the event handler is attached,
            // so a module whose schema write fails never receives posted events.
            if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
            {
                throw new Exception($"Unexpected result writing object property info for module '{moduleName}' with response: {sydavanObjectInfoResponse.Result}");
            }
        }

        // Events posted to objects in this module's cache go to the observer. The handler is
        // attached last, once the cache and schema are in place.
        ServiceEvents.SetPostedEventHandler(messageCache, observer.HandlePostEventAsync);
    }

    /// <summary>
    /// Configures the Digital Twin module which handles processing digital twins.
    /// The module configuration is registered with the AldaTor service instance.
    /// </summary>
    /// <typeparam name="TDigitalTwinModel">The DigitalTwin class for the new module.</typeparam>
    /// <typeparam name="TMessageProcessor">The DigitalTwin message processor for the new module.</typeparam>
    /// <param name="modelName"></param>
    public void AddDigitalTwinModule<TDigitalTwinModel, TMessageProcessor>(string modelName) 
        where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
        where TMessageProcessor : Aldator.Modules.DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
    {
        // The flag is set before the shared registration path, which reads it to choose the
        // serializer and the schema source. It is a package-wide property, so it reflects
        // whichever digital twin module was added most recently.
        IsRulesBasedModel = false;
        AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(modelName);
    }

    /// <summary>
    /// Internal method used to add rule based models to the module package.
    /// </summary>
    /// <typeparam name="TDigitalTwinModel"></typeparam>
    /// <typeparam name="TMessageProcessor"></typeparam>
    /// <param name="modelName"></param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public void AddRuleBasedDigitalTwinModule<TDigitalTwinModel, TMessageProcessor>(string modelName)
        where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
        where TMessageProcessor : Aldator.Modules.DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
    {
        // Follows the same path as AddDigitalTwinModule with the flag set to true. That switches
        // the cache to rule-based serialization and takes both schemas from the observer instead
        // of from reflection.
        IsRulesBasedModel = true;
        AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(modelName);
    }

    /// <summary>
    /// API module registration with custom options.
    /// </summary>
    /// <typeparam name="TSydavanObject">The AldaTor Smart Object (SYDAVAN) type for the new Message module.</typeparam>
    /// <typeparam name="TApiProcessor">The <see cref="IApiProcessor"/> class for the new Message module.</typeparam>
    /// <param name="moduleName">The module name.</param>
    /// <param name="options"></param>
    /// <returns>A builder to support fluent include methods (.IncludeMetadata(), .IncludeGeospatial())</returns>
    public ApiModuleRegistration<TSydavanObject> AddApiModule<TSydavanObject, TApiProcessor>(string moduleName, ApiModuleOptions<TSydavanObject>? options = null)  where TApiProcessor : ApiProcessor<TSydavanObject>
    {
        // Null options fall back to builder defaults, as for message modules. The schema write
        // below likewise happens only for a JSON serializer, and any outcome other than added or
        // updated throws.
        var resolvedOptions = options ?? new ApiModuleOptionsBuilder<TSydavanObject>().Build();

        var apiCache = BuildModuleCache(moduleName, resolvedOptions.Serializer, resolvedOptions.Deserializer);
        var metrics = _metricsManager.CreateModuleMetrics(moduleName);
        var observer = new ApiModuleObserver<TSydavanObject, TApiProcessor>(moduleName, this, apiCache, resolvedOptions, metrics);

        if (resolvedOptions.IsJsonSerializer)
        {
            var objectPropertyInfo = GetSydavanObjectPropertyInfo<TSydavanObject>();
            var sydavanObjectInfoResponse = _sydavanObjectPropertyInfoCache.AddOrUpdate(moduleName, objectPropertyInfo);
            if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
            {
                throw new Exception($"Unexpected result writing object property info for module '{moduleName}' with response: {sydavanObjectInfoResponse.Result}");
            }
        }

        // API modules answer single-object invocations on their cache rather than posted events.
        ServiceEvents.SetSingleObjectInvokeAsyncHandler(apiCache, observer.HandleSmiEvalAsync);

        // The returned registration shares this module's cache and metrics, so fluent include
        // calls act on the same module.
        return new ApiModuleRegistration<TSydavanObject>(moduleName, apiCache, metrics, this);
    }

    /// <summary>
    /// Shared logic to add a digital twin module to the package.
    /// </summary>
    private void AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(string modelName)
                where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
                where TMessageProcessor : Aldator.Modules.DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
    {

        // Options always come from builder defaults. Unlike message and API modules, callers
        // cannot supply their own.
        DigitalTwinModuleOptions<TDigitalTwinModel> resolvedOptions = new DigitalTwinModuleOptionsBuilder<TDigitalTwinModel>().Build();
        Cache<string, TDigitalTwinModel> digitalTwinCache;
        // Rules-based models use RuleBasedModuleSerialization for their cache, and plain models
        // use DefaultModuleSerialization.
        if (!IsRulesBasedModel)
        {
            digitalTwinCache = BuildModuleCache(modelName, DefaultModuleSerialization.Serialize<TDigitalTwinModel>, DefaultModuleSerialization.Deserialize<TDigitalTwinModel>);
        }
        else
        {
            digitalTwinCache = BuildModuleCache(modelName, RuleBasedModuleSerialization.Serialize<TDigitalTwinModel>, RuleBasedModuleSerialization.Deserialize<TDigitalTwinModel>);
        }
        var metrics = _metricsManager.CreateDigitalTwinMetrics(modelName);
        var sharedModelDataAccessor = BuildSharedModelDataAccessor(modelName, Configuration);
        var timerManagerLogger = LoggerFactory.CreateLogger($"DigitalTwinTimerManager[{modelName}]");
        // The timer manager is bound to this cache through its Id and is shared by the observer
        // and the registration.
        var timerManager = new DigitalTwinTimerManager<TDigitalTwinModel>(this, timerManagerLogger, modelName, digitalTwinCache.Id);
        // DigitalTwinModelKind.RealTime separates this observer from the one AddSimulationModule
        // creates with the Simulation kind. The observer and the registration share the same
        // shared-data accessor.
        var observer = new DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor>(modelName, this, digitalTwinCache, metrics, timerManager, resolvedOptions, _httpClientFactory, sharedModelDataAccessor, DigitalTwinModelKind.RealTime);

        var modelRegistration = new RealtimeModelRegistration<TDigitalTwinModel, TMessageProcessor>(
            modelName,
            digitalTwinCache,
            sharedModelDataAccessor,
            this,
            metrics,
            timerManager) { AnomalyDetectionProviders = observer.AnomalyDetectionProviders };

        // Keyed by cache Id. A second module whose cache Id is already present makes this Add
        // throw.
        SimRegistrations.Add(digitalTwinCache.Id, modelRegistration);

        // Adding a model name that is already present throws, including a name already used by
        // AddSimulationModule, because both methods add to this dictionary.
        AnomalyDetectionReloadCallbacks.Add(modelName, observer.RefreshAnomalyDetectionProvider);

        // Note: ServiceEvents applies to a specific simulation ID (i.e. one that has .Connect() called on it).
        // Our invocation grid assignment design means that a namespace can have multiple sim IDs that may be running concurrently.

        // Handles events posted to the realtime cache object for this module's model.
        ServiceEvents.SetPostedEventHandler(digitalTwinCache, (stringKey, postEventPayload) =>
        {
            // SimRuntime is read when each event arrives, not when the handler is attached. The
            // same handler therefore sends events to the simulation runtime while a run is active
            // and back to the observer after a stop.
            return SimRuntime != null
                ? SimRuntime.HandlePostEventAsync<TDigitalTwinModel, TMessageProcessor>(modelRegistration, stringKey, postEventPayload)
                : observer.HandlePostEventAsync(stringKey, postEventPayload);
        });

        // Handles SMI requests for this module's model.
        ServiceEvents.SetSingleObjectInvokeAsyncHandler(digitalTwinCache, (stringKey, smiArgs) =>
        {
            // SMI calls use the same SimRuntime check, and the registration and generic type
            // arguments are forwarded to the runtime.
            return SimRuntime != null
                    ? SimRuntime.HandleSmiEvalAsync<TDigitalTwinModel, TMessageProcessor>(modelRegistration, stringKey, smiArgs)
                    : observer.HandleSmiEvalAsync(stringKey, smiArgs);
        });

        // Plain models get three reflection-built documents: the widget schema, the CSV-init
        // schema and the AI metadata. Each write must end as added or updated, or registration
        // throws.
        if (!IsRulesBasedModel)
        {
            var objectPropertyInfo = GetSydavanObjectPropertyInfo<TDigitalTwinModel>();
            var sydavanObjectInfoResponse = _sydavanObjectPropertyInfoCache.AddOrUpdate(modelName, objectPropertyInfo);
            if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
            {
                throw new Exception($"Unexpected result writing object property info for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
            }

            // The CSV schema uses finer numeric names than the widget schema: an int member maps
            // to "integer" here and to "number" in the widget schema.
            var modelPropertyInfo = BuildModelPropertyInfoForCsv<TDigitalTwinModel>();
            sydavanObjectInfoResponse = _csvInitPropertyInfoCache.AddOrUpdate(modelName, modelPropertyInfo);
            if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
            {
                throw new Exception($"Unexpected result writing object property info (CSV) for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
            }

            // AI metadata goes to its own cache, keyed by model name.
            var moduleMetadata = BuildModelAiMetadata<TDigitalTwinModel>();
            var metaResponse = ModuleAiMetadataStatics.GetCache(GridConnection).AddOrUpdate(modelName, moduleMetadata);
            if (metaResponse.Result != ServerResult.Added && metaResponse.Result != ServerResult.Updated)
            {
                throw new Exception($"Unexpected result writing AI metadata for module '{modelName}' with response: {metaResponse.Result}");
            }
        }
        // For rules-based models, input telemetry schema (targetted by widgets) should come from the SchemaForInputTelemetry
        else
        {
            // The false argument yields the schema stored in the object property info cache, and
            // true yields the CSV-init schema. A null result skips that write, leaving no entry
            // for the model. No AI metadata is written for rules-based models.
            var objectPropertyInfo = observer.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, false);
            if (objectPropertyInfo != null)
            {
                var sydavanObjectInfoResponse = _sydavanObjectPropertyInfoCache.AddOrUpdate(modelName, objectPropertyInfo);
                if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
                }
            }
            var modelPropertyInfo = observer.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, true);
            if (modelPropertyInfo != null)
            {
                var sydavanObjectInfoResponse = _csvInitPropertyInfoCache.AddOrUpdate(modelName, modelPropertyInfo);
                if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info (CSV) for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
                }
            }
        }
    }

    /// <summary>
    /// Post the SYDAVAN object When creating schema for AI
    /// </summary>
    public static Dictionary<string, string> GetSydavanObjectPropertyInfo<TSydavanObject>()
    {
        // Walks the public instance members of the type, inherited ones included, and maps each
        // field or non-indexed property to "string", "number" or "boolean". Members of any other
        // type are left out: int Count and double Temp both map to "number", while int?, DateTime
        // or List<T> members produce no entry.
        var objectType = typeof(TSydavanObject);

        var properties = new Dictionary<string, string>();        
        // These two member names are excluded from every schema and metadata object built in this
        // class.
        var ignoredMemberNames = new List<string>() { "SourceNamespaceAppId", "NextSimulationTimeUnixMsec" };
        // GetMembers also returns methods, events, constructors and nested types, and the
        // member-type checks below skip them.
        var fieldsAndPropertyInfos = objectType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        
        foreach(var info in fieldsAndPropertyInfos)
        {
            if (ignoredMemberNames.Contains(info.Name))
            {
                continue;
            }

            Type memberType;
            if(info.MemberType == MemberTypes.Field)
            {
                var fieldInfo = (FieldInfo)info;
                memberType = fieldInfo.FieldType;
            } else if(info.MemberType == MemberTypes.Property)
            {
                var propertyInfo = (PropertyInfo)info;
                // Indexers are skipped because they have no single value to describe.
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                memberType = propertyInfo.PropertyType;
            } else
            {
                continue;
            }

            // Only exact type matches count, so nullable value types such as int? fall through
            // every branch and are dropped.
            if (memberType == typeof(string))
            {
                properties.Add(info.Name, "string");
            } 
            else if (memberType == typeof (byte) || memberType == typeof(sbyte) ||
                     memberType == typeof(short) || memberType == typeof(ushort) ||
                     memberType == typeof(int) || memberType == typeof(uint) ||
                     memberType == typeof(long) || memberType == typeof(ulong) ||
                     memberType == typeof(float) || memberType == typeof(double) || memberType == typeof(decimal))
            {
                properties.Add(info.Name, "number");
            }
            else if (memberType == typeof(bool))
            {
                properties.Add(info.Name, "boolean");
            } else if(memberType.IsEnum)
            {
                // Any enum is listed as a number, whatever its underlying type.
                properties.Add(info.Name, "number");
            }
        }

        // A type with no supported members yields an empty dictionary, which is still written to
        // the cache by the callers.
        return properties;
    }

    private static Dictionary<string, string> BuildModelPropertyInfoForCsv<TSydavanObject>()
    {
        // Walks the same members as GetSydavanObjectPropertyInfo. Integral types map to "integer";
        // float, double and decimal map to "double". Any other type becomes "unsupported" instead
        // of being dropped, so every field and non-indexed property is listed: long Id gives
        // "integer", decimal Price gives "double", DateTime Seen gives "unsupported".
        var modelType = typeof(TSydavanObject);

        var ignoredMemberNames = new List<string>() { "SourceNamespaceAppId", "NextSimulationTimeUnixMsec" };
        var properties = new Dictionary<string, string>();
        var fieldsAndPropertyInfos = modelType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

        foreach (var info in fieldsAndPropertyInfos)
        {
            if (ignoredMemberNames.Contains(info.Name))
            {
                continue;
            }

            Type memberType;
            if (info.MemberType == MemberTypes.Field)
            {
                var fieldInfo = (FieldInfo)info;
                memberType = fieldInfo.FieldType;
            }
            else if (info.MemberType == MemberTypes.Property)
            {
                var propertyInfo = (PropertyInfo)info;
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                memberType = propertyInfo.PropertyType;
            }
            else
            {
                continue;
            }

            if (memberType == typeof(string))
            {
                properties.Add(info.Name, "string");
            }
            else if (memberType == typeof(byte) || memberType == typeof(sbyte) ||
                     memberType == typeof(short) || memberType == typeof(ushort) ||
                     memberType == typeof(int) || memberType == typeof(uint) ||
                     memberType == typeof(long) || memberType == typeof(ulong))
            {
                properties.Add(info.Name, "integer");
            } else if (memberType == typeof(float) || memberType == typeof(double) || memberType == typeof(decimal))
            {
                properties.Add(info.Name, "double");
            }
            else if (memberType == typeof(bool))
            {
                properties.Add(info.Name, "boolean");
            }
            else if (memberType.IsEnum)
            {
                // Enums map to "integer" here, against "number" in the widget schema.
                properties.Add(info.Name, "integer");
            } else
            {
                // Every remaining type lands here, including nullable value types, char and
                // collections.
                properties.Add(info.Name, "unsupported");
            }
        }

        return properties;
    }

    private static ModuleAiMetadata BuildModelAiMetadata<TSydavanObject>()
    {
        // Builds AI-facing metadata from the class's ModuleAiMetadataAttribute and each member's
        // PropertyAiMetadataAttribute. Without the class attribute, Description is null and
        // KeyProperties is empty.
        var ignoredMemberNames = new List<string>() { "SourceNamespaceAppId", "NextSimulationTimeUnixMsec" };
        var modelType = typeof(TSydavanObject);
        var metadataAttribute = modelType.GetCustomAttribute<ModuleAiMetadataAttribute>();

        // KeyProperties comes from a comma-separated list. "Id, , Name ,Missing" splits to "Id", "
        // ", " Name ", "Missing", is trimmed to "Id", "", "Name", "Missing", and loses the blank,
        // leaving Id, Name and Missing before the existence filter below.
        var moduleMetaData = new ModuleAiMetadata
        {
            Name = modelType.Name,
            Description = metadataAttribute?.Description,
            KeyProperties = metadataAttribute?.KeyProperties?
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList() ?? new List<string>(),
            Properties = new List<PropertyAiMetadata>()
        };

        // Unlike the two schema builders, this includes every field and non-indexed property
        // regardless of its type.
        var fieldsAndPropertyInfos = modelType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

        foreach (var info in fieldsAndPropertyInfos)
        {
            if (ignoredMemberNames.Contains(info.Name))
            {
                continue;
            }

            Type memberType;
            if (info.MemberType == MemberTypes.Field)
            {
                var fieldInfo = (FieldInfo)info;
                memberType = fieldInfo.FieldType;
            }
            else if (info.MemberType == MemberTypes.Property)
            {
                var propertyInfo = (PropertyInfo)info;
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                memberType = propertyInfo.PropertyType;
            }
            else
            {
                continue;
            }

            // Type holds the CLR short name: int becomes "Int32" and int? becomes "Nullable`1".
            var propertyMetaData = new PropertyAiMetadata
            {
                Name = info.Name,
                Type = memberType.Name //maps string => String
            };

            // A member without the attribute is still listed, keeping PropertyAiMetadata's
            // defaults for description, units and range.
            var propertyAttribute = info.GetCustomAttribute<PropertyAiMetadataAttribute>();
            if (propertyAttribute != null)
            {
                propertyMetaData.Description = propertyAttribute.Description;
                propertyMetaData.Units = propertyAttribute.Units;
                propertyMetaData.MinValue = propertyAttribute.MinValue;
                propertyMetaData.MaxValue = propertyAttribute.MaxValue;
            }

            moduleMetaData.Properties.Add(propertyMetaData);
        }

        // Only emit key properties that actually exist on the model.
        var propertyNames = moduleMetaData.Properties
            .Select(p => p.Name)
            .ToHashSet(StringComparer.Ordinal);

        // Continuing the example above, a model with Id and Name but no Missing member ends with
        // KeyProperties Id, Name. Matching is ordinal, so "id" would not match Id.
        moduleMetaData.KeyProperties = moduleMetaData.KeyProperties
            .Where(name => propertyNames.Contains(name))
            .ToList();

        return moduleMetaData;
    }

    private List<ProviderDirectoryItem> GetProviderDirectory(string directoryKey)
    {
        // Reads one directory object. Retrieved returns the stored list, not found returns an
        // empty list, and any other server result throws with the directory key in the message.
        var directoryResponse = _providerDirectoryCache.Read(directoryKey);
        switch (directoryResponse.Result)
        {
            case ServerResult.Retrieved: return directoryResponse.Value;
            case ServerResult.NotFound: return new List<ProviderDirectoryItem>(0);
            default: throw new Exception($"Unexpected response from AldaTor service while reading {directoryKey} object: {directoryResponse.Result}.");
        }
    }

    /// <summary>
    /// Configures the Simulation module which handles processing simulated digital twins.
    /// The module configuration is registered with the AldaTor service instance.
    /// </summary>
    /// <typeparam name="TDigitalTwinModel"></typeparam>
    /// <typeparam name="TMessageProcessor"></typeparam>
    /// <param name="modelName"></param>
    public void AddSimulationModule<TDigitalTwinModel, TSimulationProcessor, TMessageProcessor>(string modelName)
        where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
        where TSimulationProcessor : Aldator.Modules.DigitalTwin.Abstractions.SimulationProcessor<TDigitalTwinModel>
        where TMessageProcessor : Aldator.Modules.DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
    {
        // Simulation modules never change IsRulesBasedModel. Plain models use the default serializer
        // and reflection-built schemas; a rules-based model (the rules-engine worker sets the flag
        // first) keeps the rule-based serializer and the schemas of its definition.
        var resolvedOptions = new DigitalTwinModuleOptionsBuilder<TDigitalTwinModel>().Build();

        var digitalTwinCache = !IsRulesBasedModel ? BuildModuleCache<TDigitalTwinModel>(modelName, DefaultModuleSerialization.Serialize<TDigitalTwinModel>, DefaultModuleSerialization.Deserialize<TDigitalTwinModel>)
            : BuildModuleCache<TDigitalTwinModel>(modelName, RuleBasedModuleSerialization.Serialize<TDigitalTwinModel>, RuleBasedModuleSerialization.Deserialize<TDigitalTwinModel>);
        var metrics = _metricsManager.CreateDigitalTwinMetrics(modelName);
        var sharedModelDataAccessor = BuildSharedModelDataAccessor(modelName, Configuration);
        var timerManagerLogger = LoggerFactory.CreateLogger($"DigitalTwinTimerManager[{modelName}]");
        // The timer manager is passed only to the observer here; the simulation registration is
        // built without one.
        var timerManager = new DigitalTwinTimerManager<TDigitalTwinModel>(this, timerManagerLogger, modelName, digitalTwinCache.Id);
        // The Simulation kind marks this observer as serving simulated twins rather than real-time
        // ones.
        var observer = new DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor>(modelName, this, digitalTwinCache, metrics, timerManager, resolvedOptions, _httpClientFactory, sharedModelDataAccessor, DigitalTwinModelKind.Simulation);
        // Simulation and digital twin modules add to the same callback dictionary, so a model name
        // that is already registered throws here.
        AnomalyDetectionReloadCallbacks.Add(modelName, observer.RefreshAnomalyDetectionProvider);

        var simModelRegistration = new SimulationModelRegistration<TDigitalTwinModel, TSimulationProcessor, TMessageProcessor>(
            modelName,
            digitalTwinCache,
            sharedModelDataAccessor,
            this,
            metrics) { AnomalyDetectionProviders = observer.AnomalyDetectionProviders };

        // The same cache-Id rule applies as for real-time registrations, since both kinds share
        // this dictionary.
        SimRegistrations.Add(digitalTwinCache.Id, simModelRegistration);

        // Note: ServiceEvents applies to a specific simulation ID (i.e. one that has .Connect() called on it).
        // Our invocation grid assignment design means that a namespace can have multiple sim IDs that may be running concurrently.

        // Handles events posted to the realtime cache object for this module's model.
        ServiceEvents.SetPostedEventHandler(digitalTwinCache, (stringKey, postEventPayload) =>
        {
            // As for real-time modules, each event is routed according to whether a simulation run
            // exists at that moment.
            return SimRuntime != null
                ? SimRuntime.HandlePostEventAsync<TDigitalTwinModel, TMessageProcessor>(simModelRegistration, stringKey, postEventPayload)
                : observer.HandlePostEventAsync(stringKey, postEventPayload);
        });

        // Handles SMI requests for this module's model.
        ServiceEvents.SetSingleObjectInvokeAsyncHandler(digitalTwinCache, (stringKey, smiArgs) =>
        {
            return SimRuntime != null
                ? SimRuntime.HandleSmiEvalAsync<TDigitalTwinModel, TMessageProcessor>(simModelRegistration, stringKey, smiArgs)
                : observer.HandleSmiEvalAsync(stringKey, smiArgs);
        });

        // Simulation models get only the widget and CSV schemas; no AI metadata entry is created.
        var objectPropertyInfo = !IsRulesBasedModel ? GetSydavanObjectPropertyInfo<TDigitalTwinModel>() : observer.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, false)!;
        var sydavanObjectInfoResponse = _sydavanObjectPropertyInfoCache.AddOrUpdate(modelName, objectPropertyInfo);
        if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
        {
            throw new Exception($"Unexpected result writing object property info for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
        }

        var modelPropertyInfo = !IsRulesBasedModel ? BuildModelPropertyInfoForCsv<TDigitalTwinModel>() : observer.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, true)!;
        sydavanObjectInfoResponse = _csvInitPropertyInfoCache.AddOrUpdate(modelName, modelPropertyInfo);
        if (sydavanObjectInfoResponse.Result != ServerResult.Added && sydavanObjectInfoResponse.Result != ServerResult.Updated)
        {
            throw new Exception($"Unexpected result writing object property info (CSV) for module '{modelName}' with response: {sydavanObjectInfoResponse.Result}");
        }
    }

    private void HandleRunSimulationEvent(object sender, RunSimulationEventArgs eventArgs)
    {
        // The raw flags are read as RunSimulationEventFlags, and Start is checked before Stop.
        // Values 1 and 5 start a run, 2 and 6 stop it, 3 also starts because Start wins, and 0 or
        // 4 runs a time step.
        var simulationFlags = (RunSimulationEventFlags)eventArgs.SimulationFlags;
        // A step commits unless SuppressCheckpoint is set: flags 0 give commitChanges true, and
        // flags 4 give false.
        var commitChanges = !simulationFlags.HasFlag(RunSimulationEventFlags.SuppressCheckpoint);
        if (simulationFlags.HasFlag(RunSimulationEventFlags.Start))
        {
            // Start a new simulation
            var simLogger = LoggerFactory.CreateLogger<SimulationRuntime>();
            // A start while a run exists disposes the old runtime first, so the package holds at
            // most one SimRuntime.
            if (SimRuntime != null)
            {
                // Can only run one simulation at a time
                Logger.LogWarning("Received simulation start event while a simulation is already running. Stopping current simulation and starting new one.");
                SimRuntime.Dispose();
                SimRuntime = null;
            }

            var runtime = new SimulationRuntime(this, simLogger);
            SimRuntime = runtime;
            Logger.LogInformation("Starting new simulation with start time {SimStartTime}, SimRunId {SimRunId}.", eventArgs.SimulationTime, SimRuntime.SimRunId);
            // Start runs on the thread pool, so the signal handler returns at once. A failure
            // appears only as an error logged by the continuation and is not reported to the
            // sender.
            Task.Run(() => runtime.StartNewSimulationAsync(eventArgs.SimulationTime))
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Logger.LogError(t.Exception, "Error occurred while starting simulation with SimRunId {SimRunId}.", runtime.SimRunId);
                    }
                });
        }
        else if (simulationFlags.HasFlag(RunSimulationEventFlags.Stop))
        {
            Logger.LogInformation("Stopping simulation with SimRunId {SimRunId}.", SimRuntime?.SimRunId);
            // Stop the current simulation run
            if (SimRuntime != null)
            {
                // Stop blocks the signal thread until StopSimulationAsync finishes, then disposes
                // and clears the runtime so later events go to the observers. A stop with no
                // active run only logs.
                SimRuntime.StopSimulationAsync().GetAwaiter().GetResult();
                SimRuntime.Dispose();
                SimRuntime = null;
            }
        }
        else
        {
            // Run one simulation time step
            Logger.LogDebug("Received simulation step event for timestep {SimTime}, SimRunId {SimRunId}.", eventArgs.SimulationTime, SimRuntime?.SimRunId);

            // A step that arrives with no active run is logged and dropped; no runtime is created
            // for it.
            if (SimRuntime is null)
            {
                Logger.LogError("Received simulation step event without an active simulation. Ignoring this event.");
                return;
            }

            // The step receives the simulation time, the iteration size in milliseconds and the
            // commit decision. Like start, it runs in the background and faults are only logged.
            var stepRuntime = SimRuntime;
            Task.Run(() => stepRuntime.RunSimulationStepAsync(eventArgs.SimulationTime, eventArgs.SimulationIterationSizeMS, commitChanges))
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Logger.LogError(t.Exception, "Error occurred while running simulation step for SimRunId {SimRunId}.", stepRuntime.SimRunId);
                    }
                });
        }
    }

    private void HandleRekeySimulationEvent(object sender, EventArgs e)
    {
        // Likely to happen because after a simulation is started, an IG working instance that receives the rekey event won't know about the active simulation.
        if (SimRuntime is null) {
            // A missing runtime is created here with a fresh SimRunId, so the rekey below always
            // has a runtime to act on.
            var simLogger = LoggerFactory.CreateLogger<SimulationRuntime>();
            SimRuntime = new SimulationRuntime(this, simLogger);
            Logger.LogInformation("Received simulation rekey event without an active simulation (assuming new IG working instance). Initializing new SimulationRuntime with SimRunId {SimRunId} to perform rekey.", SimRuntime.SimRunId);
        }

        Logger.LogInformation("Received simulation rekey event for SimRunId {SimRunId}.", SimRuntime.SimRunId);
        // RekeyAsync runs on the thread pool and the handler returns immediately. A fault is
        // logged with the run id.
        Task.Run(SimRuntime.RekeyAsync)
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Logger.LogError(t.Exception, "Error occurred while performing rekey for SimRunId {SimRunId}.", SimRuntime?.SimRunId);
                }
            });
    }

    /// <summary>
    /// Bit values for the simulation signal's flags. Each is a distinct power of two so they can be
    /// combined; Stop combined with SuppressCheckpoint gives 6.
    /// </summary>
    [Flags]
    public enum RunSimulationEventFlags : uint
    {
        None = 0,
        Start = 1,
        Stop = 2,
        SuppressCheckpoint = 4,
        RedoTimestep = 8,
    }
}
