using System;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Status of the local store, a remote store or the remote client configuration.
  /// </summary>
  public enum StoreStatus
  {
    /// <summary>the status can't be determined (no connection to the service)</summary>
    Unknown = 0,
    /// <summary>the store is running (a remote store: connected to its data source)</summary>
    Active,
    /// <summary>the store is not running (a remote store: not connected)</summary>
    Inactive,
    /// <summary>the store is running but not ready to answer requests</summary>
    NotReady,
    /// <summary>the store is running but only answers reads</summary>
    ReadOnly,
    /// <summary>the connection to the store is lost</summary>
    Disconnected
  }

  /// <summary>
  /// How a remote store is accessed.
  /// </summary>
  public enum RemoteStoreAccessMode
  {
    Standard = 0,
    Push,
    Pull
  }

  /// <summary>
  /// How the client reaches a remote store's gateways.
  /// </summary>
  public enum RemoteStoreConnectionType
  {
    ManualGateways = 0,
    StoreAccessProvider,
    Request
  }

  /// <summary>
  /// Which gateways a store access configuration uses.
  /// </summary>
  public enum StoreAccessGatewayType
  {
    Private = 0,
    Public,
    PublicSSL
  }

  /// <summary>
  /// Operations of Climgt_set_store_acc_info.
  /// </summary>
  public enum StoreAccessOperations
  {
    STOREACC_UPDATE = 1,
    STOREACC_SELECT,
    STOREACC_DESELECT,
    STOREACC_REMOVE
  }

  /// <summary>
  /// Status codes of the management library (a positive code is success).
  /// </summary>
  internal enum StateServerErrors
  {
    CANT_OPEN = -1,
    CANT_ACCESS = -2,
    BAD_VALUE = -3,
    CANT_COMPLETE = -4,
    BAD_ARGS = -5,
    CANT_INITIALIZE = -6,
    CANT_READ = -7,
    CANT_CREATE = -8,
    CANT_ALLOCATE = -9,
    BUSY = -10,
    LOCAL_ONLY = -11,
    LICENSE = -12,
    NOT_FOUND = -13,
    ALREADY_EXISTS = -14,
    CANT_REMOVE = -15,
    CANT_WRITE = -16
  }

  internal enum ReturnCode
  {
    SS_ERR = StateServerErrors.CANT_COMPLETE
  }

  internal enum TestStoreErrorValues
  {
    ERR_STORE_NOT_ACTIVE = BadParameterErrorValues.ERR_STORE_NOT_ACTIVE,
    ERR_TEST_FAILED = BadParameterErrorValues.ERR_TEST_FAILED,
    ERR_TEST_NOT_STARTED = BadParameterErrorValues.ERR_TEST_NOT_STARTED
  }

  internal struct RemoteStoreDescription
  {
    public Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO store_info;
    public StoreAccessDescription store_acc_desc;
  }

  internal struct StoreAccessDescription
  {
    public Sydavan.ClientMgt.PInvoke.MGTI_STORE_ACC_INFO mgti_wrapper;
  }

  internal struct RemoteStoreInfo
  {
    public string name;
    public Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_INFO mgti_wrapper;
  }

  internal struct RemoteStoreStats
  {
    public string name;
    public Sydavan.ClientMgt.PInvoke.MGTI_REM_STORE_STATS mgti_wrapper;
  }

  internal struct RemoteClientDescription
  {
    public Sydavan.ClientMgt.PInvoke.MGTI_REMCLI_CONFIG mgti_wrapper;
  }

  public delegate void RemoteClientListChangedEventHandler(EventArgs eventArgs);
}
