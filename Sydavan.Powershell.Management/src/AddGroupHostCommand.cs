namespace Sydavan.Powershell.Management
{
	using System.Collections.Generic;
	using System.Management.Automation;
	using System.Net;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Add another host to local host's peer group list.
	/// </summary>
	[Cmdlet(VerbsCommon.Add, "GroupHost")]
	public class AddGroupHostCommand : Cmdlet
	{
		/// <summary>
		/// The IP Address of the host to add.
		/// </summary>
		[Parameter(Mandatory=true,
			Position=0,
			HelpMessage="Host to Add to the Local Host's Group List",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public IPAddress HostAddress
		{
			get; set;
		}

		protected override void ProcessRecord ()
		{
			// Add the remote host.
			if (HostAddress != null)
			{
				int id = 0;
				string act = "Adding host";
                string desc = "Add group host command issued.";
				ProgressRecord pr = new ProgressRecord (id, act, desc);
				WriteProgress (pr);

				AddGroupHost();

				pr.RecordType = ProgressRecordType.Completed;
				WriteProgress (pr);
			}
		}

		/// <summary>
		/// Add the host to the LocalHost's Group List.
		/// </summary>
		internal void AddGroupHost ()
		{
			// Connect to SYDAVAN Management Service.
			SydavanRoot root = new SydavanRoot ();
			// Get Local Store.
			IStore localStore = root.LocalStore;

			if (localStore != null && localStore.Hosts != null) 
			{ 
				localStore.Refresh ();
				localStore.Hosts.Refresh ();

				// Let the local host add the remote host to its peer group list.
				foreach (IHost host in localStore.Hosts)
				{
					if (host.IsLocal)
					{
						host.Refresh ();

						// Check to see if the local host's status is not active.  Cannot add a peer IP to an active host.
						if (host.Status != HostStatus.Active)
						{
							// Edit Host.
							IHost updateableHost = host.GetUpdatableCopy ();

							// Check that the peer list is not null.
							if (updateableHost.PeerIpAddresses != null)
							{
								// Add the HostIP to the peer list and update the host via SYDAVAN Management.
								updateableHost.PeerIpAddresses.Add (HostAddress);
								updateableHost.Update ();
							}
						}
					}
				}
			}
		}
	}
}
