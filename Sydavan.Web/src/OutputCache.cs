/*
 * Stores rendered page output in a distributed cache, under keys scoped to one application's
 * namespace, and reports hits, misses and additions on performance counters. Every operation opens
 * a DataAccessor for the namespaced key with read locking off. It checks the cancellation token
 * just before touching the store and disposes the accessor in a finally block on every path,
 * including early returns. Add and Set turn the absolute UTC expiry into a timeout through
 * GetTimeout and skip storing when the expiry is under a second away. Add keeps an entry that
 * already exists, while Set overwrites it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Sydavan.Client;

namespace Sydavan.Web
{
    /// <summary> Common implementation of the <see>OutputCacheProvider</see>
    /// and <see>OutputCacheProviderAsync</see> methods.
    /// </summary>
    ///
    /// <remarks>
    /// The output cache pages are scoped to a particular namespace.
    /// This class adds performance counter support for tracking
    /// output page cache hits, misses, and additions.  The new counter
    /// category must be created prior to starting an application
    /// and the appropriate entry added to the application's config
    /// file in order to utilize this counter.
    /// </remarks>
    internal class OutputCache
    {
        private ApplicationNamespace _ns;
        private TraceSource _traceSource;

        /// <summary>
        /// A counter that cannot be opened, for example because its category does not exist, is
        /// logged as a warning and its field stays null. Every later increment checks for null, so
        /// caching still works without counters.
        /// </summary>
        internal OutputCache(string appName, TraceSource traceSource)
        {
            if (String.IsNullOrEmpty(appName))
                throw new ArgumentNullException("appName");

            if (traceSource == null)
                throw new ArgumentNullException("traceSource");

            _ns = ApplicationNamespace.GetNamespaceFor(appName, false);
            _traceSource = traceSource;

            try
            {
                // The counter is writable (readOnly false) and has an empty instance name, so it
                // belongs to a single-instance category.
                _outputCacheHitCounter = new PerformanceCounter(
                    SydavanOutputCacheProvider.PERF_CATEGORY_NAME, PERF_COUNTER_OC_HITS_NAME, String.Empty, false);
            }
            catch (Exception ex)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, (int)TraceEventId.OCPInstPerfCounterFailed,
                    "Unable to initialize output cache provider's '{0}' counter: {1}",
                    PERF_COUNTER_OC_HITS_NAME, ex.Message);
            }

            try
            {
                _outputCacheMissCounter = new PerformanceCounter(
                    SydavanOutputCacheProvider.PERF_CATEGORY_NAME, PERF_COUNTER_OC_MISS_NAME, String.Empty, false);
            }
            catch (Exception ex)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, (int)TraceEventId.OCPInstMissPerfCounterFailed,
                    "Unable to initialize output cache provider's '{0}' counter: {1}",
                    PERF_COUNTER_OC_MISS_NAME, ex.Message);
            }

            try
            {
                _outputCacheAddCounter = new PerformanceCounter(
                    SydavanOutputCacheProvider.PERF_CATEGORY_NAME, PERF_COUNTER_OC_ADD_NAME, String.Empty, false);
            }
            catch (Exception ex)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, (int)TraceEventId.OCPInstAddPerfCounterFailed,
                    "Unable to initialize output cache provider's '{0}' counter: {1}",
                    PERF_COUNTER_OC_ADD_NAME, ex.Message);
            }
        }

        /// <summary>
        /// Returns the cached entry if one exists. Otherwise it returns null when the expiry is
        /// under a second away or already past, and the given entry after storing it.
        /// </summary>
        internal object Add(string key, object entry, DateTime utcExpiry, CancellationToken ct)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // Check for an existing entry.  Per OutputCacheProvider
            // documentation, "...if the key to the Add method maps to
            // an object that is already in the cache, the provider
            // might return the already existing object..."
            DataAccessor dataAccessor = null;
            object existingEntry = null;
            try
            {
                dataAccessor = DataAccessor.CreateDataAccessor(_ns.CreateOutputCacheKey(key));
                // Because reads take no lock, the existence check and the Put below are not one
                // atomic step.
                dataAccessor.LockWhenReading = false;

                ct.ThrowIfCancellationRequested();

                existingEntry = dataAccessor.ReadObject(false);
                if (existingEntry != null)
                {
                    _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntryAlreadyExists,
                        "Add: Entry '{0}' already exists in output cache, using this entry.", key);
                    // The existing entry wins, and the add counter is not incremented.
                    return existingEntry;
                }

                // Factor in "immediate expiration" possibility
                TimeSpan timeout = GetTimeout(utcExpiry);
                if (timeout == TimeSpan.MinValue)
                {
                    _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntryPastExpiration,
                        "Add: Entry '{0}' expiration has passed, so it will not be added.", key);
                    // Nothing was stored, and null tells the caller so.
                    return null;
                }
                CreateInfo createInfo = new CreateInfo();
                // The timeout is relative to now: an expiry 90 seconds ahead is stored as 90
                // seconds.
                createInfo.TimeoutTimeSpan = timeout;
                createInfo.IsAbsoluteTimeout = true;
                ct.ThrowIfCancellationRequested();
                dataAccessor.Put(createInfo, entry, null);

                if (_outputCacheAddCounter != null)
                    _outputCacheAddCounter.Increment();
                
                _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntryAdded,
                    "Add: Entry '{0}' added to output cache.", key);
            }
            finally
            {
                if (dataAccessor != null)
                    dataAccessor.Dispose();
            }

            // This line is reached only after Put succeeded.
            return entry;
        }

        /// <summary>
        /// A null read counts as a miss and anything else as a hit. The raw result, null included,
        /// goes back to the caller.
        /// </summary>
        internal object Get(string key, CancellationToken ct)
        {
            DataAccessor dataAccessor = null;
            try
            {
                dataAccessor = DataAccessor.CreateDataAccessor(_ns.CreateOutputCacheKey(key));
                dataAccessor.LockWhenReading = false;

                ct.ThrowIfCancellationRequested();

                object entry = dataAccessor.ReadObject(false);

                if (entry == null)
                {
                    if (_outputCacheMissCounter != null)
                        _outputCacheMissCounter.Increment();
                    
                    _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntryNotFound,
                        "Get: Entry '{0}' not found.", key);
                }
                else
                {
                    if (_outputCacheHitCounter != null)
                        _outputCacheHitCounter.Increment();

                    _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntrySuccess,
                        "Get: Entry '{0}' successfully retrieved.", key);
                }

                return entry;
            }
            finally
            {
                if (dataAccessor != null)
                    dataAccessor.Dispose();
            }
        }

        internal void Remove(string key, CancellationToken ct)
        {
            DataAccessor dataAccessor = null;
            try
            {
                dataAccessor = DataAccessor.CreateDataAccessor(_ns.CreateOutputCacheKey(key));
                dataAccessor.LockWhenReading = false;

                ct.ThrowIfCancellationRequested();
                // Deletes without acquiring a lock. The trace below is written whenever Delete
                // returns without throwing.
                dataAccessor.Delete(DeleteOptions.NoLock);

                _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntryRemoved,
                    "Remove: Entry '{0}' removed from output cache.", key);
            }
            finally
            {
                if (dataAccessor != null)
                    dataAccessor.Dispose();
            }
        }

        internal void Set(string key, object entry, DateTime utcExpiry, CancellationToken ct)
        {
            DataAccessor dataAccessor = null;
            try
            {
                // Check for "immediate expiration" possibility
                TimeSpan timeout = GetTimeout(utcExpiry);
                // This check runs before the accessor is created, so an expired entry never
                // reaches the store.
                if (timeout == TimeSpan.MinValue)
                {
                    _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntrySetPastExpiration,
                        "Set: Entry '{0}' expiration has passed, so it will not be set.", key);
                    return;
                }

                dataAccessor = DataAccessor.CreateDataAccessor(_ns.CreateOutputCacheKey(key));
                dataAccessor.LockWhenReading = false;

                CreateInfo createInfo = new CreateInfo();
                createInfo.TimeoutTimeSpan = timeout;
                createInfo.IsAbsoluteTimeout = true;

                ct.ThrowIfCancellationRequested();
                PutResult result = dataAccessor.Put(createInfo, entry, null);

                // PutResult is not consulted here, so overwrites count as additions too.
                if (_outputCacheAddCounter != null)
                    _outputCacheAddCounter.Increment();

                // The add-or-overwrite trace is written only when the switch level equals Verbose
                // exactly.
                if (_traceSource.Switch.Level == SourceLevels.Verbose)
                {
                    if (result == PutResult.Added)
                    {
                        _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntrySetAdd,
                            "Set: Entry '{0}' added to output cache.", key);
                    }
                    else
                    {
                        _traceSource.TraceEvent(TraceEventType.Verbose, (int)TraceEventId.OCPEntrySetOverwrite,
                            "Set: Entry '{0}' overwritten in output cache.", key);
                    }
                }
            }
            finally
            {
                if (dataAccessor != null)
                    dataAccessor.Dispose();
            }
        }

        /// <summary>
        /// Converts an absolute UTC expiry into a relative timeout. DateTime.MaxValue maps to
        /// TimeSpan.Zero. An expiry 90 s ahead gives 90 s unchanged. An expiry 0.5 s ahead, or any
        /// past time, falls below MIN_TIMEOUT and yields TimeSpan.MinValue, the sentinel both
        /// callers compare against. Anything beyond MAX_TIMEOUT is clamped to it.
        /// </summary>
        private TimeSpan GetTimeout(DateTime utcExpiry)
        {
            if (utcExpiry == DateTime.MaxValue)
                return TimeSpan.Zero;

            TimeSpan ts = utcExpiry - DateTime.UtcNow;
            if (ts < MIN_TIMEOUT)
                ts = TimeSpan.MinValue;
            else if (ts > MAX_TIMEOUT)
                ts = MAX_TIMEOUT;

            return ts;
        }

        /// <summary>
        /// These bounds are used only by GetTimeout and are static fields shared by every instance.
        /// </summary>
        private static TimeSpan MIN_TIMEOUT = TimeSpan.FromSeconds(1.0);
        private static TimeSpan MAX_TIMEOUT = TimeSpan.FromSeconds(4194303.0);

        /// <summary>
        /// The name constants open the counters in the constructor and appear in its warning
        /// traces.
        /// </summary>
        internal const string PERF_COUNTER_OC_HITS_NAME = "Output Cache Hits/sec";
        internal const string PERF_COUNTER_OC_HITS_DESC = "Rate of output cache hits per second.";
        private PerformanceCounter _outputCacheHitCounter = null;

        internal const string PERF_COUNTER_OC_MISS_NAME = "Output Cache Misses/sec";
        internal const string PERF_COUNTER_OC_MISS_DESC = "Rate of output cache misses per second.";
        private PerformanceCounter _outputCacheMissCounter = null;

        internal const string PERF_COUNTER_OC_ADD_NAME = "Output Cache Additions/sec";
        internal const string PERF_COUNTER_OC_ADD_DESC = "Rate of output cache additions per second.";
        private PerformanceCounter _outputCacheAddCounter = null;
    }
}
