/*
 * Holds the client's remote stores, indexed by position or by name. It raises events on additions
 * and removals and offers refresh, add, remove and the bulk StartAll, SyncAll and StopAll.
 */
using System;
using System.Collections;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for accessing the remote stores of this client (implemented by <see cref="RemoteStoreCollection"/>).
  /// </summary>
  public interface IRemoteStoreCollection : ICollection
  {
    event RemoteStoreChangedEventHandler RemoteStoreAdded;
    event RemoteStoreChangedEventHandler RemoteStoreRemoved;

    IRemoteStore this[int index] { get; }
    IRemoteStore this[string name] { get; }
    void Refresh();
    IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState);
    void EndRefresh(IAsyncResult asyncResult);
    /// <summary>
    /// There are three ways to add a store: by management port and bootstrap gateway alone, with an
    /// explicit access mode and encryption flag, or by StoreAccess instead of a gateway. Remove
    /// needs only the name.
    /// </summary>
    void Add(string storeName, int managementPort, IGateway bootstrapGateway);
    void Add(string storeName, int managementPort, IGateway bootstrapGateway, RemoteStoreAccessMode accessMode, bool encrypt);
    void Add(string storeName, StoreAccess storeAccess, RemoteStoreAccessMode accessMode, bool encrypt);
    void Remove(string storeName);
    void StartAll();
    void SyncAll();
    void StopAll();
  }
}
