/*
 * Starts a restore of backed-up data into the local store through its BackRest object.
 * RestoreAllHosts refreshes the host list, normalises and checks RestorePath, and maps CacheName
 * to a BackRestAppIdType. It then calls Restore with the path, backup ID, type, name and overwrite
 * flag. When the path fails its drive checks or the store or host list is null, it returns false
 * with the reason in _error, and ProcessRecord writes that error inside the progress bracket.
 */
using System;
using System.IO;
using System.Management.Automation;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management
{
   // restore all hosts
   [Cmdlet(VerbsData.Restore, "AllHosts")]
   public class RestoreAllHostsCommand : Cmdlet
   {
      /// <summary>
      /// Holds the reason for the latest false return from RestoreAllHosts.
      /// </summary>
      private ErrorRecord _error;

      //public params/properties/vars
      [    Parameter(
            Mandatory = false,
            Position = 0,
            HelpMessage = "Backup ID.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public string BackupID { get; set; }
      [    Parameter(
            Mandatory = false,
            Position = 1,
            HelpMessage = "Backup Path.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public string RestorePath { get; set; }
      [    Parameter(
            Mandatory = false,
            Position = 2,
            HelpMessage = "The NamedCache to restore.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public string CacheName { get; set; }
      /// <summary>
      /// Mandatory yet Nullable; if it still arrives as null, the Restore call treats it as false.
      /// </summary>
      [    Parameter(
            Mandatory = true,
            Position = 3,
            HelpMessage = "True/false dictates whether objects currently in the SYDAVAN store will be overwritten.",
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true
         )
      ]
      public Nullable<bool> OverwriteObjects { get; set; }

      //cmdlet processing
      protected override void ProcessRecord()
      {
         ProgressRecord progress;
         int progressRecordId = 0;
         string activity = "Starting Restore Procedure on All SYDAVAN Hosts.";
         string statusDescription = "SYDAVAN Restore Command Issued.";
         //make and write a new ProgressRecord
         progress = new ProgressRecord(progressRecordId, activity, statusDescription);
         WriteProgress(progress);

         //restore all hosts in the local host's group list
         if(!RestoreAllHosts())
         {
            WriteError(_error);
         }

         //clear progress bar when finished
         progress.RecordType = ProgressRecordType.Completed;
         WriteProgress(progress);
      }

      //public methods
      //none

      //internal private methods
      internal bool RestoreAllHosts()
      {
         SydavanRoot m_root = new SydavanRoot();
         IStore m_store = m_root.LocalStore;
         if (null != m_store)
         {
            if (null != m_store.Hosts)
            {
               m_store.Hosts.Refresh();
               // An empty path is turned into null, so Restore receives null for both missing and
               // empty input.
               if (string.IsNullOrEmpty(RestorePath))
               {
                  RestorePath = null;
               }
               else if (m_root.RemoteClientConfig == null && RestorePath != null && RestorePath.Length >= 2 && RestorePath[1] == ':')
               {
                  // The drive check runs only when RemoteClientConfig is null and the path has a
                  // colon as its second character; for example, "D:\backups" checks drive "D",
                  // while UNC or relative paths skip the check.
                  DriveInfo available;
                  try
                  {
                     available = new DriveInfo(RestorePath.Substring(0, 1));
                     // Reading AvailableFreeSpace queries the drive, so an invalid, missing or
                     // unready drive throws here and is reported as InvalidArgument against the
                     // path.
                     long check = available.AvailableFreeSpace;
                  }
                  catch (Exception ex)
                  {
                     _error = new ErrorRecord(
                        ex,
                        "",
                        ErrorCategory.InvalidArgument,
                        RestorePath
                     );
                     return false;
                  }
                  // Network drives are rejected; any other drive type continues to the restore.
                  if (available.DriveType == DriveType.Network)
                  {
                     _error = new ErrorRecord(
                        new Exception("Network drive type not allowed."),
                        "",
                        ErrorCategory.InvalidArgument,
                        RestorePath
                     );
                     return false;
                  }
               }
               BackRestAppIdType appType;
               // A null or empty CacheName maps to All; the string "All", compared with the
               // culture-sensitive and case-sensitive String.CompareTo, maps to Default; any other
               // name maps to UseAppName.
               if (string.IsNullOrEmpty(CacheName))
               {
                  appType = BackRestAppIdType.All;
               }
               else if (CacheName.CompareTo("All") == 0)
               {
                  appType = BackRestAppIdType.Default;
               }
               else
               {
                  appType = BackRestAppIdType.UseAppName;
               }
               // CacheName is passed through unchanged even when it is null or "All"; a null
               // OverwriteObjects becomes false.
               m_store.BackRest.Restore(RestorePath, BackupID, appType, CacheName, OverwriteObjects.HasValue ? (bool)OverwriteObjects : false);
               return true;
            }
         }
         // Reached only when the store or its host list is null, since every path inside the
         // host-list block returns.
         _error = new ErrorRecord(
            new Exception("Unable to connect to SYDAVAN store."),
            "",
            ErrorCategory.InvalidOperation,
            ""
         );
         return false;
      }
   }
}
