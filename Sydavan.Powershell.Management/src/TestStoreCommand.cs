/*
 * Asks the local store to test its hosts and shows a progress record around the call. TestStore
 * refreshes the host list first, writes the progress record, runs the store's TestStore and then
 * marks the record Completed.
 */
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsDiagnostic.Test, "Store")]

    public class TestStoreCommand : Cmdlet
    {
		protected override void ProcessRecord()
        {
			this.TestStore();
        }
        
        protected void TestStore()
        {
			SydavanRoot root = new SydavanRoot();
            IStore _store = root.LocalStore;
			int activityID = 0;
			string statusDescription = "Testing availability of all SYDAVAN hosts.";
			string currentOperation = "SYDAVAN store test command issued.";
			_store.Hosts.Refresh();
			ProgressRecord progressRecord = new ProgressRecord(activityID, statusDescription,
            currentOperation);
            WriteProgress(progressRecord);
			// If this throws, the Completed record is not written and the exception ends the
			// command.
			_store.TestStore();
			progressRecord.RecordType = ProgressRecordType.Completed;
            WriteProgress(progressRecord);
        }
    }
}
