/*
 * Holds a read-only copy of one remote store's settings and state for pipeline output. Values are
 * set once in the constructor and exposed only through getters. The gateway mapping is the
 * exception: the dictionary instance passed in is returned as is, so changes made to it by any
 * holder are seen through GatewayMapping.
 */
namespace Sydavan.Powershell.Management
{
	using System.Collections.Generic;
	using System.Net;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Wrapper class for remote store information on a local server.
	/// </summary>
	public class RemoteStoreParameters
	{
		private string _remoteStoreName;
		private int _managementPort;
		private RemoteStoreAccessMode _accessMode;
		private bool _autoStart;
		private bool _useSecureConnection;
		private StoreStatus _remoteStoreStatus;
		private int _requestsPerSecond;
		/// <summary>
		/// Maps each gateway's IP address to its server port; GetRemoteStoreInfo passes an empty
		/// dictionary rather than null when a store has no gateways.
		/// </summary>
		private Dictionary<IPAddress, int> _gatewayServerPortMapping;

		public string RemoteStoreName
		{
			get
			{
				return _remoteStoreName;
			}
		}

		public int ManagementPort
		{
			get
			{
				return _managementPort;
			}
		}

		public RemoteStoreAccessMode AccessMode
		{
			get
			{
				return _accessMode;
			}
		}

		public bool AutoStart
		{
			get
			{
				return _autoStart;
			}
		}

		public bool UseSecureConnection
		{
			get
			{
				return _useSecureConnection;
			}
		}

		public StoreStatus RemoteStoreStatus
		{
			get
			{
				return _remoteStoreStatus;
			}
		}

		public int RequestsPerSecond
		{
			get
			{
				return _requestsPerSecond;
			}
		}

		public Dictionary<IPAddress, int> GatewayMapping
		{
			get
			{
				return _gatewayServerPortMapping;
			}
		}

		public RemoteStoreParameters(string storeName, int mgtPort, RemoteStoreAccessMode accessMode, bool autoStart, bool useSecureConnection, StoreStatus remoteStoreStatus, int requests, Dictionary<IPAddress, int> gatewaySvrPortMapping)
		{
			_remoteStoreName = storeName;
			_managementPort = mgtPort;
			_accessMode = accessMode;
			_autoStart = autoStart;
			_useSecureConnection = useSecureConnection;
			_remoteStoreStatus = remoteStoreStatus;
			_requestsPerSecond = requests;
			_gatewayServerPortMapping = gatewaySvrPortMapping;
		}
	}
}
