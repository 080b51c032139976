/*
 * Cancels a running backup or restore on the local store. The call is bracketed by a progress
 * record that is written first and written again once marked Completed. StopBackup refreshes the
 * host list, calls CancelBackupOrRestore and returns true. When the store or its host list is
 * null, it stores an error in _error for ProcessRecord to write.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;
namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsLifecycle.Stop, "Backup")]

    public class StopBackupCommand : Cmdlet
    {
		private ErrorRecord _error;
		
		protected override void ProcessRecord()
        {
			int activityID = 0;
			string statusDescription = "Stopping Backup Procedure on All SYDAVAN Hosts.";
			string currentOperation = "Cancel Backup Command Issued.";
			ProgressRecord progressRecord = new ProgressRecord(activityID, statusDescription,
            currentOperation);
            WriteProgress(progressRecord);
			if (!this.StopBackup())
              WriteError(_error);
			
			// Completed is also written after a false return, so the progress display is cleared
			// either way.
			progressRecord.RecordType = ProgressRecordType.Completed;
            WriteProgress(progressRecord);
        }
        
        internal bool StopBackup()
        {
			SydavanRoot root = new SydavanRoot();
            IStore _store = root.LocalStore;			
			
			if(_store != null && _store.Hosts != null)
			{
				_store.Hosts.Refresh();
				_store.BackRest.CancelBackupOrRestore();
				return true;
			}
			
			_error = new ErrorRecord(new Exception("Unable to connect to SYDAVAN store."),"",ErrorCategory.InvalidOperation,"");
			return false;
		}
	}
}
