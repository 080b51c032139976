/*
 * Stops replication to every remote store through the collection's StopAll and reports any
 * exception as a non-terminating error. StopAllRemoteStoreReplication stores the error in _record
 * and returns false, and ProcessRecord then writes that record. GetLastError returns the same
 * record.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsLifecycle.Stop, "AllRemoteStoreReplication")]

    public class StopAllRemoteStoreReplicationCommand : Cmdlet
    {
        private ErrorRecord _record;
		
		internal ErrorRecord GetLastError()
        {
            return _record;
        }

		protected override void ProcessRecord()
        {
            if (!this.StopAllRemoteStoreReplication())
                WriteError(_record);
        }
        
        internal bool StopAllRemoteStoreReplication()
        {
              IRemoteStoreCollection RemoteStores = new SydavanRoot().RemoteStores;
			  try
              {
				// A null collection counts as success: nothing is stopped and true is returned.
				if(RemoteStores != null)
            	{
					RemoteStores.StopAll();
				}
              }
              catch (Exception ex)
              {
                 _record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, RemoteStores);
                  return false;
              }
              return true;
         }    
    }
}
