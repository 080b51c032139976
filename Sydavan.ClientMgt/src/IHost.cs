/*
 * Describes management of a single host. It has three change events, read-only status and
 * identity, and commands for refresh, update, start, stop, restart, peer connection, peer-group
 * creation and disconnection. Each command comes as a blocking method and a Begin/End pair.
 * Interface, subnet, ports, multicast, licence key, memory limit and related settings are
 * settable, while licence terms, versions and activity counters are read-only. IComparable lets
 * hosts be sorted.
 */
using System;
using System.Net;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Interface for managing one host of the store (implemented by <see cref="Host"/>).
  /// </summary>
  public interface IHost : IComparable
  {
    /// <summary>
    /// The three events share one handler type and differ only in what changed: status, statistics
    /// or configurable parameters.
    /// </summary>
    event HostChangedEventHandler HostStatusChanged;
    event HostChangedEventHandler HostStatisticsChanged;
    event HostChangedEventHandler HostParametersChanged;

    IPAddress Address { get; }
    IPAddress[] Interfaces { get; }
    HostStatus Status { get; }
    bool IsLocal { get; }
    IHost GetUpdatableCopy();
    void Refresh();
    /// <summary>
    /// Each operation follows the .NET asynchronous pattern: Begin takes a callback and state and
    /// returns an IAsyncResult, which is then passed to the matching End.
    /// </summary>
    IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState);
    void EndRefresh(IAsyncResult asyncResult);
    void Update();
    IAsyncResult BeginUpdate(AsyncCallback callback, object asyncState);
    void EndUpdate(IAsyncResult asyncResult);
    void Start();
    IAsyncResult BeginStart(AsyncCallback callback, object asyncState);
    void EndStart(IAsyncResult asyncResult);
    void Stop();
    IAsyncResult BeginStop(AsyncCallback callback, object asyncState);
    void EndStop(IAsyncResult asyncResult);
    void RestartService();
    IAsyncResult BeginRestartService(AsyncCallback callback, object asyncState);
    void EndRestartService(IAsyncResult asyncResult);
    void ConnectToPeers();
    IAsyncResult BeginConnectToPeers(AsyncCallback callback, object asyncState);
    void EndConnectToPeers(IAsyncResult asyncResult);
    void CreatePeerGroup();
    IAsyncResult BeginCreatePeerGroup(AsyncCallback callback, object asyncState);
    void EndCreatePeerGroup(IAsyncResult asyncResult);
    void DisconnectFromPeers();
    IAsyncResult BeginDisconnectFromPeers(AsyncCallback callback, object asyncState);
    void EndDisconnectFromPeers(IAsyncResult asyncResult);

    /// <summary>
    /// Settable network, port and licence values start here; the read-only properties further down
    /// report licence terms, versions and live counters.
    /// </summary>
    IPAddress NetInterface { get; set; }
    IPAddress SubnetMask { get; set; }
    bool IsSameSubnet(IPAddress addr);
    IPAddress SubnetDefault { get; }
    IPAddress MulticastIP { get; set; }
    uint ServerPort { get; set; }
    uint InterconnectPort { get; set; }
    uint ManagementPort { get; set; }
    IPAddress GatewayAddress { get; set; }
    uint SecureServerPort { get; set; }
    uint SecureMgtPort { get; set; }
    string LicenseKey { get; set; }
    uint MaxStoreMemory { get; set; }
    bool AutoJoin { get; set; }
    DateTime MaintenanceExpirationDate { get; }
    DateTime LicenseExpirationDate { get; }
    Version LicensedVersion { get; }
    uint MaxLicensedHost { get; }
    uint MaxLicensedRemCli { get; }
    bool GeoServerLicensed { get; }
    GeoServerLicensing GeoServerLicenseMode { get; }
    bool GridComputingLicensed { get; }
    bool StreamServerLicensed { get; }
    Version ServerVersion { get; }
    uint ObjectCount { get; }
    /// <summary>
    /// Object memory is offered in two units: kilobytes as a ulong and megabytes as a uint.
    /// </summary>
    ulong ObjectMemoryKBytes { get; }
    uint ObjectMemoryMegabytes { get; }
    uint CreatesPerSecond { get; }
    uint ReadsPerSecond { get; }
    uint UpdatesPerSecond { get; }
    uint DeletesPerSecond { get; }
    bool ManagementPackEnabled { get; }
    bool ApiUsageEnabled { get; }
    bool InMemoryDatabaseEnabled { get; }
    /// <summary>
    /// Settable, alongside the MulticastIP address above.
    /// </summary>
    bool UseMulticast { get; set; }
    PeerCollection PeerIpAddresses { get; }
    string LocalStoreName { get; set; }
    IPAddress EventHandlerIP { get; }
    bool AcceptSSL { get; set; }
    uint MaxServerUnitLicenses { get; }
    uint HostUnitLicenses { get; }
    uint NumServerUnitLicensesInUse { get; }
  }
}
