using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;

using Sydavan.Client;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// This class is the central point of storing callbacks and it controls the running of the polling and callbacks.
    /// </summary>
    internal class NotificationManager : IDisposable
    {
        #region private members

        private static ConcurrentDictionary<long, EventRegistrationItem> EventRegistrationMap = null;

        private ConcurrentDictionary<string, NotificationQueue<EventDescriptor>> _dataCacheSubscriptionMap =
            new ConcurrentDictionary<string, NotificationQueue<EventDescriptor>>(Environment.ProcessorCount, 128);

        private static ConcurrentDictionary<string, FailureNotificationHandler> _failureCallbackRegistrationMap =
            new ConcurrentDictionary<string, FailureNotificationHandler>();

        private ConcurrentDictionary<int, PartitionBucket> _partitionBuckets =
            new ConcurrentDictionary<int, PartitionBucket>(Environment.ProcessorCount, Constants.NumberOfPartitions);

        private static NotificationManager _instance;

        private static long _lastRegId = 0;

        private static int _operationCounter;

        private TaskFactory _taskFactory = new TaskFactory();

        private CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
        private Semaphore _pollerSemaphore;

        private static System.Timers.Timer _pollerTimer = null;
        private static int _currentPartition = 0;
        private int _parallelPollerFactor = 4;
        private int _callFrequencyPerPartition;
        private int _factualTimerInterval = 1000;
        private int _targetedTimerInterval = 1000;

        private bool _disposed;

        #endregion

        #region classes for internal usage

        internal class PartitionBucket
        {
            /// <summary>
            /// Initializes the partition subscription with default values.
            /// </summary>
            public PartitionBucket()
            {
                this.LastReplyId = 0;
                this.RegList = new List<long>();
            }

            /// <summary>
            /// Gets the last generated Id on the smart client side to indicate the 
            /// last event that was processed successfully.
            /// </summary>
            public int LastReplyId { get; set; }

            /// <summary>
            /// Gets/sets the registrations map for the given partition.
            /// </summary>
            public List<long> RegList { get; set; }

        }

        /// <summary>
        /// Internal class containing information about registration and
        /// failure notifications.
        /// </summary>
        internal class FailureNotificationHandler
        {
            /// <summary>
            /// Initializes the entry.
            /// </summary>
            public FailureNotificationHandler(DataCacheFailureNotificationCallback callback, DataCacheNotificationDescriptor nd)
            {
                this.FailureCallback = callback;
                this.NotificationDescriptor = nd;
            }

            /// <summary>
            /// Gets/sets a callback for the given cache.
            /// </summary>
            public DataCacheFailureNotificationCallback FailureCallback { get; set; }

            /// <summary>
            /// Gets/sets the notification descriptor.
            /// </summary>
            public DataCacheNotificationDescriptor NotificationDescriptor { get; set; }
        }

        /// <summary>
        /// This class is used by the notification manager for maintaining the state about the registrations.
        /// </summary>
        internal class EventRegistrationItem
        {
            private ConcurrentDictionary<int, StateServerKey> _keysPerPartition;

            internal EventRegistrationItem()
            {
            }

            public EventRegistrationItem(long regId, NotificationScope notificationScope,
                DataCacheOperations eventTypes, string cacheName, string regionName,
                uint appId, DataCacheNotificationCallback clientCallback, string key, int partition,
                DataCacheNotificationDescriptor nd)
            {
                this.RegistrationId = regId;
                this.NotificationScope = notificationScope;
                this.RegisteredEventTypes = eventTypes;
                this.CacheName = cacheName;
                this.RegionName = regionName;
                this.AppId = appId;
                this.Key = key;
                this.RegionPartition = partition;
                this._keysPerPartition = new ConcurrentDictionary<int, StateServerKey>();
                this.NotificationCallback = clientCallback;
                this.NotificationDescriptor = nd;
            }

            /// <summary>
            /// Gets or sets the unique identifier for this registration.
            /// </summary>
            public long RegistrationId { get; private set; }

            /// <summary>
            /// Gets/sets the notification scope.
            /// </summary>
            public NotificationScope NotificationScope { get; set; }

            /// <summary>
            /// Gets/sets the operations that will be checked by the later (registered for).
            /// </summary>
            public DataCacheOperations RegisteredEventTypes { get; set; }

            /// <summary>
            /// Gets/sets the cache name.
            /// </summary>
            public string CacheName { get; set; }

            /// <summary>
            /// Gets/sets the region name.
            /// </summary>
            public string RegionName { get; set; }

            /// <summary>
            /// Gets/sets the partition of the region, if NotificationScope
            /// is set to any other level than RegionLevelNotification then the value will be -1.
            /// </summary>
            public int RegionPartition { get; set; }

            /// <summary>
            /// Gets/sets the callback key.
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// Gets/sets the callback app id.
            /// </summary>
            public uint AppId { get; set; }

            /// <summary>
            /// Gets a notification request key.
            /// </summary>
            /// <param name="partition"></param>
            public StateServerKey GetNotificationRequestKey(int partition)
            {
                // we are searching for the entry that stores the 
                // ready-to-go key
                StateServerKey sk;
                this._keysPerPartition.TryGetValue(partition, out sk);
                if (sk.AppId == 0)
                {
                    // the entry was not found, so we have to create it.
                    sk = CustomDataAccessor.CreateNotificationRequestKey((short)partition, this.AppId);
                    this._keysPerPartition.TryAdd(partition, sk);
                }

                return sk;
            }

            /// <summary>
            /// Gets/sets a tag passed by the user.
            /// </summary>
            public DataCacheNotificationDescriptor NotificationDescriptor { get; set; }

            /// <summary>
            /// Gets/sets the callback.
            /// </summary>
            public DataCacheNotificationCallback NotificationCallback { get; set; }
        };

        /// <summary>
        /// Internal notification that has been taken over by the notification manager.  The
        /// entry must be checked against the current EventRegistrationList.
        /// </summary> 
        internal class EventDescriptor
        {
            public EventDescriptor(long registrationId, DataCacheOperations eventType, string key, int version, string userRegionName)
            {
                this.EventId = Guid.NewGuid();
                this.EventType = eventType;
                this.RegistrationId = registrationId;
                this.Key = key;
                this.ObjectVersion = new DataCacheItemVersion(version);
                this.UserRegionName = userRegionName;
                this.StaleDataNotification = false;
                this.IsProcessed = false;
                this.NumberOfRetries = 0;
                this.LastException = null;
            }

            public EventDescriptor(string cacheName)
            {
                this.EventId = Guid.NewGuid();
                this.StaleDataNotification = true;
                this.NameCache = cacheName;
                this.EventType = DataCacheOperations.RemoveItem;
                this.RegistrationId = Utils.FAILURE_CALLBACK_REGID;
                this.Key = null;
                this.ObjectVersion = null;
                this.UserRegionName = null;
                this.IsProcessed = false;
                this.NumberOfRetries = 0;
                this.LastException = null;

            }

            public long RegistrationId { get; set; }
            /// <summary>
            /// Event id generated to keep track of the event.
            /// </summary>
            public Guid EventId { get; set; }

            /// <summary>
            /// Cache name
            /// </summary>
            public string NameCache { get; set; }

            /// <summary>
            /// Key of the item.
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// Version of the object.  For write operations version is mandatory for the PUT.
            /// </summary>
            public DataCacheItemVersion ObjectVersion { get; set; }

            /// <summary>
            /// Gets/sets the region name.
            /// </summary>
            public string UserRegionName { get; set; }

            /// <summary>
            /// The event type.
            /// </summary>
            public DataCacheOperations EventType { get; set; }

            /// <summary>
            /// Indicates if the event was processed or not.
            /// </summary>
            public bool IsProcessed { get; set; }

            /// <summary>
            /// The last resulting Exception while attempting to deliver the notification to the client.
            /// </summary>
            public Exception LastException { get; set; }

            /// <summary>
            /// The number of attempts to redeliver the notification.
            /// </summary>
            public int NumberOfRetries { get; set; }

            /// <summary>
            /// Gets/sets the stale data flag.
            /// </summary>
            public bool StaleDataNotification { get; set; }
        }

        /// <summary>
        /// A queue used by the particular cache instance for storing notifications that are
        /// either received from the DataCacheNotification object or created internally within the NotificationManager
        /// object.
        /// </summary> 
        internal class NotificationQueue<T> : IDisposable where T : EventDescriptor
        {
            BlockingCollection<T> _eventQueue;

            CancellationToken _ct;

            private bool _disposed;

            #region public members

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (this._disposed) return;

                if (disposing && this._eventQueue != null)
                {
                    this._eventQueue.Dispose();
                }

                this._disposed = true;
            }

            public NotificationQueue(int queueCapacity, CancellationToken ct)
            {

                this._eventQueue = new BlockingCollection<T>(queueCapacity);
                this._ct = ct;
            }

            /// <summary>
            /// Adding event notification to the queue.
            /// </summary>
            /// <param name="notificationEvent"></param>
            public void AddTask(T notificationEvent)
            {
                this._eventQueue.Add(notificationEvent);
            }

            /// <summary>
            /// Activates queue processing.
            /// </summary>
            public void ActivateQueue()
            {
                this.BlockingConsumer();
            }
            #endregion

            private void BlockingConsumer()
            {
                string cacheName = String.Empty;
                string regionName = String.Empty;
                string key = String.Empty;
                DataCacheItemVersion version = null;
                DataCacheOperations eventType = DataCacheOperations.AddItem;
                DataCacheNotificationDescriptor nd;
                Task.Factory.StartNew(() =>
                    {
                        while (!this._eventQueue.IsCompleted)
                        {
                            if (this._ct.IsCancellationRequested)
                            {
                                this._ct.ThrowIfCancellationRequested();
                            }
                            T item = default(T);
                            try
                            {
                                item = this._eventQueue.Take(this._ct);

                                if (item != null && !item.IsProcessed)
                                {
                                    if (item.StaleDataNotification)
                                    {
                                        if (!String.IsNullOrEmpty(item.NameCache))
                                        {
                                            FailureNotificationHandler fnh = null;
                                            NotificationManager._failureCallbackRegistrationMap.TryGetValue(item.NameCache, out fnh);
                                            if (fnh != null)
                                            {
                                                fnh.FailureCallback(item.NameCache, fnh.NotificationDescriptor);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        EventRegistrationItem eri;
                                        NotificationManager.EventRegistrationMap.TryGetValue(item.RegistrationId, out eri);
                                        if (eri != null)
                                        {
                                            // on the client side only this particular interface
                                            // will be visible...
                                            //
                                            cacheName = eri.CacheName;
                                            // notice that in some cases we don't get to read 
                                            // the region name from the registration entry....
                                            // in this case the event notification is created
                                            // without this value.
                                            regionName = String.IsNullOrEmpty(item.UserRegionName) ? eri.RegionName : item.UserRegionName;
                                            // ... the same situation goes for the case when
                                            // the key name is N/A....
                                            key = String.IsNullOrEmpty(item.Key) ? eri.Key : item.Key;
                                            version = item.ObjectVersion;
                                            eventType = item.EventType;
                                            nd = eri.NotificationDescriptor;
                                            // notice that callback will be executed
                                            // in the current thread per each debuggable item.
                                            eri.NotificationCallback(cacheName, regionName, key, version, eventType, nd);
                                            Logger.LogVerboseMsg(String.Format("[TID: {0}] NotificationCallback: cacheName={1}, region={2}, key={3}"
                                                    + ", version={4}, notifType={5}, desc={6}", Thread.CurrentThread.ManagedThreadId, cacheName, regionName,
                                                    key, version, eventType, nd));
                                        }
                                    }
                                    item.IsProcessed = true;
                                }
                            }
                            catch (InvalidOperationException) when (this._eventQueue.IsAddingCompleted)
                            {
                                // consumer was finished adding new items.
                                break;
                            }
                            catch (Exception e)
                            {
                                Logger.LogError(String.Format("Exception occurred during the callback: {0}",
                                                       Utils.GetNestedExceptionList(e)));
                                if (item != null)
                                {
                                    if (item.NumberOfRetries < 5 && !item.IsProcessed)
                                    {
                                        item.NumberOfRetries++;
                                        Logger.LogError(String.Format(
                                                "The notification (cache={0},region={1},key={2},version={3},notifType={4}) was placed back to the queue for redelivery. Tried to deliver so far: {5} time(s).",
                                                cacheName, regionName, key, version, eventType, item.NumberOfRetries));
                                        // requeue
                                        Task.Factory.StartNew(() => this.AddTask(item));
                                    }
                                }
                            }
                        }
                        return;
                    }, this._ct);
            }
        }

        /// <summary>
        /// Internal class that represents the "single-shot" Notification request .
        /// </summary>
        internal class NotificationRequestHandler : IDisposable
        {
            private MemoryStream _buffer;
            private uint _obtainedNumberOfEvents;
            private uint _numberOfRegistrations;
            private bool _staleDataFlag;
            private bool _disposed;

            public int PartitionNumber { get; private set; }

            /// <summary>
            /// Notification key composed for the NotificationRequest indicating whom to talk to.
            /// </summary>
            public StateServerKey NotificationRequestKey { get; private set; }

            /// <summary>
            /// Gets/sets the registration Id.
            /// </summary>
            public long RegId { get; set; }

            #region constructors

            /// <param name="partitionNumber"></param>
            public NotificationRequestHandler(int partitionNumber)
            {
                this.PartitionNumber = partitionNumber;
                this._buffer = null;
            }

            /// <summary>
            /// Processing positive response (expecting an event notification).
            /// </summary>
            /// <param name="partitionNumber"></param>
            /// <param name="buffer"></param>
            public NotificationRequestHandler(int partitionNumber, MemoryStream buffer, bool staleDataFlag)
            {
                Logger.LogVerboseMsg(String.Format("[TID: {0}] Received notification response for partition {1}",
                                                    Thread.CurrentThread.ManagedThreadId, partitionNumber));
                this.PartitionNumber = partitionNumber;
                this._buffer = buffer;
                this._staleDataFlag = staleDataFlag;
            }

            /// <summary>
            /// Copy constructor (primary purpose is for the internal copy constructor).
            /// </summary>
            /// <param name="sourceNR"></param>
            public NotificationRequestHandler(NotificationRequestHandler sourceNR)
            {
                this.PartitionNumber = sourceNR.PartitionNumber;
                this.NotificationRequestKey = sourceNR.NotificationRequestKey;
                this._buffer = sourceNR._buffer;
                this.RegId = sourceNR.RegId;
                this._numberOfRegistrations = sourceNR._numberOfRegistrations;
                this._obtainedNumberOfEvents = sourceNR._obtainedNumberOfEvents;
                this._staleDataFlag = sourceNR._staleDataFlag;
                this._disposed = sourceNR._disposed;
            }
            #endregion

            #region public members
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (this._disposed) return;

                if (disposing && this._buffer != null)
                {
                    this._buffer.Dispose();
                }
                this._disposed = true;
            }

            /// <summary>
            /// Building a query.
            /// </summary>
            public void BuildRequest(PartitionBucket partitionSubscription)
            {
                Boolean isSet = false;
                byte[] objKeyBuffer = new byte[Structures.sizeof_SYDAVAN_OBJKEY];

                int replyId = partitionSubscription.LastReplyId;
                lock (partitionSubscription.RegList)
                {
                    this._numberOfRegistrations = (uint)partitionSubscription.RegList.Count;
                    if (this._numberOfRegistrations > 0)
                    {
                        this._buffer = new MemoryStream((int)(this._numberOfRegistrations * Structures.sizeof_SOSSLIB_EV_NOTIF + Structures.sizeof_SOSSLIB_EV_HDR));
                        // a number of subscribed registrations must be the same as the number
                        // of notification structures passed in the query!
                        Structures.write_SOSSLIB_EV_HDR(this._buffer, this._numberOfRegistrations, replyId);
                        foreach (long item in partitionSubscription.RegList)
                        {
                            EventRegistrationItem ev = new EventRegistrationItem();
                            EventRegistrationMap.TryGetValue(item, out ev);
                            // the key has to be pre-allocated and have minimum 20 bytes.
                            CustomDataAccessor.CreateSYDAVANObjectKey(ev.AppId,
                                String.IsNullOrEmpty(ev.Key) ? "wsaf" : ev.Key).CopyTo(objKeyBuffer);

                            // building requests for all partitions
                            Structures.write_SOSSLIB_EV_NOTIF(this._buffer, (byte)ev.NotificationScope, (byte)ev.RegisteredEventTypes, 0,
                                    (uint)item, 0, 0, objKeyBuffer);
                            // There is no right way to decide which partition will be used for subscribing notification request key
                            // in this case. So, I've picked up the first occurrence of request handler in the loop.
                            if (!isSet)
                            {
                                this.NotificationRequestKey = ev.GetNotificationRequestKey(this.PartitionNumber);
                                isSet = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Updates the last reply id in the header of the notification query.
            /// </summary>
            public void UpdateLastReplyId(int partitionReplyId)
            {
                this._buffer.Position = 0;
                Structures.write_SOSSLIB_EV_HDR(this._buffer, this._numberOfRegistrations, partitionReplyId);
            }


            public int ProcessResponse()
            {
                int replyId = 0;
                if (this._buffer != null && this._buffer.Length > 0)
                {
                    this._buffer.Position = 0;
                    List<String> processedCacheNames = new List<String>();
                    Structures.SOSSLIB_EV_HDR ev_hdr = new Structures.SOSSLIB_EV_HDR();
                    Structures.read_HSV_KVLIST_HDR(this._buffer, ev_hdr);

                    // Parsing the results
                    this._obtainedNumberOfEvents = ev_hdr.nentries;
                    Logger.LogInfo(String.Format("[TID: {0}] Number of obtained events: {1}",
                            Thread.CurrentThread.ManagedThreadId, this._obtainedNumberOfEvents));
                    replyId = ev_hdr.id;
                    int verno = 0;
                    String key = String.Empty;
                    String regionCachedName = String.Empty;
                    String userRegionName = String.Empty;
                    Structures.SOSSLIB_EV_NOTIF ev_notification = new Structures.SOSSLIB_EV_NOTIF();
                    for (int i = 0; i < this._obtainedNumberOfEvents; i++)
                    {
                        verno = 0;
                        key = String.Empty;
                        regionCachedName = String.Empty;
                        userRegionName = String.Empty;
                        Structures.read_SOSSLIB_EV_NOTIF(this._buffer, ev_notification);
                        DataCacheOperations dcOp;
                        if (Enum.IsDefined(typeof(DataCacheOperations), ev_notification.not_type))
                        {
                            dcOp = (DataCacheOperations)ev_notification.not_type;
                        }
                        else
                        {
                            throw new InvalidOperationException(String.Format("Retrieved unknown data cache operation type while processing the event notification response: {0}",
                                ev_notification.not_type));
                        }

                        StateServerKey skey = new StateServerKey(ev_notification.key, true);
                        key = skey.GetKeyString();
                        verno = ev_notification.verno;

                        if (dcOp == DataCacheOperations.CreateRegion || dcOp == DataCacheOperations.ClearRegion 
                            || dcOp == DataCacheOperations.RemoveRegion)
                        {

                            uint wsafAppId = skey.AppId;
                            uint regionAppId = (uint)ev_notification.region_appid;
                            regionCachedName = StateServerKey.AppIdToName(wsafAppId);
                            String regionCompleteName = StateServerKey.AppIdToName(regionAppId);
                            String partialRgnName = "__WSAF_NC:" + regionCachedName + "_R:";
                            userRegionName = regionCompleteName.Substring(partialRgnName.Length, 
                                                                    regionCompleteName.Length - partialRgnName.Length);
                        }

                        NotificationManager.EventDescriptor sydavanEvent =
                            new NotificationManager.EventDescriptor(ev_notification.reg_id, dcOp, key, verno, userRegionName);

                        Logger.LogInfo(String.Format("[TID: {0}] Notify call: cacheName={1}, region={2}, notifType={3}, key={4}, lastUpdatedId={5}",
                            Thread.CurrentThread.ManagedThreadId, regionCachedName, userRegionName, dcOp, key, replyId));


                        if (this._staleDataFlag)
                        {
                            EventRegistrationItem ev;
                            NotificationManager.EventRegistrationMap.TryGetValue(ev_notification.reg_id, out ev);
                            if (ev != null)
                            {
                                regionCachedName = ev.CacheName;
                                if (!String.IsNullOrEmpty(regionCachedName) && !processedCacheNames.Contains(regionCachedName))
                                {
                                    processedCacheNames.Add(regionCachedName);
                                    NotificationManager.EventDescriptor sydavanStaleDataEvent = new EventDescriptor(regionCachedName);
                                    Task.Factory.StartNew(() => { Notify(sydavanStaleDataEvent); });
                                }
                            }
                        }

                        Task.Factory.StartNew(() => { Notify(sydavanEvent); });
                    }
                }

                return replyId;
            }

            public byte[] GetBuffer()
            {
                if (this._buffer != null)
                {
                    return this._buffer.GetBuffer();
                }

                return null;
            }

            public long GetBufferLength()
            {
                if (this._buffer != null)
                {
                    return this._buffer.Length;
                }

                return 0;
            }

            #endregion

            #region private members

            /// <summary>
            /// Dispatches events to all listeners.
            /// </summary>
            protected void Notify(EventDescriptor sydavanEvent)
            {
                Logger.LogInfo(String.Format("Received notifications for partition: {0}", this.PartitionNumber));
                NotificationManager.GetInstance().AddNotification(sydavanEvent);
            }
            #endregion
        }

        #endregion

        #region public members

        internal NotificationManager()
        {
            Logger.LogVerboseMsg(String.Format("The NotificationManager class was successfully created."));
            if (EventRegistrationMap == null)
            {
                EventRegistrationMap = new ConcurrentDictionary<long, EventRegistrationItem>(Environment.ProcessorCount * 2, 1000);
            }
            for (int i = 0; i < Constants.NumberOfPartitions; i++)
            {
                this._partitionBuckets.TryAdd(i, new PartitionBucket());
            }
        }

        /// <summary>
        /// Getting an instance of the notification manager class.
        /// </summary>
        /// <returns></returns>
        public static NotificationManager GetInstance()
        {
            if (NotificationManager._instance == null)
            {
                try
                {
                    NotificationManager._instance = new NotificationManager();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Could not create an instance of the NotificationManager class", e);
                }
            }
            return NotificationManager._instance;
        }


        /// <summary>
        /// The method is responsible for the first prototype version of the poll.
        /// </summary>
        /// <param name="pollNotificationInterval">A number of seconds which determines the
        /// delay before the polling task will be executed; a number of seconds to wait
        /// before another polling task will be started.</param>
        public void StartPolling(int pollNotificationInterval)
        {
            this.PollInterval = pollNotificationInterval;
            // Trying to take into consideration both - the value of the ptNotificationPoolInterval parameter
            // as well as a number of calls that the WSAF can achieve per second.  If the requested
            // call frequency per partition exceeds a possible rate, then we limit the calls
            // to the maximum possible ratio.
            this._callFrequencyPerPartition = this.PollInterval * 1000 / 1088;
            if (this._callFrequencyPerPartition <= 0)
            {
                this._callFrequencyPerPartition = 1;
            }
            // We need to check if a static factor causes our polling to be inadequately slow.  In that case,
            // the parallelism is scaled so that the calls keep up with the targeted timer interval,
            // using a semaphore that limits the amount of requests occurring simultaneously.
            this._parallelPollerFactor = this._targetedTimerInterval / this._callFrequencyPerPartition;
            if (this._parallelPollerFactor == 0)
            {
                this._parallelPollerFactor = 1;
            }
            // the notification call must not exceed the time interval of the ptNotificationPollingInterval value.
            // Otherwise the backlog of not yet delivered notifications will be increased in the queue.
            this._factualTimerInterval = this._callFrequencyPerPartition * this._parallelPollerFactor;

            // create a new semaphore to limit the maximum amount of notification calls
            // that we can perform per single second.
            if (this._pollerSemaphore != null)
            {
                this._pollerSemaphore.Dispose();
            }
            this._pollerSemaphore = new Semaphore(this._parallelPollerFactor, this._parallelPollerFactor);

            if (NotificationManager._pollerTimer != null)
            {
                NotificationManager._pollerTimer.Stop();
            }
            NotificationManager._pollerTimer = new System.Timers.Timer(this._factualTimerInterval);
            NotificationManager._pollerTimer.Elapsed += (sender, args) =>
            {
                this.CheckForNotifications();
            };

            NotificationManager._pollerTimer.Start();
            this.IsPollingActive = true;
        }

        /// <summary>
        /// Debug method allowing to add check for a particular partition.
        /// </summary>
        internal void DEBUGTrackPartitionEvents(int partition)
        {
            PartitionBucket partitionSubscription;
            this._partitionBuckets.TryGetValue(partition, out partitionSubscription);
            if (partitionSubscription != null && partitionSubscription.RegList.Count == 0)
                return;
            // building request
            NotificationRequestHandler requestObject = new NotificationRequestHandler(partition);
            requestObject.BuildRequest(partitionSubscription);

            // sending request to the server - notice that this is a synchronous call!
            NotificationRequestHandler response = null;
            CMapKVAccessor cnclt = new CMapKVAccessor(requestObject.NotificationRequestKey);
            int cmdFlags = 0;
            //// return BSON as a result payload.			
            cmdFlags = cmdFlags | Structures.SOSSLIB_READ_EV_NOTIF;

            int reply = 0;
            //// process request synchronously
            ReadResult result = cnclt.GetEventNotifications(
                    requestObject.GetBuffer(),
                    (int)requestObject.GetBufferLength(), cmdFlags, ref reply
                    );

            if (result.Status != StateServerResult.KeyNotFound && result.Bytes != null)
            {
                // if we receive back just a header, that means
                // no events were found.
                if (result.Bytes.Length == Structures.sizeof_SOSSLIB_EV_HDR)
                {
                    Structures.SOSSLIB_EV_HDR sydavanEvHdr = new Structures.SOSSLIB_EV_HDR();
                    Structures.read_HSV_KVLIST_HDR(new MemoryStream(result.Bytes), sydavanEvHdr);
                    partitionSubscription.LastReplyId = sydavanEvHdr.id;
                    Console.WriteLine("... no matching events found (received just a header).");
                }
                else
                {
                    response = new NotificationRequestHandler(requestObject.PartitionNumber,
                                                      new MemoryStream(result.Bytes),
                                                      false);
                }
            }
            else
            {
                String message = ".... no matching events found (2).";
                Console.WriteLine(message);
                Logger.LogError(message);
            }

            if (response != null)
            {
                partitionSubscription.LastReplyId = response.ProcessResponse();
            }
        }

        /// <summary>
        /// This is our polling routine.  It checks for new notifications that
        /// we have registered for during the beginning of our poll interval parameters.
        /// </summary>
        void CheckForNotifications()
        {
            // Probe the server for notifications first
            // reach notifications for all partitions
            // the following code can be executed in parallel.
            int _parallelPollerFactor = this._parallelPollerFactor;
            int partition = 0;
            while (_parallelPollerFactor-- > 0)
            {
                // incrementing _currentPartition
                int currentPartition, nextPartition;
                do
                {
                    currentPartition = NotificationManager._currentPartition;
                    nextPartition = currentPartition < Constants.NumberOfPartitions - 1 ? currentPartition + 1 : 0;
                }
                while (Interlocked.CompareExchange(ref NotificationManager._currentPartition, nextPartition, currentPartition) != currentPartition);
                partition = nextPartition;
                
                PartitionBucket partitionSubscription;
                this._partitionBuckets.TryGetValue(partition, out partitionSubscription);
                if (partitionSubscription != null && partitionSubscription.RegList.Count == 0)
                    continue;

                // building request
                NotificationRequestHandler requestObject = new NotificationRequestHandler(partition);
                requestObject.BuildRequest(partitionSubscription);

                // sending request to the server
                NotificationRequestHandler response = null;
                try
                {

                    int resFlags = 0;
                    string message = ".... no matching events found.";

                    // Okay, this is my solution to remove allocation of a thread by every partition.
                    // Instead there is now a set of threads that are processing the requests to the DC server side
                    // Therefore it should be better in the larger cache topologies, especially on the 
                    //  machines with large processor counts.
                    int i = 0;
                    do
                    {
                        var task = ScheduleNotificationCheck(Task.Factory.StartNew<NotificationRequestHandler>(() =>
                        {
                            CMapKVAccessor cnclt = new CMapKVAccessor(requestObject.NotificationRequestKey);
                            int cmdFlags = 0;
                            //// return BSON as a result payload.			
                            cmdFlags = cmdFlags | Structures.SOSSLIB_READ_EV_NOTIF;

                            ReadResult result = cnclt.GetEventNotifications(
                                    requestObject.GetBuffer(),
                                    (int)requestObject.GetBufferLength(), cmdFlags, ref resFlags);

                            if (result.Status != StateServerResult.KeyNotFound && result.Bytes != null)
                            {
                                // if we receive back just a header, that means
                                // no events were found.
                                if (result.Bytes.Length == Structures.sizeof_SOSSLIB_EV_HDR)
                                {
                                    Structures.SOSSLIB_EV_HDR sydavanEvHdr = new Structures.SOSSLIB_EV_HDR();
                                    Structures.read_HSV_KVLIST_HDR(new MemoryStream(result.Bytes), sydavanEvHdr);
                                    partitionSubscription.LastReplyId = sydavanEvHdr.id;
                                    return null;
                                }
                                else
                                {
                                    return response = new NotificationRequestHandler(requestObject.PartitionNumber,
                                                                      new MemoryStream(result.Bytes),
                                                                      result.IsStale);
                                }
                            }
                            else
                            {
                                Logger.LogError(String.Format("{0}, the result status: {1}",
                                   message, result.Status));
                            }

                            return null;
                        }, this._cancelTokenSource.Token)
                        );

                        task.Wait();
                        response = task.Result;
                        if (response != null)
                        {
                            int lastReplyId = response.ProcessResponse();
                            partitionSubscription.LastReplyId = lastReplyId;
                            if ((resFlags & Structures.SOSSLIB_EVENT_LIST_INCOMPLETE) > 0)
                            {
                                requestObject.UpdateLastReplyId(lastReplyId);
                            }
                        }
                    }
                    while (i++ < Structures.NOTIF_MAX_RETRIES_AFTER_LIST_INCOMPLETE_FLAG && (resFlags & Structures.SOSSLIB_EVENT_LIST_INCOMPLETE) > 0);
                }
                catch (AggregateException ae)
                {
                    Exception aep = ae;
                    while (aep is AggregateException)
                    {
                        aep = aep.InnerException;
                    }
                    throw DataCache.NewException(17016,
                            String.Format("Unexpected exception occurred. {0}", Utils.HelpStrForAggrEx), aep);
                }
                catch (Exception e)
                {
                    throw DataCache.NewException(17016,
                            String.Format("Unexpected exception occurred. {0}", Utils.HelpStrForAggrEx), e);
                }
            }
        }

        /// <summary>
        /// Turns the event tracking on 
        /// </summary>
        /// <param name="appId">An application id of the WSAF DC tracking notifications</param>
        /// <returns></returns>
        public static bool TurnOnEventTracking(uint appId)
        {
            bool res = true;
            try
            {
                // adding event tracking...
                MemoryStream sosslibEvBuffer = new MemoryStream(
                                    Structures.sizeof_SOSSLIB_EV_NOTIF
                                    + Structures.sizeof_SOSSLIB_EV_HDR);
                Structures.write_SOSSLIB_EV_HDR(sosslibEvBuffer, 1, 0);
                StateServerKey defKey = CustomDataAccessor.CreateSYDAVANObjectKey(appId, "wsaf");
                byte[] bufExtKey = new byte[Structures.sizeof_SYDAVAN_OBJKEY];
                defKey.CopyTo(bufExtKey);
                Structures.write_SOSSLIB_EV_NOTIF(sosslibEvBuffer, Structures.SOSSLIB_NOT_SCOPE_NC, Structures.SOSSLIB_NOT_TYPE_CRE, 0, 0, 0, 0, bufExtKey);
                for (int i = 0; i < Constants.NumberOfPartitions; i++)
                {
                    CMapKVAccessor notifReqClt = new CMapKVAccessor(CustomDataAccessor.CreateNotificationRequestKey((short)i, appId));

                    // sending desired notificaitons mapping info
                    int cmdFlags = 0;
                    //// return BSON as a result payload.			
                    cmdFlags = cmdFlags | Structures.SOSSLIB_READ_EV_NOTIF;
                    int replyId = 0;

                    var resp = notifReqClt.GetEventNotifications(
                            sosslibEvBuffer.GetBuffer(), (int)sosslibEvBuffer.Length,
                            cmdFlags, ref replyId);
                    if (resp.Status != StateServerResult.KeyNotFound
                        && resp.Status != StateServerResult.Ok
                        && resp.Bytes != null)
                    {
                        Logger.LogError(String.Format("Unexpected status after GetEventNotifications call, details: {0}",
                            resp.Status));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(String.Format("Exception occurred while initializing the event tracking, details: {0}",
                            e.Message));
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Shutting down the notification manager.
        /// </summary>
        public void Shutdown()
        {
            if (NotificationManager._pollerTimer != null)
            {
                // shutting down poller
                NotificationManager._pollerTimer.Stop();
                NotificationManager._pollerTimer.Close();
                this.IsPollingActive = false;
            }
        }

        public void Cleanup()
        {
            this.Shutdown();
            if (this._pollerSemaphore != null)
            {
                this._pollerSemaphore.Dispose();
            }

            if (this._cancelTokenSource != null)
            {
                this._cancelTokenSource.Cancel();
                this._cancelTokenSource.Dispose();
            }

            foreach (NotificationQueue<EventDescriptor> queue in this._dataCacheSubscriptionMap.Values)
            {
                queue.Dispose();
            }
        }
        #endregion
        
        #region internal members

        /// <summary>
        /// Gets/sets the polling interval.
        /// </summary>
        public int PollInterval { get; set; }
        public bool IsPollingActive { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            if (disposing == true)
            {
                this.Cleanup();
            }

            this._disposed = true;
        }

        /// <summary>
        /// Adds a new registration for the specified cache, region and further available options.
        /// </summary>
        public bool AddRegistration(NotificationScope notificationScope, DataCacheOperations eventTypes, string cacheName, string regionName,
            uint appId, DataCacheNotificationCallback clientCallback, string objectKey, int partition, ref DataCacheNotificationDescriptor nd)
        {
            PartitionBucket partRequestList;
            bool res = false;
            // generating new internal registration id:
            long regId = Interlocked.Increment(ref NotificationManager._lastRegId);
            if (nd != null)
            {
                nd.DelegateId = regId;
            }

            EventRegistrationItem eri = new EventRegistrationItem();
            eri = new EventRegistrationItem(regId,
                notificationScope,
                eventTypes,
                cacheName,
                regionName,
                appId,
                clientCallback,
                objectKey,
                partition,
                nd);

            res = NotificationManager.EventRegistrationMap.TryAdd(regId, eri);
            switch (notificationScope)
            {
                case NotificationScope.CacheLevelNotification:
                    // subscribing for this registration over all partitions.
                    for (int i = 0; i < Constants.NumberOfPartitions; i++)
                    {
                        this._partitionBuckets.TryGetValue(i, out partRequestList);
                        // subscribing for this registration over a particular partition.
                        lock (partRequestList.RegList)
                        {
                            partRequestList.RegList.Add(regId);
                        }
                        this._partitionBuckets.AddOrUpdate(i, partRequestList, (key, oldValue) => partRequestList);
                    }
                    break;
                case NotificationScope.RegionLevelNotification:
                    // subscribing for this registration over a particular partition.
                    this._partitionBuckets.TryGetValue(partition, out partRequestList);
                    // subscribing for this registration over a particular partition.
                    lock (partRequestList.RegList)
                    {
                        partRequestList.RegList.Add(regId);
                    }
                    this._partitionBuckets.AddOrUpdate(partition, partRequestList, (key, oldValue) => partRequestList);
                    break;
                case NotificationScope.ItemLevelNotification:
                default:
                    // subscribing for this registration over all partitions.
                    for (int i = 0; i < Constants.NumberOfPartitions; i++)
                    {
                        this._partitionBuckets.TryGetValue(i, out partRequestList);
                        // subscribing for this registration over a particular partition.
                        lock (partRequestList.RegList)
                        {
                            partRequestList.RegList.Add(regId);
                        }
                        this._partitionBuckets.AddOrUpdate(i, partRequestList, (key, oldValue) => partRequestList);
                    }
                    break;
            }

            // subscribing for sydavanEvent on the DataCacheNotification side
            NotificationQueue<EventDescriptor> ar = null;
            this._dataCacheSubscriptionMap.TryGetValue(cacheName, out ar);
            if (ar == null)
            {
                ar = new NotificationQueue<EventDescriptor>(Structures.NC_EVENT_QUEUE_CAPACITY, this._cancelTokenSource.Token);
                if (this._dataCacheSubscriptionMap.TryAdd(cacheName, ar))
                {
                    ar.ActivateQueue();
                }
                else
                {
                    ar.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// Removing selected event registration.
        /// </summary>
        public bool RemoveRegistration(string cacheName, long regId)
        {
            bool retVal = false;
            if (regId == Utils.FAILURE_CALLBACK_REGID)
            {
                FailureNotificationHandler fnHandler = null;
                NotificationManager._failureCallbackRegistrationMap.TryRemove(cacheName, out fnHandler);
            } 
            else if (regId > 0)
            {
                PartitionBucket partRequestList;
                for (int i = 0; i < Constants.NumberOfPartitions; i++)
                {
                    this._partitionBuckets.TryGetValue(i, out partRequestList);
                    lock (partRequestList.RegList)
                    {
                        partRequestList.RegList.Remove(regId);
                    }
                    this._partitionBuckets.AddOrUpdate(i, partRequestList, (key, oldValue) => partRequestList);
                }

                EventRegistrationItem eri;
                retVal = NotificationManager.EventRegistrationMap.TryRemove(regId, out eri);
            }

            return retVal;
        }

        /// <summary>
        /// Saving failure callback handler.
        /// </summary>
        public void RegisterFailureCallback(string cacheName, DataCacheFailureNotificationCallback failureCallback, DataCacheNotificationDescriptor nd)
        {
            FailureNotificationHandler fnHandler = new FailureNotificationHandler(failureCallback, nd);
            NotificationManager._failureCallbackRegistrationMap.AddOrUpdate(cacheName, fnHandler, (key, oldCallback) => fnHandler);
        }

        /// <summary>
        /// Adding notification event to the discovered registration.
        /// </summary>
        public bool AddNotification(EventDescriptor sydavanEvent)
        {
            bool res = false;
            String dcName = String.Empty;

            if (sydavanEvent.StaleDataNotification)
            {
                dcName = sydavanEvent.NameCache;
            }
            else {
                // trying to find associated registration ID in
                // order to figure the correct cache name
                EventRegistrationItem ev = new EventRegistrationItem();
                NotificationManager.EventRegistrationMap.TryGetValue(sydavanEvent.RegistrationId, out ev);
                if (ev != null)
                {
                    dcName = ev.CacheName;
                }
                else
                {
                    Logger.LogInfo(String.Format("Could not add an event notification, registration record with Id={0} is missing", sydavanEvent.RegistrationId));
                }
            }
            NotificationQueue<EventDescriptor> ar = null;
            this._dataCacheSubscriptionMap.TryGetValue(dcName, out ar);
            if (ar != null)
            {
                ar.AddTask(sydavanEvent);
                res = true;
            }

            return res;
        }
        #endregion

        #region private members

        /// <summary>
        /// Scheduling next manager notification check after all the previous tasks will be completed.
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        private Task<NotificationRequestHandler> ScheduleNotificationCheck(Task<NotificationRequestHandler> operation)
        {
            Task<NotificationRequestHandler> noteTask = null;
            CancellationToken ct = this._cancelTokenSource.Token;
            bool acquired = false;
            try
            {
                // cancelation token provided directly to the task ensures that a task
                // cancelation prior to its starts executing.
                if (_pollerSemaphore != null)
                {
                    acquired = _pollerSemaphore.WaitOne(this._callFrequencyPerPartition);
                }
                noteTask = _taskFactory.StartNew(() =>
                {
                    ct.ThrowIfCancellationRequested();
                    Interlocked.Increment(ref NotificationManager._operationCounter);
                    try
                    {
                        NotificationRequestHandler taskValue = null;
                        if (operation != null)
                        {
                            taskValue = operation.Result;
                        }
                        return taskValue;

                    }
                    finally
                    {
                        Interlocked.Decrement(ref NotificationManager._operationCounter);
                        if (_pollerSemaphore != null && acquired)
                        {
                            _pollerSemaphore.Release();
                        }
                    }
                }, this._cancelTokenSource.Token);
            }
            catch (AggregateException ae)
            {
                foreach (Exception e in ae.InnerExceptions)
                {
                    Logger.LogError(String.Format("{0} - {1}", ae.Message, e.Message));
                }
            }

            if (noteTask != null)
            {
                try 
                { 
                    // First make sure Task finishes
                    noteTask.Wait(ct);
                }
                catch (AggregateException ae)
                {
                    Logger.LogError(String.Format("{0} - {1}", ae.Message, ae.Message));
                }
            }

            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
	        }

            return noteTask;
        }
        #endregion
    }
}
