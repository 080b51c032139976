using System;
using System.Collections;
using System.Net;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for accessing an enumerable list of AldaTor StateServer gateways.
  /// </summary>
  public interface IGatewayCollection : ICollection
  {
    IGateway this[int index] { get; }
    void Add(IPAddress ip, int serverPort);
    void Remove(IPAddress ip, int serverPort);
    void Refresh();

    void Populate();

    IAsyncResult BeginPopulate(AsyncCallback callback, object asyncState);
    void EndPopulate(IAsyncResult asyncResult);
  }
}
