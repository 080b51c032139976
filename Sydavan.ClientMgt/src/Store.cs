/*
 * Store keeps the latest store-info snapshot from ManagementServices and raises StoreStatusChanged
 * or StoreStatisticsChanged when the fields compared in Refresh differ. Auto-refresh is a
 * self-rearming chain: each host-change wait completes into HostChangeCallback, which starts async
 * refreshes of the store and its host list and then waits again, until AutoRefresh is cleared.
 * Availability changes from the shared StateChangeServices instance mark the store and its hosts
 * Unknown, or trigger a refresh. StoreAccess converts one store-access entry to and from
 * MGTI_STORE_ACC_INFO. StoreAccessCollection, keyed by store name, syncs with the server list and
 * pushes local insert, replace, remove and clear operations to the management service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Collections.Specialized;

namespace Sydavan.ClientMgt
{
	using PInvoke;

    public class Store : IStore
    {
        /// <summary>
        /// _autoRefresh is the requested setting; _autoRefreshRunning stays true while a
        /// host-change wait is outstanding, so only one wait chain exists at a time.
        /// </summary>
        private bool _autoRefresh;
        private bool _autoRefreshRunning;

        private HostCollection _hosts;
        private BackupRestore _backupRestore;
        private HeatMapCollection _heatMap;
        private RemoteClientCollection _remCliColl;

        /// <summary>
        /// Replaced whole by Refresh and partly by SetStatus, both under lock(this); the property
        /// getters read it without the lock.
        /// </summary>
        MGTI_STOR_INFO storeInfo;

        /// <summary>
        /// Built once in the constructor, so every re-armed wait and refresh reuses the same
        /// delegate instances.
        /// </summary>
        private AsyncCallback hostChangeCallback;
        private AsyncCallback storeAutoRefreshCallback;
        private AsyncCallback hostListAutoRefreshCallback;

        public event StoreChangedEventHandler StoreStatusChanged;
        public event StoreChangedEventHandler StoreStatisticsChanged;
        public event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;

        public Store()
        {
            _hosts = new HostCollection();
            _backupRestore = new BackupRestore();
            _heatMap = new HeatMapCollection();
            _remCliColl = new RemoteClientCollection();

            storeInfo = new MGTI_STOR_INFO();
            // Starting as Unknown means the first Refresh that returns any other status raises
            // StoreStatusChanged.
            storeInfo.status = (uint)StoreStatus.Unknown;

            this.hostChangeCallback = new AsyncCallback(this.HostChangeCallback);
            this.storeAutoRefreshCallback = new AsyncCallback(this.StoreAutoRefreshCallback);
            this.hostListAutoRefreshCallback = new AsyncCallback(this.HostListAutoRefreshCallback);

            // Every Store subscribes to the one process-wide StateChangeServices, so each instance
            // gets each availability transition through UpdateStoreAvailability.
            StateChangeServices.Instance.LocalHostAvailabilityChanged += new LocalHostAvailabilityChangedHandler(UpdateStoreAvailability);
            _autoRefresh = false;
            _autoRefreshRunning = false;
        }

        #region IStore Members

        public IHostCollection Hosts
        {
            get { return _hosts; }
        }

        public BackupRestore BackRest
        {
            get { return _backupRestore; }
        }

        public HeatMapCollection HeatMap
        {
            get { return _heatMap; }
        }

        public virtual RemoteClientCollection RemoteClients
        {
            get
            {
                return _remCliColl;
            }
        }

        #endregion

        public StringCollection GetAppNames()
        {
            // Synchronous form: starts the async call with no callback, then blocks in End until
            // the result arrives; the other parameterless methods here follow the same pattern.
            return this.EndGetAppNames(this.BeginGetAppNames(null, null));
        }

        public IAsyncResult BeginGetAppNames(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginGetAppNames(callback, asyncState);
        }

        public StringCollection EndGetAppNames(IAsyncResult asyncResult)
        {
            return ManagementServices.Instance.EndGetAppNames(asyncResult);
        }

		public virtual IList<NamespaceInfo> GetNamespaceInfo()
		{
            return EndGetNamespaceInfo(BeginGetNamespaceInfo(null, null));
		}

        public virtual IAsyncResult BeginGetNamespaceInfo(AsyncCallback callback, object asyncState)
		{
            return ManagementServices.Instance.BeginGetNamespaceInfo(callback, asyncState);
		}

        public virtual IList<NamespaceInfo> EndGetNamespaceInfo(IAsyncResult asyncResult)
		{
            return ManagementServices.Instance.EndGetNamespaceInfo(asyncResult);
		}

        public bool AutoRefresh
        {
            get
            {
                return _autoRefresh;
            }
            set
            {
                // Turning on starts the wait chain if none is outstanding. Turning off only clears
                // the flag; the pending wait still completes, and HostChangeCallback then stops
                // re-arming.
                lock (this)
                {
                    if (value == _autoRefresh)
                    {
                        return;
                    }

                    if (value)
                    {
                        _autoRefresh = true;
                        StartAutoRefresh();
                    }
                    else
                    {
                        _autoRefresh = false;
                    }
                }
            }
        }

        //--------- Auto-refresh
        private void StartAutoRefresh()
        {
            // If the chain was switched off and back on before its pending wait completed, the old
            // chain is still outstanding. The callback will see _autoRefresh true again and
            // re-arm, so starting a second wait here is unnecessary.
            if (_autoRefreshRunning)
            {
                return;
            }

            _autoRefreshRunning = true;
            StateChangeServices.Instance.BeginWaitForHostChange(mgt_info_Literals.MGTI_ALL_HOSTS, hostChangeCallback, null);
        }

        private void HostChangeCallback(IAsyncResult asyncResult)
        {
            bool localAutoRefresh = false;
            bool localAutoRefreshRunning = false;
            // Flags are sampled under the lock. When auto-refresh is off, _autoRefreshRunning is
            // cleared and localAutoRefreshRunning is set to true, which suppresses the re-arm
            // below so the chain ends here.
            lock (this)
            {
                localAutoRefresh = _autoRefresh;
                if (!localAutoRefresh)
                {
                    localAutoRefreshRunning = true;
                    _autoRefreshRunning = false;
                }
            }

            try
            {
                // End rethrows any failure of the wait. The catch swallows it, so a failed wait
                // still re-arms while auto-refresh is on, and only the refreshes are skipped.
                StateChangeServices.Instance.EndWaitForHostChange(asyncResult);
                if (localAutoRefresh)
                {
                    // Both refreshes are only started here; their results and errors arrive in the
                    // two callbacks below.
                    this.BeginRefresh(storeAutoRefreshCallback, null);
                    this.Hosts.BeginRefresh(this.hostListAutoRefreshCallback, null);
                }

            }
            catch (Exception x)
            {
                // Ignore it
            }

            // should we start another wait?
            if (!localAutoRefreshRunning)
            {
                // Re-arming on every completion keeps the loop going: wait, refresh, wait again.
                StateChangeServices.Instance.BeginWaitForHostChange(mgt_info_Literals.MGTI_ALL_HOSTS, this.hostChangeCallback, null);
            }
        }

        private void StoreAutoRefreshCallback(IAsyncResult asyncResult)
        {
            try
            {
                // Nothing else observes this async result, so errors from the store refresh are
                // dropped rather than left unobserved.
                this.EndRefresh(asyncResult);
            }
            catch (Exception error)
            {
                // Intentionally ignore all errors
            }
        }

        private void HostListAutoRefreshCallback(IAsyncResult asyncResult)
        {
            try
            {
                this.Hosts.EndRefresh(asyncResult);
            }
            catch (Exception error)
            {
                // Intentionally ignore all errors
            }
        }

        private void UpdateStoreAvailability(bool isUnavailable)
        {

            // Going unavailable sets the status to Unknown, which also cascades Unknown to every
            // host. Going available starts async refreshes of the store and the host list. In both
            // cases the event is forwarded to this Store's own subscribers, on the thread that
            // called UpdateLocalHostStatus.
            if (isUnavailable)
            {
                SetStatus(StoreStatus.Unknown);
            }
            else
            {
                // retrieve store status
                this.BeginRefresh(storeAutoRefreshCallback, null);

                // retrieve host status
                this.Hosts.BeginRefresh(hostListAutoRefreshCallback, null);
            }

            Utility.FireEvent(LocalHostAvailabilityChanged, isUnavailable);
        }
        //-------------------------------

        #region Refresh, etc.

        public void Refresh()
        {
            // Fetches fresh store info synchronously and applies it through
            // Refresh(MGTI_STOR_INFO), raising change events as needed.
            EndRefresh(this.BeginRefresh(null, null));
        }

        public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginGetStoreInfo(callback, asyncState);
        }

        public void EndRefresh(IAsyncResult asyncResult)
        {
            this.Refresh(ManagementServices.Instance.EndGetStoreInfo(asyncResult));
        }

        private void Refresh(MGTI_STOR_INFO newStoreInfo)
        {
            MGTI_STOR_INFO oldStoreInfo;
            // The snapshot swap happens under the lock; the comparisons and events below run
            // outside it, using the local copies.
            lock (this)
            {
                oldStoreInfo = storeInfo;
                storeInfo = newStoreInfo;
            }

            // Store status or host count changes raise StoreStatusChanged. Counts and per-second
            // rates raise StoreStatisticsChanged. For example, if only read_rate goes from 10 to
            // 12, only the statistics event fires. post_rate, smi_rate and geos_local_name are not
            // compared, so a change in those alone raises nothing.
            if (oldStoreInfo.status != newStoreInfo.status
                || oldStoreInfo.cur_nhosts != newStoreInfo.cur_nhosts)
            {
                Utility.FireEvent(StoreStatusChanged, this);
            }
            if (oldStoreInfo.cur_nobj != newStoreInfo.cur_nobj
                || oldStoreInfo.cur_objmem != newStoreInfo.cur_objmem
                || oldStoreInfo.cur_npart != newStoreInfo.cur_npart
                || oldStoreInfo.create_rate != newStoreInfo.create_rate
                || oldStoreInfo.read_rate != newStoreInfo.read_rate
                || oldStoreInfo.update_rate != newStoreInfo.update_rate
                || oldStoreInfo.delete_rate != newStoreInfo.delete_rate)
            {
                Utility.FireEvent(StoreStatisticsChanged, this);
            }
        }

        public void StopAllHosts()
        {
            EndStopAllHosts(BeginStopAllHosts(null, null));
        }
        public IAsyncResult BeginStopAllHosts(AsyncCallback callback, object asyncState)
        {
            // Sends HOST_STOP addressed to MGTI_ALL_HOSTS, so one command covers every host. The
            // start and restart methods below differ only in the command code.
            return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_ALL_HOSTS, (uint)Commands.HOST_STOP, callback, asyncState);
        }
        public void EndStopAllHosts(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        public void StartAllHosts()
        {
            EndStartAllHosts(BeginStartAllHosts(null, null));
        }
        public IAsyncResult BeginStartAllHosts(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_ALL_HOSTS, (uint)Commands.HOST_START, callback, asyncState);
        }
        public void EndStartAllHosts(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        public void RestartAllHosts()
        {
            EndRestartAllHosts(BeginRestartAllHosts(null, null));
        }
        public IAsyncResult BeginRestartAllHosts(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_ALL_HOSTS, (uint)Commands.HOST_RESTART_IMMED, callback, asyncState);
        }
        public void EndRestartAllHosts(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        public void ClearAllObjects()
        {
            EndClearAllObjects(BeginClearAllObjects(null, null));
        }
        public IAsyncResult BeginClearAllObjects(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginClearStore(callback, asyncState);
        }
        public void EndClearAllObjects(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndClearStore(asyncResult);
        }

        public void TestStore()
        {
            EndTestStore(BeginTestStore(null, null));
        }
        public IAsyncResult BeginTestStore(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginTestStore(callback, asyncState);
        }
        public void EndTestStore(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndTestStore(asyncResult);
        }
        #endregion

        #region Properties
        public StoreStatus Status
        {
            get { return (StoreStatus)storeInfo.status; }
        }

        private void SetStatus(StoreStatus status)
        {
            StoreStatus oldStatus;

            // The old status is read and the new one written under one lock, so the comparison
            // uses the value actually replaced.
            lock (this)
            {
                oldStatus = Status;
                storeInfo.status = (uint)status;
            }

            // Events fire only on a real change. Setting Unknown twice fires once and resets the
            // hosts once.
            if (oldStatus != status)
            {
                Utility.FireEvent(StoreStatusChanged, this);

                if (status == StoreStatus.Unknown)
                {
                    // Each element of Hosts is cast to Host, so the collection must enumerate Host
                    // objects or this throws InvalidCastException.
                    IEnumerator enumerator = Hosts.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        Host host = (Host)enumerator.Current;
                        host.SetStatus(HostStatus.Unknown);
                    }
                }
            }
        }

        public uint ObjectCount
        {
            get { return storeInfo.cur_nobj; }
        }

        public ulong ObjectMemoryKBytes
        {
            get { return storeInfo.cur_objmem; }
        }

        public uint ObjectMemoryMegabytes
        {
            // Rounds up to whole megabytes: 1500 KB gives 1.46 and then 2, 1024 gives 1, and 0
            // gives 0.
            get { return (uint)Math.Ceiling(this.ObjectMemoryKBytes / 1024.0); }
        }

        public uint PartitionCount
        {
            get { return storeInfo.cur_npart; }
        }

        public uint CreatesPerSecond
        {
            get { return storeInfo.create_rate; }
        }

        public uint ReadsPerSecond
        {
            get { return storeInfo.read_rate; }
        }

        public uint UpdatesPerSecond
        {
            get { return storeInfo.update_rate; }
        }

        public uint DeletesPerSecond
        {
            get { return storeInfo.delete_rate; }
        }

        public uint ActiveHostCount
        {
            get { return storeInfo.cur_nhosts; }
        }

        public virtual uint PostsPerSecond
        {
            get { return storeInfo.post_rate; }
        }

        public virtual uint SmisPerSecond
        {
            get { return storeInfo.smi_rate; }
        }

        public virtual string StoreName
        {
            get
            {
                string localStoreName = storeInfo.geos_local_name;
                // The sentinel MGTI_NULL_GEOS_LOCALNM_STR means no local name and is reported as
                // null; SetParams writes the same sentinel into empty provider slots.
                if (localStoreName == mgt_info_Literals.MGTI_NULL_GEOS_LOCALNM_STR)
                {
                    return null;
                }

                return localStoreName;
            }
        }


        #endregion

        public void QueueAsyncCallback(AsyncCallback callback, object asyncState)
        {
            // No management call is made; the callback gets a fresh MgtiAsyncResult that carries
            // only asyncState, delivered through Utility.FireEvent.
            MgtiAsyncResult result = new MgtiAsyncResult(asyncState);
            Utility.FireEvent(callback, result);
        }

    } // end of class Store

    public class StoreAccess
    {
        private string _storeName;
        private StoreAccessGatewayType _gatewayType;
        private string _windowsAdapter;
        private string _linuxAdapter;
        private bool _selected;
        private List<string> _adapterArgs;

        /// <summary>
        /// True only for entries built by the public constructor; StoreAccessCollection.InsertItem
        /// pushes only such entries to the server.
        /// </summary>
        private bool _isNew;
        internal bool IsNew
        {
            get { return _isNew; }
        }

		/// <summary>
		/// When non-zero, SetParams puts this pointer in provider slot 0, leaving one slot fewer
		/// for AdapterArguments.
		/// </summary>
		public IntPtr LargeParam { get; set; } = IntPtr.Zero;

        //--------- InternalInit
        internal StoreAccess(string storeName, StoreAccessDescription storeAccessDescriptor)
        {
            // Builds an entry from a server description. The name must have 1 to
            // MGTI_DEF_MAX_REM_NAMELEN characters; null or empty throws.
            if (string.IsNullOrEmpty(storeName) || storeName.Length > mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN)
            {
                throw new ArgumentException(
                    String.Format("The store name name must be between 0 and {0} characters.",
                                    mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN));
            }

            _isNew = false;
            _storeName = storeName;

            Refresh(ref storeAccessDescriptor);
        }

        internal void Refresh(ref StoreAccessDescription storeAccessDescriptor)
        {
            _gatewayType = (StoreAccessGatewayType)storeAccessDescriptor.mgti_wrapper.access_attrib;
            _windowsAdapter = storeAccessDescriptor.mgti_wrapper.win_svc;
            _linuxAdapter = storeAccessDescriptor.mgti_wrapper.linux_svc;
            // A new list is built each time, with exactly MGTI_MAX_PROVPARMS entries including
            // empty slots. A list obtained earlier from AdapterArguments stops tracking the entry
            // after a refresh.
            _adapterArgs = new List<string>();
            for (int i = 0; i < mgt_info_Literals.MGTI_MAX_PROVPARMS; i++)
            {
                _adapterArgs.Add(storeAccessDescriptor.mgti_wrapper.svc_parm[i]);
            }

            _selected = storeAccessDescriptor.mgti_wrapper.selected;
        }

        internal void Remove()
        {
            EndRemove(this.BeginRemove(null, null));
        }

        internal IAsyncResult BeginRemove(AsyncCallback callback, object asyncState)
        {
            // Only the store name and the operation code identify what to remove; the info struct
            // is sent with default contents. Select and Deselect do the same.
            MGTI_STORE_ACC_INFO param = new MGTI_STORE_ACC_INFO();

            return ManagementServices.Instance.BeginSetStoreAccessInfo(_storeName, param, StoreAccessOperations.STOREACC_REMOVE, callback, asyncState);
        }

        internal void EndRemove(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndSetStoreAccessInfo(asyncResult);
        }

        //--------- Internal Support Methods
        internal MGTI_STORE_ACC_INFO SetParams(MGTI_STORE_ACC_INFO @params)
        {
			// Gateway type is always written. Adapter names overwrite the struct only when
			// non-empty, so a null or empty adapter leaves whatever params already held.
			@params.access_attrib = (byte)_gatewayType;
            if (!string.IsNullOrEmpty(_linuxAdapter)) {
				@params.linux_svc = _linuxAdapter;
			}
            if (!string.IsNullOrEmpty(_windowsAdapter)){
				@params.win_svc = _windowsAdapter;
			}

            if (string.IsNullOrEmpty(_storeName))
			{
				throw new ArgumentException("Store name cannot be null");
			}

			@params.storename = this._storeName;

			// Fill in the provider arguments and pad the remaining slots.
			// The large parameter pointer, if any, takes the first slot.
			int i = 0;
            if (_adapterArgs != null)
            {
				// The count includes empty entries. A list filled by Refresh always has
				// MGTI_MAX_PROVPARMS entries, so combining it with a non-zero LargeParam throws
				// here.
				if (_adapterArgs.Count + (LargeParam != IntPtr.Zero ? 1 : 0) > mgt_info_Literals.MGTI_MAX_PROVPARMS)
				{
					throw new ArgumentException(
						string.Format("A maximum of {0} arguments may be provided to the cloud provider adapter.",
							mgt_info_Literals.MGTI_MAX_PROVPARMS));
				}

				if (LargeParam != IntPtr.Zero)
				{
					@params.SetLargeParamPointer(this.LargeParam);
					i++;
				}

				// Empty arguments are skipped and the rest are packed forward. For example, args
				// "a", "", "b" with LargeParam set fill slot 0 with the pointer, slot 1 with "a"
				// and slot 2 with "b".
				for (int j = 0; j < _adapterArgs.Count; j++)
                {
                    string adapterArg = _adapterArgs[j];
                    if (!string.IsNullOrEmpty(adapterArg))
                    {
                        if (adapterArg.Length > mgt_info_Literals.MGTI_MAX_PROVPARM_LEN)
                        {
                            throw new ArgumentException(
                              String.Format("Provider arguments may be no longer than {0} characters in length.",
                                              mgt_info_Literals.MGTI_MAX_PROVPARM_LEN));
                        }

                        @params.svc_parm[i] = adapterArg;
                        i++;
                    }
                }
            }

            // Every slot left unfilled, including all of them when _adapterArgs is null, gets the
            // null-name sentinel, so no slot keeps stale contents.
            while (i < mgt_info_Literals.MGTI_MAX_PROVPARMS)
            {
				@params.svc_parm[i] = mgt_info_Literals.MGTI_NULL_GEOS_LOCALNM_STR;

                i++;
            }

            return @params;
        }

        //--------- Initializers
        public StoreAccess(string storeName)
        {
            // Creates a new, not yet stored entry with a Private gateway, no adapters, no
            // arguments and not selected. Name length rules match the internal constructor.
            if (string.IsNullOrEmpty(storeName) || storeName.Length > mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN)
            {
                throw new ArgumentException(
                    String.Format("The store name name must be between 0 and {0} characters.",
                                    mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN));
            }

            _isNew = true;
            _storeName = storeName;
            _gatewayType = StoreAccessGatewayType.Private;
            _windowsAdapter = null;
            _linuxAdapter = null;
            _selected = false;
            _adapterArgs = new List<string>();
        }

        //--------- ToString
        public override string ToString()
        {
            return _storeName;
        }

        //--------- Update
        public void Update()
        {
            EndUpdate(this.BeginUpdate(null, null));
        }

        public IAsyncResult BeginUpdate(AsyncCallback callback, object asyncState)
        {
            MGTI_STORE_ACC_INFO param = new MGTI_STORE_ACC_INFO();

            // Validation exceptions from SetParams are thrown by BeginUpdate itself, before any
            // management call is started.
            SetParams(param);

            return ManagementServices.Instance.BeginSetStoreAccessInfo(_storeName, param, StoreAccessOperations.STOREACC_UPDATE, callback, asyncState);
        }

        public void EndUpdate(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndSetStoreAccessInfo(asyncResult);
        }
        //---------

        //--------- Select
        public void Select()
        {
            EndSelect(this.BeginSelect(null, null));
        }

        public IAsyncResult BeginSelect(AsyncCallback callback, object asyncState)
        {
            MGTI_STORE_ACC_INFO param = new MGTI_STORE_ACC_INFO();

            return ManagementServices.Instance.BeginSetStoreAccessInfo(_storeName, param, StoreAccessOperations.STOREACC_SELECT, callback, asyncState);
        }

        public void EndSelect(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndSetStoreAccessInfo(asyncResult);
        }
        //---------

        //--------- Deselect
        public void Deselect()
        {
            EndDeselect(this.BeginDeselect(null, null));
        }

        public IAsyncResult BeginDeselect(AsyncCallback callback, object asyncState)
        {
            MGTI_STORE_ACC_INFO param = new MGTI_STORE_ACC_INFO();

            return ManagementServices.Instance.BeginSetStoreAccessInfo(_storeName, param, StoreAccessOperations.STOREACC_DESELECT, callback, asyncState);
        }

        public void EndDeselect(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndSetStoreAccessInfo(asyncResult);
        }
        //----------------------------------------------

        //------------ PROPERTIES

        public string StoreName
        {
            get { return _storeName; }
        }

        public StoreAccessGatewayType GatewayType
        {
            get { return _gatewayType; }
            set { _gatewayType = value; }
        }

        public string WindowsAdapter
        {
            get { return _windowsAdapter; }
            set
            {
                // Null and empty are accepted, and SetParams then leaves the adapter field
                // untouched; only over-long names are rejected.
                if (!string.IsNullOrEmpty(value) && value.Length > mgt_info_Literals.MGTI_MAX_PROVSVCNAME_LEN)
                {
                    throw new ArgumentException(String.Format("Adapter name may not be longer than {0} characters.",
                                                              mgt_info_Literals.MGTI_MAX_PROVSVCNAME_LEN));
                }

                _windowsAdapter = value;
            }
        }

        public string LinuxAdapter
        {
            get { return _linuxAdapter; }
            set
            {
                if (!string.IsNullOrEmpty(value) && value.Length > mgt_info_Literals.MGTI_MAX_PROVSVCNAME_LEN)
                {
                    throw new ArgumentException(String.Format("Adapter name may not be longer than {0} characters.",
                                                              mgt_info_Literals.MGTI_MAX_PROVSVCNAME_LEN));
                }

                _linuxAdapter = value;
            }
        }

        public bool IsSelected
        {
            get { return _selected; }
        }

        public List<string> AdapterArguments
        {
            // Returns the live list, so callers edit the arguments in place and the next SetParams
            // sends them.
            get { return _adapterArgs; }
        }

        //--------------------------------------------------

    } // end of class StoreAccess

    /// <summary>
    /// The base collection methods are used inside Refresh, so syncing from the server never
    /// triggers the server-side update or remove done by the overrides.
    /// </summary>
    public class StoreAccessCollection : System.Collections.ObjectModel.KeyedCollection<string, StoreAccess>
    {
        //------------------- INTERNAL HELPER
        private void Refresh(StoreAccessDescription[] storeAccessDescriptions)
        {
            //construct list of returned store names
            var returnedStoreNames = new List<string>(storeAccessDescriptions.Length);
            // An entry already present is refreshed in place; an unknown name is appended through
            // base.InsertItem, which skips the IsNew push and the count limit. If a name appears
            // twice in the reply, its second description refreshes the entry just added.
            for (int i = 0; i < storeAccessDescriptions.Length; i++)
            {
                string thisStoreName = storeAccessDescriptions[i].mgti_wrapper.storename;

                returnedStoreNames.Add(thisStoreName);

                if (this.Contains(thisStoreName))
                {
                    this[thisStoreName].Refresh(ref storeAccessDescriptions[i]);
                }
                else
                {
                    base.InsertItem(this.Count, new StoreAccess(thisStoreName, storeAccessDescriptions[i]));
                }
            }

            // remove any missing stores
            for (int i = this.Count - 1; i >= 0; i--)
            {
                // The scan runs backward so that removing at i leaves the remaining lower indices
                // valid. For example, local A and B with a server reply of B and C end as B and C:
                // B is refreshed, C is appended and A is dropped locally only.
                StoreAccess storeInSetting = this[i];
                var containedInReturned = returnedStoreNames.Contains(storeInSetting.StoreName);

                if (!containedInReturned)
                {
                    base.RemoveItem(i);
                }
            }
        }

        //--------- Refresh
        public virtual void Refresh()
        {
            EndRefresh(this.BeginRefresh(null, null));
        }

        public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginGetStoreAccessInfo(callback, asyncState);
        }

        public void EndRefresh(IAsyncResult asyncResult)
        {
            this.Refresh(ManagementServices.Instance.EndGetStoreAccessInfo(asyncResult));
        }

        protected override string GetKeyForItem(StoreAccess item)
        {
            return item.StoreName;
        }

        protected override void InsertItem(int index, StoreAccess item)
        {
            // The item is added first so the count check sees the new size. For example, inserting
            // one more new entry than MGTI_MAX_STORE_ACC_DESCR throws and takes it back out.
            base.InsertItem(index, item);

            // if an error occurs create the store, remove from collection
            // and rethrow, checking the count as we cannot reply on SYDAVAN exceptions alone
            // to tell us if we have gone over the max number of stores.
            try
            {
                if (item.IsNew)
                {
                    if (this.Items.Count > mgt_info_Literals.MGTI_MAX_STORE_ACC_DESCR)
                    {
                        throw new ArgumentOutOfRangeException(
                            String.Format("A maximum of {0} stores may be accessed.",
                                            mgt_info_Literals.MGTI_MAX_STORE_ACC_DESCR));
                    }

                    item.Update();
                }
            }
            catch (Exception)
            {
                // base.RemoveItem is used so no server-side remove is sent for an entry that was
                // never created there; the original exception is then rethrown.
                base.RemoveItem(index);
                throw;
            }
        }

        protected override void SetItem(int index, StoreAccess item)
        {
            // The server update runs first; if it throws, the local collection is left unchanged.
            item.Update();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Removal happens on the server first; if that throws, the entry stays in the
            // collection.
            this.Items[index].Remove();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // If a server removal throws partway through, base.ClearItems is never reached.
            // Earlier entries are then gone on the server but still present locally.
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].Remove();
            }

            base.ClearItems();
        }
    } // end of class StoreAccessCollection
}
