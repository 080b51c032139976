using System;
using System.Collections.Specialized;
using System.Net;
using System.Collections.Generic;

using Sydavan.ClientMgt.PInvoke;
using CLIMGT_BR_ARGS = Sydavan.ClientMgt.PInvoke.CLIMGT_BR_ARGS;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Conduit between client and native management layers
	/// </summary>
    internal class ManagementServices : AsyncServices, IDisposable
    {
        /// <summary>Has Dispose been called on the object?</summary>
        private bool _isDisposed;

        /// <summary>Singleton instance of management services</summary>
        private static ManagementServices _instance;

        /// <summary>
        /// Default constructor for ManagementServices
        /// </summary>
        protected ManagementServices() { _isDisposed = false; }

        /// <summary>
        /// Disposes of the ManagementServices object
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed) return;
            _isDisposed = true;

            mgt_cli.Climgt_request_close(1);
        }

        /// <summary>
        /// Disposes of the ManagementServices object
        /// </summary>
        public void Dispose() { Dispose(true); }

        /// <summary>
        /// Property providing access to the singleton
        /// </summary>
        public static ManagementServices Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (typeof(ManagementServices))
                    {
                        if (_instance == null)
                            _instance = new ManagementServices();
                    }
                }
                return _instance;
            }
        }

        #region Command APIs

        /// <summary>
        /// Executes the specified management command.
        /// </summary>
        /// <param name="host_id">
        /// Host ID.
        /// </param>
        /// <param name="command">
        /// Command.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginDoCommand(uint host_id, uint command,
                                                AsyncCallback callback, object asyncState)
        {
            DoCommandWorkItem workItem = new DoCommandWorkItem(host_id, command, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous DoCommand operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginDoCommand)
        /// </param>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public void EndDoCommand(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously clears the store.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginClearStore(AsyncCallback callback, object asyncState)
        {
            ClearStoreWorkItem workItem = new ClearStoreWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous ClearStore operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginClearStore)
        /// </param>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public void EndClearStore(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Test the store(s) for corruption
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginTestStore(AsyncCallback callback, object asyncState)
        {
            TestStoreWorkItem workItem = new TestStoreWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous TestStore operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginTestStore)
        /// </param>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public void EndTestStore(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        #endregion Command APIs

        #region Host APIs

        /// <summary>
        /// Asynchronously obtains information about a host.
        /// </summary>
        /// <param name="host_id">
        /// An ID associated with the host.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetHostInfo(uint host_id, AsyncCallback callback, object asyncState)
        {
            GetHostInfoWorkItem workItem = new GetHostInfoWorkItem(host_id, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetHostInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetHostInfo)
        /// </param>
        /// <returns>
        /// Information about the host
        /// </returns>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public MGTI_HOST_INFO EndGetHostInfo(IAsyncResult asyncResult)
        {
            return ((GetHostInfoWorkItem)(WaitToComplete(asyncResult).Result)).host_info;
        }

        /// <summary>
        /// Asynchronously sets attributes for this host.
        /// </summary>
        /// <param name="host_info">
        /// An MGTI_HOST_INFO structure. Only the maximum number of peers, the peer IP addresses,
        /// and other relevant data is examined.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginSetHostInfo(MGTI_HOST_INFO host_info,
                                                 AsyncCallback callback, object asyncState)
        {
            SetHostInfoWorkItem workItem = new SetHostInfoWorkItem(host_info, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous SetHostInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginSetHostInfo)
        /// </param>
        public void EndSetHostInfo(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        #endregion Host APIs

        #region Store APIs

        /// <summary>
        /// Asynchronously obtains information about a store from the management interface.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetStoreInfo(AsyncCallback callback, object asyncState)
        {
            GetStoreInfoWorkItem workItem = new GetStoreInfoWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetStoreInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetStoreInfo)
        /// </param>
        /// <returns>
        /// Information about the store
        /// </returns>
        public MGTI_STOR_INFO EndGetStoreInfo(IAsyncResult asyncResult)
        {
            return ((GetStoreInfoWorkItem)(WaitToComplete(asyncResult).Result)).store_info;
        }

        /// <summary>
        /// Asynchronously obtains status and statistical information about a remote store.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetRemoteStoreInfo(string storeName, AsyncCallback callback, object asyncState)
        {
            GetRemoteStoreInfoWorkItem workItem = new GetRemoteStoreInfoWorkItem(storeName, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetRemoteStoreInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetRemoteStoreInfo)
        /// </param>
        /// <returns>
        /// Status and statistical information about the requested remote store.
        /// </returns>
        public RemoteStoreDescription EndGetRemoteStoreInfo(IAsyncResult asyncResult)
        {
            return ((GetRemoteStoreInfoWorkItem)(WaitToComplete(asyncResult).Result)).remoteStoreDescription;
        }

        /// <summary>
        /// Asynchronously obtains statistical information about a remote store.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetRemoteStoreStats(string storeName, AsyncCallback callback, object asyncState)
        {
            GetRemoteStoreStatsWorkItem workItem = new GetRemoteStoreStatsWorkItem(storeName, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetRemoteStoreStats operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetRemoteStoreStats)
        /// </param>
        /// <returns>
        /// Statistical information about a remote store.
        /// </returns>
        public MGTI_REM_STORE_STATS EndGetRemoteStoreStats(IAsyncResult asyncResult)
        {
            return ((GetRemoteStoreStatsWorkItem)(WaitToComplete(asyncResult).Result)).store_stats;
        }

        #endregion Store APIs

        #region Client APIs

        /// <summary>
        /// Asynchronously obtains the list of hosts.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetHostList(AsyncCallback callback, object asyncState)
        {
            GetHostListWorkItem workItem = new GetHostListWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetHostList operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetHostList)
        /// </param>
        /// <returns>
        /// Array of host descriptions.
        /// </returns>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public HostDescription[] EndGetHostList(IAsyncResult asyncResult)
        {
            return ((GetHostListWorkItem)(WaitToComplete(asyncResult).Result)).hostDescription;
        }

        /// <summary>
        /// Asynchronously obtains statistical information about stores
        /// connected to this host.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetClientStats(AsyncCallback callback, object asyncState)
        {
            GetClientStatsWorkItem workItem = new GetClientStatsWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetClientStats operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetClientStats)
        /// </param>
        /// <returns>
        /// Statistical information about stores connected to this host.
        /// </returns>
        public RemoteStoreStats[] EndGetClientStats(IAsyncResult asyncResult)
        {
            return ((GetClientStatsWorkItem)(WaitToComplete(asyncResult).Result)).remoteStoreStats;
        }

        /// <summary>
        /// Asynchronously obtains this host's store information.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetClientInfo(AsyncCallback callback, object asyncState)
        {
            GetClientInfoWorkItem workItem = new GetClientInfoWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetClientInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetClientInfo)
        /// </param>
        /// <returns>
        /// Client information for this host
        /// </returns>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public ClientAndStoreInfo EndGetClientInfo(IAsyncResult asyncResult)
        {
            return ((GetClientInfoWorkItem)(WaitToComplete(asyncResult).Result)).clientAndStoreInfo;
        }

        #endregion Client APIs

        #region ConnectionManagement APIs

        /// <summary>
        /// Asynchronously adds a remote store.
        /// </summary>
        /// <param name="storeName">
        /// The name of the store to add.
        /// </param>
        /// <param name="managementPort">
        /// The management port of the store to add.
        /// </param>
        /// <param name="gatewayIp">
        /// The gateway IP address of the store to add.
        /// </param>
        /// <param name="gatewayPort">
        /// The gateway port of the store to add.
        /// </param>
        /// <param name="accessMode">
        /// The access mode of the store to add.
        /// </param>
        /// <param name="connectionType">
        /// The connection type of the store to add.
        /// </param>
        /// <param name="store_acc_info">
        /// The network information about the store to add.
        /// </param>
        /// <param name="useEncryption">
        /// Specifies whether to use encrypted connections for the connection being added.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginAddRemoteStore(string storeName,
                                    int managementPort,
                                    IPAddress gatewayIp,
                                    int gatewayPort,
                                    RemoteStoreAccessMode accessMode,
                                    RemoteStoreConnectionType connectionType,
                                    MGTI_STORE_ACC_INFO store_acc_info,
                                    bool useEncryption,
                                    AsyncCallback callback, object asyncState)
        {
            AddRemoteStoreWorkItem workItem = new AddRemoteStoreWorkItem(storeName,
                managementPort, gatewayIp, gatewayPort, accessMode, connectionType,
                store_acc_info, useEncryption, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous AddRemoteStore operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginAddRemoteStore)
        /// </param>
        /// <returns>
        /// Network information about the added store.
        /// </returns>
        public MGTI_REM_STORE_INFO EndAddRemoteStore(IAsyncResult asyncResult)
        {
            return ((AddRemoteStoreWorkItem)(WaitToComplete(asyncResult).Result)).remstore_info;
        }

        /// <summary>
        /// Asynchronously removes a remote store.
        /// </summary>
        /// <param name="storeName">
        /// The name of the store to remove.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginRemoveRemoteStore(string storeName, AsyncCallback callback, object asyncState)
        {
            RemoveRemoteStoreWorkItem workItem = new RemoveRemoteStoreWorkItem(storeName, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous RemoveRemoteStore operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginRemoveRemoteStore)
        /// </param>
        public void EndRemoveRemoteStore(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously adds a gateway to an existing remote store.
        /// </summary>
        /// <param name="storeName">
        /// The name of the store to modify.
        /// </param>
        /// <param name="ipAddress">
        /// The IP address of the gateway to add.
        /// </param>
        /// <param name="port">
        /// The port of the gateway to add.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginAddRemoteGateway(string storeName, IPAddress ipAddress, int port, AsyncCallback callback, object asyncState)
        {
            AddRemoteGatewayWorkItem workItem = new AddRemoteGatewayWorkItem(storeName, ipAddress, port, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous AddRemoteGateway operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginAddRemoteGateway)
        /// </param>
        public void EndAddRemoteGateway(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously removes a gateway from an existing remote store.
        /// </summary>
        /// <param name="storeName">
        /// The name of the store to modify.
        /// </param>
        /// <param name="ipAddress">
        /// The IP address of the gateway to remove.
        /// </param>
        /// <param name="port">
        /// The port of the gateway to remove.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginRemoveRemoteGateway(string storeName, IPAddress ipAddress, int port, AsyncCallback callback, object asyncState)
        {
            RemoveRemoteGatewayWorkItem workItem = new RemoveRemoteGatewayWorkItem(storeName, ipAddress, port, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous RemoveRemoteGateway operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginRemoveRemoteGateway)
        /// </param>
        public void EndRemoveRemoteGateway(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously invokes a command on the items in a store.
        /// </summary>
        /// <param name="storeName">
        /// A string specifying the name of the store on which the command should be invoked.  If the string is 
        /// empty then it specifies the local store.  If not empty then the string specifies a remote store 
        /// that has already been added.
        /// </param>
        /// <param name="command">
        /// Specific device control command to execute.  The command is a 32bit integer device-specific to
        /// the client application.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvokeClientCommand method is used in the callback to complete this method call.
        /// </remarks>
        /// <exception cref="MarshalException">Marshal error</exception>
        public IAsyncResult BeginInvokeClientCommand(string storeName, uint command,
            AsyncCallback callback, object asyncState)
        {
            InvokeClientCommandWorkItem workItem =
                new InvokeClientCommandWorkItem(storeName, command, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous InvokeClientCommand operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginInvokeClientCommand)
        /// </param>
        /// <exception cref="MarshalException">Marshal error</exception>
        public void EndInvokeClientCommand(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously sets the network information for a remote store.
        /// </summary>
        /// <param name="storeName">
        /// The name of the store to modify.
        /// </param>
        /// <param name="store_info">
        /// Which fields to set/change.  The access mode specifies which fields in the MGTI_STORE_ACC_INFO
        /// structure to use.  For a non-gateway store only the management port is used, all other 
        /// values are ignored.
        /// </param>
        /// <param name="store_acc_info">
        /// Network settings to change.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginSetRemoteStoreInfo(string storeName,
                                MGTI_REM_STORE_INFO store_info,
                                MGTI_STORE_ACC_INFO store_acc_info,
                                AsyncCallback callback, object asyncState)
        {
            SetRemoteStoreInfoWorkItem workItem = new SetRemoteStoreInfoWorkItem(storeName,
                store_info, store_acc_info, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous SetRemoteStoreInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginSetRemoteStoreInfo)
        /// </param>
        public void EndSetRemoteStoreInfo(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        #endregion ConnectionManagement APIs

        #region Backup & Restore APIs

        /// <summary>
        /// Asynchronously backs up the store.
        /// </summary>
        /// <param name="br_args">
        /// Information about the backup.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginStartBackup(CLIMGT_BR_ARGS br_args, AsyncCallback callback, object asyncState)
        {
            StartBackupWorkItem workItem = new StartBackupWorkItem(br_args, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous StartBackup operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginStartBackup)
        /// </param>
        /// <exception cref="MarshalException">Marshal error</exception>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public void EndStartBackup(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously replaces the store with an existing archive.
        /// </summary>
        /// <param name="br_args">
        /// Information about the archive and its contents.
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginStartRestore(CLIMGT_BR_ARGS br_args, AsyncCallback callback, object asyncState)
        {
            StartRestoreWorkItem workItem = new StartRestoreWorkItem(br_args, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous StartRestore operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginStartRestore)
        /// </param>
        /// <exception cref="MarshalException">Marshal error</exception>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public void EndStartRestore(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        /// <summary>
        /// Asynchronously cancels the store's current backup or restore operation.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginBackRestCancel(AsyncCallback callback, object asyncState)
        {
            CancelBackRestWorkItem workItem = new CancelBackRestWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous BackRestCancel operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginBackRestCancel)
        /// </param>
        /// <exception cref="MarshalException">Marshal error</exception>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public BackRestResult EndBackRestCancel(IAsyncResult asyncResult)
        {
            return ((CancelBackRestWorkItem)(WaitToComplete(asyncResult).Result)).result;
        }


        /// <summary>
        /// Asynchronously obtains the backup or restore status.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetBackRestStatus(AsyncCallback callback, object asyncState)
        {
            GetBackRestStatusWorkItem workItem = new GetBackRestStatusWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetBackRestStatus operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetBackRestStatus)
        /// </param>
        /// <returns>
        /// Backup or restore status.
        /// </returns>
        /// <exception cref="MarshalException">Marshal error</exception>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public CLIMGT_BR_POLL_RESULTS EndGetBackRestStatus(IAsyncResult asyncResult)
        {
            return ((GetBackRestStatusWorkItem)(WaitToComplete(asyncResult).Result)).poll_results;
        }

        #endregion Backup & Restore APIs

        #region Namespace APIs

        /// <summary>
        /// Asynchronously obtains the names assigned to all the application object classes
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetAppNames(AsyncCallback callback, object asyncState)
        {
            GetAppNamesWorkItem workItem = new GetAppNamesWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetAppNames operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetAppNames)
        /// </param>
        /// <returns>
        /// The application names in StringCollection
        /// </returns>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public StringCollection EndGetAppNames(IAsyncResult asyncResult)
        {
            return ((GetAppNamesWorkItem)(WaitToComplete(asyncResult).Result)).appNames;
        }

        /// <summary>
        /// Asynchronously obtains information about application namespaces.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetNamespaceInfo(AsyncCallback callback, object asyncState)
        {
            GetNamespaceInfoWorkItem workItem = new GetNamespaceInfoWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetNamespaceInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetNamespaceInfo)
        /// </param>
        /// <returns>
        /// An IList of NamespaceInfo.
        /// </returns>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public IList<NamespaceInfo> EndGetNamespaceInfo(IAsyncResult asyncResult)
        {
            return ((IList<NamespaceInfo>)(WaitToComplete(asyncResult).Result));
        }

        #endregion Namespace APIs

        #region Heat Map APIs

        /// <summary>
        /// Asynchronously obtains heat map information about a store.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetHeatMap(AsyncCallback callback,
                                                    object asyncState)
        {
            GetHeatMapWorkItem workItem = new GetHeatMapWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetHeatMap operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetHeatMap)
        /// </param>
        /// <returns>
        /// Heat map information
        /// </returns>
        /// <exception cref="SydavanException">Sydavan exception</exception>
        public HeatMapDescription[] EndGetHeatMap(IAsyncResult asyncResult)
        {
            return ((GetHeatMapWorkItem)(WaitToComplete(asyncResult).Result)).heatMapDescription;
        }

        #endregion Heat Map APIs

        #region Access Control APIs

        /// <summary>
        /// Asynchronously obtains the current store access information.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetStoreAccessInfo(AsyncCallback callback, object asyncState)
        {
            GetStoreAccessInfoWorkItem workItem = new GetStoreAccessInfoWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetStoreAccessInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetStoreAccessInfo)
        /// </param>
        /// <returns>
        /// Access information
        /// </returns>
        public StoreAccessDescription[] EndGetStoreAccessInfo(IAsyncResult asyncResult)
        {
            return ((GetStoreAccessInfoWorkItem)(WaitToComplete(asyncResult).Result)).storeAccessDescription;
        }

        /// <summary>
        /// Asynchronously sets the access information about the store.
        /// </summary>
        /// <param name="storeName">
        /// Name of the store to update.
        /// </param>
        /// <param name="store_acc_info">
        /// Structure containing the access information about the store.
        /// </param>
        /// <param name="operation">
        /// Add, Remove or Clear
        /// </param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginSetStoreAccessInfo(string storeName,
            MGTI_STORE_ACC_INFO store_acc_info, StoreAccessOperations operation,
            AsyncCallback callback, object asyncState)
        {
            SetStoreAccessInfoWorkItem workItem = new SetStoreAccessInfoWorkItem(
                storeName, store_acc_info, operation, callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous SetStoreAccessInfo operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginSetStoreAccessInfo)
        /// </param>
        public void EndSetStoreAccessInfo(IAsyncResult asyncResult)
        {
            WaitToComplete(asyncResult);
        }

        #endregion Access Control APIs


        #region Remote Client APIs

        /// <summary>
        /// Asynchronously obtains the list of remote clients connected to this host.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation.
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        public IAsyncResult BeginGetRemoteClientList(AsyncCallback callback, object asyncState)
        {
            GetRemClientListWorkItem workItem = new GetRemClientListWorkItem(callback, asyncState);
            QueueWorkItem(workItem);
            return workItem.AsyncResult;
        }

        /// <summary>
        /// Wait for completion of an asynchronous GetRemoteClientList operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginGetRemoteClientList)
        /// </param>
        /// <returns>
        /// RemoteClientDescription[]
        /// </returns>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public RemoteClientDescription[] EndGetRemoteClientList(IAsyncResult asyncResult)
        {
            return ((GetRemClientListWorkItem)(WaitToComplete(asyncResult).Result)).remoteClientDescription;
        }

        #endregion
    }
}
