/*
 * Defines the client-management exception types, a Gateway endpoint ordered by IP address and then
 * port, a GatewayCollection holding one remote store's gateways, and work items that query the
 * native mgt_cli library. Each work item's DoWork calls mgt_cli and turns the returned status into
 * AsyncResult.Exception through TranslateStatus or TranslateBackRestStatus. It then stores either
 * itself or its gathered data in AsyncResult.Result. Items holding wrapper objects release them in
 * Dispose by swapping the field to null with Interlocked.Exchange. GatewayCollection reaches the
 * server through ManagementServices.Instance Begin/End pairs and merges each fresh, sorted gateway
 * list into its own list while holding a lock on that list.
 */
#pragma warning disable 1591
using System;
using System.Collections;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Collections.Specialized;

using Sydavan.ClientMgt.PInvoke;
#region Exceptions

namespace Sydavan.ClientMgt {
    #region Gateway Not Licensed Exception
    /// <summary>
    /// Summary description for GeoServerNotLicensedException.
    /// </summary>
    [Serializable]
    public class GeoServerNotLicensedException : ClientManagementException {
        /// <summary>
        /// Deserialization constructor: the serialization runtime calls it to rebuild the exception
        /// from SerializationInfo. The same pattern repeats in every exception type here, so each
        /// one can be serialized along with its base data.
        /// </summary>
        protected GeoServerNotLicensedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The parameterless form supplies a fixed licensing message, so callers can throw it
        /// without composing any text.
        /// </summary>
        public GeoServerNotLicensedException() : base("This server is not licensed to use the GeoServer option") { }
        public GeoServerNotLicensedException(String message) : base(message) { }
        public GeoServerNotLicensedException(String message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Mgt Pack not licensed exception
    /// <summary>
    /// If operation fails because the server is not licensed to use this component.
    /// </summary>
    [Serializable]
    public class MgtPackNotLicensedException : ClientManagementException {
        protected MgtPackNotLicensedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public MgtPackNotLicensedException() : base("This server is not licensed to use the GeoServer option") { }
        public MgtPackNotLicensedException(String message) : base(message) { }
        public MgtPackNotLicensedException(String message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Non local host exception
    /// <summary>
    /// If operation fails because the host id does not match the server's host id.
    /// </summary>
    [Serializable]
    public class NonLocalHostException : ClientManagementException {
        protected NonLocalHostException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// There is no parameterless constructor, so every throw site must supply a message
        /// describing the host mismatch.
        /// </summary>
        public NonLocalHostException(string message) : base(message) { }
        public NonLocalHostException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Gateway Exception
    /// <summary>
    /// Summary description for GatewayException.
    /// </summary>
    [Serializable]
    public class GatewayException : ClientManagementException {
        protected GatewayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public GatewayException(string message) : base(message) { }
        public GatewayException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Remote Store Not Found Exception
    /// <summary>
    /// Summary description for RemoteStoreNotFoundException.
    /// </summary>
    [Serializable]
    public class RemoteStoreNotFoundException : ClientManagementException {
        protected RemoteStoreNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public RemoteStoreNotFoundException(string message) : base(message) { }
        public RemoteStoreNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Remote Store Already Exists Exception
    /// <summary>
    /// Summary description for RemoteStoreAlreadyExistsException.
    /// </summary>
    [Serializable]
    public class RemoteStoreAlreadyExistsException : ClientManagementException {
        protected RemoteStoreAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public RemoteStoreAlreadyExistsException(string message) : base(message) { }
        public RemoteStoreAlreadyExistsException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Can't remove Gateway Exception
    /// <summary>
    /// Summary description for CantRemoveGatewayException.
    /// </summary>
    [Serializable]
    public class CantRemoveGatewayException : ClientManagementException {
        protected CantRemoveGatewayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CantRemoveGatewayException(string message) : base(message) { }
        public CantRemoveGatewayException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region Can't initialize exception
    /// <summary>
    /// Summary description for CantInitializeException.
    /// </summary>
    [Serializable]
    public class CantInitializeException : ClientManagementException {
        protected CantInitializeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CantInitializeException(string message) : base(message) { }
        public CantInitializeException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region BackRestArgumentException
    /// <summary>
    /// Summary description for BackRestArgumentException.
    /// </summary>
    [Serializable]
    public class BackRestArgumentException : ClientManagementException {
        protected BackRestArgumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public BackRestArgumentException(string message) : base(message) { }
        public BackRestArgumentException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion

    #region NotLicensedException
    /// <summary>
    /// Summary description for NotLicensedException.
    /// </summary>
    [Serializable]
    public class NotLicensedException : ClientManagementException {
        protected NotLicensedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The default message is a generic licensing refusal; the string overloads replace it with
        /// caller text.
        /// </summary>
        public NotLicensedException() : base("Not licensed to perform this operation") { }
        public NotLicensedException(string message) : base(message) { }
        public NotLicensedException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion
}
#endregion Exceptions

#region Gateway
namespace Sydavan.ClientMgt {
    /// <summary>
    /// A gateway endpoint whose address, port and status are set only in constructors. The
    /// CompareTo ordering (IP address first, then port) is what ArrayList.Sort in GatewayCollection
    /// relies on.
    /// </summary>
    public class Gateway : IGateway, IComparable {

        /// <summary>
        /// Used when the values are already decoded, as when GatewayCollection reads entries out of
        /// a remote store description.
        /// </summary>
        internal Gateway(IPAddress ipAddress, int port, int status) {
            this._ipAddress = ipAddress;
            this._port = port;
            this._status = status;
        }

        /// <summary>
        /// Decodes a native descriptor: the address arrives as a uint and goes through
        /// Utility.IPAddressFromUInt, while port and status are narrowed to int.
        /// </summary>
        internal Gateway(MGTI_GATEWAY_DESCR gatewayDescriptor) {
            _ipAddress = Utility.IPAddressFromUInt(gatewayDescriptor.gw_IP_addr);
            _port = (int)gatewayDescriptor.gw_svr_port;
            _status = (int)gatewayDescriptor.status;
        }

        /// <summary>
        /// Rejects a null address because CompareTo hands the address to IPComparer. The status
        /// field keeps its default of zero with this constructor.
        /// </summary>
        public Gateway(IPAddress ipAddress, int port) {

            if (ipAddress == null) {
                throw new ArgumentNullException("ipAddress");
            }

            this._ipAddress = ipAddress;
            this._port = port;
        }

        public virtual IPAddress IPAddress {
            get { return this._ipAddress; }
        }

        public virtual int Port {
            get { return this._port; }
        }

        #region IEnumerable and IComparable members

        /// <summary>
        /// A single static comparer is shared by all instances, since CompareTo only calls its
        /// Compare method.
        /// </summary>
        static IPComparer ipComparer = new IPComparer();

        /// <summary>
        /// Any instance is greater than null. Otherwise addresses decide, and only equal addresses
        /// fall back to the port difference. For example, ports 8080 and 80 at one address give
        /// 8080 - 80 = 8000, which places the port-80 entry first. The argument must implement
        /// IGateway, or the cast throws InvalidCastException.
        /// </summary>
        public virtual int CompareTo(Object obj) {
            if (obj == null)
                return 1;
            int res = ipComparer.Compare(this._ipAddress, ((IGateway)obj).IPAddress);
            if (res != 0)
                return res;
            return (this.Port - ((IGateway)obj).Port);
        }

        #endregion IEnumerable and IComparable Members


        #region Private member fields
        IPAddress _ipAddress;
        int _port;
        int _status;
        #endregion Private member fields
    }
}
#endregion Gateway
#region Remote Store
namespace Sydavan.ClientMgt {
    #region Gateway Collection
    /// <summary>
    /// Collection of available Gateways
    /// </summary>
    public class GatewayCollection : IGatewayCollection {

        #region Constructors
        /// <summary>
        /// Builds the list from the first num_gateways entries of store_info.gateway_list, then
        /// sorts it so that Refresh can merge two lists position by position. A num_gateways of
        /// zero yields an empty list.
        /// </summary>
        internal GatewayCollection(RemoteStore remoteStore, ref RemoteStoreDescription remStoreDesc) {
            _remoteStore = remoteStore;
            int numGateways = (int)(remStoreDesc.store_info.num_gateways);
            _gatewayList = new ArrayList(numGateways);
            for (int i = 0; i < numGateways; i++) {
                IPAddress ipAddress = Utility.IPAddressFromUInt(remStoreDesc.store_info.gateway_list[i].gw_IP_addr);
                int gwport = (int)(remStoreDesc.store_info.gateway_list[i].gw_svr_port);
                int status = (int)remStoreDesc.store_info.gateway_list[i].status;
                _gatewayList.Add(new Gateway(ipAddress, gwport, status));
            }
            _gatewayList.Sort();
        }

        /// <summary>
        /// Same build, from an array accessor of native descriptors. numGateways alone decides how
        /// many entries are read, so it must not exceed the accessor's length.
        /// </summary>
        protected internal GatewayCollection(RemoteStore remoteStore, int numGateways, IArrayAccessor<MGTI_GATEWAY_DESCR> gatewayList) {
            _remoteStore = remoteStore;
            _gatewayList = new ArrayList(numGateways);
            for (int i = 0; i < numGateways; i++) {
                _gatewayList.Add(new Gateway(gatewayList[i]));
            }
            _gatewayList.Sort();
        }

        /// <summary>
        /// Brings the existing list in line with a freshly built, sorted list without replacing it,
        /// so entries that compare equal keep their existing Gateway instance. The walk goes index
        /// by index. If the current entry sorts before the fresh one, it has disappeared: it is
        /// removed and i steps back to recheck the same slot. If it sorts after, the fresh entry is
        /// inserted ahead of it. Example: old [A,B,D] against new [A,C,D] removes B, then inserts C
        /// before D.
        /// </summary>
        protected internal void Refresh(int numGateways, IArrayAccessor<MGTI_GATEWAY_DESCR> gatewayList) {
            GatewayCollection refreshedGatewayCollection = new GatewayCollection(this._remoteStore, numGateways, gatewayList);

            // Locks the list object itself, which is also what SyncRoot returns. The indexer,
            // CopyTo and callers that lock SyncRoot therefore never observe a half-merged list.
            lock (_gatewayList) { //Synchronize for thread safety
                for (int i = 0; i < refreshedGatewayCollection.Count; i++) {
                    if (i < _gatewayList.Count) {
                        int result = ((IComparable)_gatewayList[i]).CompareTo(refreshedGatewayCollection[i]);
                        if (result < 0 && i < _gatewayList.Count) // _gatewayList[i] < refreshedGatewayCollection[i]
                        {
                            this._gatewayList.RemoveAt(i);
                            i--;
                        } else if (result > 0) // _gatewayList[i] > refreshedGatewayCollection[i]
                          {
                            this._gatewayList.Insert(i, refreshedGatewayCollection[i]);
                        }
                    } else {
                        // Fresh entries beyond the end of the old list are appended; this is how a
                        // shorter list grows.
                        this._gatewayList.Add(refreshedGatewayCollection[i]);
                    }
                }

                // After the walk, the first refreshed.Count slots match the fresh list, and any
                // leftovers at the tail are dropped. Each removal is at index refreshed.Count,
                // once per extra entry: 5 old entries against 3 fresh remove index 3 twice. The
                // copy only pins the loop bound while the list shrinks.
                if (_gatewayList.Count > refreshedGatewayCollection.Count) {
                    var copy = new ArrayList(_gatewayList);
                    for (int i = refreshedGatewayCollection.Count; i < copy.Count; i++) {
                        _gatewayList.RemoveAt(refreshedGatewayCollection.Count);
                    }
                }
            }
        }
        #endregion Constructors

        #region Implementation of IGatewayCollection

        /// <summary>
        /// Returns the list's own enumerator without taking the lock. An ArrayList enumerator
        /// throws InvalidOperationException if the list changes mid-loop, so a caller that may
        /// overlap a Refresh should hold SyncRoot while iterating.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return this._gatewayList.GetEnumerator();
        }

        public void CopyTo(Array array, int index) {
            lock (_gatewayList) //Synchronize for thread safety
            {
                this._gatewayList.CopyTo(array, index);
            }
        }

        public int Count {
            get { return this._gatewayList.Count; }
        }

        public Object SyncRoot {
            get { return this._gatewayList; }
        }

        /// <summary>
        /// Reports true because CopyTo, the indexer and both Refresh overloads take the lock on the
        /// list.
        /// </summary>
        public bool IsSynchronized {
            get { return true; }
        }

        /// <summary>
        /// Synchronous refresh: starts the remote store query, then blocks in EndRefresh until the
        /// query completes and the merge is done.
        /// </summary>
        public void Refresh() {
            EndRefresh(BeginRefresh(null, null));
        }

        /// <summary>
        /// Queries by the owning store's name; the merge happens only when EndRefresh is called
        /// with the returned IAsyncResult.
        /// </summary>
        public IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState) {
            return ManagementServices.Instance.BeginGetRemoteStoreInfo(this._remoteStore.Name, callback, asyncState);
        }

        /// <summary>
        /// Takes the finished store description from the management service and feeds it to the
        /// merge below.
        /// </summary>
        public void EndRefresh(IAsyncResult asyncResult) {
            RemoteStoreDescription remStoreDesc = ManagementServices.Instance.EndGetRemoteStoreInfo(asyncResult);
            this.Refresh(ref remStoreDesc);
        }

        /// <summary>
        /// Same merge as the accessor-based overload, fed from a remote store description. The
        /// constructor call sorts the fresh list before the walk begins.
        /// </summary>
        internal void Refresh(ref RemoteStoreDescription remStoreDesc) {
            GatewayCollection refreshedGatewayCollection = new GatewayCollection(this._remoteStore, ref remStoreDesc);

            lock (_gatewayList) { //Synchronize for thread safety
                for (int i = 0; i < refreshedGatewayCollection.Count; i++) {
                    if (i < _gatewayList.Count) {
                        int result = ((IComparable)_gatewayList[i]).CompareTo(refreshedGatewayCollection[i]);
                        if (result < 0 && i < _gatewayList.Count) // _gatewayList[i] < refreshedGatewayCollection[i]
                        {
                            this._gatewayList.RemoveAt(i);
                            i--;
                        } else if (result > 0) // _gatewayList[i] > refreshedGatewayCollection[i]
                          {
                            this._gatewayList.Insert(i, refreshedGatewayCollection[i]);
                        }
                    } else {
                        this._gatewayList.Add(refreshedGatewayCollection[i]);
                    }
                }

                // Trims tail entries that have no counterpart in the fresh list, exactly as in the
                // other overload.
                if (_gatewayList.Count > refreshedGatewayCollection.Count) {
                    var copy = new ArrayList(_gatewayList);
                    for (int i = refreshedGatewayCollection.Count; i < copy.Count; i++) {
                        _gatewayList.RemoveAt(refreshedGatewayCollection.Count);
                    }
                }
            }
        }
        #endregion Implementation of IGatewayCollection

        #region Implementation of ICollection
        /// <summary>
        /// The lookup is locked so it does not interleave with a merge. An index at or beyond Count
        /// throws ArgumentOutOfRangeException from ArrayList.
        /// </summary>
        public virtual IGateway this[int index] {
            get {
                lock (_gatewayList) //Synchronize for thread safety
                {
                    return (IGateway)_gatewayList[index];
                }
            }
        }
        #endregion Implementation of ICollection

        #region Add/Remove Gateway
        /// <summary>
        /// Asks the management service to add the gateway to the owning store and waits for
        /// completion. It then refreshes, so the local list reflects the server's list instead of
        /// inserting locally.
        /// </summary>
        public void Add(IPAddress ip, int serverPort) {
            IAsyncResult ur = ManagementServices.Instance.BeginAddRemoteGateway(this._remoteStore.Name, ip, serverPort, null, null);
            ManagementServices.Instance.EndAddRemoteGateway(ur);
            this.Refresh();
        }

        /// <summary>
        /// Follows the same order as Add: the server call first, then a blocking Refresh. The local
        /// list changes only through that refresh.
        /// </summary>
        public void Remove(IPAddress ip, int serverPort) {
            IAsyncResult ur = ManagementServices.Instance.BeginRemoveRemoteGateway(this._remoteStore.Name, ip, serverPort, null, null);
            ManagementServices.Instance.EndRemoveRemoteGateway(ur);
            this.Refresh();
        }

        public void Populate() {
            EndPopulate(BeginPopulate(null, null));
        }

        /// <summary>
        /// Sends the Populate client command addressed to the owning store. Unlike Add and Remove,
        /// no Refresh follows, so the gateway list is left as it was.
        /// </summary>
        public IAsyncResult BeginPopulate(AsyncCallback callback, Object asyncState) {
            return ManagementServices.Instance.BeginInvokeClientCommand(this._remoteStore.Name, (uint)Commands.Populate, callback, asyncState);
        }

        public void EndPopulate(IAsyncResult asyncResult) {
            ManagementServices.Instance.EndInvokeClientCommand(asyncResult);
        }
        #endregion

        #region Private member fields
        /// <summary>
        /// The owning store; only its Name is used, to address the management calls.
        /// </summary>
        RemoteStore _remoteStore;
        /// <summary>
        /// Sorted list of Gateway objects. It also serves as the lock object and the SyncRoot.
        /// </summary>
        ArrayList _gatewayList;
        #endregion Private member fields
    }
    #endregion Gateway Collection

    #region Work Items
    /// <summary>
    /// Reads application names from the native library in two steps: first the descriptor count,
    /// then the descriptor data into an array sized from that count.
    /// </summary>
    class GetAppNamesWorkItem : WorkItem {
        /// <summary>
        /// DoWork fills this with the names whose app_id is at most MGTI_MAX_USER_APP_ID. It stays
        /// empty when either native call fails.
        /// </summary>
        public StringCollection appNames;

        public GetAppNamesWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.appNames = new StringCollection();
        }

        override public void DoWork() {
            UInt32 descriptorArrayLength = 0;
            // The return value here is a status code; the descriptor count comes back through
            // descriptorArrayLength.
            int numDescriptors = mgt_cli.Climgt_read_appname_list(ref descriptorArrayLength);
            // A status other than good is replaced by the library's last error value before it is
            // translated.
            if (numDescriptors != (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD) {
                numDescriptors = mgt_cli.Climgt_get_last_errval();
            }

            this.AsyncResult.Exception = TranslateBackRestStatus(numDescriptors);
            // Data is read only when the count call succeeded and reported at least one
            // descriptor. The accessor is disposed when the block ends, after its names have been
            // added to appNames.
            if (numDescriptors == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD && descriptorArrayLength > 0) {
                using (IArrayAccessor<CLIMGT_APPNAME_DESCR> descriptorArray = mgt_cli.Climgt_create_appname_descr_array((int)descriptorArrayLength)) {
                    numDescriptors = mgt_cli.Climgt_get_appname_data(descriptorArray, descriptorArrayLength);
                    if (numDescriptors == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD) {
                        for (int i = 0; i < descriptorArrayLength; i++) {
                            // Entries whose app_id is above MGTI_MAX_USER_APP_ID are skipped.
                            if (descriptorArray[i].app_id <= mgt_info_Literals.MGTI_MAX_USER_APP_ID) {
                                this.appNames.Add(descriptorArray[i].app_name);
                            }
                        }
                    }
                }
            }
            // Result is set even on failure; the outcome is carried by AsyncResult.Exception.
            this.AsyncResult.Result = this;
        }

        /// <summary>
        /// The request takes no parameters, so any two items of this type count as equivalent. The
        /// request hash is the type's hash, which matches that rule.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetAppNamesWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetAppNamesWorkItem).GetHashCode();
        }

    }

    /// <summary>
    /// Polls status into poll_results with a single native call. The status is translated through
    /// TranslateBackRestStatus rather than TranslateStatus.
    /// </summary>
    class GetBackRestStatusWorkItem : WorkItem {
        public CLIMGT_BR_POLL_RESULTS poll_results;

        public GetBackRestStatusWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.poll_results = new CLIMGT_BR_POLL_RESULTS();
        }

        /// <summary>
        /// Interlocked.Exchange takes the field and nulls it in one step. A second or concurrent
        /// Dispose then finds null and does not dispose poll_results twice.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                CLIMGT_BR_POLL_RESULTS tmp_poll_results = Interlocked.Exchange<CLIMGT_BR_POLL_RESULTS>(ref this.poll_results, null);
                if (tmp_poll_results != null) {
                    tmp_poll_results.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// poll_results is created in the constructor and filled in place. Result points at this
        /// item, so the caller reads poll_results from it.
        /// </summary>
        override public void DoWork() {
            int ret = mgt_cli.Climgt_br_poll(this.poll_results);
            this.AsyncResult.Exception = TranslateBackRestStatus(ret);
            this.AsyncResult.Result = this;
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetBackRestStatusWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetBackRestStatusWorkItem).GetHashCode();
        }

    }

    /// <summary>
    /// Reads client info and builds one RemoteStoreInfo entry per remote store listed in it.
    /// </summary>
    class GetClientInfoWorkItem : WorkItem {
        public ClientAndStoreInfo clientAndStoreInfo;

        public GetClientInfoWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
        }

        override public void DoWork() {
            clientAndStoreInfo = new ClientAndStoreInfo();
            clientAndStoreInfo.clientInfo = new MGTI_CLI_INFO();
            int ret = mgt_cli.Climgt_get_client_info(clientAndStoreInfo.clientInfo);
            this.AsyncResult.Exception = this.TranslateStatus(ret);
            // Result is set before the store array is built, and remoteStores stays null when the
            // call does not return MGTI_STAT_GOOD.
            this.AsyncResult.Result = this;

            if (ret == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD) {
                // num_rem_stores sizes the array. Each entry gets its name and a new
                // MGTI_REM_STORE_INFO built from rem_info[i].
                clientAndStoreInfo.remoteStores = new RemoteStoreInfo[clientAndStoreInfo.clientInfo.num_rem_stores];
                for (int i = 0; i < clientAndStoreInfo.clientInfo.num_rem_stores; i++) {
                    clientAndStoreInfo.remoteStores[i].mgti_wrapper = new MGTI_REM_STORE_INFO(clientAndStoreInfo.clientInfo.rem_info[i]);
                    clientAndStoreInfo.remoteStores[i].name = clientAndStoreInfo.clientInfo.rem_info[i].name;
                }
            }
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetClientInfoWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetClientInfoWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Reads client statistics and keeps one RemoteStoreStats entry per remote store; this item
    /// owns those wrappers.
    /// </summary>
    class GetClientStatsWorkItem : WorkItem {
        public RemoteStoreStats[] remoteStoreStats;

        public GetClientStatsWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
        }

        /// <summary>
        /// After the array is taken out of the field, each entry's wrapper is disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                RemoteStoreStats[] tmp_remoteStoreStats = Interlocked.Exchange<RemoteStoreStats[]>(ref this.remoteStoreStats, null);
                if (tmp_remoteStoreStats != null) {
                    Array.ForEach(tmp_remoteStoreStats, s => s.mgti_wrapper.Dispose());
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            // The client statistics object lives only inside this using block. Per-store data is
            // therefore wrapped in new MGTI_REM_STORE_STATS objects that outlive it and are
            // released in Dispose.
            using (MGTI_CLI_STATS clientStatistics = new MGTI_CLI_STATS()) {
                int ret = mgt_cli.Climgt_get_client_stats(clientStatistics);
                this.AsyncResult.Exception = this.TranslateStatus(ret);
                this.AsyncResult.Result = this;

                if (ret == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD) {
                    remoteStoreStats = new RemoteStoreStats[clientStatistics.num_rem_stores];
                    for (int i = 0; i < clientStatistics.num_rem_stores; i++) {
                        remoteStoreStats[i] = new RemoteStoreStats();
                        remoteStoreStats[i].name = clientStatistics.rem_stats[i].name;
                        remoteStoreStats[i].mgti_wrapper = new MGTI_REM_STORE_STATS(clientStatistics.rem_stats[i]);
                    }
                }
            }
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetClientStatsWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetClientStatsWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Reads the status array and wraps every slot; Result is set only when the native call reports
    /// success.
    /// </summary>
    class GetHeatMapWorkItem : WorkItem {
        public HeatMapDescription[] heatMapDescription;

        public GetHeatMapWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.heatMapDescription = null;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                HeatMapDescription[] tmp_heatMapDescription = Interlocked.Exchange<HeatMapDescription[]>(ref this.heatMapDescription, null);
                if (tmp_heatMapDescription != null) {
                    // The null-conditional call skips entries whose wrapper was never assigned.
                    Array.ForEach<HeatMapDescription>(tmp_heatMapDescription, hmd => hmd.mgti_wrapper?.Dispose());
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            // Allocates MGTI_DEF_MAX_HMPART status entries for the native call to fill.
            using (IArrayAccessor<MGTI_HMP_STATUS> statusArray = mgt_cli.Climgt_create_mgti_hmp_status_array(mgt_info_Literals.MGTI_DEF_MAX_HMPART)) {
                int ret = mgt_cli.Climgt_get_hmp_status(statusArray);

                // As with the other list calls in this file, TranslateStatus receives 0 as its
                // first argument. A positive ret marks success.
                this.AsyncResult.Exception = this.TranslateStatus(0, ret);

                // On success, all MGTI_DEF_MAX_HMPART slots are wrapped regardless of ret's value.
                // Result is assigned only here, so a failed call leaves it unset.
                if (ret > 0) {
                    heatMapDescription = new HeatMapDescription[mgt_info_Literals.MGTI_DEF_MAX_HMPART];
                    for (int i = 0; i < mgt_info_Literals.MGTI_DEF_MAX_HMPART; i++) {
                        heatMapDescription[i].mgti_wrapper = new MGTI_HMP_STATUS(statusArray[i]);
                    }

                    this.AsyncResult.Result = this;
                }
            }
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetHeatMapWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetHeatMapWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Fetches information for one host id into a new MGTI_HOST_INFO and releases it in Dispose.
    /// </summary>
    class GetHostInfoWorkItem : WorkItem {
        /// <summary>
        /// The host id to query; it is also the key that decides equivalence and feeds the request
        /// hash.
        /// </summary>
        private uint _host_id;
        public MGTI_HOST_INFO host_info;

        public GetHostInfoWorkItem(uint host_id, AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this._host_id = host_id;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                MGTI_HOST_INFO tmp_host_info = Interlocked.Exchange<MGTI_HOST_INFO>(ref this.host_info, null);
                if (tmp_host_info != null) {
                    tmp_host_info.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            host_info = new MGTI_HOST_INFO();
            int ret = mgt_cli.Climgt_get_hostinfo(this._host_id, host_info);
            // A nonexistent host is reported as MGTI_ERR_NORESP, so callers see the no-response
            // status instead of MGTI_ERR_NONEXIST.
            if (ret == (int)mgt_cli_StatusReturns.MGTI_ERR_NONEXIST) {
                ret = (int)mgt_cli_ExtendedStatusReturns.MGTI_ERR_NORESP;
            }
            this.AsyncResult.Exception = this.TranslateStatus(this._host_id, ret);
            this.AsyncResult.Result = this;
        }

        internal override bool IsEquivalentRequest(object workItem) {
            // Equivalent when the other item queries the same host id. The argument is cast
            // directly, so it must be a GetHostInfoWorkItem.
            return (((GetHostInfoWorkItem)workItem)._host_id == this._host_id);
        }

        internal override int GetRequestHashCode() {
            // The shift binds tighter than the OR, so this is host_id OR (type hash << 5). The
            // shifted hash has five zero low bits, so those bits come from host_id alone; host_id
            // 3 sets exactly bits 0 and 1 there.
            return (int)this._host_id | typeof(GetHostInfoWorkItem).GetHashCode() << 5;
        }
    }

    /// <summary>
    /// Lists known hosts, wrapping one MGTI_HOST_STAT per entry returned.
    /// </summary>
    class GetHostListWorkItem : WorkItem {
        public HostDescription[] hostDescription;

        public GetHostListWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.hostDescription = null;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                HostDescription[] tmp_hostDescription = Interlocked.Exchange<HostDescription[]>(ref this.hostDescription, null);
                if (tmp_hostDescription != null) {
                    Array.ForEach<HostDescription>(tmp_hostDescription, hd => hd.mgti_wrapper?.Dispose());
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            // The buffer is sized to MGTI_MAX_NHOSTS, which is also the capacity passed to the
            // native call.
            using (IArrayAccessor<MGTI_HOST_STAT> statusArray = mgt_cli.Climgt_create_mgti_host_stat_array(mgt_info_Literals.MGTI_MAX_NHOSTS)) {
                int ret = mgt_cli.Climgt_get_hostlist(statusArray, (uint)mgt_info_Literals.MGTI_MAX_NHOSTS);
                this.AsyncResult.Exception = this.TranslateStatus(0, ret);

                // A positive ret is used as the number of hosts written: a ret of 4 wraps
                // statusArray[0] through statusArray[3]. Result is set only in this case.
                if (ret > 0) {
                    hostDescription = new HostDescription[ret];
                    for (int i = 0; i < ret; i++) {
                        hostDescription[i] = new HostDescription {
                            mgti_wrapper = new MGTI_HOST_STAT(statusArray[i])
                        };
                    }

                    this.AsyncResult.Result = this;
                }
            }
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetHostListWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetHostListWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Reads extended application descriptors and turns each one with a user-range app_id into a
    /// NamespaceInfo.
    /// </summary>
    class GetNamespaceInfoWorkItem : WorkItem {

        public System.Collections.Generic.IList<NamespaceInfo> namespaces;

        public GetNamespaceInfoWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.namespaces = new System.Collections.Generic.List<NamespaceInfo>();
        }

        public override void DoWork() {
            uint size = 0;
            // Requests the extended descriptor count. Both MGTI_STAT_GOOD and MGTI_STAT_READDATA
            // are accepted; any other status is replaced by the last error value.
            int ret = mgt_cli.Climgt_read_appname_list_ext(ref size);
            // check to see if the appname list returns values as well as list return status, in cases > GA 1.3.10
            if (ret != (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD && ret != (int)mgt_cli_StatusReturns.MGTI_STAT_READDATA) {
                ret = mgt_cli.Climgt_get_last_errval();
            }
            this.AsyncResult.Exception = this.TranslateStatus(ret);
            // Statistics are flagged as present only for MGTI_STAT_GOOD, not for READDATA, and
            // each NamespaceInfo is built with that flag.
            bool hasStats = (ret == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD);
            // now proceed to process namespaces if the return status is ok
            if (ret == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD || ret == (int)mgt_cli_StatusReturns.MGTI_STAT_READDATA) {
                if (size > 0) {
                    using (IArrayAccessor<CLIMGT_APPNAME_DESCR_EXT> descriptors = mgt_cli.Climgt_create_climgt_appname_descr_ext_array((int)size)) {
                        // ret is reused for the data fetch. A failure here leaves namespaces empty
                        // while Exception still reflects the earlier status.
                        ret = mgt_cli.Climgt_get_appname_data_ext(descriptors, size);
                        if (ret == (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD) {
                            for (int i = 0; i < size; i++) {
                                if (descriptors[i].app_id <= mgt_info_Literals.MGTI_MAX_USER_APP_ID) {
                                    NamespaceInfo nsi = new NamespaceInfo(descriptors[i], hasStats);
                                    this.namespaces.Add(nsi);
                                }
                            }
                        }
                    }
                }
            }

            // Unlike the other items, Result is the namespace list itself rather than this item.
            // This class overrides neither equivalence method.
            this.AsyncResult.Result = namespaces;
        }
    }

    /// <summary>
    /// Lists remote client configurations through a two-step read: a length query, then a fetch of
    /// that many bytes of pending read data.
    /// </summary>
    internal class GetRemClientListWorkItem : WorkItem {
        internal RemoteClientDescription[] remoteClientDescription;

        internal GetRemClientListWorkItem(AsyncCallback callback, Object asyncState) : base(callback, asyncState) {
            remoteClientDescription = null;
        }

        public override void DoWork() {
            uint read_data_length = 0;
            int ret = 0;
            int ret_read = 0;
            try {
                // The call returns a status and passes the byte length of pending data back
                // through read_data_length.
                ret = mgt_cli.Climgt_get_remcli_list(ref read_data_length);
                this.AsyncResult.Exception = TranslateStatus(0, ret);
                if (ret > 0) {
                    // A positive status with zero length yields an empty array, not null.
                    if (read_data_length == 0) {
                        remoteClientDescription = new RemoteClientDescription[0];
                    } else {
                        // The length must be a whole multiple of MGTI_REMCLI_CONFIG.Size. For
                        // example, three times Size gives three clients, while any remainder
                        // throws.
                        if (read_data_length % MGTI_REMCLI_CONFIG.Size != 0) {
                            throw new ClientManagementException("Unexpected descriptor list length was returned from Climgt_get_remcli_list.");
                        }

                        int numRemClients = (int)read_data_length / MGTI_REMCLI_CONFIG.Size;

                        using (IArrayAccessor<MGTI_REMCLI_CONFIG> remCliConfigs = mgt_cli.Climgt_create_mgti_remcli_config_array(numRemClients)) {
                            ret_read = mgt_cli.Climgt_get_read_data(remCliConfigs, read_data_length);
                            // Exception is overwritten by the read's own translated status.
                            this.AsyncResult.Exception = TranslateStatus(0, ret_read);
                            if (ret_read > 0) {
                                remoteClientDescription = new RemoteClientDescription[numRemClients];
                                for (int i = 0; i < numRemClients; i++) {
                                    remoteClientDescription[i] = new RemoteClientDescription();
                                    remoteClientDescription[i].mgti_wrapper = new MGTI_REMCLI_CONFIG(remCliConfigs[i]);
                                }
                            }
                        }
                    }
                }

                this.AsyncResult.Result = this;
            } catch (Exception) {
                if (ret > 0 && ret_read == 0) {
                    mgt_cli.Climgt_flush_read_data();
                }
                throw;
            }
        }

        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetRemClientListWorkItem));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetRemClientListWorkItem).GetHashCode();
        }
    }

    /// <summary>
    /// Fetches info and access info for one named remote store into wrappers that exist from
    /// construction onward.
    /// </summary>
    class GetRemoteStoreInfoWorkItem : WorkItem {
        private string storeName;
        /// <summary>
        /// Both wrappers start empty; DoWork fills them in place and Dispose releases them.
        /// </summary>
        public RemoteStoreDescription remoteStoreDescription = new RemoteStoreDescription() {
            store_acc_desc = new StoreAccessDescription() {
                mgti_wrapper = new MGTI_STORE_ACC_INFO()
            },
            store_info = new MGTI_REM_STORE_INFO()
        };

        public GetRemoteStoreInfoWorkItem(string storeName, AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.storeName = storeName;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Each wrapper is swapped out with Interlocked.Exchange, so each is disposed at
                // most once even if Dispose runs again.
                MGTI_REM_STORE_INFO tmp_store_info = Interlocked.Exchange<MGTI_REM_STORE_INFO>(ref this.remoteStoreDescription.store_info, null);
                if (tmp_store_info != null) {
                    tmp_store_info.Dispose();
                }

                MGTI_STORE_ACC_INFO tmp_store_acc_info = Interlocked.Exchange<MGTI_STORE_ACC_INFO>(ref this.remoteStoreDescription.store_acc_desc.mgti_wrapper, null);
                if (tmp_store_acc_info != null) {
                    tmp_store_acc_info.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            // A single native call fills both the store info and the access info for the named
            // store.
            int ret = mgt_cli.Climgt_get_remstore_info_ex(this.storeName, this.remoteStoreDescription.store_info, this.remoteStoreDescription.store_acc_desc.mgti_wrapper);
            this.AsyncResult.Exception = this.TranslateStatus(ret);
            this.AsyncResult.Result = this;
        }

        /// <summary>
        /// Equivalent only for the same type and the same store name. String.Equals compares
        /// ordinally, so names differing only in case are distinct requests.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem) {
            return (workItem.GetType() == typeof(GetRemoteStoreInfoWorkItem) &&
               this.storeName.Equals(((GetRemoteStoreInfoWorkItem)workItem).storeName));
        }

        internal override int GetRequestHashCode() {
            // XOR of the type hash and the name hash; equal names always produce equal hashes,
            // consistent with the equivalence rule.
            return typeof(GetRemoteStoreInfoWorkItem).GetHashCode() ^ this.storeName.GetHashCode();
        }

    }

    /// <summary>
    /// Fetches statistics for one named remote store into a wrapper created in the constructor.
    /// </summary>
    class GetRemoteStoreStatsWorkItem : WorkItem {
        private string storeName;
        public MGTI_REM_STORE_STATS store_stats;

        public GetRemoteStoreStatsWorkItem(string storeName, AsyncCallback callback, object asyncState) : base(callback, asyncState) {
            this.storeName = storeName;
            this.store_stats = new MGTI_REM_STORE_STATS();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                MGTI_REM_STORE_STATS tmp_store_stats = Interlocked.Exchange<MGTI_REM_STORE_STATS>(ref this.store_stats, null);
                if (tmp_store_stats != null) {
                    tmp_store_stats.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        override public void DoWork() {
            // The statistics are written into the store_stats wrapper in place. Result points back
            // at this item whatever the status.
            int ret = mgt_cli.Climgt_get_remstore_stats(this.storeName, this.store_stats);
            this.AsyncResult.Exception = this.TranslateStatus(ret);
            this.AsyncResult.Result = this;
        }

        internal override bool IsEquivalentRequest(object workItem) {
            // Same rule as for store info: the same type and an ordinally equal store name.
            return (workItem.GetType() == typeof(GetRemoteStoreStatsWorkItem) &&
                this.storeName.Equals(((GetRemoteStoreStatsWorkItem)workItem).storeName));
        }

        internal override int GetRequestHashCode() {
            return typeof(GetRemoteStoreStatsWorkItem).GetHashCode() ^ this.storeName.GetHashCode();
        }
    }
    #endregion Work Items
}
#endregion
