/*
 * Backup-AllHosts cmdlet that starts a backup of the local store through the management API.
 * ProcessRecord shows a progress record, calls BackupAllHosts, writes the ErrorRecord left in
 * _error when that call returns false, then marks the progress completed. BackupAllHosts connects,
 * refreshes the host list, fills in defaults for the ID, path, cache selector and size, checks a
 * drive-letter path when there is no remote client configuration, and then calls BackRest.Backup.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.IO;
	using System.Management.Automation;
	using Sydavan.ClientMgt;

    [Cmdlet(VerbsData.Backup, "AllHosts")]
    public class BackupAllHostsCommand : Cmdlet
    {
		/// <summary>
		/// Set just before each false return of BackupAllHosts and read by ProcessRecord right
		/// after that call.
		/// </summary>
		private ErrorRecord _error;

		[Parameter(Mandatory=false,
			Position=0,
			HelpMessage="Backup ID.",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public string BackupID
		{
			get; set;
		}

		[Parameter(Mandatory=false,
			Position=1,
			HelpMessage="Backup Path.",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public string BackupPath
		{
			get; set;
		}

		[Parameter(Mandatory=false,
			Position=2,
			HelpMessage="The NamedCache to Backup.",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public string CacheName
		{
			get; set;
		}

		[Parameter(Mandatory=false,
			Position=3,
			HelpMessage="The max files size of the backup file in megabytes.",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public ulong? MaxSize
		{
			get; set;
		}

        protected override void ProcessRecord ()
        {
            int id = 0;
            string act = "Starting Backup Procedure on All SYDAVAN Hosts.";
            string desc = "SYDAVAN Backup Command Issued.";
            ProgressRecord pr = new ProgressRecord (id, act, desc);
            WriteProgress (pr);

            if (!BackupAllHosts())
            {
                WriteError(_error);
            }

            // The completion record reuses activity id 0, so the progress display closes on
            // failure as well as on success.
            pr.RecordType = ProgressRecordType.Completed;
            WriteProgress (pr);
        }

		internal bool BackupAllHosts ()
		{
			SydavanRoot root = new SydavanRoot ();
			IStore localStore = root.LocalStore;
			if (localStore != null && localStore.Hosts != null) 
			{ 
				localStore.Hosts.Refresh ();

				// BackupID.
				if (String.IsNullOrEmpty (BackupID) == true)
				{
					// The default ID is local time to the minute, so two runs started in the same
					// minute get the same ID.
					BackupID = DateTime.Now.ToString ("yyyyMMdd-HHmm");
				}

				// Backup Path.
				if (String.IsNullOrEmpty (BackupPath) == true)
				{
					// An empty string is turned into null, so Backup receives null and not "".
					BackupPath = null;
				}
				else if (root.RemoteClientConfig == null)
				{
					// Only a path whose second character is ':' (such as "D:\bak") is checked; UNC
					// and relative paths go through unchecked.
					if (BackupPath != null && BackupPath.Length >= 2 && BackupPath [1] == ':')
					{
						DriveInfo destinationDrive;
						try
						{
							// Check if the drive is mapped and the services has access to it.
							destinationDrive = new DriveInfo (BackupPath.Substring (0, 1));
							// Reading AvailableFreeSpace forces access to the drive; any exception
							// here is reported as InvalidArgument against the path.
							ulong driveSize = (ulong)destinationDrive.AvailableFreeSpace;
						}
						catch(Exception ex)
						{
							_error = new ErrorRecord(ex, "", ErrorCategory.InvalidArgument, BackupPath);
							return false;
						}

						// Check driver type, needs to be local.
						if (destinationDrive.DriveType == DriveType.Network)
						{
							_error = new ErrorRecord(new Exception("Network drive type not allowed."), "", ErrorCategory.InvalidArgument, BackupPath);
							return false;
						}
					}
				}

				// Cache Name.
				BackRestAppIdType cache;
				// An empty name maps to All, the literal "All" maps to Default, and any other name
				// maps to UseAppName and is passed on as the name.
				if (String.IsNullOrEmpty (CacheName) == true) {
					cache = BackRestAppIdType.All;
				}
				else if (CacheName.CompareTo("All") == 0)
				{
					cache = BackRestAppIdType.Default;
				}
				else
				{
					cache = BackRestAppIdType.UseAppName;
				}

				// MaxSize, convert megabytes into bytes.
				MaxSize = MaxSize != null ? MaxSize * 1024* 1024 : 0;
	
				try
				{
					// MaxSize is never null here, because a null value was replaced by 0; for
					// example 10 megabytes becomes 10485760 bytes, and the property keeps the byte
					// value afterwards.
					localStore.BackRest.Backup (BackupPath,
					                            BackupID,
					                            cache,
					                            CacheName,
					                            MaxSize.Value);
				}
				catch
				{
					// Every exception from Backup produces this same licensing message, whatever
					// its cause.
					_error = new ErrorRecord(new Exception("The backup operation failed. The AldaTor StateServer Management Pack must be licensed to use this feature."), "", ErrorCategory.InvalidOperation, "");
					return false;
				}

				return true;
			}

			// Reached when there is no local store or it has no host list.
			_error = new ErrorRecord(new Exception("Unable to connect to SYDAVAN store."), "", ErrorCategory.InvalidOperation, "");
			return false;
		}
    }
}
