/*
 * Looks up one host by its mandatory IP address in the local store and emits a HostParameters
 * snapshot of its configuration and licence data, or writes an error. ProcessRecord calls
 * GetHostParameters, which refreshes the host list, checks membership with Contains, walks the
 * list and hands the matching host to CreateParameters. Each path that returns null sets lastError
 * first, so ProcessRecord can write it directly.
 */
using System;
using System.Net;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // gets the host parameters of a local host or a remote host that is a member of the SYDAVAN group.
   [Cmdlet(VerbsCommon.Get, "HostParameters")]
   public class GetHostParametersCommand : Cmdlet
   {
      //local vars
      private ErrorRecord lastError;

      //public params/properties/vars
      [
            Parameter(
               Mandatory = true,
               Position = 0,
               HelpMessage = "Target Host's IP Address",
               ValueFromPipeline = true,
               ValueFromPipelineByPropertyName = true
            )
      ]
      public IPAddress HostAddress { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         HostParameters hostParams = GetHostParameters();
         if (null != hostParams)
         {
            //emit the object
            WriteObject(hostParams);
         }
         else
         {
            //or write the error
            WriteError(lastError);
         }
      }

      //public methods
      public ErrorRecord GetLastError()
      {
         return lastError;
      }

      //internal non-public methods
      internal HostParameters GetHostParameters()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               // Contains decides which error is reported: a miss gives "not found in group list",
               // while a hit that the loop below fails to match falls through to "Store
               // unavailable."
               if (m_store.Hosts.Contains(HostAddress))
               {
                  foreach (IHost host in m_store.Hosts)
                  {
                     // Each host is refreshed before its address is compared, so every host up to
                     // and including the match is refreshed, not only the target.
                     host.Refresh();
                     if (host.Address.Equals(HostAddress))
                     {
                        return CreateParameters(host);
                     }
                  }
               }
               else
               {
                  lastError = new ErrorRecord(
                     new Exception("Host " + HostAddress.ToString() + " not found in group list."),
                     "",
                     ErrorCategory.InvalidArgument,
                     HostAddress
                  );
                  return null;
               }
            }
         }
         // Reached when the store or its host list is null, or when Contains found the address but
         // no host's Address equalled it.
         lastError = new ErrorRecord(
            new Exception("Store unavailable."),
            "",
            ErrorCategory.InvalidArgument,
            HostAddress
         );
         return null;
      }
      
      /// <summary>
      /// Both expiration dates are read inside their own try blocks before the object is built, so
      /// a failure reading either one is handled here instead of inside the object initializer.
      /// </summary>
      private HostParameters CreateParameters(IHost host)
      {
         DateTime licenseExpDate;
         try
         {
            licenseExpDate = host.LicenseExpirationDate;
         }
         catch (NullDateException)
         {
            // A NullDateException is not treated as an error; the date becomes default(DateTime),
            // which is DateTime.MinValue.
            licenseExpDate = new DateTime();
         }
         catch (Exception ex)
         {
            // Any other failure reading the date abandons the snapshot with ObjectNotFound and
            // returns null, which ProcessRecord reports as an error.
            lastError = new ErrorRecord(
               ex,
               "",
               ErrorCategory.ObjectNotFound,
               HostAddress
            );
            return null;
         }
         DateTime maintExpDate;
         try
         {
            maintExpDate = host.MaintenanceExpirationDate;
         }
         catch (NullDateException)
         {
            maintExpDate = new DateTime();
         }
         catch (Exception ex)
         {
            lastError = new ErrorRecord(
               ex,
               "",
               ErrorCategory.ObjectNotFound,
               HostAddress
            );
            return null;
         }
         // Values that HostParameters keeps read-only go positionally into its constructor, and
         // the rest go through the initializer. Several names change on the way: MaxLicensedHost
         // feeds MaxLicensedHosts, NumServerUnitLicensesInUse feeds MaxServerUnitLicensesInUse,
         // GridComputingLicensed feeds ComputeServerLicensed, ApiUsageEnabled feeds
         // APIUsageEnabled, and SecureMgtPort feeds SecureManagementPort.
         return new HostParameters(
            host.Address,
            host.Status,
            host.ServerVersion,
            host.Interfaces,
            licenseExpDate,
            maintExpDate,
            host.LicensedVersion,
            host.MaxLicensedHost,
            host.MaxLicensedRemCli,
            host.MaxServerUnitLicenses,
            host.NumServerUnitLicensesInUse,
            host.ApiUsageEnabled,
            host.GeoServerLicensed,
            host.GridComputingLicensed,
            host.ManagementPackEnabled,
            host.PeerIpAddresses
         )
         {
            NetInterface = host.NetInterface,
            SubnetMask = host.SubnetMask,
            UseMulticast = host.UseMulticast,
            MulticastIP = host.MulticastIP,
            InterconnectPort = host.InterconnectPort,
            ManagementPort = host.ManagementPort,
            ServerPort = host.ServerPort,
            AutoJoin = host.AutoJoin,
            AcceptSSL = host.AcceptSSL,
            GatewayAddress = host.GatewayAddress,
            SecureServerPort = host.SecureServerPort,
            SecureManagementPort = host.SecureMgtPort,
            LicenseKey = host.LicenseKey
         };
      }
   }
}
