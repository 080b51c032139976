/*
 * Removes one address from the local host's peer list in the local store. ProcessRecord does
 * nothing when HostAddress is null; otherwise it wraps RemoveGroupHost in a progress record.
 * RemoveGroupHost refreshes the store and host list, finds each IsLocal host that is not Inactive,
 * and removes the address from an updatable copy's PeerIpAddresses before saving the copy with
 * Update. No error record is written by this cmdlet.
 */
using System.Collections.Generic;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   //removes a peer from the local host's PeerIPAddress list
   [Cmdlet(VerbsCommon.Remove, "GroupHost")]
   public class RemoveGroupHostCommand : Cmdlet
   {
      //public params/properties/vars
      //host address to remove from the group host list
      [   Parameter(
            Mandatory = true,
            Position = 0,
            HelpMessage = "Host to Remove from the Local Host's Group List",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public IPAddress HostAddress { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         // A null HostAddress skips all work, including the progress record.
         if ( !(null == HostAddress) )
         {
            ProgressRecord progress;
            int progressRecordId = 0;
            string activity = "Remove group host";
            string statusDescription = "Remove group host command issued.";
            //make and write a new ProgressRecord
            progress = new ProgressRecord(progressRecordId, activity, statusDescription);
            WriteProgress(progress);

            RemoveGroupHost();

            //clear progress bar when finished
            progress.RecordType = ProgressRecordType.Completed;
            WriteProgress(progress);
         }
      }

      //public methods
      //none

      //internal non-public methods
      internal void RemoveGroupHost()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if(null != m_store.Hosts)
            {
               m_store.Refresh();
               m_store.Hosts.Refresh();
               foreach (IHost host in m_store.Hosts)
               {
                  if (host.IsLocal)
                  {
                     host.Refresh();
                     // An Inactive local host is skipped, so its peer list is left unchanged.
                     if (host.Status != HostStatus.Inactive)
                     {
                        // The removal is applied to the copy returned by GetUpdatableCopy and then
                        // committed with Update; the loop's own host object is not edited.
                        IHost local_updatable = host.GetUpdatableCopy();
                        if (null != local_updatable.PeerIpAddresses)
                        {
                           local_updatable.PeerIpAddresses.Remove(HostAddress);
                           local_updatable.Update();
                        }
                     }
                  }
               }
            }
         }
      }
   }
}
