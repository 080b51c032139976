/*
 * Starts replication to every remote store through the collection's StartAll and reports any
 * exception as a non-terminating error. StartAllRemoteStoreReplication stores the error in _record
 * and returns false, and ProcessRecord then writes that record. GetLastError exposes the same
 * record to internal callers.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsLifecycle.Start, "AllRemoteStoreReplication")]

    public class StartAllRemoteStoreReplicationCommand : Cmdlet
    {
        private ErrorRecord _record;
		
		internal ErrorRecord GetLastError()
        {
            return _record;
        }

		protected override void ProcessRecord()
        {
            if (!this.StartAllRemoteStoreReplication())
                WriteError(_record);
        }
        
        internal bool StartAllRemoteStoreReplication()
        {
              IRemoteStoreCollection RemoteStores = new SydavanRoot().RemoteStores;
			  try
              {
				// A null collection counts as success: nothing is started and true is returned.
				if(RemoteStores != null)
            	{
					RemoteStores.StartAll();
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
