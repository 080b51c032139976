namespace Sydavan.ClientMgt
{
  public enum BackRestResult
  {
    Ok = 0,
    Cancelled,
    Error
  }

  public enum BackRestAppIdType
  {
    All = 0,
    Default,
    UseAppName
  };

  /// <summary>
  /// This enum defines StateServer-specific BackupRestore errors.
  /// </summary>
  public enum BackRestErrorValues
  {
    /// <summary>
    /// Failure to initialize BackupRestore thread.
    /// </summary>
    ERR_BR_CANT_INIT = 50,
    /// <summary>
    /// the AppID argument is invalid
    /// </summary>
    ERR_BR_BAD_ARG_APP_ID = 52,
    /// <summary>
    /// the Append argument is neither True nor False
    /// </summary>
    ERR_BR_BAD_ARG_BOOL = 53,
    /// <summary>
    /// the provided dirPath exceeds the maximum allowed length
    /// </summary>
    ERR_BR_BAD_ARG_DIR_PATH = 73,
    /// <summary>
    /// an argument provided for a File ID is invalid
    /// </summary>
    ERR_BR_BAD_ARG_FILE_ID = 74,
    /// <summary>
    /// an unexpected null argument was provided as an argument
    /// </summary>
    ERR_BR_BAD_ARG_NULL = 55,
    /// <summary>
    /// the operation argument is not Backup or Restore
    /// </summary>
    ERR_BR_BAD_ARG_WRONG_OP = 75,
    /// <summary>
    /// error accessing backup or restore folder
    /// </summary>
    ERR_BR_CANT_ACCESS = 57,
    /// <summary>
    /// internal error within the service affecting backup
    /// </summary>
    ERR_BR_INTERNAL_ERROR = 61,
    /// <summary>
    /// a backup or restore operation is already in progress
    /// </summary>
    ERR_BR_IN_PROGRESS = 65,
    /// <summary>
    /// no backup or restore is currently in progress
    /// </summary>
    ERR_BR_NOT_IN_PROGRESS = 66,
    /// <summary>
    /// insufficient local memory to complete request
    /// </summary>
    ERR_BR_LOW_LOCAL_MEM = 59,
    /// <summary>
    /// local client timed out during restore for namespace
    /// </summary>
    ERR_BR_TIMEOUT = 62,
    /// <summary>
    /// insufficient store memory to complete restore request
    /// </summary>
    ERR_BR_LOW_STORE_MEM = 58,
    /// <summary>
    /// backup/restore is not licensed
    /// </summary>
    ERR_BR_NOT_LICENSED = 60,
    /// <summary>
    /// restore unavailable because store is not active
    /// </summary>
    ERR_BR_NOT_READY = 64,
    /// <summary>
    /// non existent or invalid backup or restore directory
    /// </summary>
    ERR_BR_DIRECTORY = 67,
    /// <summary>
    /// the backup file already exists
    /// </summary>
    ERR_BR_BACKUP_FILE_EXISTS = 69,
    /// <summary>
    /// a non-existent, invalid or corrupted backup file
    /// </summary>
    ERR_BR_FILE = 68,
    /// <summary>
    /// error backing up a specific object
    /// </summary>
    ERR_BR_BACKUP_OBJECT = 70,
    /// <summary>
    /// error restoring files into the store
    /// </summary>
    ERR_BR_RESTORE_FILES = 71
  }

  public enum BackRestStatus
  {
    Inactive = 0x1,
    Backup,
    Restore

  }

  public delegate void BackRestCompleteEventHandler(BackupRestore backrest);
  public delegate void BackRestChangedEventHandler(BackupRestore backrest);
}
