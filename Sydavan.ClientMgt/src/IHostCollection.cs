using System;
using System.Collections;
using System.Net;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for accessing the hosts of the store (implemented by <see cref="HostCollection"/>).
  /// </summary>
  public interface IHostCollection : ICollection
  {
    event HostChangedEventHandler HostAdded;
    event HostChangedEventHandler HostRemoved;

    IHost this[IPAddress ipAddress] { get; }
    IHost this[int index] { get; }
    bool Contains(IPAddress ipAddress);
    void Refresh();
    IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState);
    void EndRefresh(IAsyncResult asyncResult);
  }
}
