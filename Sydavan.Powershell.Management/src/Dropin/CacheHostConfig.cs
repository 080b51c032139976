/*
 * Holds one cache host's configuration as an object for the pipeline: network settings that can be
 * edited, plus status, version, license limits, feature flags and peers that can only be read. The
 * constructor taking HostParameters fills both groups and is the one Get-CacheHostConfig uses; the
 * other constructor fills only the read-only group. The settable properties are exactly the ones
 * SetCacheHostConfig copies into a new HostParameters, so a config that is read, edited and passed
 * to Set-CacheHostConfig carries those values to the host and leaves the read-only ones behind.
 */
using System;
using System.Net;
using Sydavan.ClientMgt;

namespace Sydavan.Powershell.Management.Dropin
{
 public class CacheHostConfig
 {
  /// <summary>
  /// These fields are assigned only in the constructors and exposed through get-only properties, so
  /// this class never changes them after construction.
  /// </summary>
  private IPAddress address;
  private HostStatus status;
  private Version serverVersion;
  private IPAddress[] interfaces;
  private DateTime licenseKeyExpirationDate;
  private DateTime maintenanceExpirationDate;
  private Version licensedVersion;
  private uint maxLicensedHosts;
  private uint maxLicensedRemCli;
  private uint maxServerUnitLicenses;
  private uint maxServerUnitLicensesInUse;
  private bool apiEnabled;
  private bool geoServerLicensed;
  private bool computeServerLicensed;
  private bool managementPackEnabled;
  private PeerCollection peers;

  public IPAddress HostAddress {
   get {
    return address;
   }
  }

  /// <summary>
  /// Copies every value the class exposes from the host's parameter block, including the settable
  /// properties, so the object can go back through Set-CacheHostConfig with its current network
  /// settings and license key.
  /// </summary>
  internal CacheHostConfig(HostParameters parameters) {
   address = parameters.HostAddress;
   status = parameters.Status;
   serverVersion = parameters.ServerVersion;
   interfaces = parameters.Interfaces;
   licenseKeyExpirationDate = parameters.LicenseExpirationDate;
   maintenanceExpirationDate = parameters.MaintenanceExpirationDate;
   licensedVersion = parameters.LicensedVersion;
   maxLicensedHosts = parameters.MaxLicensedHosts;
   maxLicensedRemCli = parameters.MaxLicensedRemCli;
   maxServerUnitLicenses = parameters.MaxServerUnitLicenses;
   maxServerUnitLicensesInUse = parameters.MaxServerUnitLicensesInUse;
   apiEnabled = parameters.APIUsageEnabled;
   geoServerLicensed = parameters.GeoServerLicensed;
   computeServerLicensed = parameters.ComputeServerLicensed;
   managementPackEnabled = parameters.ManagementPackEnabled;
   peers = parameters.PeerIpAddresses;
   NetInterface = parameters.NetInterface;
   SubnetMask = parameters.SubnetMask;
   UseMulticast = parameters.UseMulticast;
   MulticastIP = parameters.MulticastIP;
   InterconnectPort = parameters.InterconnectPort;
   ManagementPort = parameters.ManagementPort;
   ServerPort = parameters.ServerPort;
   AutoJoin = parameters.AutoJoin;
   AcceptSSL = parameters.AcceptSSL;
   GatewayAddress = parameters.GatewayAddress;
   SecureServerPort = parameters.SecureServerPort;
   SecureManagementPort = parameters.SecureManagementPort;
   LicenseKey = parameters.LicenseKey;
  }

  public HostStatus Status {
   get {
    return status;
   }
  }

  public Version ServerVersion {
   get {
    return serverVersion;
   }
  }

  /// <summary>
  /// The settable properties below have no private field of their own; a caller edits them on an
  /// object from Get-CacheHostConfig before passing it to Set-CacheHostConfig.
  /// </summary>
  public IPAddress NetInterface { get; set; }

  public IPAddress SubnetMask { get; set; }

  public bool UseMulticast { get; set; }

  public IPAddress MulticastIP { get; set; }

  public uint InterconnectPort { get; set; }

  public uint ServerPort { get; set; }

  public uint ManagementPort { get; set; }

  public bool AutoJoin { get; set; }

  public bool AcceptSSL { get; set; }

  public IPAddress GatewayAddress { get; set; }

  public uint SecureServerPort { get; set; }

  public uint SecureManagementPort { get; set; }

  /// <summary>
  /// Returns the array stored at construction itself, so changing an element through it changes
  /// what this object reports.
  /// </summary>
  public IPAddress[] Interfaces {
   get {
    return interfaces;
   }
  }

  public string LicenseKey { get; set; }

  public DateTime LicenseExpirationDate {
   get {
    return licenseKeyExpirationDate;
   }
  }

  public DateTime MaintenanceExpirationDate {
   get {
    return maintenanceExpirationDate;
   }
  }

  public Version LicensedVersion {
   get {
    return licensedVersion;
   }
  }

  public uint MaxLicensedHosts {
   get {
    return maxLicensedHosts;
   }
  }

  public uint MaxLicensedRemCli {
   get {
    return maxLicensedRemCli;
   }
  }

  public uint MaxServerUnitLicenses {
   get {
    return maxServerUnitLicenses;
   }
  }

  public uint MaxServerUnitLicensesInUse {
   get {
    return maxServerUnitLicensesInUse;
   }
  }

  public bool APIUsageEnabled {
   get {
    return apiEnabled;
   }
  }

  public bool GeoServerLicensed {
   get {
    return geoServerLicensed;
   }
  }

  public bool ComputeServerLicensed {
   get {
    return computeServerLicensed;
   }
  }

  public bool ManagementPackEnabled {
   get {
    return managementPackEnabled;
   }
  }

  public PeerCollection PeerIpAddresses {
   get {
    return peers;
   }
  }

  /// <summary>
  /// Fills only the read-only state, so the settable properties keep their defaults: null addresses
  /// and license key, zero ports and false flags. If an object built this way is given to
  /// Set-CacheHostConfig, those defaults are what get copied into the HostParameters it builds.
  /// </summary>
  internal CacheHostConfig(IPAddress hostAddress, HostStatus hostStatus, Version hostServerVersion, IPAddress[] availableNetInterfaces, System.DateTime keyExpirationDate, System.DateTime keyMaintenanceExpirationDate, Version keyVersion, uint numMaxLicensedHosts, uint numMaxLicensedRemCli, uint numMaxServerUnitLicenses, uint numMaxServerUnitLicensesInUse, bool isApiEnabled, bool isGeoServerLicensed, bool isComputeServerLicensed, bool isManagementPackEnabled, PeerCollection hostPeers) {
   address = hostAddress;
   status = hostStatus;
   serverVersion = hostServerVersion;
   interfaces = availableNetInterfaces;
   licenseKeyExpirationDate = keyExpirationDate;
   maintenanceExpirationDate = keyMaintenanceExpirationDate;
   licensedVersion = keyVersion;
   maxLicensedHosts = numMaxLicensedHosts;
   maxLicensedRemCli = numMaxLicensedRemCli;
   maxServerUnitLicenses = numMaxServerUnitLicenses;
   maxServerUnitLicensesInUse = numMaxServerUnitLicensesInUse;
   apiEnabled = isApiEnabled;
   geoServerLicensed = isGeoServerLicensed;
   computeServerLicensed = isComputeServerLicensed;
   managementPackEnabled = isManagementPackEnabled;
   peers = hostPeers;
  }
 }
}
