namespace Sydavan.Powershell.Management
{
	using System.Management.Automation;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Tell local host to create/connect to group.
	/// </summary>
	[Cmdlet(VerbsCommon.New, "HostGroup")]
	public class NewHostGroupCommand : Cmdlet
	{
		protected override void ProcessRecord ()
		{
			int id = 0;
			string act = "Connecting (by creating) the local host to a host group.";
            string desc = "Creating host group.";
			ProgressRecord pr = new ProgressRecord (id, act, desc);
			WriteProgress (pr);

			CreateHostGroup();

			pr.RecordType = ProgressRecordType.Completed;
			WriteProgress (pr);
		}
			
			
		/// <summary>
		/// Create Host Group on Local Host.
		/// </summary>
		internal void CreateHostGroup ()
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

				// Tell the local host to connect to the peers in the peers list.
				foreach (IHost host in localStore.Hosts)
				{
					if (host.IsLocal)
					{
						host.CreatePeerGroup ();
						host.Refresh ();
					}
				}
			}
		}
	}
}
