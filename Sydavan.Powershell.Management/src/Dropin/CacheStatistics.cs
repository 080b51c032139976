/*
 * Wraps a host statistics snapshot into a read-only object for the pipeline: addresses, object
 * count and memory, and per-second create, read, update and delete rates. Get-CacheStatistics
 * builds it from HostStatistics, and the other constructor takes the same values one by one.
 */
using System.Collections.Generic;
using System.Net;

namespace Sydavan.Powershell.Management.Dropin
{
 public class CacheStatistics
 {
  private List<IPAddress> addresses;
  private uint count;
  private ulong memory;
  private uint creates;
  private uint reads;
  private uint updates;
  private uint deletes;

  /// <summary>
  /// Returns the stored list itself, so a caller's changes to the list show up in this object.
  /// </summary>
  public List<IPAddress> HostAddresses {
   get {
    return addresses;
   }
  }

  internal CacheStatistics(List<IPAddress> hostAddresses, uint objectCount, ulong objectMemory, uint createsPerSecond, uint readsPerSecond, uint updatesPerSecond, uint deletesPerSecond) {
   addresses = hostAddresses;
   count = objectCount;
   memory = objectMemory;
   creates = createsPerSecond;
   reads = readsPerSecond;
   updates = updatesPerSecond;
   deletes = deletesPerSecond;
  }

  /// <summary>
  /// Copies each statistics member field by field; nothing is recomputed or checked.
  /// </summary>
  internal CacheStatistics(HostStatistics stats) {
   addresses = stats.HostAddresses;
   count = stats.ObjectCount;
   memory = stats.ObjectMemory;
   creates = stats.CreatesPerSecond;
   reads = stats.ReadsPerSecond;
   updates = stats.UpdatesPerSecond;
   deletes = stats.DeletesPerSecond;
  }

  public uint ObjectCount {
   get {
    return count;
   }
  }

  public ulong ObjectMemory {
   get {
    return memory;
   }
  }

  public uint CreatesPerSecond {
   get {
    return creates;
   }
  }

  public uint ReadsPerSecond {
   get {
    return reads;
   }
  }

  public uint UpdatesPerSecond {
   get {
    return updates;
   }
  }

  public uint DeletesPerSecond {
   get {
    return deletes;
   }
  }
 }
}
