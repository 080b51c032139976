namespace Sydavan.Powershell.Management
{
	/// <summary>
	/// Wrapper class for the remote client object used by the client connected
	/// to the remote store. Get information about the client connected
	/// to the remote store.
	/// </summary>
	public class RemoteClientParameters
	{
		public int MaxLocalRetries
		{
			get;set;
		}

		public int MaxRemoteRetries
		{
			get;set;
		}

		public int MaxAccessTime
		{
			get;set;
		}

		public int MaxServerConnections
		{
			get;set;
		}

		public int BackupRestoreTimeout
		{
			get;set;
		}

		public int StatsInterval
		{
			get;set;
		}

		public RemoteClientParameters(int localRetries, int remoteRetries, int accessTime, int serverConnections, int brTimeout, int statsInterval)
		{
			MaxLocalRetries = localRetries;
			MaxRemoteRetries = remoteRetries;
			MaxAccessTime = accessTime;
			MaxServerConnections = serverConnections;
			BackupRestoreTimeout = brTimeout;
			StatsInterval = statsInterval;
		}
	}
}
