/*
 * Writes each NamespaceInfo entry of the local store to the pipeline. When the store or its host
 * list is unavailable, the empty list is enumerated and nothing is written.
 */
namespace Sydavan.Powershell.Management
{
	using System.Collections.Generic;
	using System.Management.Automation;
	using Sydavan.ClientMgt;

	[Cmdlet(VerbsCommon.Get, "NamespaceInfo")]
	public class GetNamespaceInfoCommand : Cmdlet
	{
		protected override void ProcessRecord ()
		{
			IStore localStore = (new SydavanRoot ()).LocalStore;
			IList<NamespaceInfo> rslts = new List<NamespaceInfo>();
			if (localStore != null && localStore.Hosts != null) 
			{
				rslts = localStore.GetNamespaceInfo();
			}

			WriteObject(rslts, true);
		}
	}
}
