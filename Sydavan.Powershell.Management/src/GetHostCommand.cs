namespace Sydavan.Powershell.Management
{
	using System;
	using System.Management.Automation;
	using System.Net;
	using System.Collections.Generic;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Cmdlet to get the local group list, 
	/// or if a IP is specified, given hosts status within the group list.
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "Host")]
	public class GetHostCommand : Cmdlet
	{
		private ErrorRecord _record;

		[Parameter(Mandatory=false,
			Position=0,
			HelpMessage="Target Host's IP Address",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public IPAddress HostAddress
		{
			get; set;
		}

		protected override void ProcessRecord ()
		{
			List<HostInfo> info = GetHost();
			if (info != null)
			{
				WriteObject(info, true);
			}
			else
			{
				// No host found.
				WriteError(_record);
			}
		}

		internal ErrorRecord GetLastError()
		{
			return _record;
		}

		internal List<HostInfo> GetHost ()
		{
			// Connect to SYDAVAN Management Service.
			SydavanRoot root = new SydavanRoot ();
			// Get Local Store.
			IStore localStore = root.LocalStore;
			if (localStore != null && localStore.Hosts != null) 
			{ 
				localStore.Hosts.Refresh ();
				// Create information list.
				List<HostInfo> infoList = new List<HostInfo>(localStore.Hosts.Count);

				// Search for host if looking for specfic host.
				bool found = false;
				foreach (IHost host in localStore.Hosts)
				{
					// Create HostInfo structure for host.
					if (HostAddress == null)
					{
						found = true;
						infoList.Add(new HostInfo(host.Address, host.Status, host.IsLocal));
					}
					else if (host.Address.Equals(HostAddress))
					{
						found = true;
						infoList.Add(new HostInfo(host.Address, host.Status, host.IsLocal));
						break;
					}
				}

				if (!found && HostAddress != null)
				{
					_record = new ErrorRecord(new Exception("Host " + HostAddress.ToString() + " not found in group list."), "", ErrorCategory.InvalidArgument, HostAddress);
					return null;
				}

				return infoList;
			}

			_record = new ErrorRecord(new Exception("Local store is unavailable."), "", ErrorCategory.ResourceUnavailable, null);
			return null;
		}
	}
}
