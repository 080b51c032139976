/*
 * Connects modules to an AldaTor grid connection and registers them there. The constructor reads
 * the Invocation Grid ID from the environment and opens the shared caches: property info, provider
 * directories, provider definitions, module configs and global shared data. Each Add*Module call
 * builds a per-module cache with the chosen serialization and creates metrics and an observer. It
 * then publishes a property-name-to-type-name schema for the module and finally attaches the
 * observer's callbacks to the cache. The digital twin path reads the IsRulesBasedModel flag, which
 * each public wrapper sets just before calling the shared internal method, to pick both the
 * serializers and the schema source.
 */
namespace Aldator.Modules.Hosting
{
    using System.Collections.Generic;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;
    using Aldator.Client;
    using Aldator.Modules.Common;
    using Aldator.Modules.Abstractions;
    using Aldator.Modules.DigitalTwin.Abstractions;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Linq;

    /// <summary>
    /// Represents a package of AldaTor modules designed to work together in a common Invocation Grid.
    /// </summary>
    public class ModulePackage
    {
        /// <summary>
        /// Provider directory lists keyed by directory key; the constructor reads it once for the
        /// persistence directory and once for the alert directory.
        /// </summary>
        private readonly Cache<string, List<ProviderDirectoryItem>> _providerDirectoryCache;
        /// <summary>
        /// Schema maps keyed by module or model name, each mapping a member name to a JavaScript
        /// type name such as "string", "number" or "boolean".
        /// </summary>
        private readonly Cache<string, Dictionary<string, string>> _sydavanObjectPropertyInfoCache;
        /// <summary>
        /// Schema maps in the CSV vocabulary ("integer", "double", "boolean", "unsupported"), keyed
        /// the same way as the JavaScript-type cache and written only for digital twin modules.
        /// </summary>
        private readonly Cache<string, Dictionary<string, string>> _csvInitPropertyInfoCache;
        internal Cache<string, ModuleConfig> ModuleConfigCache;
        /// <summary>
        /// Supplies per-module metrics objects; the constructor also assigns its Logger, so it must
        /// not be null.
        /// </summary>
        private MetricsManager _metricsManager;
        private readonly System.Net.Http.IHttpClientFactory _httpClientFactory;

        internal GridConnection GridConnection { get; }
        internal IServiceProvider ServiceProvider { get; }
        internal uint? IgId { get; }
        internal ILoggerFactory LoggerFactory { get; }
        internal ILogger Logger { get; }
        internal IConfiguration Configuration { get; }
        internal UIAlerter UIAlerter { get; }
        internal MessageSender MessageSender { get; }
        /// <summary>
        /// Read once during construction; a missing directory object yields an empty list rather
        /// than null.
        /// </summary>
        internal IReadOnlyList<ProviderDirectoryItem> PersistenceProviderDirectory { get; private set; }
        internal IReadOnlyList<ProviderDirectoryItem> AlertProviderDirectory { get; private set; }
        internal Cache<string, string> PersistenceProviderDefinitionCache { get; }
        internal Cache<string, string> AlertProviderDefinitionCache { get; }

        /// <summary>
        /// Gets or sets a value indicating whether a rules-based model is being loaded.
        /// </summary>
        public bool IsRulesBasedModel { get; set; }

        /// <summary>
        /// Backed by a byte-array cache named "__aldator_shared_data" that the constructor builds
        /// at its last step.
        /// </summary>
        internal ISharedData GlobalSharedData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModulePackage"/> class that communicates through the
        /// specified AldaTor grid connection object.
        /// </summary>
        /// <param name="gridConnection">The connection object.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="httpClientFactory">Creates HttpClient instances.</param>
        /// <param name="configuration"></param>
        /// <param name="loggerFactory">Creates logger instances. Provide null to use the default logger factory.</param>
        /// <param name="metricsManager">The metrics manager instance.</param>
        public ModulePackage(
            GridConnection gridConnection,
            IServiceProvider serviceProvider,
            System.Net.Http.IHttpClientFactory httpClientFactory,
            IConfiguration configuration,
            ILoggerFactory loggerFactory,
            MetricsManager metricsManager)
        {
            this.GridConnection = gridConnection;
            this.Configuration = configuration;
            // A null factory falls back to the no-op factory, so Logger and the loggers handed to
            // UIAlerter and MetricsManager are never null.
            this.LoggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
            this.Logger = this.LoggerFactory.CreateLogger<ModulePackage>();
            this.ServiceProvider = serviceProvider;
            // Runs inside the constructor, so a malformed SYDAVAN_IG_ID value makes construction
            // throw before any cache is opened.
            this.IgId = this.GetIgId();
            this._httpClientFactory = httpClientFactory;
            this.MessageSender = new MessageSender(this.GridConnection);
            this.UIAlerter = new UIAlerter(this.GridConnection, this.LoggerFactory.CreateLogger<UIAlerter>());
            this._sydavanObjectPropertyInfoCache = SydavanObjectPropertyInfo.GetCache(this.GridConnection);
            this._csvInitPropertyInfoCache = SydavanObjectPropertyInfo.GetCsvInitCache(this.GridConnection);
            this._providerDirectoryCache = ProviderDirectory.GetCache(this.GridConnection);
            // Both directories depend on _providerDirectoryCache, so they must be read after the
            // line above has assigned it.
            this.PersistenceProviderDirectory = this.GetProviderDirectory(Constants.PersistenceProviderDirectoryKey);
            this.AlertProviderDirectory = this.GetProviderDirectory(Constants.AlertProviderDirectoryKey);
            this.PersistenceProviderDefinitionCache = ProviderDefinitions.GetCache(this.GridConnection, ProviderType.PersistenceProvider);
            this.AlertProviderDefinitionCache = ProviderDefinitions.GetCache(this.GridConnection, ProviderType.AlertProvider);
            // A missing IG ID is only logged; construction continues and IgId stays null.
            if (!this.IgId.HasValue)
            {
                this.Logger.LogInformation("IG ID is not available, module is not running in an Invocation Grid.");
            }
            this.ModuleConfigCache = ModuleConfigs.GetCache(this.GridConnection);
            this._metricsManager = metricsManager;
            this._metricsManager.Logger = this.LoggerFactory.CreateLogger<MetricsManager>();
            // Shared-data cache settings come from the "GlobalSharedCacheConfig" configuration
            // section.
            var gscb = new CacheBuilder<string, byte[]>("__aldator_shared_data", gridConnection, this.Configuration.GetSection("GlobalSharedCacheConfig"));
            this.GlobalSharedData = new AldatorClientSharedData(gscb.Build());
        }

        /// <summary>
        /// Adds a message module to the package.
        /// </summary>
        /// <typeparam name="TSydavanObject">The Sos type being processed.</typeparam>
        /// <typeparam name="TMessageProcessor">The class that processes messages.</typeparam>
        /// <param name="moduleName">The name of the module.</param>
        /// <param name="options">The options that this module will run with.</param>
        public void AddMsgModule<TSydavanObject, TMessageProcessor>(string moduleName, MessageModuleOptions<TSydavanObject> options = null)
                                                where TMessageProcessor : Abstractions.MessageProcessor<TSydavanObject>
        {
            // When options are omitted, defaults come from a fresh builder, so options is never
            // null below this block.
            if (options == null)
            {
                var optionsBuilder = new MessageModuleOptionsBuilder<TSydavanObject>();
                options = optionsBuilder.Build();
            }

            // The module cache uses whatever serializer pair the options carry; the cache name
            // equals the module name.
            var cache = this.BuildModuleCache<TSydavanObject>(moduleName, options.Serializer, options.Deserializer);
            var metrics = this._metricsManager.CreateModuleMetrics(moduleName);
            var eventHandler = new MessageModuleObserver<TSydavanObject, TMessageProcessor>(moduleName, this, cache, options, metrics);

            // Build module properties info
            if (options.IsJsonSerializer)
            {
                // Schema publication is limited to the JSON serializer case; with any other
                // serializer, no property info is written for this module.
                var properties = GetSydavanObjectPropertyInfo<TSydavanObject>();
                var response = this._sydavanObjectPropertyInfoCache.AddOrUpdate(moduleName, properties);
                // Any result other than Added or Updated throws here. The throw happens before the
                // handler is attached below, so the module's cache has no posted-event handler.
                if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info for module '{moduleName}' with response: {response.Result}");
                }
            }

            // Message modules receive only posted events; unlike digital twin modules, they get no
            // single-object invoke handler.
            ServiceEvents.SetPostedEventHandler(cache, eventHandler.HandlePostEventAsync);
        }

        /// <summary>
        /// Adds a digital twin module to the package.
        /// </summary>
        /// <typeparam name="TDigitalTwinModel">The digital twin model type being processed.</typeparam>
        /// <typeparam name="TMessageProcessor">The class that processes messages.</typeparam>
        /// <param name="modelName">The name of the model.</param>
        public void AddDigitalTwinModule<TDigitalTwinModel, TMessageProcessor>(string modelName)
                                        where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
                                        where TMessageProcessor : DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
        {
            // The flag is package-wide and stays set after the call, so it reflects the most
            // recent digital twin registration.
            this.IsRulesBasedModel = false;
            this.AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(modelName);
        }

        /// <summary>
        /// This API is for internal use only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public void AddRuleBasedDigitalTwinModule<TDigitalTwinModel, TMessageProcessor>(string modelName)
                                        where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
                                        where TMessageProcessor : DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
        {
            // Must be set before the internal call, which reads the flag twice: once to choose
            // serializers and once to choose how the schema is built.
            this.IsRulesBasedModel = true;
            this.AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(modelName);
        }

        private void AddDigitalTwinModuleInternal<TDigitalTwinModel, TMessageProcessor>(string modelName)
            where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
            where TMessageProcessor : DigitalTwin.Abstractions.MessageProcessor<TDigitalTwinModel>
        {
            // Digital twin modules always use builder defaults; callers cannot pass options.
            var options = new DigitalTwinModuleOptionsBuilder<TDigitalTwinModel>().Build();
            Cache<string, TDigitalTwinModel> cache;

            if (!this.IsRulesBasedModel)
            {
                // Plain digital twin models use the default module serialization; rules-based
                // models use the rules-engine serialization in the other branch.
                cache = this.BuildModuleCache<TDigitalTwinModel>(modelName, DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize);
            }
            else
            {
                cache = this.BuildModuleCache<TDigitalTwinModel>(modelName, DigitalTwin.RulesEngine.Common.RuleBasedModuleSerialization.Serialize, DigitalTwin.RulesEngine.Common.RuleBasedModuleSerialization.Deserialize);
            }

            var metrics = this._metricsManager.CreateDigitalTwinMetrics(modelName);
            var eventHandler = new DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor>(
                modelName,
                this,
                cache,
                metrics,
                options,
                this._httpClientFactory);

            // Set auto-imported methods.
            ServiceEvents.SetPostedEventHandler(cache, eventHandler.HandlePostEventAsync);
            // Digital twin caches get both handlers: posted events and single-object invoke.
            ServiceEvents.SetSingleObjectInvokeAsyncHandler(cache, eventHandler.HandleSmiEvalAsync);

            // Build module properties info
            if (!this.IsRulesBasedModel)
            {
                // Build module properties info
                var csharpModelProperties = GetSydavanObjectPropertyInfo<TDigitalTwinModel>();
                // Reflected schema for plain models; each write is checked, and any result other
                // than Added or Updated aborts registration with an exception.
                var response = this._sydavanObjectPropertyInfoCache.AddOrUpdate(modelName, csharpModelProperties);
                if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info for module '{modelName}' with response: {response.Result}");
                }

                // Build module properties info for csv
                var csvInitModelProperties = BuildModelPropertyInfoForCsv<TDigitalTwinModel>();
                // The CSV schema write happens only after the JavaScript-type write succeeded; a
                // failure here leaves that earlier write in place.
                response = this._csvInitPropertyInfoCache.AddOrUpdate(modelName, csvInitModelProperties);
                if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info (CSV) for module '{modelName}' with response: {response.Result}");
                }
            }
            else
            {
                // Rules-based schemas come from the observer rather than reflection; false
                // requests the widgets form and true the CSV form.
                var widgetsModelPropertyInfo = eventHandler.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, false);
                // A null schema is skipped silently, so a rules-based model may end up with no
                // property info entry.
                if (widgetsModelPropertyInfo != null)
                {
                    var response = this._sydavanObjectPropertyInfoCache.AddOrUpdate(modelName, widgetsModelPropertyInfo);
                    if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                    {
                        throw new Exception($"Unexpected result writing object property info for module '{modelName}' with response: {response.Result}");
                    }
                }

                var csvModelPropertyInfo = eventHandler.BuildRulesBasedModelSchemaInfoForWidgetsAndCsv(modelName, true);
                if (csvModelPropertyInfo != null)
                {
                    var response = this._csvInitPropertyInfoCache.AddOrUpdate(modelName, csvModelPropertyInfo);
                    if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                    {
                        throw new Exception($"Unexpected result writing object property info (CSV) for module '{modelName}' with response: {response.Result}");
                    }
                }
            }
        }

        /// <summary>
        /// Adds an API module to the package.
        /// </summary>
        /// <typeparam name="TSydavanObject">The Sos type being processed.</typeparam>
        /// <typeparam name="TApiProcessor">The class that processes invoke commands.</typeparam>
        /// <param name="moduleName">The name of the module.</param>
        /// <param name="options">The module output mode.</param>
        public void AddApiModule<TSydavanObject, TApiProcessor>(string moduleName, ApiModuleOptions<TSydavanObject> options = null)
                                        where TApiProcessor : ApiProcessor<TSydavanObject>
        {
            // Same defaulting as message modules, using the API options builder.
            if (options == null)
            {
                var optionsBuilder = new ApiModuleOptionsBuilder<TSydavanObject>();
                options = optionsBuilder.Build();
            }

            // Registration mirrors message modules except for the final step: API modules get an
            // invoke handler instead of a posted-event handler.
            var cache = this.BuildModuleCache<TSydavanObject>(moduleName, options.Serializer, options.Deserializer);
            var metrics = this._metricsManager.CreateModuleMetrics(moduleName);
            var eventHandler = new ApiModuleObserver<TSydavanObject, TApiProcessor>(moduleName, this, cache, options, metrics);

            // Build module properties info
            if (options.IsJsonSerializer)
            {
                // As with message modules, the schema is written only when the module uses the
                // JSON serializer.
                var properties = GetSydavanObjectPropertyInfo<TSydavanObject>();
                var response = this._sydavanObjectPropertyInfoCache.AddOrUpdate(moduleName, properties);
                if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
                {
                    throw new Exception($"Unexpected result writing object property info for module '{moduleName}' with response: {response.Result}");
                }
            }

            // API modules respond only to single-object invoke calls; no posted-event handler is
            // set.
            ServiceEvents.SetSingleObjectInvokeAsyncHandler(cache, eventHandler.HandleSmiEvalAsync);
        }

        /// <summary>
        /// Gets a dictionary of the C# object (SydavanObject or DigitalTwin) property names and their corresponding
        /// JavaScript type names.
        /// </summary>
        /// <typeparam name="TSydavanObject">The Sos type being processed.</typeparam>
        /// <returns>The property dictionary.</returns>
        public static Dictionary<string, string> GetSydavanObjectPropertyInfo<TSydavanObject>()
        {
            // Capture the schema of the C# object class as a property dictionary to support
            // persisting the schema to a separate object in the AldaTor grid.
            // Try to initialize AldaTor object instances in JavaScript in the grid.

            var ignorePropertyNames = new List<string>()
            {
                "SourceNamespaceAppId",
                "NextSimulationTimeUnixMsec"
            };

            // Walks public instance fields and properties. Example: members string Name, int
            // Count, double? Temp, an enum Status and bool Active yield {Name: "string", Count:
            // "number", Status: "number", Active: "boolean"}, while Temp is left out because
            // Nullable<double> matches none of the branches.
            var sydaVanObjectType = typeof(TSydavanObject);
            // Keys are member names; Add throws on a repeated name, so each name may appear only
            // once among the members returned.
            var properties = new Dictionary<string, string>();
            foreach (var memberInfo in sydaVanObjectType.GetMembers(
                                                            BindingFlags.Public |
                                                            BindingFlags.Instance |
                                                            BindingFlags.FlattenHierarchy
            ))
            {
                // These two names are excluded from the schema even when the type declares them.
                if (ignorePropertyNames.Contains(memberInfo.Name))
                {
                    continue;
                }

#pragma warning disable SX0025 // System.Reflection.Type.GetField is not supported on all platforms
#pragma warning disable SX0025 // System.Reflection.Type.GetProperty is not supported on all platforms
                // Only fields and properties get a type; methods, constructors, events and nested
                // types reach the final else and are skipped.
                Type type;
                if (memberInfo.MemberType == MemberTypes.Field)
                {
                    type = ((FieldInfo)memberInfo).FieldType;
                }
                else if (memberInfo.MemberType == MemberTypes.Property)
                {
                    var propertyInfo = (PropertyInfo)memberInfo;
                    // Indexers are skipped because they need arguments and do not represent a
                    // single stored value.
                    if (propertyInfo.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    type = propertyInfo.PropertyType;
                }
                else
                {
                    continue;
                }
#pragma warning restore SX0025 // System.Reflection.Type.GetField is not supported on all platforms
#pragma warning restore SX0025 // System.Reflection.Type.GetProperty is not supported on all platforms

                // Only exact type matches count: string, the built-in numeric types, bool and
                // enums. Any other type, including nullable or DateTime, adds no entry.
                if (type == typeof(string))
                {
                    properties.Add(memberInfo.Name, "string");
                }
                else if (
                    type == typeof(byte) ||
                    type == typeof(sbyte) ||
                    type == typeof(short) ||
                    type == typeof(ushort) ||
                    type == typeof(int) ||
                    type == typeof(uint) ||
                    type == typeof(long) ||
                    type == typeof(ulong) ||
                    type == typeof(float) ||
                    type == typeof(double) ||
                    type == typeof(decimal)
                )
                {
                    properties.Add(memberInfo.Name, "number");
                }
                else if (type == typeof(bool))
                {
                    properties.Add(memberInfo.Name, "boolean");
                }
                else if (type.IsEnum)
                {
                    // Enums are published as numbers, matching their underlying integral values.
                    properties.Add(memberInfo.Name, "number");
                }
            }

            return properties;
        }

        #region Private Methods
        /// <summary>
        /// Walks members the same way as GetSydavanObjectPropertyInfo but uses the CSV vocabulary,
        /// and unlike that method it adds an entry for every field or property that is not ignored
        /// or an indexer.
        /// </summary>
        private static Dictionary<string, string> BuildModelPropertyInfoForCsv<TSydavanObject>()
        {
            var ignorePropertyNames = new List<string>()
            {
                "SourceNamespaceAppId",
                "NextSimulationTimeUnixMsec"
            };

            var sydaVanObjectType = typeof(TSydavanObject);
            var properties = new Dictionary<string, string>();
            foreach (var memberInfo in sydaVanObjectType.GetMembers(
                                                            BindingFlags.Public |
                                                            BindingFlags.Instance |
                                                            BindingFlags.FlattenHierarchy
            ))
            {
                if (ignorePropertyNames.Contains(memberInfo.Name))
                {
                    continue;
                }

#pragma warning disable SX0025 // System.Reflection.Type.GetField is not supported on all platforms
#pragma warning disable SX0025 // System.Reflection.Type.GetProperty is not supported on all platforms
                Type type;
                if (memberInfo.MemberType == MemberTypes.Field)
                {
                    type = ((FieldInfo)memberInfo).FieldType;
                }
                else if (memberInfo.MemberType == MemberTypes.Property)
                {
                    var propertyInfo = (PropertyInfo)memberInfo;
                    if (propertyInfo.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    type = propertyInfo.PropertyType;
                }
                else
                {
                    continue;
                }

                // For the same example type, this yields Name "string", Count "integer", Temp
                // "unsupported", Status "integer" and Active "boolean".
                if (type == typeof(string))
                {
                    properties.Add(memberInfo.Name, "string");
                }
                else if (
                    type == typeof(byte) ||
                    type == typeof(sbyte) ||
                    type == typeof(short) ||
                    type == typeof(ushort) ||
                    type == typeof(int) ||
                    type == typeof(uint) ||
                    type == typeof(long) ||
                    type == typeof(ulong)
                )
                {
                    // Integral types are reported as "integer", so CSV input can be checked for
                    // whole numbers.
                    properties.Add(memberInfo.Name, "integer");
                }
                else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    // float, double and decimal are reported together as "double".
                    properties.Add(memberInfo.Name, "double");
                }
                else if (type == typeof(bool))
                {
                     properties.Add(memberInfo.Name, "boolean");
                }
                else if (type.IsEnum)
                {
                    properties.Add(memberInfo.Name, "integer");
                }
                else
                {
                    // Members of any other type are listed as "unsupported" rather than dropped,
                    // so the CSV schema still names them.
                    properties.Add(memberInfo.Name, "unsupported");
                }
            }

            return properties;
        }

        private Cache<string, TSydavanObject> BuildModuleCache<TSydavanObject>(
                string moduleName,
                Action<TSydavanObject, System.IO.Stream> serializer,
                Func<System.IO.Stream, TSydavanObject> deserializer)
        {
            // Per-module cache settings come from a section named after the module; for example, a
            // module "Orders" reads "AldatorModules:Orders:CacheConfig".
            var cb = new CacheBuilder<string, TSydavanObject>(moduleName, this.GridConnection, this.Configuration.GetSection($"AldatorModules:{moduleName}:CacheConfig"));
            // The serializer pair must be set before Build so the built cache uses it for values.
            cb.SetSerialization(serializer, deserializer);
            return cb.Build();
        }

        /// <summary>
        /// Turns a directory read into a list, or throws when the read fails.
        /// </summary>
        private List<ProviderDirectoryItem> GetProviderDirectory(string directoryKey)
        {
            //Attempt to read the provider directory object and convert it to the expected value
            var response = this._providerDirectoryCache.Read(directoryKey);

            switch (response.Result)
            {
                // A found object is returned as stored.
                case ServerResult.Retrieved:
                    return response.Value;
                // A missing directory object counts as an empty directory, so callers can iterate
                // without a null check.
                case ServerResult.NotFound:
                    return new List<ProviderDirectoryItem>(0);
                // Any other server result aborts with an exception that names the directory key.
                default:
                    throw new Exception($"Unexpected response from AldaTor service while reading {directoryKey} object: {response.Result}.");
            }
        }

        private uint? GetIgId()
        {
            // The Invocation Grid ID is taken only from this environment variable.
            var igIdString = Environment.GetEnvironmentVariable("SYDAVAN_IG_ID");
            // Null, empty or whitespace-only values mean the module is not running in an
            // Invocation Grid.
            if (string.IsNullOrWhiteSpace(igIdString))
            {
                return null;
            }

            // The value must parse as an unsigned 32-bit integer; for example, "42" gives 42,
            // while "-1", "abc" or "4294967296" fail and fall through to the throw.
            if (uint.TryParse(igIdString, out var igIdUint))
            {
                return igIdUint;
            }

            throw new ArgumentException($"Invalid Invocation Grid ID '{igIdString}' was assigned to the SYDAVAN_IG_ID environment variable.");
        }
        #endregion
    }
}
