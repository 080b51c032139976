using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // restart all hosts and join all hosts to the host group using local host
   [Cmdlet(VerbsLifecycle.Restart, "AllHosts")]
   public class RestartAllHostsCommand : Cmdlet
   {
      //public params/properties/vars
      //none

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Restarting All SYDAVAN hosts.";
         string statusDescription = "SYDAVAN Restart All Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //restart all hosts in the local host's group list
         RestartAllHosts();

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //public methods
      //none

      //internal private methods
      internal void RestartAllHosts()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
               {
               m_store.Hosts.Refresh();
               m_store.RestartAllHosts();
               }
         }
      }
   }
}
