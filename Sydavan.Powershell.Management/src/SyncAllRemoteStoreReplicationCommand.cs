/*
 * Asks every remote store to synchronise through the collection's SyncAll and reports any
 * exception as a non-terminating error. SyncAllRemoteStoreReplication stores the error in _record
 * and returns false, and ProcessRecord then writes it. GetLastError returns the same record.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsData.Sync, "AllRemoteStoreReplication")]

    public class SyncAllRemoteStoreReplicationCommand : Cmdlet
    {
        private ErrorRecord _record;
		
		internal ErrorRecord GetLastError()
        {
            return _record;
        }

		protected override void ProcessRecord()
        {
            if (!this.SyncAllRemoteStoreReplication())
                WriteError(_record);
        }
        
        internal bool SyncAllRemoteStoreReplication()
        {
              IRemoteStoreCollection RemoteStores = new SydavanRoot().RemoteStores;
			  try
              {
				// A null collection counts as success: nothing is synchronised and true is
				// returned.
				if(RemoteStores != null)
            	{
					RemoteStores.SyncAll();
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
