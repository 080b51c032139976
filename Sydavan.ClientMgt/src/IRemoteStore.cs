/*
 * Describes one remote store reachable from this client: its status, sync flag and request rate,
 * its gateways and access settings, and the commands Test, Start, Sync, Stop and Update. Only
 * Refresh has a Begin/End asynchronous pair.
 */
using System;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for managing a remote store (implemented by <see cref="RemoteStore"/>).
  /// </summary>
  public interface IRemoteStore : IComparable
  {
    event RemoteStoreChangedEventHandler RemoteStoreStatusChanged;
    event RemoteStoreChangedEventHandler RemoteStoreStatisticsChanged;

    void Refresh();
    IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState);
    void EndRefresh(IAsyncResult asyncResult);
    string Name { get; }
    StoreStatus Status { get; }
    bool Syncing { get; }
    int RequestRate { get; }
    int ActiveGateways { get; }
    IGatewayCollection Gateways { get; }
    StoreAccess StoreAccessConfig { get; }
    int ManagementPort { get; set; }
    bool AutoStart { get; set; }
    bool UseSSL { get; set; }
    RemoteStoreAccessMode AccessMode { get; }
    bool UseStoreAccessProvider { get; }
    void Test();
    void Start();
    void Sync();
    void Stop();
    void Update();
  }

  /// <summary>
  /// Handlers receive the affected remote store. The same signature serves the status and
  /// statistics events here and the added and removed events of the remote store collection.
  /// </summary>
  public delegate void RemoteStoreChangedEventHandler(IRemoteStore remoteStore);
}
