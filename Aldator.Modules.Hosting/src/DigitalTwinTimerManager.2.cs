using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;


namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Manages timers for model instances.
    /// Timers are stored in a cache keyed by the instance ID and the timer is a one-shot timer.
    /// Each timer observer uses MAX_NUMBER_OF_TIMERS timer caches, one for each possible timer slot per instance.
    /// Each instance has a metadata cache mapping a timer name to a timer slot.
    /// </summary>
    /// <typeparam name="TDigitalTwin">The type of the model instance.</typeparam>
    internal class DigitalTwinTimerManager<TDigitalTwin> where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
    {
        private readonly ModulePackage _modulePackage;
        private readonly uint _modelAppId;
        private readonly Cache<string, DigitalTwinTimer<TDigitalTwin>>[] _timerCaches;
        private readonly Func<string, DigitalTwinTimer<TDigitalTwin>, Task> _observerCallback;
        private readonly Cache<string, Dictionary<string, int>> _timerSlotMappingCache;
        private readonly ILogger _logger;

        private readonly JsonSerializerOptions _timerJsonOptions = new JsonSerializerOptions
        {
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new DelegateSerializationConverter<TDigitalTwin>() }
        };

        internal static readonly uint TimerAppId = CacheNameExtensions.ToAppId("__aldator_timer");

        /// <summary>
        /// Constructs a new instance of the <see cref="DigitalTwinTimerManager{TDigitalTwin}"/> class.
        /// </summary>
        /// <param name="modulePackage">The module package associated with the service.</param>
        /// <param name="observerTickHandler">The observer callback to be invoked when the timer expires.</param>
        /// <param name="logger">A <see cref="ILogger"/> instance for logging information.</param>
        /// <param name="modelName">The name of the model for which the timer manager is being created.</param>
        /// <param name="modelAppId">The app-id of the model (hash of the model cache name) for which to create the timer manager.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public DigitalTwinTimerManager(ModulePackage modulePackage, Func<string, DigitalTwinTimer<TDigitalTwin>, Task> observerTickHandler,
                                       ILogger logger, string modelName, uint modelAppId)
        {
            _logger = logger ?? NullLogger.Instance;

            _modulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
            _observerCallback = observerTickHandler ?? throw new ArgumentNullException(nameof(observerTickHandler));
            _modelAppId = modelAppId;
            _timerCaches = new Cache<string, DigitalTwinTimer<TDigitalTwin>>[Constants.MAX_NUMBER_OF_TIMERS];
            for (int i = 0; i < Constants.MAX_NUMBER_OF_TIMERS; i++)
            {
                var builder = new CacheBuilder<string, DigitalTwinTimer<TDigitalTwin>>($"__aldator_timer_{modelName}_{i}",
                                                            _modulePackage.GridConnection);

                builder.SetSerialization(
                    (obj, stream) => {
                        JsonSerializer.Serialize(stream, obj, _timerJsonOptions);
                    },
                    (stream) => {
                        return JsonSerializer.Deserialize<DigitalTwinTimer<TDigitalTwin>>(stream, _timerJsonOptions) ??
                            throw new InvalidOperationException("Deserialization returned null.");
                    });
                var timerCache = builder.Build();

                _timerCaches[i] = timerCache;
                timerCache.SetExpirationHandler((k, exp) => ObjectExpiredHandlerAsync(k, exp, timerCache));
            }

            var mappingCacheBuilder = new CacheBuilder<string, Dictionary<string, int>>("__aldator_timer_" + modelName + "_metadata",
                                                            _modulePackage.GridConnection);

            mappingCacheBuilder.SetSerialization(
                (obj, stream) => {
                    JsonSerializer.Serialize(stream, obj, System.Text.Json.JsonSerializerOptions.Web);
                },
                (stream) => {
                    return JsonSerializer.Deserialize<Dictionary<string, int>>(stream, System.Text.Json.JsonSerializerOptions.Web) ??
                        throw new InvalidOperationException("Deserialization returned null.");
                });
            _timerSlotMappingCache = mappingCacheBuilder.Build();
        }

        /// <summary>
        /// Gets the timer cache for the specified slot number.
        /// </summary>
        /// <param name="slotNum">The slot number of the timer cache of interest.</param>
        /// <returns>A <see cref="Cache{TKey, TValue}"/> instance.</returns>
        private Cache<string, DigitalTwinTimer<TDigitalTwin>> GetCacheForSlot(int slotNum)
        {
            return _timerCaches[slotNum];
        }

        public async Task<TimerActionResult> StartTimerAsync(TDigitalTwin instance, string timerName,
                                                             TimeSpan interval, TimerType type,
                                                             TimerAsyncHandler<TDigitalTwin> timerCallback)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            
            string key = instance.Id;
            string timerNameLC = timerName.ToLower();
            
            // Obtain the docucument with the timer slot mapping (or we'll create a new one)
            Dictionary<string, int> timerSlotDictionary = null!;
            CacheResponse<string, Dictionary<string, int>> slotResp =
                await _timerSlotMappingCache.ReadExclusiveOrAddAsync(key,
                                               () => {
                                                   timerSlotDictionary = new Dictionary<string, int> { { timerNameLC, 0 } };
                                                   return timerSlotDictionary;
                                               });
            int slotNum = -1;
            if (slotResp.Result == ServerResult.Added)
            {
                // We created a new one, so the slot number is 0.
                slotNum = 0;
            }
            else
            if (slotResp.Result == ServerResult.Ok)
            {
                timerSlotDictionary = slotResp.Value;
                if (timerSlotDictionary.ContainsKey(timerNameLC))
                {
                    // This timer was already active
                    await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, slotResp.LockToken);
                    return TimerActionResult.AlreadyActive;
                }
                if (timerSlotDictionary.Count >= Constants.MAX_NUMBER_OF_TIMERS)
                {
                    await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, slotResp.LockToken);
                    return TimerActionResult.NoMoreTimers;
                }
                // This timer is new, so we need to find an empty slot.
                List<int> slots = timerSlotDictionary.Values.ToList();
                int maxSlot = slots.Max(x => (int?)x) ?? 0;
                var empty = Enumerable.Range(0, maxSlot + 1).Except(slots);
                if (empty.Any())
                {
                    slotNum = empty.Min();
                }
                else
                {
                    slotNum = maxSlot + 1;
                }
                timerSlotDictionary[timerNameLC] = slotNum;
                CacheResponse<string, Dictionary<string, int>> x =
                    await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key, timerSlotDictionary, slotResp.LockToken);
                if (x.Result != ServerResult.Updated)
                {
                    _logger.LogError("Failed to update timer slot mapping for twin {twinId} after adding timer {timerName}. Cache result: {result}",
                        key, timerName, x.Result);
                    return TimerActionResult.InternalError;
                }
            }
            else
            {
                _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId}. Cache result: {result}",
                    key, slotResp.Result);
                return TimerActionResult.InternalError;
            }

            DigitalTwinTimer<TDigitalTwin> newTimerObject = new DigitalTwinTimer<TDigitalTwin>()
            {
                ModelName = instance.Model,
                Interval = interval,                            // Interval (in time format acceptable to .NET Core)
                Name = timerName,                               // The name of the timer event itself
                Type = type,                                    // Type of timer (repeating, one-time, etc)
                SlotNumber = slotNum,
                TimerHandler = timerCallback,
            };

            Cache<string, DigitalTwinTimer<TDigitalTwin>> timerCache = GetCacheForSlot(slotNum);

            CacheResponse<string, DigitalTwinTimer<TDigitalTwin>> timerResp;
            try
            {
                var policyBuilder = timerCache.GetPolicyBuilder();
                policyBuilder.Timeout = interval;
                policyBuilder.TimeoutType = TimeoutType.Extending;
                timerResp = await timerCache.AddOrUpdateAsync(key, newTimerObject, policyBuilder.Build());
                if (timerResp.Result != ServerResult.Added)
                {
                    if (timerResp.Result == ServerResult.Updated)
                    {
                        // In theory we shouldn't be updating a timer that's already in progress
                        // unless state was lost or two instances were trying to create the same timer.
                        _logger.LogWarning("The timer object {key} in the namespace {timerNamespace} was updated by a new definition.", key,
                            timerCache.Name);
                        return TimerActionResult.InternalError;
                    }
                    // Exception will be handled by the calling code
                    throw new NotSupportedException($"Unexpected result from timer add operation for {key} in namespace {timerCache.Name}: {timerResp.Result}");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to add a timer object {key} to the namespace {timerNamespace}", key, timerCache.Name);
                await RemoveTimerSlotMappingAsync(key, timerNameLC);
                return TimerActionResult.InternalError;
            }
            return TimerActionResult.Success;
        }

        private async Task RemoveTimerSlotMappingAsync(string key, string timerNameLC)
        {
            try
            {
                CacheResponse<string, Dictionary<string, int>> resp = await _timerSlotMappingCache.ReadExclusiveAsync(key);
                if (resp.Result != ServerResult.Ok)
                {
                    return;
                }
                resp.Value.Remove(timerNameLC);
                if (resp.Value.Count > 0)
                {
                    await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key, resp.Value, resp.LockToken);
                }
                else
                {
                    await _timerSlotMappingCache.RemoveLockedAsync(key, resp.LockToken);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to remove timer {timerName} from the timer slot mapping for twin {twinId}", timerNameLC, key);
            }
        }

        public async Task<TimerActionResult> StopTimerAsync(TDigitalTwin instance, string timerName)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            string key = instance.Id;
            string timerNameLC = timerName.ToLower();
            CacheResponse<string, Dictionary<string, int>> slotResp = await _timerSlotMappingCache.ReadExclusiveAsync(key);
            if (slotResp.Result == ServerResult.NotFound)
            {
                return TimerActionResult.NotActive;
            }
            if (slotResp.Result != ServerResult.Ok)
            {
                _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId}. Cache result: {result}",
                    key, slotResp.Result);
                return TimerActionResult.InternalError;
            }
            Dictionary<string, int> timerSlotDictionary = slotResp.Value;
            if (timerSlotDictionary.TryGetValue(timerNameLC, out int slotNum))
            {
                if (slotNum < 0 || slotNum >= Constants.MAX_NUMBER_OF_TIMERS)
                {
                    throw new ArgumentOutOfRangeException("The timer index is out of range");
                }
                await GetCacheForSlot(slotNum).RemoveAsync(key);
                timerSlotDictionary.Remove(timerNameLC);
                if (timerSlotDictionary.Count > 0)
                {
                    CacheResponse<string, Dictionary<string, int>> x =
                        await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(key, timerSlotDictionary, slotResp.LockToken);
                    if (x.Result != ServerResult.Updated)
                    {
                        _logger.LogError("Failed to update timer slot mapping for twin {twinId} after stopping timer {timerName}. Cache result: {result}",
                            key, timerName, x.Result);
                        return TimerActionResult.InternalError;
                    }
                }
                else
                {
                    await _timerSlotMappingCache.RemoveLockedAsync(key, slotResp.LockToken);
                }
                return TimerActionResult.Success;
            }
            else
            {
                await _timerSlotMappingCache.ReleaseExclusiveLockAsync(key, slotResp.LockToken);
                return TimerActionResult.NotActive;
            }
        }

        public async Task DeleteOrphanedTimerObject(string twinId, DigitalTwinTimer<TDigitalTwin> timerObj)
        {
            if (timerObj.SlotNumber >= 0 && timerObj.SlotNumber < Constants.MAX_NUMBER_OF_TIMERS)
            {
                await GetCacheForSlot(timerObj.SlotNumber).RemoveAsync(twinId); 
            }
            else
            {
                throw new ArgumentOutOfRangeException("The timer index is out of range"); 
            }
        }

        /// <summary>
        /// Attempts to stop all timers associated with a twin instance.
        /// This is used when a twin instance is deleted to ensure that any timers
        /// that are running for that instance are also stopped.
        /// </summary>
        /// <param name="instanceId">The ID of the twin instance to stop all active timers for.</param>
        /// <returns>A <see cref="TimerActionResult"/> indicating the success of the operation.</returns>
        internal async Task<TimerActionResult> StopAllTimersForInstanceAsync(string instanceId)
        {
            var tasks = new List<Task>(Constants.MAX_NUMBER_OF_TIMERS + 1);
            // We need to go through all the timer caches and stop all timers for this instance.
            for (int i = 0; i < Constants.MAX_NUMBER_OF_TIMERS; i++)
            {
                Cache<string, DigitalTwinTimer<TDigitalTwin>> timerCache = GetCacheForSlot(i);
                tasks.Add(timerCache.RemoveAsync(instanceId));
            }
            tasks.Add(_timerSlotMappingCache.RemoveAsync(instanceId));
            await Task.WhenAll(tasks);
            return TimerActionResult.Success;
        }

        /// <summary>
        /// Callback invoked when a timer object expires in the cache.
        /// The timer object is only deleted if the timer type is one-time or if it can no longer be read.
        /// For other timers, it returns <see cref="ObjectDisposition.LeaveAlone"/> to indicate
        /// that the object should not be deleted.
        /// </summary>
        /// <param name="instanceId">The ID of the instance associated with the expiring timer.</param>
        /// <param name="expirationType">The expiration type (good to know but not used).</param>
        /// <returns>An <see cref="ObjectDisposition"/> indicating whether to delete the timer object or leave it alone.</returns>
        private async Task<ObjectDisposition> ObjectExpiredHandlerAsync(string instanceId, ExpirationType expirationType,
                                                                        Cache<string, DigitalTwinTimer<TDigitalTwin>> timerCache)
        {
            CacheResponse<string, DigitalTwinTimer<TDigitalTwin>> cacheResp = await timerCache.ReadAsync(instanceId);
            if (cacheResp.Result != ServerResult.Ok)
            {
                if (cacheResp.Result == ServerResult.NotFound)
                {
                    return ObjectDisposition.Delete;
                }
                // Couldn't read the timer object - probably there was a cache failure.  There
                // isn't anything we can do here, which is a problem because this represents a 
                // cached timer state that is now orphaned.  But there isn't much we can do.
                _logger.LogWarning("Unexpected result reading timer object for {timerKey}: {result}", instanceId, 
                    cacheResp.Result);
                return ObjectDisposition.Delete;
            }
            DigitalTwinTimer<TDigitalTwin> timerObject = cacheResp.Value;

            // Non-blocking invocation so that cache events are not blocked by long-running timer callbacks.
            _ = _observerCallback.Invoke(instanceId, timerObject).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    _logger.LogError(t.Exception, "Observer's timer callback for timer {timerKey} threw an unhandled exception.", instanceId);
                }
            });

            if (timerObject.Type == TimerType.OneTime)
            {
                // Delete the now-orphaned timer object if it's a one-time timer.
                CacheResponse<string, Dictionary<string, int>> slotResp = await _timerSlotMappingCache.ReadExclusiveAsync(instanceId);
                if (slotResp.Result == ServerResult.NotFound)
                {
                    _logger.LogWarning("Timer slot metadata for twin {twinId} not found while processing expiration of a one-time timer. "
                        + "This may indicate that the timer was already stopped or that the twin instance was deleted. Timer key: {timerKey}",
                        instanceId, instanceId);
                    return ObjectDisposition.Delete;
                }
                if (slotResp.Result != ServerResult.Ok)
                {
                    _logger.LogError("Unexpected response accessing timer slot mapping for twin {twinId}. Cache result: {result}",
                        instanceId, slotResp.Result);
                    return ObjectDisposition.Delete;
                }
                Dictionary<string, int> timerSlotDictionary = slotResp.Value;
                string timerNameLC = timerObject.Name.ToLower();
                timerSlotDictionary.Remove(timerNameLC);
                if (timerSlotDictionary.Count > 0)
                {
                    CacheResponse<string, Dictionary<string, int>> x =
                        await _timerSlotMappingCache.UpdateAndReleaseExclusiveAsync(instanceId, timerSlotDictionary, slotResp.LockToken);
                    if (x.Result != ServerResult.Updated)
                    {
                        _logger.LogError("Failed to update timer slot mapping for twin {twinId} after processing expiration of a one-time timer {timerName}. Cache result: {result}",
                            instanceId, timerObject.Name, x.Result);
                    }
                }
                else
                {
                    await _timerSlotMappingCache.RemoveLockedAsync(instanceId, slotResp.LockToken);
                }
                return ObjectDisposition.Delete;
            }
            else
            {
                // Leave the timer object alone; it will be deleted when the twin instance is deleted or if
                // StopTimerAsync is called.
                return ObjectDisposition.LeaveAlone;
            }
        }
    }
}
