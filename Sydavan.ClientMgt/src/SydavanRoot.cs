using System;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Provides methods and properties that support the management of SYDAVAN Client 
	/// remote stores from the local machine. This type is the entry point to the SYDAVAN 
	/// Client Management system.
	/// </summary>  
	public class SydavanRoot
	{
		private void RefreshRemoteStoreCollection()
		{
			try 
			{
				if (_remoteStoreCollection == null)
				{
					_remoteStoreCollection = new RemoteStoreCollection();
				}
				else 
				{
					_remoteStoreCollection.Refresh();
				}
				this._isGeosLicensed = true;
			}
			catch(GeoServerNotLicensedException) 
			{
				this._isGeosLicensed = false;
			}
		}
		private void Refresh()
		{
			IAsyncResult ar = _localStore.BeginRefresh(null,null);
			RefreshRemoteStoreCollection();
			_localStore.EndRefresh(ar);
		}

		private Store _localStore;
		private RemoteStoreCollection _remoteStoreCollection;
		private RemoteStore _remoteClientConfig;
		private StoreAccessCollection _storeAccessCollection;
		private bool _isGeosLicensed;

		/// <summary>
		/// Initializes a new instance of the <see cref="SydavanRoot"/> class.
		/// </summary>
		public SydavanRoot() 
		{
			_localStore = new Store();
			_remoteStoreCollection = null;
			_storeAccessCollection = null;

			//Because the _remoteStoreCollection object is read only
			//it needs to be instantiated in the constructor before it
			//is exposed to the IRemoteStoreCollection RemoteStores
			//property.
			Refresh();
		}
		/// <summary>
		/// Gets the local store.
		/// </summary>  
		public IStore LocalStore
		{
			get
			{
				return _localStore;
			}
		}
		/// <summary>
		/// Gets the collection of remote stores configured against the local store.
		/// </summary>  
		public IRemoteStoreCollection RemoteStores
		{
			get
			{
				if (_remoteStoreCollection == null) 
				{
					RefreshRemoteStoreCollection();
				}
				return _remoteStoreCollection;
			}
		}
		
		/// <summary>
		/// Returns an <see cref="IRemoteStore"/> instance that represents the client
		/// manager's remote store configuration properties.
		/// </summary>
		public IRemoteStore RemoteClientConfig
		{
			get
			{
				if (_remoteClientConfig == null)
				{
					try 
					{
						_remoteClientConfig = new RemoteStore(mgt_info_Literals.MGTI_DEF_REM_CLIENT_NAME);
					} catch (RemoteStoreNotFoundException) 
					{
						_remoteClientConfig = null;
					}
				}
				
				return _remoteClientConfig;
			}
		}
		
		/// <summary>
		/// If <see langword="true"/>, this instance of the SYDAVAN Client Management System is 
		/// properly licensed to service connections by any number of remote GEOS database 
		/// stores. If <see langword="false"/>, this instance of the SYDAVAN Client Management System
		/// is properly licensed to service connections by only a single GEOS database store, 
		/// specified by a configuration setting on this machine.
		/// </summary>
		public bool IsGeosLicensed
		{
			get 
			{
				RefreshRemoteStoreCollection();
				return _isGeosLicensed;
			}
		}
		
		///<summary>
		/// Returns an <see cref="StoreAccessCollection"/> instance that represents the list of
		/// store access configurations that the SYDAVAN Client Management system is 
		/// configured to load.
		///</summary>
		public StoreAccessCollection StoreAccessConfigurations
		{
			get
			{
				if (RemoteClientConfig == null)
				{
					//If it is not licensed for GEOS, but we can't connect to a store
					//to discover that, the store access configuration collection is not
					//applicable.
					return null;
				}
				if (_storeAccessCollection == null)
				{
					_storeAccessCollection = new StoreAccessCollection();
					_storeAccessCollection.Refresh();
				}
				return _storeAccessCollection;
			}
		}
		
		/// <summary>
		/// Sets the number of retries performed if a connection cannot be made to
		/// a remote store when it becomes unavailable.  Once the number of retries
		/// passes the <paramref name="numTries"/> value, the SYDAVAN Client Management
		/// system will stop trying to connect to the remote store and set it to the
		/// <see cref="StoreStatus.Unknown"/> status.
		/// </summary>
		/// <param name="numTries">The number of times the connection manager will 
		/// try to connect to an unavailable remote store.  Valid values are 
		/// defined by the <see cref="mgt_cli_Literals.CLIMGT_MIN_NTRIES"/> and 
		/// <see cref="mgt_cli_Literals.CLIMGT_MAX_NTRIES"/> values.
		/// </param>
		/// <param name="secondsBetweenTries">The number of seconds the connection
		/// manager will wait in between connection tries to an unavailable
		/// remote store.  Valid values are defined by the
		/// <see cref="mgt_cli_Literals.CLIMGT_MIN_RETRY_WAIT"/> and 
		/// <see cref="mgt_cli_Literals.CLIMGT_MAX_RETRY_WAIT"/> values. 
		/// </param>
		public void SetClientRetryParameters(int numTries, int secondsBetweenTries)
		{
			if (numTries < mgt_cli_Literals.CLIMGT_MIN_NTRIES || 
				 numTries > mgt_cli_Literals.CLIMGT_MAX_NTRIES)
			{
				throw new ArgumentOutOfRangeException("numTries");;
			}

			if (secondsBetweenTries < mgt_cli_Literals.CLIMGT_MIN_RETRY_WAIT || 
				 secondsBetweenTries > mgt_cli_Literals.CLIMGT_MAX_RETRY_WAIT)
			{
				throw new ArgumentOutOfRangeException("secondsBetweenTries");;
			}
			
			int status = mgt_cli.Climgt_set_retry_params(numTries, secondsBetweenTries);
			if (status != (int)mgt_cli_StatusReturns.MGTI_STAT_GOOD)
			{
				throw new ClientManagementException(status.ToString() + " returned from Climgt_set_retry_params");
			}
		}
	}
}
