/*
 * Starts replication to the remote store whose name equals StoreName. StartRemoteStoreReplication
 * scans the collection, calls Start on the first match and returns true. Every other path returns
 * false, and ProcessRecord writes _record as the error.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsLifecycle.Start, "RemoteStoreReplication")]

    public class StartRemoteStoreReplicationCommand : Cmdlet
    {
		private ErrorRecord _record;
		
		#region Cmdlet Parameters
        [Parameter(Mandatory = true, Position = 0, HelpMessage = "Store Name.",ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string StoreName { get; set; }
        #endregion
		
		internal ErrorRecord GetLastError()
        {
            return _record;
        }
		
		protected override void ProcessRecord()
        {
            if (!this.StartRemoteStoreReplication())
                WriteError(_record);
        }
        
        internal bool StartRemoteStoreReplication()
        {
               try
                {
			   IRemoteStoreCollection rsc = new SydavanRoot().RemoteStores;
			
   			   if(rsc != null) 
			   {
           		   // String.Equals is an ordinal, case-sensitive comparison, so "Store1" does not
           		   // match "store1"; only the first match is started.
           		   foreach(IRemoteStore rs in rsc)
           		   {
           		       if(rs.Name.Equals(StoreName))
					   {
						   rs.Start();
						   return true;
					   }
           		   }
				   // Set only when the scan finds no match; a null collection also returns false
				   // but leaves _record unassigned.
				   _record = new ErrorRecord(new Exception("Remote store not found."),"",ErrorCategory.InvalidArgument,StoreName);  
			  }
			 } catch (CantCompleteCommandException)
              {
				 // The exception from Start is replaced with one carrying a fixed already-started
				 // message. This catch must come before the general one, which would otherwise
				 // take it.
				 _record = new ErrorRecord(new CantCompleteCommandException("Replication to the remote store has already been started."), "", ErrorCategory.InvalidOperation, StoreName);
                return false;
              } catch (Exception ex)
              {
                 _record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, StoreName);
                  return false;
              }
            return false;
        }
    }
}
