/*
 * Reports the progress of a backup or restore on the local store. ProcessRecord asks
 * GetBackupStatus for a snapshot. A null result means _error was set and is written; otherwise the
 * snapshot goes to the pipeline. BackupStatus copies the counters and paths from the service
 * object once, at construction, so later changes there are not reflected in it.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.Management.Automation;
	using Sydavan.ClientMgt;

	[Cmdlet(VerbsData.Backup, "Status")]
    public class BackupStatusCommand : Cmdlet
    {
		/// <summary>
		/// Filled by GetBackupStatus on every path that returns null, and read by ProcessRecord
		/// only in that case.
		/// </summary>
		private ErrorRecord _error;
        private BackupStatus _status;

        protected override void ProcessRecord()
        {
            _status = GetBackupStatus();
            if (_status == null)
            {
                WriteError(_error);
                return;
            }

            WriteObject(_status);
        }

        /// <summary>
        /// Returns a snapshot only while the status is Backup or Restore. Inactive, any other
        /// status, or a missing store or host list yields null with _error set.
        /// </summary>
        internal BackupStatus GetBackupStatus()
        {
            SydavanRoot root = new SydavanRoot();
            IStore localStore = root.LocalStore;
            if (localStore != null&& localStore.Hosts != null)
            {
                localStore.Hosts.Refresh();
                BackupRestore backRest = localStore.BackRest;
                backRest.Refresh();
                if (backRest.Status == BackRestStatus.Inactive)
                {
                    // Error not in progress.
					_error = new ErrorRecord (new Exception ("Backup not in progress."), "BackupNotInProgress", ErrorCategory.InvalidOperation, backRest);
                    // Inactive means no run is in progress, so there is nothing to report.
                    return null;
                }
                else if (backRest.Status == BackRestStatus.Backup || backRest.Status == BackRestStatus.Restore)
                {
                    return new BackupStatus(backRest);
                }
            }
            else
            {
                _error = new ErrorRecord(new Exception("Unable to connect to AldaTor StateServer store."), "BackupNotInProgress", ErrorCategory.InvalidOperation, null);
                return null;
            }

            // Reached when the status is none of Inactive, Backup or Restore; this case reuses the
            // connection-failure message.
            _error = new ErrorRecord(new Exception("Unable to connect to AldaTor StateServer store."), "BackupNotInProgress", ErrorCategory.InvalidOperation, null);
            return null;
        }
    }

    /// <summary>
    /// Read-only snapshot of one backup or restore run, written to the pipeline as the cmdlet's
    /// result.
    /// </summary>
    public class BackupStatus
    {
        private string _backupId;
        private string _directoryPath;
        private string _summary;
        private ulong _successfullObjectCount;
        private ulong _successfullFileCount;
        private ulong _failedObjectCount;
        private ulong _failedFileCount;

        public string BackupID
        {
            get
            {
                return _backupId;
            }
        }

        public string BackupDirectoryPath
        {
            get
            {
                return _directoryPath;
            }
        }

        public string LastRunSummary
        {
            get
            {
                return _summary;
            }
        }

        public ulong SuccessfullObjectCount
        {
            get
            {
                return _successfullObjectCount;
            }
        }

        public ulong SuccessfullFileCount
        {
            get
            {
                return _successfullFileCount;
            }
        }

        public ulong FailedObjectCount
        {
            get
            {
                return _failedObjectCount;
            }
        }

        public ulong SuccessfullyFileCount
        {
            get
            {
                return _failedFileCount;
            }
        }

        /// <summary>
        /// Copies each value once; backRest must not be null, as its members are read directly.
        /// </summary>
        public BackupStatus(BackupRestore backRest)
        {
            _backupId = backRest.ID;
            _directoryPath = backRest.DirectoryPath;
            _summary = backRest.LastRunSummary;
            _successfullObjectCount = backRest.SuccessfulObjCount;
            _successfullFileCount = backRest.SuccessfulFileCount;
            _failedObjectCount = backRest.FailedObjCount;
            _failedFileCount = backRest.FailedFileCount;
        }
    }
}
