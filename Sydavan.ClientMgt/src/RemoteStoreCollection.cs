using System;
using System.Diagnostics;
using System.Collections;
using System.Net;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Provides methods and properties that support the management of remote stores
	/// available to the client.
	/// </summary>  
	public class RemoteStoreCollection : IRemoteStoreCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Occurs when a <see cref="RemoteStore"/> object has been added.
		/// </summary> 
		/// <remarks>
		/// The implementation of this event is intentionally stand alone and does not 
		/// leverage any other event from the .NET framework because the underlying 
		/// SYDAVAN client management API does not offer an OS like event that can be 
		/// wired to when a remote store has been added.  Since timing is an issue that 
		/// needs to be controlled from outside this managed code we need this durable 
		/// method for firing the event.  
		/// </remarks>
		public event RemoteStoreChangedEventHandler RemoteStoreAdded;
		/// <summary>
		/// Occurs when a <see cref="RemoteStore"/> object has been removed. 
		/// </summary>
		/// <remarks>
		/// The implementation of this event is intentionally stand alone and does not 
		/// leverage any other event from the .NET framework because the underlying 
		/// SYDAVAN client management API does not offer an OS like event that can be 
		/// wired to when a remote store has been removed.  Since timing is an issue that 
		/// needs to be controlled from outside this managed code we need this durable 
		/// method for firing the event.  
		/// </remarks>
		public event RemoteStoreChangedEventHandler RemoteStoreRemoved;
		private void AddNewStore(string storeName, ref RemoteStoreDescription remStore) 
		{
			RemoteStore store = new RemoteStore(storeName, ref remStore);

			lock (_remoteStores) 
			{
				_remoteStores.Add(storeName, store);
			}
			
			Utility.FireEvent(RemoteStoreAdded, store);
		}
		private void AddNewStore(string storeName) 
		{
			RemoteStore store = new RemoteStore(storeName);
			
			lock (_remoteStores) 
			{
				_remoteStores.Add(storeName, store);
			}
			
			Utility.FireEvent(RemoteStoreAdded, store);
		}
		private void UpdateLocalStoreAvailability(bool isUnavailable)
		{
			lock (_remoteStores) 
			{
				for (int x = 0; x < _remoteStores.Count; x++) 
				{
					((RemoteStore)_remoteStores.GetByIndex(x)).UpdateLocalStoreAvailability(isUnavailable);
				}
			}
		}
		internal void Refresh(RemoteStoreStats [] newStats)
		{
			Array.Sort(newStats, _remoteStoreStatsComparer);
			lock (_remoteStores) 
			{
				for (int x = 0; x < newStats.Length;) 
				{
					if (x >= _remoteStores.Count)
					{
						AddNewStore(newStats[x].name);
					}
					else 
					{
						int compareResult = Comparer.DefaultInvariant.Compare(newStats[x].name, ((RemoteStore)(_remoteStores.GetByIndex(x))).Name);
						if (compareResult > 0 && x < _remoteStores.Count)
						{
							Remove(((RemoteStore)(_remoteStores.GetByIndex(x))).Name);
							continue;
						}
						else if (compareResult < 0) 
						{
							AddNewStore(newStats[x].name);
						}
						else if (compareResult == 0) 
						{
							((RemoteStore)(_remoteStores.GetByIndex(x))).Refresh(new MGTI_REM_STORE_STATS(newStats[x].mgti_wrapper));
						}
					}
					x++;
				}
				if (_remoteStores.Count > newStats.Length) 
				{
					ArrayList removedStores = new ArrayList(_remoteStores.Values);
					for (int x = newStats.Length; x < removedStores.Count;x++) 
					{
						Remove(((IRemoteStore)(removedStores[x])).Name);
					}
				}
			}
		}
		private static IComparer _remoteStoreStatsComparer = new RemoteStoreStatsComparer();

		private SortedList _remoteStores;

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteStoreCollection"/> class.
		/// </summary>
		/// <remarks>
		/// This constructor is declared as protected internal so that an instance of
		/// this type can be constructed internally by this assembly or a descendant
		/// used by this assembly.
		/// </remarks>
		protected internal RemoteStoreCollection()
		{
			_remoteStores = new SortedList(Comparer.DefaultInvariant);

			StateChangeServices.Instance.LocalHostAvailabilityChanged +=
				new LocalHostAvailabilityChangedHandler(UpdateLocalStoreAvailability);
			Refresh();
		}
		/// <summary>
		/// Returns an enumerator that can iterate through a collection. 
		/// </summary>  
		public virtual IEnumerator GetEnumerator()
		{
			lock (_remoteStores) 
			{
				return _remoteStores.Values.GetEnumerator();
			}

		}
		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional <see cref="Array"/>, 
		/// starting at the specified index of the target array.
		/// </summary>  
		public virtual void CopyTo(Array array, int index)
		{
			lock (_remoteStores) 
			{
				_remoteStores.Values.CopyTo(array,index);
			}

		}
		/// <summary>
		/// Gets the number of Stores that are being managed on this machine.
		/// </summary>  
		public virtual int Count
		{
			get
			{
				return _remoteStores.Count;
			}
		}
		/// <summary>
		/// Gets an object that can be used to synchronize access to this collection.
		/// </summary>  
		public virtual object SyncRoot
		{
			get
			{
				return _remoteStores;
			}
		}
		/// <summary>
		/// Gets a value indicating whether access to this collection is synchronized (thread-safe).
		/// </summary>  
		public virtual bool IsSynchronized
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Gets specific <see cref="IRemoteStore"/> object in this collection that is
		/// specified by its 0-based index position.
		/// </summary> 
		public virtual IRemoteStore this[int index]
		{
			get
			{
				lock (_remoteStores) 
				{
					return (IRemoteStore)(_remoteStores.GetByIndex(index));
				}
			}
		}
		/// <summary>
		/// Gets specific <see cref="IRemoteStore"/> object in this collection that is 
		/// specified by its name.
		/// </summary> 
		public virtual IRemoteStore this[string name]
		{
			get
			{
				lock (_remoteStores) 
				{
					return (IRemoteStore)(_remoteStores[name]);
				}
			}
		}
		/// <summary>
		/// Refreshes all of the stores managed by SYDAVAN Client on this machine.
		/// </summary>      
		public virtual void Refresh()
		{
			EndRefresh(BeginRefresh(null,null));
		}
		/// <summary>
		/// Begins an asynchronous operation to refresh the remote stores.
		/// </summary>
		/// <param name="callback">
		/// An <see cref="AsyncCallback"/> object.
		/// </param>
		/// <param name="asyncState">
		/// An object containing any data that is to be sent with the request.
		/// </param>
		public virtual IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginGetClientStats(callback, asyncState);
		}
		/// <summary>
		/// Ends an asynchronous operation to refresh the remote stores.
		/// </summary> 
		/// <param name="asyncResult">
		/// A reference to the outstanding asynchronous operation.
		/// </param>
		public virtual void EndRefresh(IAsyncResult asyncResult)
		{
			RemoteStoreStats[] newStats = ManagementServices.Instance.EndGetClientStats(asyncResult);
			Refresh(newStats);
		}
		/// <summary>
		/// Adds a store to this collection.
		/// </summary>  
		/// <param name="storeName">
		/// The name of the store to be added.
		/// </param>
		/// <param name="managementPort">
		/// Port number of the remote store's SYDAVAN management requests.
		/// </param>
		/// <param name="bootstrapGateway">
		/// A <see cref="IGateway"/> object identifying the single gateway to 
		/// which the client management system should registers itself.
		/// </param>
		public virtual void Add(string storeName, int managementPort, IGateway bootstrapGateway)
		{
			Add(storeName, managementPort, bootstrapGateway, RemoteStoreAccessMode.Push, false);
		}

		/// <summary>
		/// Adds a remote store to this collection.
		/// </summary>  
		/// <param name="storeName">
		/// The name of the remote store to be added.
		/// </param>
		/// <param name="managementPort">
		/// Port number of the remote store's SYDAVAN management requests.
		/// </param>
		/// <param name="bootstrapGateway">
		/// A <see cref="IGateway"/> object identifying the single gateway to 
		/// which the client management system should registers itself.
		/// </param>
		/// <param name="accessMode">
		/// The synchronization mode in which the SYDAVAN Client Management
		/// system will synchronize with the remote store.
		/// </param>
		public virtual void Add(string storeName, int managementPort, IGateway bootstrapGateway, RemoteStoreAccessMode accessMode, bool encrypt)
		{
			MGTI_STORE_ACC_INFO acc_info = new MGTI_STORE_ACC_INFO();

			MGTI_REM_STORE_INFO remote_info = ManagementServices.Instance.EndAddRemoteStore(ManagementServices.Instance.BeginAddRemoteStore(storeName, managementPort,bootstrapGateway.IPAddress, bootstrapGateway.Port, accessMode, RemoteStoreConnectionType.ManualGateways, acc_info, encrypt, null, null));
			RemoteStoreDescription rsd = new RemoteStoreDescription();
			rsd.store_info = remote_info;
			Refresh();
		}

		/// <summary>
		/// Adds a remote store to this collection configured to connect to a remote store through the
		/// SYDAVAN Store Access Provider system.
		/// </summary>  
		/// <param name="storeName">
		/// The name of the remote store to be added.
		/// </param>
		/// <param name="storeAccess">
		/// A <see cref="StoreAccess"/> object identifying the gateway to
		/// which the client management system should registers itself.
		/// </param>
		/// <param name="accessMode">
		/// The synchronization mode in which the SYDAVAN Client Management
		/// system will synchronize with the remote store.
		/// </param>
		/// <param name="encrypt">
		/// Specifies whether to use the SYDAVAN Store Access Provider encryption protocol while
		/// connecting to the remote store.
		/// </param>
		public virtual void Add(string storeName, StoreAccess storeAccess, RemoteStoreAccessMode accessMode, bool encrypt)
		{
			if (encrypt)
			{
				//This is set to public connection because the remote client will find
				//the appropriate encrypted gateway depending on the calling protocol
				//from the list of gateways that the store access provider has told it about.
				storeAccess.GatewayType = StoreAccessGatewayType.PublicSSL;
			}

			MGTI_STORE_ACC_INFO acc_info = new MGTI_STORE_ACC_INFO();
			storeAccess.SetParams(acc_info);
			MGTI_REM_STORE_INFO remote_info = 
				ManagementServices.Instance.EndAddRemoteStore(
					ManagementServices.Instance.BeginAddRemoteStore(
							storeName, 
							(int)mgt_info_Literals.MGTI_DEF_STORE_ACC_PORT,
							Utility.IPAddressFromUInt(mgt_info_Literals.MGTI_DEF_STORE_ACC_IP), 
							(int) mgt_info_Literals.MGTI_DEF_STORE_ACC_PORT, 
							accessMode, 
							RemoteStoreConnectionType.StoreAccessProvider
							,acc_info
							,encrypt
							,null,
							null
						)
					);
			RemoteStoreDescription rsd = new RemoteStoreDescription();
			rsd.store_info = remote_info;
			Refresh();
		}

		/// <summary>
		/// Removes a store from this collection.
		/// </summary>  
		/// <param name="storeName">
		/// The name of the store to be removed.
		/// </param>
		public virtual void Remove(string storeName)
		{
			Debug.WriteLine("Enter CliMgt.RemoteStoreCollection.Remove");
			if (storeName == null)
			{
				throw new ArgumentNullException("storeName");
			}
			if (storeName.Length > mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN)
			{
				throw new ArgumentException(string.Format("RemoteStore name must not be longer than {0} characters.", mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN));
			}

			try 
			{
				ManagementServices.Instance.EndRemoveRemoteStore(ManagementServices.Instance.BeginRemoveRemoteStore(storeName, null, null));
			}
			catch(RemoteStoreNotFoundException) 
			{
			}
			RemoteStore removedStore;
			lock (_remoteStores) 
			{
				removedStore = (RemoteStore)_remoteStores[storeName];
				_remoteStores.Remove(storeName);
			}
			Debug.WriteLine("CliMgt.RemoteStoreCollection.Remove sending Removed Event");
			if (removedStore != null)
			{
				Utility.FireEvent(RemoteStoreRemoved, removedStore);
			}
			Debug.WriteLine("Exit CliMgt.RemoteStoreCollection.Remove");
		}
		/// <summary>
		/// Starts connection sessions with all remote stores in this collection.
		/// </summary>  
		public virtual void StartAll()
		{
			ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(null, (uint)MGTI_COMMANDS.REMSTORE_START, null,null));
		}
		/// <summary>
		/// Syncs the gateways with the data source as specified by the
		/// <see cref="RemoteStoreAccessMode"/>.
		/// </summary>  
		public virtual void SyncAll()
		{
			ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(null, (uint)MGTI_COMMANDS.REMSTORE_SYNC, null, null));
		}
		/// <summary>
		/// Tears down connection sessions with all remote stores in this collection.
		/// </summary>  
		public virtual void StopAll()
		{
			ManagementServices.Instance.EndInvokeClientCommand(ManagementServices.Instance.BeginInvokeClientCommand(null, (uint)MGTI_COMMANDS.REMSTORE_EXIT, null, null));
		}
	}
	internal class RemoteStoreStatsComparer : IComparer 
	{
		public int Compare(object x, object y)
		{
			if (x == y)
			{
				return 0;
			}
			else if (x == null)
			{
				return -1;
			}
			else if (y == null)
			{
				return 1;
			}
			else
			{
				return Comparer.DefaultInvariant.Compare(((RemoteStoreStats)x).name,((RemoteStoreStats)y).name);
			}
		}
	}
}
