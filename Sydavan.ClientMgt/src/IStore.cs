/*
 * Describes management of the local store. It exposes the host collection, backup and restore,
 * heat map, remote clients, store-wide status and per-second counters, plus whole-store operations
 * such as starting, stopping and restarting all hosts, clearing objects and testing. Long
 * operations come as a blocking method and a Begin/End pair. QueueAsyncCallback takes a callback
 * and state in the same shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for managing the local AldaTor StateServer store (implemented by <see cref="Store"/>).
  /// </summary>
  public interface IStore
  {
    event StoreChangedEventHandler StoreStatusChanged;
    event StoreChangedEventHandler StoreStatisticsChanged;
    /// <summary>
    /// Reports a change in the local host's availability as a single boolean, separately from the
    /// status and statistics events.
    /// </summary>
    event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;

    IHostCollection Hosts { get; }
    BackupRestore BackRest { get; }
    HeatMapCollection HeatMap { get; }
    RemoteClientCollection RemoteClients { get; }
    /// <summary>
    /// Settable, unlike the status and counters that follow.
    /// </summary>
    bool AutoRefresh { get; set; }
    StoreStatus Status { get; }
    uint ObjectCount { get; }
    ulong ObjectMemoryKBytes { get; }
    uint ObjectMemoryMegabytes { get; }
    uint PartitionCount { get; }
    uint CreatesPerSecond { get; }
    uint ReadsPerSecond { get; }
    uint UpdatesPerSecond { get; }
    uint DeletesPerSecond { get; }
    uint ActiveHostCount { get; }
    uint PostsPerSecond { get; }
    uint SmisPerSecond { get; }
    string StoreName { get; }

    /// <summary>
    /// App names come back as a StringCollection, while namespace details come back as a generic
    /// list of NamespaceInfo.
    /// </summary>
    StringCollection GetAppNames();
    IAsyncResult BeginGetAppNames(AsyncCallback callback, object asyncState);
    StringCollection EndGetAppNames(IAsyncResult asyncResult);
    IList<NamespaceInfo> GetNamespaceInfo();
    IAsyncResult BeginGetNamespaceInfo(AsyncCallback callback, object asyncState);
    IList<NamespaceInfo> EndGetNamespaceInfo(IAsyncResult asyncResult);
    void Refresh();
    IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState);
    void EndRefresh(IAsyncResult asyncResult);
    void StopAllHosts();
    IAsyncResult BeginStopAllHosts(AsyncCallback callback, object asyncState);
    void EndStopAllHosts(IAsyncResult asyncResult);
    void StartAllHosts();
    IAsyncResult BeginStartAllHosts(AsyncCallback callback, object asyncState);
    void EndStartAllHosts(IAsyncResult asyncResult);
    void RestartAllHosts();
    IAsyncResult BeginRestartAllHosts(AsyncCallback callback, object asyncState);
    void EndRestartAllHosts(IAsyncResult asyncResult);
    void ClearAllObjects();
    IAsyncResult BeginClearAllObjects(AsyncCallback callback, object asyncState);
    void EndClearAllObjects(IAsyncResult asyncResult);
    void TestStore();
    IAsyncResult BeginTestStore(AsyncCallback callback, object asyncState);
    void EndTestStore(IAsyncResult asyncResult);
    void QueueAsyncCallback(AsyncCallback callback, object asyncState);
  }

  /// <summary>
  /// Handlers receive the store whose status or statistics changed.
  /// </summary>
  public delegate void StoreChangedEventHandler(IStore store);

  public delegate void LocalHostAvailabilityChangedHandler(bool available);
}
