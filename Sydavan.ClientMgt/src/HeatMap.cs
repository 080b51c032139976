using System;

namespace Sydavan.ClientMgt
{
  public enum HeatMapStatus
  {
    /// <summary>
    /// local failure doing query
    /// </summary>
    Null = 0,
    /// <summary>
    /// heat map is idle
    /// </summary>
    Idle,
    /// <summary>
    /// heat is being requested
    /// </summary>
    Busy,
    /// <summary>
    /// hashmap rebalancing is occuring
    /// </summary>
    Moving,
    /// <summary>
    /// waiting for all hosts in sys to be ready
    /// </summary>
    NotReady,
    /// <summary>
    /// pattern is unknown, subscribed to hashing messages 
    /// </summary>
    Unknown
  }

  internal struct HeatMapDescription
  {
    public Sydavan.ClientMgt.PInvoke.MGTI_HMP_STATUS mgti_wrapper;
  }

  /// <summary>
  /// Delegate for handling the HeatMapChanged event.
  /// </summary>
  public delegate void HeatMapChangedEventHandler(EventArgs eventArgs);


}
