using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   //joins the local host to the group of hosts in the local host's PeerIPAddress list
   [Cmdlet(VerbsCommunications.Connect, "HostGroup")]
   public class ConnectHostGroupCommand : Cmdlet
   {
      //public params/properties/vars
      //none

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Joining the local host to a host group.";
         string statusDescription = "Connecting to host group.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //start the local host so it joins the store as well
         JoinHostGroup();

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //public methods
      //none

      //internal non-public methods
      internal void JoinHostGroup()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Refresh();
               m_store.Hosts.Refresh();
               foreach (IHost host in m_store.Hosts)
               {
                  if (host.IsLocal)
                  {
                     host.ConnectToPeers();
                     host.Refresh();
                  }
               }
            }
         }
      }
   }
}
