/*
 * Keeps each twin instance's timers in a fixed array of grid cache namespaces, one namespace per
 * slot, plus one metadata cache that maps each twin id to a dictionary of lowercased timer name to
 * slot number. StartTimerAsync locks the twin's metadata entry, picks the lowest free slot, writes
 * the mapping back and releases it, then stores the timer definition in that slot's namespace
 * keyed by twin id, with a timeout equal to the interval. When that timeout fires, the slot cache
 * calls ObjectExpiredHandlerAsync, which runs the handler through the simulation runtime or the
 * observer callback. For a recurring timer it keeps the entry; for a one-time timer it drops the
 * mapping entry and the timer object. StopTimerAsync and StopAllTimersForInstanceAsync remove from
 * both stores, the first under the metadata lock and the second without it.
 */
using AsyncKeyedLock;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.Hosting.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Manages digital twin timers for a specific digital twin model instance.
    /// This manager is responsible for starting, stopping, and tracking timers that trigger
    /// user code (callbacks) at specified intervals for individual digital twin operations.
    /// </summary>
    /// <typeparam name="TDigitalTwin">The digital twin type that extends <see cref="DigitalTwinBase{T}"/> and supports timer operations.</typeparam>
    internal class DigitalTwinTimerManager<TDigitalTwin> where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
    {
        /// <summary>
        /// Static in a generic class, so each closed TDigitalTwin type holds its own copy, all
        /// computed from the same fixed name.
        /// </summary>
        internal static readonly uint TimerAppId = CacheNameExtensions.ToAppId("__aldator_timer");
        /// <summary>
        /// Used only when the module package has no SimRuntime; it receives the twin id and the
        /// timer object, is not awaited, and only its faults are logged.
        /// </summary>
        public Func<string, DigitalTwinTimer<TDigitalTwin>, Task>? ObserverCallback { get; set; }

        private readonly ModulePackage _modulePackage;
        private readonly uint _modelAppId;
        /// <summary>
        /// Indexed by slot number. Each namespace holds at most one timer per twin id, because the
        /// twin id is the key, so a twin's several timers must be spread across slots.
        /// </summary>
        private readonly Cache<string, DigitalTwinTimer<TDigitalTwin>>[] _timerCaches;
        /// <summary>
        /// Keyed by twin id; the dictionary values are the slots in use for that twin, and the keys
        /// are lowercased timer names.
        /// </summary>
        private readonly Cache<string, Dictionary<string, int>> _timerSlotMappingCache;
        private readonly ILogger _logger;
        /// <summary>
        /// Shared by the serializer and deserializer of every slot cache built by this manager, so
        /// both directions use the same converter and the same lenient parsing (trailing commas
        /// allowed, comments skipped).
        /// </summary>
        private readonly JsonSerializerOptions _timerJsonOptions = new()
        {
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new DelegateSerializationConverter<TDigitalTwin>() }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalTwinTimerManager{TDigitalTwin}"/> class.
        /// </summary>
        /// <param name="modulePackage">The module package containing grid connection and configuration information.</param>
        /// <param name="logger">Optional logger instance for diagnostic and error reporting.</param>
        public DigitalTwinTimerManager(ModulePackage modulePackage, ILogger logger, string modelName, uint modelAppId)
        {
            // Falls back to NullLogger so every later logging call can run without null checks.
            _logger = logger ?? NullLogger.Instance;
            _modulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
            _modelAppId = modelAppId;

            // The array length caps how many timers one twin can have; slot numbers stored in the
            // metadata index straight into it.
            _timerCaches = new Cache<string, DigitalTwinTimer<TDigitalTwin>>[Constants.MAX_NUMBER_OF_TIMERS];
            for (int i = 0; i < Constants.MAX_NUMBER_OF_TIMERS; i++)
            {
                // The namespace name combines the model name and the slot index, so each model
                // gets its own set of slot namespaces, and two managers built with the same model
                // name share them.
                var builder = new CacheBuilder<string, DigitalTwinTimer<TDigitalTwin>>($"__aldator_timer_{modelName}_{i}", _modulePackage.GridConnection);

                // Due to the way the deserialization is implemented, whereas a derived class of DigitalTwinBase is serialized using
                // its runtime type, deserialization uses the declared type of the timer instance. In this particular case,
                // we want both the observer and the derived classes to be able to deserialize the timer objects.
                // To ensure this, we use a custom serialization/deserialization logic per manager instance to bypass
                // the client library's serialization behavior and use the declared type for deserialization.
                builder.SetSerialization((obj, stream) =>
                {
                    JsonSerializer.Serialize(stream, obj, _timerJsonOptions);
                },
                stream =>
                {
                    // Deserialize using the declared type and custom options.
                    var result = JsonSerializer.Deserialize<DigitalTwinTimer<TDigitalTwin>>(stream, _timerJsonOptions);
                    // If JSON was empty or 'null', throw to satisfy the non-nullable return type.
                    return result ?? throw new InvalidOperationException("Deserialization returned null.");
                });

                var timerCache = builder.Build();
                _timerCaches[i] = timerCache;
                // timerCache is declared inside the loop, so each closure captures its own
                // namespace, and the handler reads the timer from the namespace that expired.
                timerCache.SetExpirationHandler((k, exp) => ObjectExpiredHandlerAsync(k, exp, timerCache));
            }

            // Metadata uses the stock Web serializer options rather than _timerJsonOptions, since
            // it holds only names and integers.
            var mappingBuilder = new CacheBuilder<string, Dictionary<string, int>>($"__aldator_timer_{modelName}_metadata", _modulePackage.GridConnection);
            mappingBuilder.SetSerialization((obj, stream) =>
            {
                JsonSerializer.Serialize(stream, obj, JsonSerializerOptions.Web);
            },
            stream =>
            {
                // JSON null fails loudly here, as in the slot caches, instead of yielding a null
                // dictionary.
                return JsonSerializer.Deserialize<Dictionary<string, int>>(stream, JsonSerializerOptions.Web) ?? throw new InvalidOperationException("Deserialization returned null.");
            });

            _timerSlotMappingCache = mappingBuilder.Build();
        }

        /// <summary>
        /// Does no bounds check; StopTimerAsync and DeleteOrphanedTimerObject check the slot before
        /// calling, and StartTimerAsync picks a slot below MAX_NUMBER_OF_TIMERS.
        /// </summary>
        private Cache<string, DigitalTwinTimer<TDigitalTwin>> GetCacheForSlot(int slotNum)
        {
            return _timerCaches[slotNum];
        }

        public async Task<TimerActionResult> StartTimerAsync(
            TDigitalTwin instance,
            string timerName,
            TimeSpan interval,
            TimerType type,
            TimerAsyncHandler<TDigitalTwin> timerCallback)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            if (timerCallback == null) throw new ArgumentNullException(nameof(timerCallback));

            // Ensure the callback method is accessible (public). Private/internal handlers are not supported.
            CheckCallbackAccessibility(timerCallback);

            var key = instance.Id;
            // Timer names are matched case-insensitively through this lowercased key, so "Tick"
            // and "tick" count as the same timer.
            var timerNameLC = timerName.ToLower();

            // Either locks the twin's existing mapping or stores the factory's dictionary when
            // none exists, so on the Created path this timer is already recorded at slot 0 and no
            // further write is made.
            CacheResponse<string, Dictionary<string, int>> resp = await _timerSlotMappingCache.ReadExclusiveOrAddAsync(key,
                () =>
                {
                    int initialSlot = 0;
                    return new Dictionary<string, int>
                    {
                        { timerNameLC, initialSlot }
                    };
                });

            int slotNum;
            if (resp.Result == ServerResult.Added)
            {
                // this is a new timer metadata object
                // the first timer uses slot number 0
                slotNum = 0;
            }
            else
            {
                // Any result other than Created or OK is reported as Error without touching the
                // slot caches.
                if (resp.Result != ServerResult.Retrieved)
                {
                    _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId}. Cache result: {result}", key, resp.Result);
                    return TimerActionResult.Error;
                }
                var timerSlotDictionary = resp.Value;

                // A duplicate name leaves the mapping unchanged and the running timer's interval,
                // type and handler untouched.
                if (timerSlotDictionary.ContainsKey(timerNameLC))
                {
                    // release the lock
                    await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, resp.LockToken);
                    return TimerActionResult.TimerAlreadyRunning;
                }

                // Checking the count before the slot search guarantees the search below finds a
                // slot under MAX_NUMBER_OF_TIMERS.
                if (timerSlotDictionary.Count >= Constants.MAX_NUMBER_OF_TIMERS)
                {
                    //release the lock
                    await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, resp.LockToken);
                    return TimerActionResult.MaxTimersReached;
                }

                // find an available timer object slot that's currently unused
                var usedSlots = timerSlotDictionary.Values.ToList();
                //find the minimum unused slot number. We'll start from 0 and go up to MAX_NUMBER_OF_TIMERS - 1.
                var maxUsedSlot = usedSlots.Max((x) => (int?)x).GetValueOrDefault();
                IEnumerable<int> availableSlots = Enumerable.Range(0, maxUsedSlot + 1).Except(usedSlots);
                if (availableSlots.Any())
                {
                    slotNum = availableSlots.Min();
                }
                else
                {
                    slotNum = maxUsedSlot + 1;
                }

                // The mapping is written before the timer object exists, so while the lock is held
                // no other start for this twin can claim the same slot.
                timerSlotDictionary[timerNameLC] = slotNum;

                // Writes the new mapping and releases the lock in one call; any result other than
                // Updated aborts before a timer object is stored.
                var updResp = await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key,
                    timerSlotDictionary,
                    resp.LockToken);
                if (updResp.Result != ServerResult.Updated)
                {
                    _logger.LogError("Failed to update timer slot mapping for twin {twinId} after adding timer {timerName}. Cache result: {result}", key, timerName, updResp.Result);
                    return TimerActionResult.Error;
                }
            }

            // save the timer
            var newTimer = new DigitalTwinTimer<TDigitalTwin>
            {
                ModelName = instance.Model,
                Interval = interval,
                Name = timerName,
                Type = type,
                SlotNumber = slotNum,
                TimerHandler = timerCallback
            };

            var timerCache = GetCacheForSlot(slotNum);
            try
            {
                // Save the timer configuration with a soft timeout set to the interval.
                var builder = timerCache.GetPolicyBuilder();
                // The interval becomes the entry's timeout, and its expiry is what invokes
                // ObjectExpiredHandlerAsync for this slot.
                builder.Timeout = interval;
                builder.TimeoutType = TimeoutType.Absolute;
                var saveResp = await timerCache.AddOrUpdateAsync(key,
                    newTimer,
                    builder.Build());
                // Created means the slot held nothing for this twin. Updated means an entry for
                // this twin already sat in the chosen slot and was replaced by the new definition;
                // that case is logged and returned as Error.
                switch (saveResp.Result)
                {
                    case ServerResult.Added:
                        return TimerActionResult.Success;
                    case ServerResult.Updated:
                        _logger.LogWarning("The timer object {key} in the namespace {timerNamespace} was updated by a new definition.", key, timerCache.Name);
                        return TimerActionResult.Error;
                    default:
                        // This exception is thrown inside the try, so the catch below turns it
                        // into a logged Error result.
                        throw new NotSupportedException($"Unexpected result from timer add operation for {key} in namespace {timerCache.Name}: {saveResp.Result}");
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to add a timer object {key} to the namespace {timerNamespace}", key, timerCache.Name);
                try
                {
                    await RemoveTimerNameFromMappingAsync(key, timerNameLC);
                }
                catch (Exception rollbackEx)
                {
                    _logger.LogError(rollbackEx, "Failed to remove timer {timerName} from the slot mapping for twin {twinId}", timerName, key);
                }
                return TimerActionResult.Error;
            }
        }

        /// <summary>
        /// Removes one timer name from a twin's slot mapping under the exclusive lock, deleting the
        /// mapping when no timers remain.
        /// </summary>
        private async Task RemoveTimerNameFromMappingAsync(string key, string timerNameLC)
        {
            var slotResp = await _timerSlotMappingCache.ReadExclusiveAsync(key);
            if (slotResp.Result != ServerResult.Retrieved)
            {
                _logger.LogError("Unable to read timer slot mapping for twin {twinId}. Cache result: {result}", key, slotResp.Result);
                return;
            }
            var dict = slotResp.Value!;
            dict.Remove(timerNameLC);
            if (dict.Count > 0)
                await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key, dict, slotResp.LockToken);
            else
                await _timerSlotMappingCache.RemoveLockedAsync(key, slotResp.LockToken);
        }

        /// <summary>
        /// Rejects handlers whose method is not public or whose declaring type is neither a public
        /// top-level type nor a public nested type, throwing ArgumentException before any cache is
        /// touched.
        /// </summary>
        private static void CheckCallbackAccessibility(Delegate timerCallback)
        {
            MethodInfo? method = timerCallback.Method;
            if (method == null)
            {
                throw new ArgumentException("Timer callback method information is not available.", nameof(timerCallback));
            }

            if (!method.IsPublic)
            {
                throw new ArgumentException($"Timer callback method {method.Name} on type {method.DeclaringType?.FullName ?? "<unknown>"} is not public. Private or internal timer handlers are not supported.", nameof(timerCallback));
            }

            var declaringType = method.DeclaringType;
            // A null declaring type skips the type check, so only the method's own visibility is
            // enforced then.
            if (declaringType != null && !(declaringType.IsPublic || declaringType.IsNestedPublic))
            {
                throw new ArgumentException($"Timer callback's declaring type {declaringType.FullName} is not public. Private or internal types are not supported for timer handlers.", nameof(timerCallback));
            }
        }

        /// <summary>
        /// Stops an existing timer by removing its configuration from the grid cache.
        /// </summary>
        /// <param name="instance">The digital twin instance owning the timer.</param>
        /// <param name="timerName">The name of the timer to stop.</param>
        /// <returns>
        /// <para><see cref="TimerActionResult.Success"/> if the timer was successfully stopped.</para>
        /// <para><see cref="TimerActionResult.TimerNotFound"/> if the timer doesn't exist.</para>
        /// <para><see cref="TimerActionResult.Error"/> if an error occurred during the operation.</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        public async Task<TimerActionResult> StopTimerAsync(TDigitalTwin instance,
            string timerName)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));

            var key = instance.Id;
            var timerNameLC = timerName.ToLower();

            // Takes the exclusive lock on the twin's mapping first, so a stop and a start for the
            // same twin cannot interleave their mapping updates; NotFound returns without a lock
            // to release.
            CacheResponse<string, Dictionary<string, int>> slotResp = await _timerSlotMappingCache.ReadExclusiveAsync(key);
            if (slotResp.Result == ServerResult.NotFound)
            {
                return TimerActionResult.TimerNotFound;
            }
            if (slotResp.Result != ServerResult.Retrieved)
            {
                _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId}. Cache result: {result}", key, slotResp.Result);
                return TimerActionResult.Error;
            }
            Dictionary<string, int> timerSlotDictionary = slotResp.Value!;
            if (timerSlotDictionary.TryGetValue(timerNameLC, out int slotNum))
            {
                // slotNum is retrieved from our own metadata, so it cannot be caller-manipulated.
                if (slotNum < 0 || slotNum >= Constants.MAX_NUMBER_OF_TIMERS)
                {
                    throw new ArgumentOutOfRangeException("The timer index is out of range");
                }
                
                // The timer object is removed before the mapping changes, and the removal's result
                // is not checked.
                await GetCacheForSlot(slotNum).RemoveAsync(key);
                timerSlotDictionary.Remove(timerNameLC);
                // When other timers remain, the reduced mapping is written back and the lock
                // released; otherwise the whole entry is deleted under the same lock token.
                if (timerSlotDictionary.Count > 0)
                {
                    // update the timer slot mapping
                    var resp = await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key, timerSlotDictionary, slotResp.LockToken);
                    if (resp.Result != ServerResult.Updated)
                    {
                        _logger.LogError("Failed to update timer slot mapping for twin {twinId} after stopping timer {timerName}. Cache result: {result}", key, timerName, resp.Result);
                        return TimerActionResult.Error;
                    }
                }
                else
                {
                    // we removed the last timer, so remove the entire metadata object
                    await _timerSlotMappingCache.RemoveLockedAsync(key, slotResp.LockToken);
                }
                return TimerActionResult.Success;
            }
            else
            {
                // An unknown name only releases the lock and leaves the mapping as it was.
                await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, slotResp.LockToken);
                return TimerActionResult.TimerNotFound;
            }
        }

        /// <summary>
        /// Removes only the timer object from its slot namespace and leaves the twin's slot mapping
        /// unchanged; a slot outside 0..MAX-1 throws instead.
        /// </summary>
        public async Task DeleteOrphanedTimerObject(string twinId, DigitalTwinTimer<TDigitalTwin> timerObj)
        {
            if (timerObj.SlotNumber >= 0 && timerObj.SlotNumber < Constants.MAX_NUMBER_OF_TIMERS)
            {
                // timerObj.SlotNumber is caller-supplied, so validate it before using it as an index.
                await GetCacheForSlot(timerObj.SlotNumber).RemoveAsync(twinId);
            }
            else
            {
                throw new ArgumentOutOfRangeException("The timer index is out of range");
            }
        }

        internal async Task<TimerActionResult> StopAllTimersForInstanceAsync(string instanceId)
        {
            // Capacity is one removal per slot namespace plus one for the mapping.
            var removals = new List<Task>(Constants.MAX_NUMBER_OF_TIMERS + 1);
            for (int i = 0; i < Constants.MAX_NUMBER_OF_TIMERS; i++)
            {
                var timerCache = GetCacheForSlot(i);
                // Removes this id from every slot whether or not it holds a timer there;
                // individual results are ignored.
                removals.Add(timerCache.RemoveAsync(instanceId));
            }

            // Deletes the mapping without taking its exclusive lock, running in parallel with the
            // slot removals.
            removals.Add(_timerSlotMappingCache.RemoveAsync(instanceId));

            // Success is returned whatever each removal reported; only an exception from one of
            // the tasks escapes through WhenAll.
            await Task.WhenAll(removals);

            return TimerActionResult.Success;
        }

        /// <summary>
        /// Returns Remove to have the cache drop the timer object, or NormalExpiration to keep it
        /// so a recurring timer fires again.
        /// </summary>
        private async Task<ObjectDisposition> ObjectExpiredHandlerAsync(string instanceId,
        ExpirationType expirationType,
        Cache<string, DigitalTwinTimer<TDigitalTwin>> timerCache)
        {
            // Rereads the object from the namespace that expired; NotFound means it was stopped in
            // the meantime, and the entry is simply removed.
            CacheResponse<string, DigitalTwinTimer<TDigitalTwin>> resp = await timerCache.ReadAsync(instanceId);
            switch (resp.Result)
            {
                case ServerResult.Retrieved:
                    var timerObject = resp.Value!;

                    // First, we'll call the user code, and then we will stop the timer, if necessary.
                    // Call the handler established for this timer.
                    var runtime = _modulePackage.SimRuntime;
                    if (runtime == null)
                    {
                        // Without simulation runtime handling, we can't invoke the timer callback using
                        // the timer configuration, which requires an observer callback to be set.
                        if (ObserverCallback != null)
                        {
                            // Fire-and-forget: the handler does not wait for the observer, so the
                            // one-time cleanup and the returned disposition can happen while the
                            // observer is still running; the continuation only logs faults.
                            _ = ObserverCallback(instanceId, timerObject).ContinueWith(
                                t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        _logger.LogError(t.Exception, "Observer's timer callback for timer {timerKey} threw an unhandled exception.", instanceId);
                                    }
                                });
                        }
                        else
                        {
                            _logger.LogError("No observer callback registered for timer manager. Unable to process timer expiration.");
                        }
                    }
                    else
                    {
                        // Route to the simulation runtime which will use the type-specific callback storage
                        await runtime.HandleTimerTickAsync(_modelAppId, instanceId, timerObject);
                    }

                    // if this is a one-time timer, we need to delete the timer
                    if (timerObject.Type == TimerType.OneTime)
                    {
                        // read the timer metadata object and remove the timer entry
                        // we'll remove the metadata entry if this is the last timer for this instance
                        CacheResponse<string, Dictionary<string, int>> slotResp = await _timerSlotMappingCache.ReadExclusiveAsync(instanceId);
                        // A missing mapping means the timer was stopped or the twin removed
                        // concurrently; the object is still dropped.
                        if (slotResp.Result == ServerResult.NotFound)
                        {
                            _logger.LogWarning("Timer slot metadata for twin {twinId} not found while processing expiration of a one-time timer. This may indicate that the timer was already stopped or that the twin instance was deleted. Timer key: {timerKey}", instanceId, instanceId);
                            return ObjectDisposition.Remove;
                        }
                        if (slotResp.Result != ServerResult.Retrieved)
                        {
                            _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId} while processing expiration of a one-time timer. Cache result: {result}", instanceId, slotResp.Result);
                            return ObjectDisposition.Remove;
                        }
                        Dictionary<string, int> timerSlotDictionary = slotResp.Value!;
                        // Lowercased again so it matches the key StartTimerAsync stored.
                        var timerNameLC = timerObject.Name.ToLower();
                        timerSlotDictionary.Remove(timerNameLC);
                        if (timerSlotDictionary.Count > 0)
                        {
                            // update the timer slot mapping
                            var updResp = await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(instanceId, timerSlotDictionary, slotResp.LockToken);
                            // A failed update is only logged; the timer object is still removed
                            // below.
                            if (updResp.Result != ServerResult.Updated)
                            {
                                _logger.LogError("Failed to update timer slot mapping for twin {twinId} after processing expiration of a one-time timer {timerName}. Cache result: {result}", instanceId, timerObject.Name, updResp.Result);
                            }
                        }
                        else
                        {
                            // we removed the last timer, so remove the entire metadata object
                            await _timerSlotMappingCache.RemoveLockedAsync(instanceId, slotResp.LockToken);
                        }
                        // Dropping the object frees the slot that was just removed from the
                        // mapping, so a later start can reuse it.
                        return ObjectDisposition.Remove;
                    }
                    else
                    {
                        // this is a restartable timer, so the slot mapping object will remain unchanged.
                        // Returning normal expiration disposition ensures the
                        // cache layer will restart the timer.
                        return ObjectDisposition.LeaveAlone;
                    }
                case ServerResult.NotFound:
                    return ObjectDisposition.Remove;
                default:
                    // An unexpected read result drops the timer rather than restarting it, so that
                    // recurring timer stops firing.
                    _logger.LogWarning("Unexpected result reading timer object for {timerKey}: {result}", instanceId, resp.Result);
                    return ObjectDisposition.Remove;
            }

        }
    }
}
