using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // add all hosts to local host's Peer Ip address list and join all inactive hosts using local host
   [Cmdlet(VerbsCommon.Add, "AllHosts")]
   public class AddAllHostsCommand : Cmdlet
   {
      //public params/properties/vars
      //none

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Starting All SYDAVAN Hosts.";
         string statusDescription = "SYDAVAN Join All Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //start all stopped hosts in the local host's group list
         AddAllHosts();

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
         WriteVerbose("All SYDAVAN hosts joined the SYDAVAN store.");
      }

      //public methods
      //none

      //internal private methods
      internal void AddAllHosts()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               m_store.StartAllHosts();
            }
         }
      }
   }
}
