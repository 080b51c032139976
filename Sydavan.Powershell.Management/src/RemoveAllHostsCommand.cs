using System.Collections.Generic;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // remove all hosts from the SYDAVAN store
   [Cmdlet(VerbsCommon.Remove, "AllHosts")]
   public class RemoveAllHostsCommand : Cmdlet
   {
      //public params/properties/vars
      //none

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Removing All SYDAVAN hosts.";
         string statusDescription = "SYDAVAN Leave All Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //remove all hosts in the local host's group list
         RemoveAllHosts();

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //public methods
      //none

      //internal private methods
      internal void RemoveAllHosts()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               m_store.StopAllHosts();
            }
         }
      }
   }
}
