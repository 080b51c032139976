namespace Sydavan.ClientMgt
{
  /// <summary>
  /// current state of a cache server within a grid
  /// View this enumeration as both representing status and potential action to be taken.
  /// </summary>
  public enum HostStatus
  {
    /// <summary>
    /// the state of the host is UNKNOWN
    /// It is most likely that the host is not running
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// the host is not a member of the grid and not started
    /// </summary>
    Inactive,
    /// <summary>
    /// the host is starting
    /// </summary>
    Joining,
    /// <summary>
    /// the host has joined and is running in the grid
    /// </summary>
    Active,
    /// <summary>
    /// the host is being stopped
    /// </summary>
    Leaving,
    /// <summary>
    /// the host is not part of the grid
    /// </summary>
    Isolated,
    /// <summary>
    /// the host is not ready to answer requests
    /// </summary>
    NotReady,
    Disconnected
  }

  internal struct HostDescription
  {
    public Sydavan.ClientMgt.PInvoke.MGTI_HOST_STAT mgti_wrapper;
  }

  public delegate void HostChangedEventHandler(IHost host);
}
