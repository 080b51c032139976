/*
 * Stores typed twin objects as a component of twins in Azure Digital Twins and reads them back,
 * and also lists models, twin ids, model properties and single property values. A save turns the
 * object into a flat property-value DTO, sends it as a JSON Patch on the twin, and creates the
 * whole twin when the patch returns 404. Saves for one twin are spaced by a minimum interval kept
 * in a last-updated map. Throttled (429) or too-early saves are parked in a dictionary that a
 * timer resends, and a per-twin semaphore keeps SaveAsync and those resends from overlapping. One
 * of the two initialization paths must run first, because every remote call goes through the
 * client they create.
 */
using Azure;
using Azure.Core;
using Azure.DigitalTwins.Core;
using Azure.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
#pragma warning disable CA1849 // Call async methods when in an async method

    /// <summary>
    /// An instance of an Azure Digital Twins provider with the POCO implementation
    /// </summary>
    public class ADTPersistenceProvider<TSydavanObject>
        : PersistenceProvider<TSydavanObject>, IAzureDigitalTwinsProvider
    {
        /// <summary>
        /// Holds the tenant, client credentials, endpoint and persistence interval that
        /// InitializeAsync reads. Only the first constructor sets it, so an instance built from raw
        /// credentials must not go through InitializeAsync.
        /// </summary>
        AzureDigitalTwinsPersistenceProviderDefinition _providerDef;
        /// <summary>
        /// Stream converters supplied by generated code; the constructor rejects null for both.
        /// </summary>
        private readonly Func<Stream, TSydavanObject> _deserializer;
        private readonly Action<TSydavanObject, Stream> _serializer;
        /// <summary>
        /// Created by InitializeAsync or InitializeDirect and used by every remote call below, so
        /// nothing that touches the service may run before one of them.
        /// </summary>
        private DigitalTwinsClient _dtClient;
        /// <summary>
        /// The definition of the model named by ModuleName. Fetching it doubles as the check that
        /// the model exists, because a 404 on that call becomes a descriptive exception.
        /// </summary>
        private DigitalTwinsModelData _modelData;
        private ILogger _logger;

        /// <summary>
        /// Only InitializeAsync sets this, and only after the model lookup succeeds. An instance
        /// set up by InitializeDirect keeps it false, so its LoadAsync and SaveAsync just log and
        /// return while the property and query methods still work.
        /// </summary>
        private bool _isEnabledAndInitialized;

        // The date and time of the last time data was written to the corresponding twin instances in Azure
        private ConcurrentDictionary<string, DateTime> _lastUpdated;
        /// <summary>
        /// Read-only view of the per-twin timestamps of the last successful patch. It stays null
        /// until an initialization path creates the map.
        /// </summary>
        public IReadOnlyDictionary<string, DateTime> LastUpdated { get { return _lastUpdated; } }

        // The minimum time between consecutive updates to the corresponding twin instances in Azure.
        TimeSpan _minimumUpdateInterval = TimeSpan.Zero;

        // Unprocessed updates due to being throttled by the Azure service
        // String = the twin id that failed to save the last time
        ConcurrentDictionary<string, AzureDigitalTwinDTO> _unprocessedUpdates = new();

        // Synchronize saves to ADT for a twin entity
        ConcurrentDictionary<string, SemaphoreSlim> _semaphores = new();

        /// <summary>
        /// The interface sees the same flag as the private property below, so both report the same
        /// state.
        /// </summary>
        bool IAzureDigitalTwinsProvider.IsActive => _isEnabledAndInitialized;
        bool IsActive => _isEnabledAndInitialized;

        /// <summary>
        /// Used both as the timer's first delay and as its period, so the first resend pass runs
        /// 5000 ms after initialization and then every 5000 ms.
        /// </summary>
        private int _intervalInMilliseconds = 5000;
        /// <summary>
        /// Keeping the reference in a field keeps the timer alive, because a System.Threading.Timer
        /// with no live reference can be garbage-collected and stop firing.
        /// </summary>
        private Timer _unprocessedUpdatesTimer;

        /// <summary>
        /// The reflected public properties of the type argument are read once here and passed to
        /// the serialization handler on each load and save, so reflection is not repeated per call.
        /// </summary>
        private Type _dtType;
        private System.Reflection.PropertyInfo[] _dtTypeProperties;

        /// <summary>
        /// Whether the error notifications about the exceeded ADT request rate limits have to be logged in order to prevent flooding logs.
        /// This applies to the 429 status code only.
        /// </summary>
        private static ErrorLogThrottlingStats TooManyRetriesStats = new ErrorLogThrottlingStats(429)
        {
            IntervalBetweenLoggings = TimeSpan.FromMinutes(5),
            LastTimeLogged = DateTime.MinValue
        };

        /// <summary>
        /// Whether the errors with the 413 HTTP code have to be logged in order to prevent flooding logs.
        /// </summary>
        private static ErrorLogThrottlingStats RequestSizeTooLarge = new ErrorLogThrottlingStats(413)
        {
            IntervalBetweenLoggings = TimeSpan.FromMinutes(5),
            LastTimeLogged = DateTime.MinValue
        };


        /// <summary>
        /// A constructor utilized by download-generated code
        /// </summary>
        public ADTPersistenceProvider(string modelName, 
                                        AzureDigitalTwinsPersistenceProviderDefinition providerDef,
                                        Func<Stream, TSydavanObject> deserializer,
                                        Action<TSydavanObject, Stream> serializer,
                                        ILogger logger = null)
                                        :base(modelName)
        {
            // Each dependency is checked before any state is stored, so a bad argument leaves no
            // half-built provider.
            _providerDef = providerDef ?? throw new ArgumentNullException("providerDef");
            _deserializer = deserializer ?? throw new ArgumentNullException("deserializer");
            _serializer = serializer ?? throw new ArgumentNullException("serializer");
            // A NullLogger stands in when no logger is given, so the logging calls throughout need
            // no null checks.
            _logger = logger ?? NullLogger.Instance;
            _dtType = typeof(TSydavanObject);
            _dtTypeProperties = typeof(TSydavanObject).GetProperties();
        }

        /// <summary>
        /// A constructor intended to be utilized by a storage analytics tool for the popular cases when some 
        /// characteristics of a commercial Azure Digital Twin instance are known:
        /// </summary>
        public ADTPersistenceProvider(string modelName, string tenantId, string clientId, string clientSecret, string adtEndpoint, ILogger logger = null) : base(modelName)
        {
            // The logger must be set before InitializeDirect runs, because that method logs on
            // entry and in its catch blocks.
            _logger = logger ?? NullLogger.Instance;
            // The service is contacted inside the constructor: the model lookup runs
            // synchronously, so a missing model or a failed connection makes construction throw.
            // new Uri also throws on a null or malformed endpoint.
            InitializeDirect(tenantId, clientId, clientSecret, new Uri(adtEndpoint));
        }

        /// <summary>
        /// An initialization method utilized by the backend Aldator product
        /// </summary>
        public async override Task InitializeAsync()
        {
            _logger.LogInformation("Initialize method is called");
            // Client-secret credentials built from the provider definition; no token is requested
            // until the client makes its first call.
            var credential = new ClientSecretCredential(
          _providerDef.TenantId,
          _providerDef.ClientId,
          _providerDef.ClientSecret);
            _dtClient = new DigitalTwinsClient(_providerDef.EndpointUrl, credential);
            try
            {
                // The module name is used as the model id. If that model is absent, the service
                // answers 404 and the first catch below turns it into a descriptive exception.
                _modelData = _dtClient.GetModel(ModuleName).Value;
                // A fresh map means no twin has an entry, so TryGetValue in SaveToADTService
                // yields DateTime.MinValue and the first save of each twin always passes the
                // interval check.
                _lastUpdated = new ();
                // The configured value becomes the minimum spacing between patches of one twin;
                // for example, 2000 gives two seconds, and 0 lets every save through.
                _minimumUpdateInterval = TimeSpan.FromMilliseconds(_providerDef.PersistenceIntervalMilliseconds);
                // The flag is raised before the timer starts, so the first resend pass already
                // finds the provider enabled.
                _isEnabledAndInitialized = true;
                _logger.LogInformation("Azure Digital Twins persistence provider was enabled and initialized.");
                // The callback runs on a thread-pool thread with a null state, first after
                // _intervalInMilliseconds and then every _intervalInMilliseconds, and resends
                // whatever SaveToADTService has parked.
                _unprocessedUpdatesTimer = new Timer(ProcessUpdates,
                                                    null,
                                                    _intervalInMilliseconds,
                                                    _intervalInMilliseconds);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 404)
            { 
                // The 404 becomes a plain Exception naming the model and endpoint, so callers see
                // the missing model instead of a raw request failure.
                throw new Exception($"Azure digital twin model '{ModuleName}' is missing in the ADT service '{_providerDef.EndpointUrl}'");
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                // The static stats object lets at most one warning through per five-minute window
                // and reports how many 429s were counted since the last one, which keeps a
                // throttled service from flooding the log.
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("Initialize: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.",
                                        TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
                // The original exception is rethrown with its stack trace, so initialization still
                // fails on a 429 and the flag stays false.
                throw;
            }
        }

        public async override Task<TSydavanObject> LoadAsync(string instanceId)
        {
            TSydavanObject rtdtObject;
            // Without initialization the method returns default, which is null for reference
            // types, the same result as a missing twin or a failed read.
            if (_isEnabledAndInitialized)
            {
                _logger.LogInformation("LoadAsync method is called");
                try
                {
                    // The twin is read as a BasicDigitalTwin, so its contents arrive as JSON
                    // elements and not as typed values.
                    Azure.Response<BasicDigitalTwin> twinData = await _dtClient.GetDigitalTwinAsync<BasicDigitalTwin>(instanceId);
                    BasicDigitalTwin twin = twinData.Value;

                    // The component is stored under this fixed key. A twin without it raises
                    // KeyNotFoundException, which the general catch logs before returning default.
                    JsonElement twinContents = (JsonElement)twin.Contents["aldator_rtdt"];
                    // The element is deserialized again from its raw JSON so that the component's
                    // Contents becomes a dictionary of property names to values.
                    BasicDigitalTwinComponent rtdtElements = JsonSerializer.Deserialize<BasicDigitalTwinComponent>(twinContents.GetRawText());

                    AzureDigitalTwinDTO persistenceDTO = new AzureDigitalTwinDTO();
                    // Clearing makes sure the DTO carries only values read from the service and
                    // none that its constructor may have filled in.
                    persistenceDTO.PropertyValues.Clear();
                    foreach (var element in rtdtElements.Contents)
                    {
                        // Every value is kept as text. JsonElement.ToString gives the plain string
                        // for JSON strings and the raw JSON for numbers, objects and arrays, while
                        // a null value stays null.
                        persistenceDTO.PropertyValues.Add(element.Key, element.Value?.ToString());
                    }

                    // The object is created through its public parameterless constructor. A type
                    // without one throws MissingMethodException, which the general catch turns
                    // into a logged error and a default result.
                    TSydavanObject normalRTDT = Activator.CreateInstance<TSydavanObject>();
                    // GetModelType picks the handler, so rule-based models and plain models are
                    // filled from the same DTO in different ways.
                    UpdateRTDTFromPersistenceDTO(normalRTDT, persistenceDTO, _dtTypeProperties);
                    rtdtObject = normalRTDT;
                }
                catch (RequestFailedException rfe) when (rfe.Status == 404)
                {
                    _logger.LogWarning("LoadAsync: the digital twin '{Id}' was not found in the Azure Digital Twins service.", instanceId);
                    // A missing twin is not an error here: the caller gets default and must treat
                    // it as nothing stored yet.
                    return default;
                }
                catch (RequestFailedException rfe) when (rfe.Status == 429)
                {
                    // This error code indicates that there were too many requests made to Azure by this client.
                    if (TooManyRetriesStats.IsReadyToLog())
                    {
                        _logger.LogWarning("LoadAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                    }
                    // A throttled read is not queued for a retry; the caller gets default, just as
                    // for a missing twin.
                    return default;
                }
                catch (Exception ex)
                {
                    StringBuilder? sbe = new StringBuilder();
                    ExceptionExtensions.WriteTo(ex, sbe);
                    _logger.LogError("LoadAsync error: {error}", sbe.ToString());
                    // Every other failure, including a missing component and a failed conversion,
                    // is logged with the full exception chain and reported as default, so
                    // LoadAsync does not throw once the provider is initialized.
                    return default;
                }
                return rtdtObject;
            }
            _logger.LogInformation("LoadAsync method is called, but the ADT persistence provider was not properly initialized.");
            return default;
        }

        public async override Task SaveAsync(string instanceId, TSydavanObject sydavanObject)
        {
            if (_isEnabledAndInitialized)
            {
                _logger.LogInformation("SaveAsync method is called");

                // ContainsKey followed by TryAdd can race. When two calls try at once only one add
                // wins, and both then index the same entry, so each twin id still gets exactly one
                // semaphore.
                if (!_semaphores.ContainsKey(instanceId))
                {
                    _semaphores.TryAdd(instanceId, new SemaphoreSlim(1));
                }

                try
                {
                    // A semaphore with a count of one lets only one save per twin run at a time.
                    // ProcessUpdates takes the same semaphore, so a resend and a live save of one
                    // twin never overlap.
                    await _semaphores[instanceId].WaitAsync();
                    // The object becomes a flat DTO holding the twin id, model id, component name
                    // and string property values. Rule-based models go through their own
                    // serializer.
                    AzureDigitalTwinDTO rtdtComponent = SerializeToPersistenceDTO<AzureDigitalTwinDTO>(sydavanObject, ModuleName, instanceId, _dtTypeProperties);
                    // SaveToADTService catches service failures itself, so whatever reaches the
                    // catch below comes from serialization or from the code around it.
                    await SaveToADTService(rtdtComponent);
                }
                catch (Exception ex)
                {
                    // This is never supposed to happen
                    StringBuilder? sbe = new StringBuilder();
                    ExceptionExtensions.WriteTo(ex, sbe);
                    _logger.LogError("Unexpected error while persisting the twin '{id}': {error}", instanceId, sbe.ToString());
                }
                finally
                {
                    // Release runs on every path, including a failed serialization, so a later
                    // save of the same twin cannot block forever.
                    _semaphores[instanceId].Release();
                }
                return;
            }
            _logger.LogInformation("SaveAsync method is called, but the ADT persistence provider was not properly initialized.");
        }

        private async Task SaveToADTService(AzureDigitalTwinDTO rtdtComponent)
        {
            // A twin with no entry yields DateTime.MinValue. Example: with a two-second interval,
            // a save 0.5 s after the last patch fails the check and is parked, while one 2.5 s
            // after passes.
            _lastUpdated.TryGetValue(rtdtComponent.TwinId, out var lastTimeUpdated);
            if (_isEnabledAndInitialized && rtdtComponent != null && (DateTime.UtcNow - lastTimeUpdated >= _minimumUpdateInterval))
            {
                // All properties go into one patch document, so a single request carries the whole
                // component.
                var updateTwinData = new Azure.JsonPatchDocument();
                
                BasicDigitalTwinComponent comp = new() { };

                // Every DTO value is copied into the component contents as a string, the same form
                // that LoadAsync reads back.
                foreach (var kvp in rtdtComponent.PropertyValues)
                {
                    comp.Contents.Add(kvp.Key, kvp.Value);
                }
                // A JSON Patch add on an existing member replaces it, so the whole component is
                // overwritten, and properties missing from the DTO disappear from the twin.
                updateTwinData.AppendAdd($"/{rtdtComponent.ComponentName}", comp);

                // Only a 404 from the update clears this flag, and that alone leads to creating
                // the twin in the second try block.
                bool twinExists = true;

                // is the twin existing?

                // if so, then try to update and if it is not found, try to create
                try
                {
                    // The update is tried first because it is the usual case; creating the twin is
                    // the fallback when the twin id is unknown.
                    await _dtClient.UpdateDigitalTwinAsync(rtdtComponent.TwinId, updateTwinData);
                    // The timestamp is taken only after a successful patch, so failed or throttled
                    // attempts do not push back the next allowed save.
                    _lastUpdated.AddOrUpdate(rtdtComponent.TwinId, DateTime.UtcNow, (k, v) => DateTime.UtcNow);

                    // The current instance may have failed to save. Clear this status on savinng it successfully.
                    _unprocessedUpdates[rtdtComponent.TwinId] = null;
                }
                catch (RequestFailedException rfe) when (rfe.Status == 413)
                {
                    // This error code indicates the request is too large - no need to re-try
                    if (RequestSizeTooLarge.IsReadyToLog())
                    {
                        // An oversized request would fail again unchanged, so it is logged under
                        // its own throttle and dropped instead of being parked.
                        _logger.LogWarning("SaveAsync: {message} [ErrorLogThrottlingStats] Number of requests since the last logging entry: {num}.", rfe.Message, RequestSizeTooLarge.GetAndResetNumberOfRetries());
                    }
                }
                catch (RequestFailedException rfe) when (rfe.Status == 429)
                {
                    // This error code indicates that there were too many requests made to Azure by this client.
                    if (TooManyRetriesStats.IsReadyToLog())
                    {
                        _logger.LogWarning("SaveAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                    }
                    // The throttled DTO replaces any pending one for the same twin, so the timer
                    // resends only the newest state.
                    _unprocessedUpdates[rtdtComponent.TwinId] = rtdtComponent;
                }
                catch (RequestFailedException rfe) when (rfe.Status == 404)
                {
                    // The twin does not exist yet, so the block below creates it. This notice
                    // shares the 429 log window and so counts toward that throttle.
                    twinExists = false;
                    if (TooManyRetriesStats.IsReadyToLog())
                    {
                        _logger.LogWarning("SaveAsync: target twin {id} does not yet exist in Azure, it will be created. ADT message: {message}.", rtdtComponent.TwinId, rfe.Message);
                    }
                }
                catch (RequestFailedException rfe)
                {
                    // Other service errors are logged with the status, error code and message
                    // chain, together with the patch text, and they are not retried.
                    string formattedMessage = $"Error {rfe.Status} ({rfe.ErrorCode}) {LocalToolbox.WriteExMsgsTo(rfe)}";
                    _logger.LogWarning("SaveAsync: UpdateDigitalTwinAsync failed during the AldaTor component patching operation {patch}.\n\nExtra details: {formattedMessage}", updateTwinData.ToString(), formattedMessage);
                }


                try
                {
                    // Creation runs only after the update returned 404. Every other outcome of the
                    // first block leaves twinExists true and skips this.
                    if (!twinExists)
                    {

                        // create twin and add relationships

                        // componet is wrapped up in a BasicDigitalTwin
                        BasicDigitalTwin newTwinData = new BasicDigitalTwin()
                        {
                            Id = rtdtComponent.TwinId,
                            Metadata =
                        {
                            ModelId = rtdtComponent.ModelId,
                        },
                            Contents = {
                        {$"aldator_rtdt",comp}
                        }
                        };

                        // The whole twin is written with its model id and with the component under
                        // the same key that LoadAsync reads. A twin with that id that already
                        // exists is replaced.
                        await _dtClient.CreateOrReplaceDigitalTwinAsync(rtdtComponent.TwinId, newTwinData);
                    }
                }
                catch (RequestFailedException rfe) when (rfe.Status == 413)
                {
                    // This error code indicates the request is too large - no need to re-try
                    if (RequestSizeTooLarge.IsReadyToLog())
                    {
                        // As with the update, a create that is too large is logged under the 413
                        // window and dropped.
                        _logger.LogWarning("SaveAsync: {message} [ErrorLogThrottlingStats] Number of requests since the last logging entry: {num}.", rfe.Message, RequestSizeTooLarge.GetAndResetNumberOfRetries());
                    }
                }
                catch (RequestFailedException rfe) when (rfe.Status == 429)
                {
                    // This error code indicates that there were too many requests made to Azure by this client.
                    if (TooManyRetriesStats.IsReadyToLog())
                    {
                        _logger.LogWarning("SaveAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                    }
                    // A throttled create is parked like a throttled update, and the timer resends
                    // it through the update path, which will again fall back to creating the twin
                    // after a 404.
                    _unprocessedUpdates[rtdtComponent.TwinId] = rtdtComponent;
                }
                catch (RequestFailedException rfe)
                {
                    string formattedMessage = $"Error {rfe.Status} ({rfe.ErrorCode}) {LocalToolbox.WriteExMsgsTo(rfe)}";
                    // Other create failures are logged with the twin id and the error details, and
                    // nothing is parked.
                    _logger.LogWarning("CreateOrReplaceDigitalTwinAsync call failed during the write-behind operation for twin id '{twinId}'.\n\nExtra details: {formattedMessage}", rtdtComponent.TwinId, formattedMessage);
                }
                catch (Exception ex)
                {
                    StringBuilder? sbe = new StringBuilder();
                    ExceptionExtensions.WriteTo(ex, sbe);
                    _logger.LogError("Unexpected error while saving the twin instance {twinId}: {error}", rtdtComponent.TwinId, sbe.ToString());
                    // Unexpected errors are logged, and the method returns without throwing, so
                    // SaveAsync and the timer callback keep running.
                    return;
                }
            }
            else
            {
                // Reached when the provider is not initialized or the minimum interval has not
                // passed. The DTO is parked, and a later timer pass resends it once the interval
                // allows.
                _unprocessedUpdates[rtdtComponent.TwinId] = rtdtComponent;
            }
        }

        private void InitializeDirect(string tenantId, string clientId, string clientSecret, Uri adtEndpoint)
        {
            // Logs the endpoint before connecting, so a failure below can be matched to its
            // target.
            _logger.LogInformation("The InitializeDirect method is called for the '{adtEndpoint}' Azure Digital Twins service endpoint", adtEndpoint);
            try
            {
                // The module name serves as the model id, so an empty name is rejected before any
                // network call.
                if (!string.IsNullOrEmpty(ModuleName))
                {
                    var credential = new ClientSecretCredential(
                                      tenantId,
                                      clientId,
                                      clientSecret);


                    // This path connects with explicit credentials and does not use the provider
                    // definition.
                    _dtClient = new DigitalTwinsClient(adtEndpoint, credential);
                    // The synchronous model lookup confirms that the model exists; a 404 is mapped
                    // by the second catch below.
                    _modelData = _dtClient.GetModel(ModuleName).Value;
                    // Only the timestamp map is created here. The enabled flag, the minimum
                    // interval and the resend timer stay unset, so this path supports the
                    // inspection and property methods but not LoadAsync or SaveAsync.
                    _lastUpdated = new();
                    _logger.LogInformation("InitializeDirect: Azure Digital Twins persistence provider was enabled and initialized.");
                }
                else
                {
                    // This exception is thrown inside the try, so the general catch below logs it
                    // and rethrows it unchanged.
                    throw new AzureDigitalTwinsProviderException("Azure digital twin model '" + ModuleName + "' is null or empty.");
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("InitializeDirect: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", 
                                        TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
                // After the throttled warning the 429 is rethrown, so construction fails.
                throw;
            }
            catch (RequestFailedException rfe) when (rfe.Status == 404)
            {
                // An exception thrown from a catch clause is not caught by the sibling clauses, so
                // this one reaches the constructor's caller without being logged.
                throw new AzureDigitalTwinsProviderException($"Azure digital twin model '{ModuleName}' is missing in the ADT service '{adtEndpoint}'");
            }
            catch (Exception ex)
            {
                StringBuilder? sbe = new StringBuilder();
                ExceptionExtensions.WriteTo(ex, sbe);
                _logger.LogError("Unexpected error occurred while establishing connection to the '{adtEndpoint}' Azure Digital Twins service endpoint: {error}", adtEndpoint, sbe.ToString());
                // Every other failure is logged with its full chain and rethrown as it is, keeping
                // the original type and stack.
                throw;
            }
        }

        public async Task<IReadOnlyList<string>> GetContainerListAsync()
        {
            var result = new List<string>();
            try
            {
                // Pages are requested lazily while the loop enumerates them, so request failures
                // surface inside the loop and are handled by the catches below.
                var digitalTwinModelsAsyncPageable = _dtClient.GetModelsAsync(new GetModelsOptions { IncludeModelDefinition = true });
                await foreach (var dtModel in digitalTwinModelsAsyncPageable)
                {
                    // Only the model ids are collected; the definitions are not kept.
                    result.Add(dtModel.Id);
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                // A 429 during paging is logged under the throttle and swallowed, so the caller
                // gets the ids collected up to that point, possibly none.
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetContainerListAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }            
            }
            catch (RequestFailedException rfe)
            {
                // The helper always throws, so any other failure reaches the caller as a provider
                // exception carrying the status and error code.
                HandleRequestFailedException("Failed to retrieve all ADT models", rfe);
            }
            return result;
        }

        public IReadOnlyList<string> GetContainerList()
        {
            var result = new List<string>();
            try
            {
                // Synchronous twin of GetContainerListAsync: the pageable fetches pages as foreach
                // advances, and errors are handled the same way.
                var digitalTwinModelsPageable = _dtClient.GetModels(new GetModelsOptions { IncludeModelDefinition = true });
                foreach (var dtModel in digitalTwinModelsPageable)
                {
                    result.Add(dtModel.Id);
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetContainerList: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException("Failed to retrieve all ADT models", rfe);
            }
            return result;
        }

        public async Task<string> GetContainerSchemaAsync(string modelId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model Id is either null or empty");
            }

            // The response stays null when the request is throttled, so the null-conditional
            // return yields null in that case.
            Azure.Response<DigitalTwinsModelData> modelDefinition = null;
            try
            {
                // The model is fetched by its id; a 404 goes to the general request-failure branch
                // and is rethrown as a provider exception.
                modelDefinition = await _dtClient.GetModelAsync(modelId);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetContainerSchemaAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve ADT model '{modelId}'", rfe);
            }
            // DtdlModel is the model's DTDL JSON text, or null after a swallowed 429.
            return modelDefinition?.Value.DtdlModel;
        }

        public string GetContainerSchema(string modelId)
        {
            // Unlike the async version, the id is not checked first, so a null or empty id goes to
            // the service as it is.
            Azure.Response<DigitalTwinsModelData> modelDefinition = null;
            try
            {
                // The synchronous call follows the same error handling as GetContainerSchemaAsync,
                // including returning null after a throttled request.
                modelDefinition = _dtClient.GetModel(modelId);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetContainerSchema: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve ADT model '{modelId}'", rfe);
            }
            return modelDefinition?.Value.DtdlModel;
        }

        public async Task<List<string>> GetInstanceIdsAsync(string modelId)
        {
            var result = new List<string>();
            // The id is placed inside a single-quoted literal in the query text, so quote and
            // backslash characters are refused. A null id passes this check and becomes an empty
            // literal.
            if (modelId != null && modelId.IndexOfAny(new[] { '\'', '\\' }) >= 0)
            {
                throw new ArgumentException("The Azure digital twin model Id contains invalid characters", nameof(modelId));
            }
            // Only $dtId is selected, so each result carries just the twin id needed below.
            string twinQuery = $"SELECT $dtId FROM DIGITALTWINS WHERE IS_OF_MODEL('{modelId}')";
            try
            {
                // Query results are paged lazily, so a 429 on a later page keeps the ids already
                // gathered and returns them.
                var basicTwins = _dtClient.QueryAsync<BasicDigitalTwin>(twinQuery);
                await foreach (var twin in basicTwins)
                {
                    result.Add(twin.Id);
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetInstanceIdsAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve the list of Azure digital twin instances for the model Id {modelId}", rfe);
            }
            return result;
        }

        public List<string> GetInstanceIds(string modelId)
        {
            var result = new List<string>();
            if (modelId != null && modelId.IndexOfAny(new[] { '\'', '\\' }) >= 0)
            {
                throw new ArgumentException("The Azure digital twin model Id contains invalid characters", nameof(modelId));
            }
            string twinQuery = $"SELECT $dtId FROM DIGITALTWINS WHERE IS_OF_MODEL('{modelId}')";
            try
            {
                // Synchronous version of the same query, with the same paging and error behaviour.
                var basicTwins = _dtClient.Query<BasicDigitalTwin>(twinQuery);
                foreach (var twin in basicTwins)
                {
                    result.Add(twin.Id);
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetInstanceIds: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe) 
            {
                HandleRequestFailedException($"Failed to retrieve the list of Azure digital twin instances for the model Id {modelId}", rfe);
            }
            return result;
        }

        public string GetInstance(string modelId, string instanceId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }

            // An empty string is returned when the request is throttled, so callers must treat
            // empty text as no data.
            string jsonTwinInstance = string.Empty;
            try
            {
                // The twin is fetched by instance id alone; the model id is checked for emptiness
                // and used only in error text.
                var digitalTwin = _dtClient.GetDigitalTwin<BasicDigitalTwin>(instanceId);
                // The whole twin, with its id, metadata and every component, is returned as JSON
                // text.
                jsonTwinInstance = JsonSerializer.Serialize(digitalTwin.Value);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetInstance: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve the Azure digital twin instance {instanceId} for the model Id {modelId}", rfe);
            }
            return jsonTwinInstance;
        }

        public async Task<string> GetInstanceAsync(string modelId, string instanceId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }

            string jsonTwinInstance = string.Empty;
            try
            {
                var digitalTwin = await _dtClient.GetDigitalTwinAsync<BasicDigitalTwin>(instanceId);
                jsonTwinInstance = JsonSerializer.Serialize(digitalTwin.Value);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetInstanceAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve the Azure digital twin instance {instanceId} for the model Id {modelId}", rfe);
            }
            return jsonTwinInstance;
        }

        public async Task<IEnumerable<(string propName, string propType)>> GetPropertyListAsync(string modelId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }

            var returnList = new List<(string, string)>();
            try
            {
                // The model definition is fetched first because the property list is built from
                // its DTDL text.
                var dtdlModelResponse = await _dtClient.GetModelAsync(modelId);
                // The helper may fetch the component's schema model as well, so a second request
                // can hit the throttle too.
                returnList = await GetPropertyImplAsync(dtdlModelResponse.Value.DtdlModel);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetPropertyListAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                // A provider exception thrown from this catch is not caught by the general catch
                // below, so it reaches the caller unwrapped.
                HandleRequestFailedException($"Failed to build the list of properties for the digital twin model Id {modelId}", rfe);
            }
            catch (Exception ex)
            {
                // Parsing failures such as a missing contents array or a missing name land here,
                // are logged and are rethrown wrapped in a provider exception.
                _logger.LogError(ex.Message);
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
            return returnList;
        }

        public IEnumerable<(string propName, string propType)> GetPropertyList(string modelId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }

            var returnList = new List<(string, string)>();
            try
            {
                var dtdlModelResponse = _dtClient.GetModel(modelId);
                // GetAwaiter().GetResult() blocks on the async helper and rethrows its original
                // exception instead of an AggregateException, so the catch clauses below match
                // just as in the async version.
                returnList = GetPropertyImplAsync(dtdlModelResponse.Value.DtdlModel).GetAwaiter().GetResult();
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetPropertyList: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to build the list of properties for the digital twin model Id {modelId}", rfe);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
            return returnList;
        }

        private async Task<List<(string propName, string propType)>> GetPropertyImplAsync(string jsonModelDefinition)
        {
            var returnList = new List<(string, string)>();
            var compSchemaDefinition = string.Empty;

            // A plain text search decides whether the model carries the component. A model without
            // that text yields an empty list and no schema request.
            if (jsonModelDefinition.Contains("aldator_rtdt"))
            {
                (string compSchemaId, var outerModelProps) = GetAldaTorComponentSchemaAndOuterModelProperties(jsonModelDefinition);
                // The component's schema is a separate model, so its properties need one more
                // request by that schema id.
                if (!string.IsNullOrEmpty(compSchemaId))
                {
                    // Request the schema string from the service
                    var compSchemaDefinitionResponse = await _dtClient.GetModelAsync(compSchemaId);
                    if (compSchemaDefinitionResponse != null)
                    {
                        compSchemaDefinition = compSchemaDefinitionResponse.Value.DtdlModel;
                    }
                }

                // When no component schema id was found, the definition is still an empty string,
                // and parsing it throws; the callers' general catch wraps that error.
                var compSchemaProps = GetModelProperties(compSchemaDefinition);
                // Union drops exact duplicate name-and-type pairs and keeps the outer model's
                // entries first. The same name with two different types appears twice.
                returnList = outerModelProps.Union(compSchemaProps).ToList(); 
            }
            return returnList;
        }

        private IList<(string propName, string propType)> GetModelProperties(string jsonModel)
        {
            var schemaProperties = new List<(string, string)>();
            // The DTDL text must be a JSON object with a contents array; a missing member makes
            // GetProperty throw KeyNotFoundException.
            var document = JsonDocument.Parse(jsonModel);
            var root = document.RootElement;

            var contents = root.GetProperty("contents");
            var contentsEnumerator = contents.EnumerateArray();
            while (contentsEnumerator.MoveNext())
            {
                JsonElement contentsObject = contentsEnumerator.Current;

                // Each entry needs a string @type. Only Property entries are listed, so telemetry,
                // relationships and components are skipped.
                if (contentsObject.GetProperty("@type").GetString() == "Property")
                {
                    string propName = contentsObject.GetProperty("name").GetString();

                    var schema = contentsObject.GetProperty("schema");
                    // A primitive schema such as "double" is stored by name. For example, a
                    // property named temperature with that schema gives ("temperature", "double").
                    if (schema.ValueKind == JsonValueKind.String)
                    {
                        schemaProperties.Add((propName, schema.GetString()));
                    }
                    else
                    {
                        // A complex schema is an inline object, so its @id stands in as the type
                        // name. An inline schema without @id throws here.
                        string type = JsonSerializer.Deserialize<JsonElement>(schema.ToString()).GetProperty("@id").GetString();
                        schemaProperties.Add((propName, type));
                    }
                }
            }
            return schemaProperties;
        }

        private (string, List<(string, string)>) GetAldaTorComponentSchemaAndOuterModelProperties(string jsonModel)
        {
            // Stays empty when no component with the fixed name exists, which makes the caller
            // skip the schema request.
            var schemaComponentId = string.Empty;
            var schemaProperties = new List<(string, string)>();

            var document = JsonDocument.Parse(jsonModel);
            var root = document.RootElement;

            var contents = root.GetProperty("contents");
            var contentsEnumerator = contents.EnumerateArray();
            while (contentsEnumerator.MoveNext())
            {
                JsonElement contentsObject = contentsEnumerator.Current;

                // Components are never added as properties; only the one named like the stored
                // component is looked at, to read its schema id.
                if (contentsObject.GetProperty("@type").GetString() == "Component")
                {
                    if (contentsObject.GetProperty("name").GetString() == "aldator_rtdt")
                    {
                        // The component's schema is expected as a string model id here, not as an
                        // inline definition.
                        schemaComponentId = contentsObject.GetProperty("schema").GetString();
                    }
                    continue;
                }
                // Top-level properties of the outer model are collected by the same rules as in
                // GetModelProperties.
                if (contentsObject.GetProperty("@type").GetString() == "Property")
                {
                    var schema = contentsObject.GetProperty("schema");
                    if (schema.ValueKind == JsonValueKind.String)
                    {
                        schemaProperties.Add((contentsObject.GetProperty("name").GetString(), contentsObject.GetProperty("schema").GetString()));
                    }
                    else
                    {
                        string type = JsonSerializer.Deserialize<JsonElement>(schema.ToString()).GetProperty("@id").GetString();
                        schemaProperties.Add((contentsObject.GetProperty("name").GetString(), type));
                    }
                }
            }
            // Returns the schema id, or an empty string, together with the outer model's
            // properties.
            return (schemaComponentId, schemaProperties);
        }

        public async Task UpdatePropertyAsync<T>(string modelId, string instanceId, string propertyName, T propertyValue)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            try
            {
                // The patch is built before any request, so a null value fails in
                // UpdatePropertyImpl and is wrapped by the general catch.
                var updateTwinData = UpdatePropertyImpl(propertyName, propertyValue);
                // The property name is used as the JSON Patch path, so callers pass a path such as
                // a component path from UpdateRTDTPropertyAsync.
                await _dtClient.UpdateDigitalTwinAsync(instanceId, updateTwinData);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 413)
            {
                // This error code indicates the request is too large - no need to re-try
                if (RequestSizeTooLarge.IsReadyToLog())
                {
                    // A 413 is logged under the size throttle and swallowed, so the caller sees
                    // the update as finished although nothing was written.
                    _logger.LogWarning("SaveAsync: {message} [ErrorLogThrottlingStats] Number of requests since the last logging entry: {num}.", rfe.Message, RequestSizeTooLarge.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    // A throttled update is not parked for a retry, unlike in SaveToADTService; it
                    // is logged and dropped.
                    _logger.LogWarning("UpdatePropertyAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                // Any other service failure is rethrown as a provider exception with the status
                // and error code.
                HandleRequestFailedException($"Failed to update property {propertyName} of the twin id '{instanceId}' (the model Id: {modelId})", rfe);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, $"UpdatePropertyAsync failed for updating property {{propertyName}} (the model Id: {{modelId}}, instanceId: {{instanceId}})", propertyName, modelId, instanceId);
                // Non-service failures, such as serialization errors or a null value, are wrapped
                // so that callers catch one exception type.
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
        }

        public void UpdateProperty<T>(string modelId, string instanceId, string propertyName, T propertyValue)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The Azure digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            try
            {
                var updateTwinData = UpdatePropertyImpl(propertyName, propertyValue);
                // Synchronous form of the same patch, with identical error handling.
                _dtClient.UpdateDigitalTwin(instanceId, updateTwinData);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 413)
            {
                // This error code indicates the request is too large - no need to re-try
                if (RequestSizeTooLarge.IsReadyToLog())
                {
                    _logger.LogWarning("SaveAsync: {message} [ErrorLogThrottlingStats] Number of requests since the last logging entry: {num}.", rfe.Message, RequestSizeTooLarge.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("UpdateProperty: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to update property {propertyName} of the twin id '{instanceId}' (the model Id: {modelId})", rfe);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, $"UpdatePropertyAsync failed for updating property {{propertyName}} (the model Id: {{modelId}}, instanceId: {{instanceId}})", propertyName, modelId, instanceId);
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
        }

        private JsonPatchDocument UpdatePropertyImpl<T>(string propertyName, T propertyValue)
        {
            var updateTwinData = new Azure.JsonPatchDocument();
            // GetType returns the runtime type, so a boxed Nullable<int> shows up as int and takes
            // the plain branch; a null value throws here.
            var propType = propertyValue.GetType();
            // Depending on the type (generic like dictionaries collections or regular), the serialization may vary
            if (propType.IsGenericType)
            {
                // Generic values such as List<T> or Dictionary<K,V> are turned into a serializable
                // form by the handler and applied with add, which creates the member or replaces
                // it.
                var serializableType = SerializationHandler.SerializeGenericParametersType(propertyValue, propType);
                updateTwinData.AppendAdd($"{propertyName}", serializableType);
            }
            else if (propType.IsArray)
            {
                // Arrays go through the handler as collections and use replace, which in JSON
                // Patch needs the member to exist already. For example, int[] takes this branch,
                // while List<int> takes the generic one.
                var serializableType = SerializationHandler.SerializeArrayType(propertyValue as ICollection, propType);
                updateTwinData.AppendReplace($"{propertyName}", serializableType);
            }
            else
            {
                // Scalars and strings are written with replace as they are.
                updateTwinData.AppendReplace($"{propertyName}", propertyValue);
            }
            return updateTwinData;
        }

        public Task UpdateRTDTPropertyAsync<T>(string instanceId, string propertyName, T propertyValue)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            var propNamePath = string.Empty;
            // The name is normalized to a component path. With C standing for the component
            // constant, "temp" and "/temp" both become "/C/temp", and "/C/temp" stays unchanged.
            if (propertyName.StartsWith($"/{SerializationHandler.ADT_RTDT_COMPONENT}"))
            {
                propNamePath = propertyName;
            } 
            else if (propertyName.StartsWith("/"))
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}{propertyName}";
            }
            else
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}/{propertyName}";
            }
            // The module name serves as the model id, so these helpers target the provider's own
            // model.
            return UpdatePropertyAsync(ModuleName, instanceId, propNamePath, propertyValue);
        }

        public void UpdateRTDTProperty<T>(string instanceId, string propertyName, T propertyValue)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance Id is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            var propNamePath = string.Empty;
            if (propertyName.StartsWith($"/{SerializationHandler.ADT_RTDT_COMPONENT}"))
            {
                propNamePath = propertyName;
            }
            else if (propertyName.StartsWith("/"))
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}{propertyName}";
            }
            else
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}/{propertyName}";
            }
            // Synchronous counterpart that applies the same path rules and delegates to
            // UpdateProperty.
            UpdateProperty(ModuleName, instanceId, propNamePath, propertyValue);
        }

        public async Task<T> GetPropertyAsync<T>(string modelId, string instanceId, string propertyName)
        {
            T propertyValue = default(T);
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            try
            {
                // Throttled reads leave propertyValue at default, so a 429 and a missing property
                // look the same to the caller.
                propertyValue = await GetPropertyImplAsync<T>(modelId, instanceId, propertyName);
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetPropertyAsync: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                // Other service failures become provider exceptions that carry the status and
                // error code.
                HandleRequestFailedException($"Failed to retrieve property {propertyName} of the twin id '{instanceId}' (the model Id: {modelId})", rfe);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, $"GetPropertyAsync failed to retrieve the property {{propertyName}} (the model Id: {{modelId}}, the twin Id: {{instanceId}})", propertyName, modelId, instanceId);
                // Conversion and cast failures from the helper are logged and wrapped in a
                // provider exception.
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
            return propertyValue;
        }

        public T GetProperty<T>(string modelId, string instanceId, string propertyName)
        {
            T propertyValue = default(T);
            if (string.IsNullOrEmpty(modelId))
            {
                throw new ArgumentNullException(modelId, "The digital twin model identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            try
            {
                // Blocks on the async helper; GetResult rethrows its original exception so the
                // filters below still match.
                propertyValue = GetPropertyImplAsync<T>(modelId, instanceId, propertyName).GetAwaiter().GetResult();
            }
            catch (RequestFailedException rfe) when (rfe.Status == 429)
            {
                if (TooManyRetriesStats.IsReadyToLog())
                {
                    _logger.LogWarning("GetProperty: maximum request rate limit reached. Number of requests since the last retry related logging: {num}.", TooManyRetriesStats.GetAndResetNumberOfRetries());
                }
            }
            catch (RequestFailedException rfe)
            {
                HandleRequestFailedException($"Failed to retrieve property {propertyName} of the twin id '{instanceId}' (the model Id: {modelId})", rfe);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, $"GetProperty failed to retrieve the property {{propertyName}} (the model Id: {{modelId}}, the twin Id: {{instanceId}})", propertyName, modelId, instanceId);
                throw new AzureDigitalTwinsProviderException(ex.Message, ex);
            }
            return propertyValue;
        }

        private async Task<T> GetPropertyImplAsync<T>(string containerName, string instanceId, string propertyName)
        {
            object deserializedDTElement = default;
            object? rtdtPropValue = null;

            string adtPropName = string.Empty;
            // Only the last path segment is used as the key. Example: for "/C/temp", of length 7
            // with its last slash at index 2, Substring(3, 7-2-1) gives "temp", and a name with no
            // slash is used as it is.
            if (propertyName.LastIndexOf("/") < 0)
            {
                adtPropName = propertyName;
            }
            else
            {
                adtPropName = propertyName.Substring(propertyName.LastIndexOf("/") + 1, propertyName.Length - propertyName.LastIndexOf("/") - 1);
            }

            // BasicDigitalTwin using JSON primitives is used to get the response from the service
            Azure.Response<BasicDigitalTwin>? basicTwinResponse = await _dtClient.GetDigitalTwinAsync<BasicDigitalTwin>(instanceId);
            // The twin is read as a BasicDigitalTwin; the requested model is compared with its
            // metadata only for the warning below.
            BasicDigitalTwin? twin = basicTwinResponse.Value;

            // Make sure the model Id is either null (some empty twin) or
            // the model is the one being asked for:
            //      twin.Id  is the twin Id, like "a7283d14-10b2-416f-9d38-d807500a9b18"
            //      twin.Metadata.Id is the model Id, something like "dtmi:com:example:sampletwin;1"
            if (containerName != twin.Metadata.ModelId)
            {
                // A model mismatch is only logged, and the value is still read from whatever twin
                // has this id.
                _logger.LogWarning("The specified model name {containerName} for the requested property {propertyName} does not match the model name of the instance {instanceId}.", containerName, propertyName, instanceId);
            }

            //Verify the AldaTor component is present
            if (twin.Contents.Keys.Contains(SerializationHandler.ADT_RTDT_COMPONENT))
            {
                // The component arrives as a JsonElement and is deserialized into a component so
                // its properties can be looked up by key.
                JsonElement twinContents = (JsonElement)basicTwinResponse.Value.Contents[SerializationHandler.ADT_RTDT_COMPONENT];
                BasicDigitalTwinComponent rtdtElements = JsonSerializer.Deserialize<BasicDigitalTwinComponent>(twinContents.GetRawText());

                // Check if the ABT twin has a matching StructProperty
                if (rtdtElements.Contents.Keys.Contains(adtPropName))
                {
                    // Only top-level properties inside the component are found, since any earlier
                    // path segments were dropped.
                    rtdtPropValue = rtdtElements.Contents[adtPropName];
                }
                else
                {
                    _logger.LogWarning($"The twin instance {instanceId} does not contain the property name '/{SerializationHandler.ADT_RTDT_COMPONENT}/{propertyName}'");
                    // A missing property gives default(T) with a warning, not an exception.
                    return default(T);
                }
            }
            else
            {
                _logger.LogError("Azure Digital Twin instance {instanceId} does not contain component {rtdtComponent}", instanceId, SerializationHandler.ADT_RTDT_COMPONENT);
                // A twin without the component gives default(T) and is logged as an error.
                return default(T);
            }

            // The conversion is picked by the requested type, mirroring the generic, array and
            // plain branches used when writing.
            Type genericObjType = typeof(T);
            // Depending on the type (generic like dictionaries collections or regular), the serialization may vary
            if (genericObjType.IsGenericType)
            {
                deserializedDTElement = SerializationHandler.DeserializeGenericParametersType(genericObjType, rtdtPropValue);
            }
            else if (genericObjType.IsArray)
            {
                deserializedDTElement = SerializationHandler.DeserializeArrayType(genericObjType, rtdtPropValue);
            }
            else
            {
                // Plain types are parsed from the value's text form, for example the JSON number
                // 21.5 read as a double.
                deserializedDTElement = SerializationHandler.DeserializeFromPrimitiveType(genericObjType, rtdtPropValue.ToString());
            }
            // If the handler returns another type, the cast throws InvalidCastException, which the
            // callers wrap in a provider exception.
            return (T)deserializedDTElement;
        }

        public Task<T> GetRTDTPropertyAsync<T>(string instanceId, string propertyName)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            var propNamePath = string.Empty;
            // Same normalization as UpdateRTDTPropertyAsync, so reads and writes of one name reach
            // the same component path.
            if (propertyName.StartsWith($"/{SerializationHandler.ADT_RTDT_COMPONENT}"))
            {
                propNamePath = propertyName;
            }
            else if (propertyName.StartsWith("/"))
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}{propertyName}";
            }
            else
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}/{propertyName}";
            }
            return GetPropertyAsync<T>(ModuleName, instanceId, propNamePath);
        }

        public T GetRTDTProperty<T>(string instanceId, string propertyName)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException(instanceId, "The twin instance identifier is either null or empty");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(propertyName, "The twin's property name is either null or empty");
            }
            var propNamePath = string.Empty;
            // Synchronous version of the same path normalization, delegating to GetProperty with
            // the module name as model id.
            if (propertyName.StartsWith($"/{SerializationHandler.ADT_RTDT_COMPONENT}"))
                {
                propNamePath = propertyName;
                }
            else if (propertyName.StartsWith("/"))
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}{propertyName}";
            }
            else
            {
                propNamePath = $"/{SerializationHandler.ADT_RTDT_COMPONENT}/{propertyName}";
            }
            return GetProperty<T>(ModuleName, instanceId, propNamePath);
        }

        private T SerializeToPersistenceDTO<T>(object rtdt, string modelId, string instanceId, System.Reflection.PropertyInfo[] dtTypeProperties)
        {
            // Rule-based models keep their own serialization; everything else goes through the
            // reflection-based handler with the cached properties.
            switch (GetModelType(rtdt))
            {
                case DigitalTwinModelType.RTDT:
                    var normalRTDTDTO = SerializationHandler.SerializeToPersistenceDTO(rtdt, modelId, instanceId, dtTypeProperties);
                    // The detour through object lets the generic return type accept the handler's
                    // concrete DTO; callers ask for AzureDigitalTwinDTO.
                    return (T)(object)normalRTDTDTO;
                case DigitalTwinModelType.RuleBasedDT:
                    // The as-cast cannot fail here, since GetModelType returned RuleBasedDT only
                    // for that type.
                    var ruleBasedDTO = SerializationHandler.SerializeRuleBasedToPersistenceDTO(rtdt as RuleBasedDigitalTwinModel, modelId, instanceId);
                    return (T)(object)ruleBasedDTO;
                default:
                    throw new NotSupportedException();
            }
        }

        private void UpdateRTDTFromPersistenceDTO(object rtdt, AzureDigitalTwinDTO persistenceDTO, System.Reflection.PropertyInfo[] dtTypeProperties)
        {
            // Uses the same dispatch as serialization, so each model kind reads back what its own
            // serializer wrote.
            switch (GetModelType(rtdt))
            {
                case DigitalTwinModelType.RTDT:
                    SerializationHandler.UpdateRTDTFromPersistenceDTO(rtdt, persistenceDTO, dtTypeProperties);
                    break;
                case DigitalTwinModelType.RuleBasedDT:
                    SerializationHandler.UpdateRuleBasedRTDTFromPersistenceDTO(rtdt as RuleBasedDigitalTwinModel, persistenceDTO, dtTypeProperties);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The timer callback runs as async void, so no caller observes its exceptions; the service
        /// errors it may meet are caught inside SaveToADTService.
        /// </summary>
        private async void ProcessUpdates(object state)
        {
            // ConcurrentDictionary.Keys returns a snapshot, so twins parked during this pass are
            // handled on the next tick.
            foreach (var key in _unprocessedUpdates.Keys)
            {
                // Every parked key came from a SaveAsync call, which created the semaphore first.
                // Waiting on it keeps this resend from overlapping a live save, and overlapping
                // ticks also queue up here.
                await _semaphores[key].WaitAsync();

                try
                {
                    AzureDigitalTwinDTO rtdtComponent;
                    // Entries set to null after a successful patch are skipped, and the value is
                    // re-read under the semaphore so the newest parked state is sent.
                    if (_unprocessedUpdates.TryGetValue(key, out rtdtComponent) && rtdtComponent != null)
                    {
                        // The resend runs the same checks again, so a twin still inside its
                        // interval or still throttled is simply parked again.
                        await SaveToADTService(rtdtComponent);
                    }
                }
                finally
                {
                    // Released in finally, so a failing resend cannot block later saves of the
                    // same twin.
                    _semaphores[key].Release();
                }
            }
        }

        /// <summary>
        /// Always throws, keeping the HTTP status and service error code in the message and the
        /// original exception as the inner one, so the catch clauses that call it never fall
        /// through to their return.
        /// </summary>
        private void HandleRequestFailedException(string message, RequestFailedException rfe)
        {
            // Exract error data from the RequestFailedException related to information defined in the OData v4.01 spec
            throw new AzureDigitalTwinsProviderException($"{message}. Error {rfe.Status} ({rfe.ErrorCode})", rfe);
        }

        private DigitalTwinModelType GetModelType(object rtdt)
        {
            // Anything that is not a rule-based model, null included, is handled as a plain RTDT.
            if (rtdt is RuleBasedDigitalTwinModel) return DigitalTwinModelType.RuleBasedDT;
            return DigitalTwinModelType.RTDT;
        }

        /// <summary>
        /// Removing an instance is not supported.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public override Task DeleteAsync(string instanceId)
        {
            // The method is not async, so the exception is thrown at the call itself and not
            // carried in a faulted task.
            throw new NotSupportedException();
        }
    }
#pragma warning restore CA1849 // Call async methods when in an async method
}
