/*
 * Connects a client to one Digital Twin model hosted in the grid and to the data shared across
 * models. The constructor builds three caches over the same connection: one for the model's
 * instances keyed by twin ID, one shared by every model, and one shared only within this model.
 * Each cache can take its options from a named configuration section. Create and delete send a
 * serialized request through a single-object invoke, and CheckInvokeResponseForErrors turns the
 * server and SMI results into a return value or an exception. Send packs the messages into one
 * event, and AldatorClientSharedData maps cache results to AldatorClientCacheResult, whose Value
 * returns data only on a hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.DigitalTwin.Client
{
    /// <summary>
    /// Defines a client endpoint for accessing Digital Twin model instances deployed to a AldaTor service.
    /// </summary>
    public class DigitalTwinModelEndpoint : IDigitalTwinModelEndpoint
    {
        /// <summary>
        /// The one grid connection that all three caches built in the constructor use.
        /// </summary>
        private readonly GridConnection _conn;
        /// <summary>
        /// Cache named after the model; twin IDs are its keys, and the invoke and post calls use
        /// the ID as the key that routes to that instance.
        /// </summary>
        private readonly Cache<string, byte[]> _cache;

        /// <summary>
        /// Gets the name of the Digital Twin model.
        /// </summary>
        public string DigitalTwinModelName { get; }

        /// <summary>
        /// Gets the <see cref="TimeSpan"/> for the invocation timeout. The default value is 20 seconds.
        /// </summary>
        public TimeSpan InvokeTimeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Gets the shared model data object for the Digital Twin.
        /// </summary>
        public ISharedData SharedModelData { get; }

        /// <summary>
        /// Gets the shared global data object for the Digital Twin.
        /// </summary>
        public ISharedData SharedGlobalData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalTwinModelEndpoint"/> class.
        /// </summary>
        /// <param name="conn">The <see cref="GridConnection"/> object to use for connecting to the AldaTor service.</param>
        /// <param name="digitalTwinModelName">The name of the Digital Twin model.</param>
        public DigitalTwinModelEndpoint(GridConnection conn, string digitalTwinModelName) :
            this(conn, digitalTwinModelName, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalTwinModelEndpoint"/> class.
        /// </summary>
        /// <param name="conn">The <see cref="GridConnection"/> object to use for connecting to the AldaTor service.</param>
        /// <param name="digitalTwinModelName">The name of the Digital Twin model.</param>
        /// <param name="configuration">
        /// Optional <see cref="IConfiguration"/> for customizing cache options.
        /// If not specified, default cache options are used for the Digital Twin model cache and shared data cache.
        /// </param>
        public DigitalTwinModelEndpoint(GridConnection conn, string digitalTwinModelName, IConfiguration configuration)
        {
            // A null connection fails before any cache is built, so no partly built endpoint
            // exists.
            _conn = conn ?? throw new ArgumentNullException(nameof(conn));

            // Whitespace-only names are rejected as well as empty ones, because the name becomes
            // the cache name and part of the configuration section names and the model-shared
            // cache name.
            if (string.IsNullOrWhiteSpace(digitalTwinModelName))
            {
                throw new ArgumentException("Model name cannot be null/empty.", nameof(digitalTwinModelName));
            }
            
            DigitalTwinModelName = digitalTwinModelName;

            // With configuration, the model cache reads the section "<model>_Model"; for model
            // "Pump" that is "Pump_Model". Without configuration, the builder uses its default
            // options.
            var builder = (configuration != null) ?
                new CacheBuilder<string, byte[]>(digitalTwinModelName, _conn, configuration.GetSection($"{digitalTwinModelName}_Model")) :
                new CacheBuilder<string, byte[]>(digitalTwinModelName, _conn);
            _cache = builder.Build();

            // The global cache name is fixed, so every endpoint builds against the same cache
            // whatever its model is. Its options come from the "GlobalSharedCacheConfig" section.
            builder = (configuration != null) ?
                new CacheBuilder<string, byte[]>("__aldator_shared_data", _conn, configuration.GetSection("GlobalSharedCacheConfig")) :
                new CacheBuilder<string, byte[]>("__aldator_shared_data", _conn);

            SharedGlobalData = new AldatorClientSharedData(builder.Build());

            // The model-shared cache name embeds the model name, so model "Pump" gives
            // "__aldator_Pump_shared_data" with the section "Pump_SharedCacheConfig". Endpoints
            // for the same model therefore share this data.
            builder = (configuration != null) ?
                new CacheBuilder<string, byte[]>(string.Format("__aldator_{0}_shared_data", digitalTwinModelName), _conn, configuration.GetSection($"{digitalTwinModelName}_SharedCacheConfig")) :
                new CacheBuilder<string, byte[]>(string.Format("__aldator_{0}_shared_data", digitalTwinModelName), _conn);

            SharedModelData = new AldatorClientSharedData(builder.Build());
        }

        /// <summary>
        /// Asynchronously adds a Digital Twin instance with the specified twin ID.
        /// </summary>
        /// <param name="digitalTwinId">The ID of the Digital Twin.</param>
        /// <param name="digitalTwin">The initial state for the Digital Twin model instance. Cannot be null.</param>
        /// <returns>A task that resolves to <see cref="CreateResult.Created"/> if the instance was created, or <see cref="CreateResult.Updated"/> if it already existed and was updated.</returns>
        public async Task<CreateResult> CreateTwinAsync(string digitalTwinId, object digitalTwin)
        {
            // The state is checked before the ID, so a call where both are bad throws
            // ArgumentNullException.
            if (digitalTwin == null) 
            {
                throw new ArgumentNullException(nameof(digitalTwin));
            }
            if (string.IsNullOrEmpty(digitalTwinId))
            {
                throw new ArgumentException($"{nameof(digitalTwinId)} cannot be null or empty.", nameof(digitalTwinId));
            }

            // The state is serialized to UTF-8 JSON with default serializer options, so the
            // runtime type's public properties define what the model receives.
            var payload = JsonSerializer.SerializeToUtf8Bytes(digitalTwin);
            // The ID is sent twice: as the invoke key that selects the target object, and inside
            // the request payload.
            var requestPayload = new SmiRequestPayload()
            {
                StringKey = digitalTwinId,
                Payload = payload
            };

            // The "create" operation is invoked with the endpoint's timeout. The checker has
            // already thrown for error statuses, so only a non-error status reaches the checks
            // below.
            var response = CheckInvokeResponseForErrors(
                await _cache.SingleObjectInvokeAsync(digitalTwinId, "create", requestPayload.ToBytes(), InvokeTimeout),
                DigitalTwinModelName,
                digitalTwinId);

            if (response == SmiResponseStatus.Success)
            {
                // Successfully created a model instance.
                return CreateResult.Created;
            }

            // An existing instance is reported as Updated rather than as an error.
            if (response == SmiResponseStatus.ObjectAlreadyExists)
            {
                // The instance already existed.
                return CreateResult.Updated;
            }

            // Any other non-error status the checker passes through, such as NotFound, ends here.
            throw new Exception($"Unexpected SMI response status: {response}");
        }

        /// <summary>
        /// Asynchronously deletes Digital Twin instance with the specified twin ID.
        /// </summary>
        /// <param name="digitalTwinId">The ID of the Digital Twin.</param>
        /// <returns>A task that resolves to <see cref="DeleteResult.Deleted"/> if the instance was deleted, or <see cref="DeleteResult.NotFound"/> if not found.</returns>
        public async Task<DeleteResult> DeleteTwinAsync(string digitalTwinId)
        {
            if (string.IsNullOrEmpty(digitalTwinId))
            {
                throw new ArgumentException($"{nameof(digitalTwinId)} cannot be null or empty.", nameof(digitalTwinId));
            }

            // Delete needs only the key, so the payload is null.
            var requestPayload = new SmiRequestPayload()
            {
                StringKey = digitalTwinId,
                Payload = null
            };

            var response = CheckInvokeResponseForErrors(
                await _cache.SingleObjectInvokeAsync(digitalTwinId, "delete", requestPayload.ToBytes(), InvokeTimeout),
                DigitalTwinModelName,
                digitalTwinId);

            if (response == SmiResponseStatus.Success)
            {
                // Successfully deleted the model instance.
                return DeleteResult.Deleted;
            }

            // A missing instance is a normal result here, not an exception.
            if (response == SmiResponseStatus.ObjectNotFound)
            {
                // Digital Twin instance was not found.
                return DeleteResult.NotFound;
            }

            // A status such as Exists is not expected for delete and ends here.
            throw new Exception($"Unexpected SMI response status: {response}");
        }

        /// <summary>
        /// Asynchronously sends messages to a Digital Twin.
        /// </summary>
        /// <param name="digitalTwinId">The id of the Digital Twin.</param>
        /// <param name="messages">The serialized messages to send to the Digital Twin.</param>
        /// <exception cref="ArgumentException">Exception thrown if <paramref name="digitalTwinId"/> is null or empty.</exception>
        /// <exception cref="ArgumentNullException">Exception thrown if <paramref name="messages"/> is null or empty.</exception>
        /// <exception cref="AldatorModuleException">Exception thrown if the Digital Twin encountered an unhandled exception while processing the message.</exception>
        public async Task SendAsync(string digitalTwinId, IEnumerable<byte[]> messages)
        {
            if (string.IsNullOrEmpty(digitalTwinId))
            {
                throw new ArgumentException($"{nameof(digitalTwinId)} cannot be null or empty.", nameof(digitalTwinId));
            }

            // At least one message is expected to be sent to the object.
            if (messages == null || messages.Count() == 0)
            {
                throw new ArgumentNullException(nameof(messages), "Message cannot be null or empty.");
            }

            // The event info addresses the target by twin ID and model name, with sender app ID 0
            // and a null verb, and is sent as a JSON string.
            var info = new MessageModuleEventInfo()
            {
                TargetId = digitalTwinId,
                TargetModuleName = DigitalTwinModelName,
                SenderAppId = 0,
                Verb = null
            }.ToJsonString();

            // All the messages are packed into one payload, so a batch goes out as a single event
            // rather than one post per message.
            var payload = MessageList.Pack(messages.ToList());

            // The post is routed by twin ID and waits at most InvokeTimeout.
            var response = await _cache.PostEventAsync(digitalTwinId, info, payload, InvokeTimeout);

            // Only Delivered returns normally; every other result throws.
            switch (response.Result)
            {
                case ServerResult.Delivered:
                    break;

                // The error data is decoded as UTF-8 text into the exception message. The message
                // names the model through _cache.Name, which is the model name given to the
                // builder.
                case ServerResult.UnhandledExceptionInCallback:
                    {
                        var errorDataBytes = response.ErrorData;
                        if (errorDataBytes == null || errorDataBytes.Length == 0)
                        {
                            throw new AldatorModuleException($"The digital twin model '{_cache.Name}' and object ID '{digitalTwinId}' encountered an error but did not return error data.");
                        }

                        throw new AldatorModuleException($"The digital twin model '{_cache.Name}' and object ID '{digitalTwinId}' encountered an error: {Encoding.UTF8.GetString(errorDataBytes)}");
                    }

                default:
                    throw new Exception($"Unexpected result from PostEventAsync: {response.Result}");
            }
        }

        /// <summary>
        /// Asynchronously sends a message to a Digital Twin.
        /// </summary>
        /// <param name="digitalTwinId">The id of the Digital Twin.</param>
        /// <param name="message">The serialized message to send to the Digital Twin.</param>
        /// <exception cref="ArgumentException">Exception thrown if <paramref name="digitalTwinId"/> is null or empty.</exception>
        /// <exception cref="AldatorModuleException">Exception thrown if the Digital Twin encountered an unhandled exception while processing the message.</exception>
        public Task SendAsync(string digitalTwinId, byte[] message)
        {
            // Wraps the message in a one-item list, so validation happens in the list overload. A
            // one-item list always passes the non-empty check.
            return SendAsync(digitalTwinId, new List<byte[]> { message });
        }

        /// <summary>
        /// Turns an invoke response into an SMI status or an exception. It is static and internal,
        /// and uses the model name and object ID only to build messages. Callers decide what each
        /// returned status means for their operation.
        /// </summary>
        internal static SmiResponseStatus CheckInvokeResponseForErrors(InvokeResponse response, string modelName, string objectId)
        {
            // Stays null unless the invoke completed.
            SmiResponsePayload? parsed = null;

            switch (response.Result)
            {
                // The callback failed at the grid level before any SMI response existed; its error
                // data holds the details.
                case ServerResult.UnhandledExceptionInCallback:
                    {
                        var errorDataBytes = response.ErrorData;
                        if (errorDataBytes == null || errorDataBytes.Length == 0)
                        {
                            throw new AldatorModuleException($"The API module '{modelName}' and object ID '{objectId}' encountered an error but did not return error data.");
                        }

                        throw new AldatorModuleException($"The API module '{modelName}' and object ID '{objectId}' encountered an error:{Environment.NewLine}{Encoding.UTF8.GetString(errorDataBytes)}");
                    }

                // A completed invoke carries an SMI payload in ResultObject, which holds the
                // model's own status.
                case ServerResult.InvokeCompleted:
                    // Parse the SMI response payload.
                    parsed = SmiResponsePayload.ParseSmiResponsePayload(response.ResultObject);

                    // Only the three statuses below throw. Every other status, such as Success,
                    // Exists or NotFound, is returned for the caller to interpret.
                    switch (parsed.ResponseStatus)
                    {
                        // The model threw while handling the call, and the error text comes back
                        // in the payload rather than in ErrorData.
                        case SmiResponseStatus.AppLogicError:
                            {
                                var errorDataBytes = parsed.Payload;
                                if (errorDataBytes == null || errorDataBytes.Length == 0)
                                {
                                    throw new AldatorModuleException($"The Digital Twin model '{modelName}' and object ID '{objectId}' threw an unhandled exception but did not return error data.");
                                }

                                throw new AldatorModuleException($"The Digital Twin model '{modelName}' and object ID '{objectId}' threw an unhandled exception:{Environment.NewLine}{Encoding.UTF8.GetString(errorDataBytes)}");
                            }

                        case SmiResponseStatus.UnknownOperation:
                            throw new InvalidOperationException($"The specified operation ID was not defined in the DT model '{modelName}' and object ID '{objectId}'.");

                        // This status is reported as a failure during Init/InitAsync of the model
                        // instance.
                        case SmiResponseStatus.MessageProcessingError:
                            throw new AldatorModuleException($"The DT model '{modelName}' and object ID '{objectId}' threw an unhandled exception during Init/InitAsync.");
                    }

                    return parsed.ResponseStatus;
            }

            // Any server result other than the two handled above, such as a timeout or missing
            // object, ends here.
            throw new Exception($"The AldaTor service returned an unexpected result while accessing module {modelName}: {response.Result}");
        }
    }

    /// <summary>
    /// Implementation of <see cref="ISharedData"/> used by the client SDK that wraps a AldaTor cache object.
    /// </summary>
    internal class AldatorClientSharedData : ISharedData
    {
        /// <summary>
        /// Assigned once in the constructor; all four operations go through it.
        /// </summary>
        private Cache<string, byte[]> _cache;

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        /// <param name="cache">The AldaTor cache object.</param>
        public AldatorClientSharedData(Cache<string, byte[]> cache)
        {
            _cache = cache;
        }

        /// <summary>
        /// Asynchronously removes all entries from the cache.
        /// </summary>
        public async Task<ICacheResult> ClearAsync()
        {
            // A clear result has no key, status All and no value, so reading its Value throws
            // InvalidOperationException.
            await _cache.ClearAsync();

            return new AldatorClientCacheResult(null, CacheOperationStatus.CacheCleared, null);
        }

        /// <summary>
        /// Asynchronously gets the value from cache with the specified key.
        /// </summary>
        /// <param name="key">The key to use for the item.</param>
        /// <returns>A task that resolves to an <see cref="ICacheResult"/>.</returns>
        public async Task<ICacheResult> GetAsync(string key)
        {
            var response = await _cache.ReadAsync(key);
            switch (response.Result)
            {
                case ServerResult.Retrieved:
                    return new AldatorClientCacheResult(key, CacheOperationStatus.ObjectRetrieved, response.Value);

                // A missing key is a Miss rather than an exception, but reading Value on that
                // result throws KeyNotFoundException, so callers check Status first.
                case ServerResult.NotFound:
                    return new AldatorClientCacheResult(key, CacheOperationStatus.NotFound, null);

                default:
                    throw new Exception($"Unexpected server result {response.Result} returned from service during Get operation.");
            }
        }

        /// <summary>
        /// Asynchronously adds a cache item with the specified key.
        /// </summary>
        /// <param name="key">The key to use for the item.</param>
        /// <param name="value">The data to store in the cache item.</param>
        /// <returns>A task that resolves to an <see cref="ICacheResult"/>.</returns>
        public async Task<ICacheResult> PutAsync(string key, byte[] value)
        {
            // Added and Updated both become Put, so the caller cannot tell a new key from an
            // overwrite.
            var response = await _cache.AddOrUpdateAsync(key, value);            
            switch (response.Result)
            {
                case ServerResult.Added:
                case ServerResult.Updated:
                    return new AldatorClientCacheResult(key, CacheOperationStatus.ObjectPut, null);

                default:
                    throw new Exception($"Unexpected server result {response.Result} returned from service during Put operation.");
            }
        }

        /// <summary>
        /// Asynchronously removes the cache item with the specified key from the cache.
        /// </summary>
        /// <param name="key">The key to use for the item.</param>
        /// <returns>A task that resolves to an <see cref="ICacheResult"/>.</returns>
        public async Task<ICacheResult> RemoveAsync(string key)
        {
            var response = await _cache.RemoveAsync(key);
            switch (response.Result)
            {
                // Removing a missing key counts as success, because Removed and NoSuchObject both
                // give Remove. Repeated removes of the same key therefore do not throw.
                case ServerResult.Removed:
                case ServerResult.NotFound:
                    return new AldatorClientCacheResult(key, CacheOperationStatus.ObjectRemoved, null);

                default:
                    throw new Exception($"Unexpected server result {response.Result} returned from service during Remove operation.");
            }
        }
    }

    /// <summary>
    /// Implementation of <see cref="ICacheResult"/> used by the client SDK.
    /// </summary>
    internal class AldatorClientCacheResult : ICacheResult
    {
        /// <summary>
        /// Holds bytes only for Get results; the Value getter decides whether they may be read.
        /// </summary>
        private byte[]? _value;

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        public AldatorClientCacheResult(string key, CacheOperationStatus status, byte[] value)
        {
            Key = key;
            Status = status;
            _value = value;
        }

        /// <summary>
        /// Null for results of ClearAsync, which has no single key.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets a property that indicates whether the cache read operation was a 'hit' or 'miss'.
        /// </summary>
        public CacheOperationStatus Status { get; }

        /// <summary>
        /// Gets the result value from a cache operation.
        /// </summary>
        public byte[] Value
        {
            // Hit returns the stored bytes and Miss throws KeyNotFoundException. Put, Remove and
            // All results fall through to InvalidOperationException, so Value is readable only
            // after a successful GetAsync.
            get
            {
                switch (Status)
                {
                    case CacheOperationStatus.ObjectRetrieved:
                        return _value;

                    case CacheOperationStatus.NotFound:
                        throw new KeyNotFoundException("The object was not found.");
                }

                throw new InvalidOperationException("Value is only returned from Get() operations.");
            }
        }
    }
}
