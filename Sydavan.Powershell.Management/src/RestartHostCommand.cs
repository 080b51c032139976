/*
 * Restarts the service of one host from the local store's host list, the local host when no
 * address is given. RestartHost picks the host by the same first-match rule as Add-Host and
 * Remove-Host and passes it to RestartFoundHost. RestartFoundHost calls RestartService and turns
 * any exception into lastError. ProcessRecord writes that error between the opening and closing
 * progress records.
 */
using System;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // restarts the service of the local host or of a target host in the group list.
   [Cmdlet(VerbsLifecycle.Restart, "Host")]
   public class RestartHostCommand : PSCmdlet
   {
      //local vars
      private ErrorRecord lastError;

      //public params/properties/vars
      [   Parameter(
            Mandatory = false,
            Position = 0,
            HelpMessage = "Target Host's IP Address.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public IPAddress HostAddress { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Restarting target SYDAVAN host.";
         string statusDescription = "SYDAVAN restart command issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);
         
         //start the target host
         if (!this.RestartHost())
         {
            WriteError(this.GetLastError());
         }

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //public methods
      //none

      //internal non-public methods
      internal ErrorRecord GetLastError()
      {
         return lastError;
      }
      internal bool RestartHost()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               foreach (IHost host in m_store.Hosts)
               {
                  // With no address, the first IsLocal host is chosen; with an address, the first
                  // host whose Address.Equals it. Later matches are never reached.
                  if ((null == HostAddress) && (host.IsLocal))
                  {
                     return RestartFoundHost(host);
                  }
                  else if ((null != HostAddress) && (host.Address.Equals(HostAddress)))
                  {
                     return RestartFoundHost(host);
                  }
               }
            }
         }
         // Reached when the store or host list is null or nothing matched, with "(local)" in the
         // message when HostAddress is null.
         lastError = new ErrorRecord(
            new Exception("Host " + (null == HostAddress ? "(local)" : HostAddress.ToString()) + " not found in group list."),
            "",
            ErrorCategory.InvalidArgument,
            HostAddress
         );
         return false;
      }

      /// <summary>
      /// Has no wait option: it returns true as soon as RestartService returns, without refreshing
      /// the host first or polling it afterwards.
      /// </summary>
      private bool RestartFoundHost(IHost host)
      {
         try
         {
            host.RestartService();
            return true;
         }
         catch(Sydavan.ClientMgt.ClientManagementException clientManEx)
         {
            // Client-management failures are kept as they are and reported as InvalidOperation
            // against the host.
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
            // Any other exception is reported the same way, so RestartHost returns false instead
            // of throwing.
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
