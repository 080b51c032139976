namespace Sydavan.Powershell.Management
{
	using System.Management.Automation;
	using Sydavan.ClientMgt;

    /// <summary>
    /// Clears the local store.
    /// </summary>
	[Cmdlet(VerbsCommon.Clear, "Store")]
	public class ClearStoreCommand : Cmdlet
	{
		protected override void ProcessRecord()
		{
			int id = 0;
			string act = "Clearing store";
			string desc = "SYDAVAN clear store command issued.";
			ProgressRecord pr = new ProgressRecord (id, act, desc);
			WriteProgress (pr);
			
			ClearStore();
			
			pr.RecordType = ProgressRecordType.Completed;
			WriteProgress (pr);
		}
		
		/// <summary>
		/// Clears the local store.
		/// </summary>
		internal void ClearStore ()
		{
			// Connect to SYDAVAN Management Service.
			SydavanRoot root = new SydavanRoot ();
			// Get Local Store.
			IStore localStore = root.LocalStore;
			if (localStore != null) {
				localStore.ClearAllObjects ();
			}
		}
	}
}
