namespace Sydavan.Powershell.Management
{
	using System.Management.Automation;
	using Sydavan.ClientMgt;

	[Cmdlet(VerbsCommunications.Disconnect,"HostGroup")]
	public class DisconnectHostGroupCommand : Cmdlet
	{
		protected override void ProcessRecord ()
		{
			int id = 0;
			string act = "Disconnecting the local host from the host group.";
            string desc = "Disconnecting from host group.";
			ProgressRecord pr = new ProgressRecord (id, act, desc);
			WriteProgress (pr);

			DisconnectFromHostGroup();

			pr.RecordType = ProgressRecordType.Completed;
			WriteProgress (pr);
		}


		/// <summary>
		/// Disconnects from the Host Group.
		/// </summary>
		internal void DisconnectFromHostGroup ()
		{
			// Connect to SYDAVAN Management Service.
			SydavanRoot root = new SydavanRoot ();
			// Get Local Store.
			IStore localStore = root.LocalStore;

			if (localStore != null && localStore.Hosts != null)
			{
				// Get latest hosts.
				localStore.Refresh ();
				localStore.Hosts.Refresh ();

				// Tell the local host to disconnect from the peers in the peers list.
				foreach (IHost host in localStore.Hosts)
				{
					if (host.IsLocal)
					{
						host.DisconnectFromPeers ();
						host.Refresh ();
					}
				}
			}
		}
	}
}
