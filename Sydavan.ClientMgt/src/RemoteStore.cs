using System;
using System.Collections;
using System.Threading;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
      /// <summary>
      /// Provides methods and properties that support the management of a remote store.
      /// </summary>  
      public class RemoteStore : IRemoteStore, IComparable
      {
			/// <summary>
			/// Occurs when the status of remote store has changed
			/// </summary>  
			public event RemoteStoreChangedEventHandler RemoteStoreStatusChanged
			{
				add
				{
					RemoteStoreChangedEventHandler  eventHandlerCopy,oldEventHandlerCopy;
					do
					{
						eventHandlerCopy = _remoteStoreStatusChanged;
						RemoteStoreChangedEventHandler  newEventHandlerCopy = 
							(RemoteStoreChangedEventHandler) Delegate.Combine(eventHandlerCopy, value);
						oldEventHandlerCopy = Interlocked.CompareExchange(ref _remoteStoreStatusChanged, newEventHandlerCopy, eventHandlerCopy);
					} while (oldEventHandlerCopy != eventHandlerCopy);
				}
				remove
				{
					RemoteStoreChangedEventHandler  eventHandlerCopy, oldEventHandlerCopy;
					do
					{
						eventHandlerCopy = _remoteStoreStatusChanged;
						RemoteStoreChangedEventHandler  newEventHandlerCopy = 
							(RemoteStoreChangedEventHandler) Delegate.Remove(eventHandlerCopy, value);
						oldEventHandlerCopy = Interlocked.CompareExchange(ref _remoteStoreStatusChanged, newEventHandlerCopy, eventHandlerCopy);
					} while (oldEventHandlerCopy != eventHandlerCopy);
				}
			}
			/// <summary>
			/// Occurs when the statistics of a remote store change
			/// </summary>  
			public event RemoteStoreChangedEventHandler RemoteStoreStatisticsChanged
			{
				add
				{
					RemoteStoreChangedEventHandler eventHandlerCopy,oldEventHandlerCopy;
					do
					{
						eventHandlerCopy = _remoteStoreStatisticsChanged;
						RemoteStoreChangedEventHandler  newEventHandlerCopy = 
							(RemoteStoreChangedEventHandler) Delegate.Combine(eventHandlerCopy, value);
						oldEventHandlerCopy = Interlocked.CompareExchange(ref _remoteStoreStatisticsChanged, newEventHandlerCopy, eventHandlerCopy);
					} while (oldEventHandlerCopy != eventHandlerCopy);
				}
				remove
				{
					RemoteStoreChangedEventHandler  eventHandlerCopy, oldEventHandlerCopy;
					do
					{
						eventHandlerCopy = _remoteStoreStatisticsChanged;
						RemoteStoreChangedEventHandler  newEventHandlerCopy = 
							(RemoteStoreChangedEventHandler) Delegate.Remove(eventHandlerCopy, value);
						oldEventHandlerCopy = Interlocked.CompareExchange(ref _remoteStoreStatisticsChanged, newEventHandlerCopy, eventHandlerCopy);
					} while (oldEventHandlerCopy != eventHandlerCopy);
				}
			}
			private void Init(string storeName, ref RemoteStoreDescription remStore)
			{
				_name = storeName;

				storeStats.status = remStore.store_info.status;
				storeStats.request_rate = remStore.store_info.request_rate;
				storeStats.num_active_gw = remStore.store_info.num_active_gw;
				storeStats.sync_all = remStore.store_info.sync_all;

				_managementPort = (int) remStore.store_info.mgt_port;
				_autoStart = remStore.store_info.auto_start;
				_useSSL = remStore.store_info.use_ssl;
				_accessMode = (RemoteStoreAccessMode) remStore.store_info.access_mode;
				_useStoreAccess = remStore.store_info.use_store_access;
				_gateways = new GatewayCollection(this, ref remStore);
				_storeAccess = new StoreAccess(storeName, remStore.store_acc_desc);
			}
			private void FinishUpdatingLocalStoreAvailability(IAsyncResult ar)
			{
				try
				{
					EndRefresh(ar);
				}
				catch(Exception)
				{
					//Not being able to refresh does not constitute a problem
					//because the stats will eventually be refreshed as soon as
					//they become available
				}
			}
			private void SetStatus(StoreStatus newStatus)
			{
				bool fireEvent = false;

				lock (this) 
				{
					fireEvent = (storeStats.status != (uint)newStatus);
					storeStats.status = (uint)newStatus;
				}

				if (fireEvent)
				{
					Utility.FireEvent(_remoteStoreStatusChanged, this);
				}
			}

			private MGTI_REM_STORE_STATS storeStats = new MGTI_REM_STORE_STATS();

			/// <summary>
			/// Initializes a new instance of the <see cref="RemoteStore"/> class.
			/// </summary>  
			/// <param name="storeName"></param>
			/// <remarks>
			/// This constructor is declared as protected internal so that an instance of
			/// this type can be constructed internally by this assembly or a descendant
			/// used by this assembly.
			/// </remarks>
			protected internal RemoteStore(string storeName)
			{
				if (storeName == null)
				{
					throw new ArgumentNullException("storeName");
				}
				if (storeName.Length > mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN)
				{
					throw new ArgumentException(string.Format("RemoteStore name must not be longer than {0} characters.", mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN));
				}

				RemoteStoreDescription rsd = ManagementServices.Instance.EndGetRemoteStoreInfo(ManagementServices.Instance.BeginGetRemoteStoreInfo(storeName, null, null));

				Init(storeName, ref rsd);
			}
			/// <summary>
			/// Use this method to refresh the remote store statistics
			/// </summary> 
			/// <param name="newStats">
			/// The new statistics that have been refreshed
			/// </param>
			/// <remarks>
			/// This method is declared as protected so that it can be called by derived
			/// types of this type.
			/// </remarks>
			protected internal void Refresh(MGTI_REM_STORE_STATS newStats)
			{
				MGTI_REM_STORE_STATS oldStats;
				lock (this)
				{
					oldStats = this.storeStats;
					this.storeStats = newStats;
				}
				if (oldStats.status != newStats.status)
				{
					Utility.FireEvent(_remoteStoreStatusChanged, this);
				}
				if (oldStats.request_rate != newStats.request_rate  ||
					 oldStats.num_active_gw != newStats.num_active_gw ||
					 oldStats.sync_all != newStats.sync_all)
				{
					Utility.FireEvent(_remoteStoreStatisticsChanged, this);
				}
			}
			/// <summary>
			/// Use this method to update the local store availability.
			/// </summary> 
			/// <remarks>
			/// This method is declared as protected so that it can be called by derived
			/// types of this type.
			/// </remarks>
			protected internal void UpdateLocalStoreAvailability(bool isUnavailable)
			{
				if (isUnavailable) 
				{
					SetStatus(StoreStatus.Unknown);
				} 
				else 
				{
					BeginRefresh(new AsyncCallback(FinishUpdatingLocalStoreAvailability), null);
				}
			}
			/// <summary>
			/// Initializes a new instance of the <see cref="RemoteStore"/> class.
			/// </summary>  
			/// <param name="storeName"></param>
			/// <param name="remStore"></param>
			/// <remarks>
			/// This constructor is declared as internal because it is called by 
			/// <see cref="RemoteStoreCollection"/> when a store description is
			/// already available.
			/// </remarks>
			internal RemoteStore(string storeName, ref RemoteStoreDescription remStore)
			{
				Init(storeName, ref remStore);
			}
			/// <summary>
			/// Refreshes the local copy of the remote store information.
			/// </summary>      
			public virtual void Refresh()
			{
				EndRefresh(BeginRefresh(null,null));
			}
		   /// <summary>
			/// Begins an asynchronous operation to refresh the statistics for the remote store. 
			/// </summary>
			/// <param name="callback">
			/// An <see cref="System.AsyncCallback"/> object.
			/// </param>
			/// <param name="asyncState">
			/// An object containing any data that is to be sent with the request.
			/// </param>
			public virtual IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
			{
				return ManagementServices.Instance.BeginGetRemoteStoreStats(this.Name, callback, asyncState);
			}
			/// <summary>
			/// Ends an asynchronous operation to refresh the statistics for the remote store.
			/// </summary> 
			/// <param name="asyncResult">
			/// A reference to the outstanding asynchronous operation.
			/// </param>
			public virtual void EndRefresh(IAsyncResult asyncResult)
			{
				Refresh(ManagementServices.Instance.EndGetRemoteStoreStats(asyncResult));
			}
			/// <summary>
			/// Gets the name of the store.
			/// </summary>      
			public virtual string Name
			{
				get
				{
					return this._name;
				}
			}
			/// <summary>
			/// If <see cref="StoreStatus.Active"/>, this value indicates that the remote store is
			/// connected to its data source. If <see cref="StoreStatus.Inactive"/>, 
			/// this value indicates that the remote store is not connected to its data source.
			/// </summary>  
			public virtual StoreStatus Status
			{
				get
				{
					return (StoreStatus) storeStats.status;
				}
			}
			/// <summary>
			/// If <see langword="true"/>, there is an update synchronization in progress among 
			/// the gateways of this remote store. If <see langword="false"/>, there is no update
			/// synchronization in progress among the gateways of this remote store.
			/// </summary>  
			public virtual bool Syncing
			{
				get
				{
					if (storeStats.sync_all)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			/// <summary>
			/// Indicates to the number of client requests on a minutely basis that the remote
			/// store is currently servicing.
			/// </summary>  
			public virtual int RequestRate
			{
				get
				{
					return (int)storeStats.request_rate;
				}
			}
			/// <summary>
			/// Indicates the number of gateways that are active with respect to this remote store.
			/// </summary>  
			public virtual int ActiveGateways
			{
				get
				{
					return (int)storeStats.num_active_gw;
				}
			}
			/// <summary>
			/// Gets the collection of gateways currently registered against this remote store.
			/// </summary>  
			public virtual IGatewayCollection Gateways
			{
				get
				{
					return _gateways; 
				}
			}
			/// <summary>
			/// Gets and sets the store access configuration of this remote store
			/// </summary>
			public StoreAccess StoreAccessConfig
			{
				get
				{
					return _storeAccess;
				}
				set
				{
					this._storeAccess = value;
				}
			}
			/// <summary>
			/// Gets or sets the management port number of this remote store. 
			/// </summary>  
			public virtual int ManagementPort
			{
				get
				{
					return _managementPort;
				}
				set
				{
					_managementPort = value;
				}
			}
			/// <summary>
			/// Gets and sets the value that indicates whether or not the remote 
			/// store will be automatically started by the SYDAVAN Management Service 
			/// when the service is started. If <see langword="true"/>, the remote 
			/// store will be automatically started. If <see langword="false"/>, it 
			/// will not be automatically started.
			/// </summary>  
			public virtual bool AutoStart
			{
				get
				{
					if (this._autoStart)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				set
				{
					this._autoStart = value;
				}
			}
			
			/// <summary>
			/// Gets or sets a value that specifies whether to use the SYDAVAN Gateway
			/// encryption protocol on communications with its gateways
			/// </summary>
			public virtual bool UseSSL
			{
				get
				{
					if(this._useSSL)
					{
						return true;
					}
					else
					{
						return false;
					}

				}
				set
				{
					this._useSSL = value;
				}
			}

			/// <summary>
			/// Gets the synchronization mode in which the SYDAVAN Client Management system
			/// synchronizes with the remote store.
			/// </summary>
			public virtual RemoteStoreAccessMode AccessMode
			{
				get
				{
					return _accessMode;
				}
			}
			/// <summary>
			/// Gets a value that indicates whether to the remote store uses a
			/// remote store access provider.
			/// </summary>
			public virtual bool UseStoreAccessProvider
			{
				get
				{
					return _useStoreAccess;
				}
			}
			/// <summary>
			/// Tests the remote store connection.
			/// </summary>  
			public virtual void Test()
			{
				ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(Name, (uint)MGTI_COMMANDS.REMSTORE_CHECK, null, null));
			}
			/// <summary>
			/// Starts connection sessions with the remote store.
			/// </summary>  
			public virtual void Start()
			{
				ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(Name, (uint)MGTI_COMMANDS.REMSTORE_START, null, null));
			}
			/// <summary>
			/// Syncs the gateways with the data source as specified by the
			/// <see cref="RemoteStoreAccessMode"/>
			/// </summary>  
			public virtual void Sync()
			{
				ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(Name, (uint)MGTI_COMMANDS.REMSTORE_SYNC, null, null));
			}
			/// <summary>
			/// Tears down connection sessions with the remote store.
			/// </summary>  
			public virtual void Stop()
			{
				ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(Name, (uint)MGTI_COMMANDS.REMSTORE_EXIT, null, null));
			}
			/// <summary>
			/// Updates the remote store information.
			/// </summary>      
			public virtual void Update()
			{
				RemoteStoreDescription rsd = ManagementServices.Instance.EndGetRemoteStoreInfo(ManagementServices.Instance.BeginGetRemoteStoreInfo(Name, null, null));
				rsd.store_info.use_ssl = this._useSSL;
				rsd.store_info.mgt_port = (uint)this._managementPort;
				rsd.store_info.auto_start = this._autoStart;

				ManagementServices.Instance.EndSetRemoteStoreInfo(ManagementServices.Instance.BeginSetRemoteStoreInfo(Name, rsd.store_info, rsd.store_acc_desc.mgti_wrapper, null, null));
			}
			/// <summary>
			/// Compares the current remote store against another remote store.
			/// </summary>  
			/// <param name="obj">
			/// The object to compare the current remote store object to.
			/// Can reference an object of type <see cref="RemoteStore"/> or
			/// <see langword="null"/>.
			/// </param>
			/// <returns>
			/// <list>
			///	   <item>Less than zero if the current remote store is less than the
			///	   <paramref name="obj"/> value or if the <paramref name="obj"/>
			///	   value is <see langword="null"/>.</item> 
			///      <item>Zero if the current remote store is equal to the <paramref name="obj"/>
			///	   value.</item>
			///      <item>Greater than zero if the current remote store is greater than the 
			///	   <paramref name="obj"/> value.</item>
			///	</list>
			/// </returns>
			public virtual int CompareTo(object obj)
			{
				if (obj == this) 
				{
					return 0;
				}
				else if (obj == null) 
				{
					return -1;
				}
				else 
				{
					return Comparer.DefaultInvariant.Compare(this.Name,((RemoteStore)obj).Name);
				}
			}
			private RemoteStoreChangedEventHandler  _remoteStoreStatusChanged;
			private RemoteStoreChangedEventHandler  _remoteStoreStatisticsChanged;

			private string _name;
			private RemoteStoreAccessMode  _accessMode;
			private bool _useStoreAccess;
			private int _managementPort;
			private bool _useSSL;
			private bool _autoStart;
			private GatewayCollection _gateways;
			private StoreAccess _storeAccess;
      }
}
