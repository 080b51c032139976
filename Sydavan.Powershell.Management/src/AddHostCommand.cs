/*
 * Starts one host from the local store's host list and can wait until it reports Active.
 * ProcessRecord wraps the work in a progress record, AddHost picks the host, and JoinFoundHost
 * refreshes and starts it. Each failure is stored in lastError before false is returned, and
 * ProcessRecord writes that error through GetLastError. With no HostAddress the first host flagged
 * IsLocal is chosen; otherwise the first host whose address equals HostAddress is chosen. HostInfo
 * is a separate read-only holder of an address, a status and a locality flag.
 */
using System;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   /// <summary>
   /// Read-only snapshot of one host's address, status and whether it is local; all three values
   /// are fixed by the constructor and have no setters.
   /// </summary>
   public class HostInfo
   {
      //class private vars
      private IPAddress address;
      private HostStatus status;
      private bool isLocal;

      // host configuration properties
      public IPAddress HostAddress
      {
         get { return address; }
      }
      public HostStatus Status
      {
         get { return status; }
      }
      public bool IsLocal
      {
         get { return isLocal; }
      }

      //constructor
      public HostInfo(IPAddress hostAddress, HostStatus hostStatus, bool isHostLocal)
      {
         this.address = hostAddress;
         this.status = hostStatus;
         this.isLocal = isHostLocal;
      }
   }

   // starts a host which will cause the host to join the cache cluster (all hosts participating).
   [Cmdlet(VerbsCommon.Add, "Host")]
   public class AddHostCommand : PSCmdlet
   {
      //local vars
      private ErrorRecord lastError;

      //public params/properties/vars
      [    Parameter(
            Mandatory = false,
            Position = 0,
            HelpMessage = "Join the target host to the SYDAVAN store.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public IPAddress HostAddress { get; set; }
      /// <summary>
      /// Nullable, so an omitted value stays null; JoinFoundHost treats both null and false as no
      /// waiting, and only an explicit true makes it poll.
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
         string activity = "Joining target SYDAVAN host to the SYDAVAN store.";
         string statusDescription = "SYDAVAN Join Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //start the target host
         if (!this.AddHost())
         {
            // Every false return from AddHost sets lastError first, so the record written here
            // belongs to this call.
            WriteError(this.GetLastError());
         }

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         // The same record written again with RecordType Completed clears the progress bar; this
         // runs whether AddHost succeeded or not.
         WriteProgress(progress);
      }

      //internal non-public methods
      internal ErrorRecord GetLastError()
      {
         return lastError;
      }
      internal bool AddHost()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               // The loop returns on the first match, so with no HostAddress only the first
               // IsLocal host is started, and with an address only the first host whose
               // Address.Equals it.
               foreach (IHost host in m_store.Hosts)
               {
                  if ((null == HostAddress) && (host.IsLocal))
                  {
                     return JoinFoundHost(host);
                  }
                  else if ((null != HostAddress) && (host.Address.Equals(HostAddress)))
                  {
                     return JoinFoundHost(host);
                  }
               }
            }
         }
         // Reached when the store or its host list is null or no host matched; the message says
         // "(local)" when no address was given, and the address is attached as the error's target
         // object.
         lastError = new ErrorRecord(
            new Exception(string.Format("Host {0} not found in group list.", null == HostAddress ? "(local)" : HostAddress.ToString())),
            "",
            ErrorCategory.InvalidArgument,
            HostAddress
         );
         return false;
      }
      internal bool JoinFoundHost(IHost host)
      {
         try
         {
            host.Refresh();
            host.Start();
            // The null check plus == true means only an explicit true waits.
            if (Wait != null && Wait == true)
            {
               // Polls by refreshing the host until its Status reads Active; the loop has no other
               // exit.
               while (host.Status != HostStatus.Active)
               {
                  host.Refresh();
               }
            }
            return true;
         }
         catch (CantCompleteCommandException)
         {
            // Catch clauses are tried in order, so this specific type is matched before
            // ClientManagementException and Exception, and is reported as an already-joined host
            // with InvalidArgument.
            lastError = new ErrorRecord(
               new Exception("Host " + host.Address.ToString() + " already joined to the SYDAVAN store."),
               "",
               ErrorCategory.InvalidArgument,
               host
            );
            return false;
         }
         catch (Sydavan.ClientMgt.ClientManagementException clientManEx)
         {
            // Other client-management failures keep the original exception and are reported as
            // InvalidOperation with the host as target.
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
            // Any remaining exception, including one from Refresh, is reported the same way, so
            // JoinFoundHost returns false instead of throwing.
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
