/*
 * Stops one host in the local store's host list, the local host by default, and can wait until it
 * reports Inactive. LeaveHost picks the first IsLocal host when HostAddress is null, or else the
 * first host whose address equals it. LeaveFoundHost refreshes, stops and optionally polls that
 * host. Each failure path stores an ErrorRecord in lastError before returning false, and
 * ProcessRecord writes it between the opening and closing progress records.
 */
using System;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // stops a host which will cause the host to leave the cache cluster (all hosts participating).
   [Cmdlet(VerbsCommon.Remove, "Host")]
   public class RemoveHostCommand : Cmdlet
   {
      //local vars
      private ErrorRecord lastError;

      //public params/properties/vars
      [    Parameter(
            Mandatory = false,
            Position = 0,
            HelpMessage = "Leave the local (default/empty) or target host from the SYDAVAN store.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public IPAddress HostAddress { get; set; }
      /// <summary>
      /// Nullable, so an omitted value is null; only an explicit true makes LeaveFoundHost poll
      /// until the host reads Inactive.
      /// </summary>
      [    Parameter(
            Mandatory = false,
            Position = 1,
            HelpMessage = "Wait until the SYDAVAN host has joined the store.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public System.Nullable<bool> Wait { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Removing target SYDAVAN host from the SYDAVAN store.";
         string statusDescription = "SYDAVAN Leave Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //stop the target host
         if (!this.LeaveHost())
         {
            // Every false return from LeaveHost sets lastError first, so the record written here
            // belongs to this call.
            WriteError(lastError);
         }

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //internal non-public methods
      internal ErrorRecord GetLastError()
      {
         return lastError;
      }
      internal bool LeaveHost()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               // The loop stops at the first match: with HostAddress null and two hosts where only
               // the second is IsLocal, the first is skipped and the second is stopped.
               foreach (IHost host in m_store.Hosts)
               {
                  if ((null == HostAddress) && (host.IsLocal))
                  {
                     return LeaveFoundHost(host);
                  }
                  else if ((null != HostAddress) && (host.Address.Equals(HostAddress)))
                  {
                     return LeaveFoundHost(host);
                  }
               }
            }
         }
         // Reached when the store or host list is null or no host matched; "(local)" appears in
         // the message when no address was given.
         lastError = new ErrorRecord(
            new Exception("Host " + (null == HostAddress ? "(local)" : HostAddress.ToString()) + " not found in group list."),
            "",
            ErrorCategory.InvalidArgument,
            HostAddress
         );
         return false;
      }
      internal bool LeaveFoundHost(IHost host)
      {
         try
         {
            host.Refresh();
            host.Stop();
            if (Wait != null && Wait == true)
            {
               // Polls with Refresh until the status reads Inactive; the loop has no other exit.
               while (host.Status != HostStatus.Inactive)
               {
                  host.Refresh();
               }
            }
            return true;
         }
         catch (Sydavan.ClientMgt.CantCompleteCommandException)
         {
            // CantCompleteCommandException is matched before the broader handlers and is reported
            // as the host already being inactive, with InvalidArgument.
            lastError = new ErrorRecord(
               new Exception("Host " + host.Address.ToString() + " is already inactive."),
               "",
               ErrorCategory.InvalidArgument,
               host
            );
            return false;
         }
         catch (Sydavan.ClientMgt.ClientManagementException clientManEx)
         {
            // Other client-management failures keep their exception and are reported as
            // InvalidOperation against the host.
            lastError = new ErrorRecord(
               clientManEx,
               "",
               ErrorCategory.InvalidOperation,
               host
            );
            return false;
         }
         catch (Exception ex)
         {
            // Any remaining exception is also turned into lastError, so LeaveFoundHost returns
            // false instead of throwing.
            lastError = new ErrorRecord(
               ex,
               "",
               ErrorCategory.InvalidOperation,
               host
            );
            return false;
         }
      }
   }
}
