/*
 * Set-CacheHostConfig sends new settings for one host through SetHostParameterCommand. Each
 * setting is a nullable parameter, so one left out reaches the command as null rather than as zero
 * or false. A whole CacheHostConfig, such as one read by Get-CacheHostConfig and then edited, can
 * also be given. Its settable values are copied into a HostParameters and handed over together
 * with the single parameters, while the target host stays HostAddress.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Sydavan.Powershell.Management.Dropin;
using System.Net;
using NativeRemoteClientParams = Sydavan.Powershell.Management.RemoteClientParameters;

namespace Sydavan.Powershell.Management.Dropin
{
 [CmdletAttribute("Set", "CacheHostConfig")]
 public class SetCacheHostConfig : Cmdlet
 {
  /// <summary>
  /// When a CacheHostConfig is piped in, this can bind by property name from its HostAddress.
  /// </summary>
  [Parameter(Mandatory = true, Position = 0, HelpMessage = "Target Host's IP Address", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress HostAddress { get; set; }

  [Parameter(Mandatory = false, Position = 1, HelpMessage = "Local or Target Host's Network Interface", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress NetInterface { get; set; }

  [Parameter(Mandatory = false, Position = 2, HelpMessage = "The SYDAVAN Host's Subnet Mask. Default 255.255.255.0", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress SubnetMask { get; set; }

  /// <summary>
  /// Nullable so that an omitted switch can be told apart from an explicit false; the defaults
  /// named in the help messages are not applied by this class.
  /// </summary>
  [Parameter(Mandatory = false, Position = 3, HelpMessage = "Enable or Disable Multicast. Default true (Enabled)", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public bool? UseMulticast { get; set; }

  [Parameter(Mandatory = false, Position = 4, HelpMessage = "The Multicast IP Address. Default 224.0.0.17", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress MulticastAddress { get; set; }

  [Parameter(Mandatory = false, Position = 5, HelpMessage = "Interconnect Port. Default 722", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public uint? InterconnectPort { get; set; }

  /// <summary>
  /// Positions do not follow declaration order: ServerPort takes position 6 and ManagementPort
  /// takes 7.
  /// </summary>
  [Parameter(Mandatory = false, Position = 7, HelpMessage = "Management Port. Default 720", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public uint? ManagementPort { get; set; }

  [Parameter(Mandatory = false, Position = 6, HelpMessage = "Server Port. Default 721", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public uint? ServerPort { get; set; }

  [Parameter(Mandatory = false, Position = 8, HelpMessage = "Auto Join this Host on Service Start. Default 0", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public bool? AutoJoin { get; set; }

  [Parameter(Mandatory = false, Position = 9, HelpMessage = "Accept secure connections. Default 0", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public bool? AcceptSecure { get; set; }

  [Parameter(Mandatory = false, Position = 10, HelpMessage = "Gateway IP Address. Default 255.255.255.255", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public IPAddress GatewayAddress { get; set; }

  [Parameter(Mandatory = false, Position = 11, HelpMessage = "Secure Server Port. Default 724", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public uint? SecureServerPort { get; set; }

  [Parameter(Mandatory = false, Position = 12, HelpMessage = "Secure Management Port. Default 723", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public uint? SecureManagementPort { get; set; }

  [Parameter(Mandatory = false, Position = 13, HelpMessage = "License key. Default NULL", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public string LicenseKey { get; set; }

  [Parameter(Mandatory = false, Position = 14, HelpMessage = "CacheHostConfigObject.", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
  public CacheHostConfig CacheHostConfig { get; set; }

  protected override void ProcessRecord() {
   SetHostParameterCommand command = new SetHostParameterCommand();
   // Gives the inner command this cmdlet's runtime, so whatever it writes goes through this
   // cmdlet's pipeline.
   command.CommandRuntime = CommandRuntime;
   command.HostAddress = HostAddress;
   command.NetInterface = NetInterface;
   command.SubnetMask = SubnetMask;
   command.UseMulticast = UseMulticast;
   command.MulticastAddress = MulticastAddress;
   command.InterconnectPort = InterconnectPort;
   command.ManagementPort = ManagementPort;
   command.ServerPort = ServerPort;
   command.AutoJoin = AutoJoin;
   command.AcceptSecure = AcceptSecure;
   command.GatewayAddress = GatewayAddress;
   command.SecureServerPort = SecureServerPort;
   command.SecureManagementPort = SecureManagementPort;
   command.LicenseKey = LicenseKey;
   // Copies only the settable values; the config's status, version, license limits and peers are
   // not sent. The config holds plain values rather than nullable ones, so every one of them is
   // passed, defaults included, even where the matching single parameter was left out.
   if (this.CacheHostConfig != null) {
    CacheHostConfig config = this.CacheHostConfig;
    HostParameters parameters = new HostParameters();
    parameters.NetInterface = config.NetInterface;
    parameters.SubnetMask = config.SubnetMask;
    parameters.UseMulticast = config.UseMulticast;
    parameters.MulticastIP = config.MulticastIP;
    parameters.InterconnectPort = config.InterconnectPort;
    parameters.ManagementPort = config.ManagementPort;
    parameters.ServerPort = config.ServerPort;
    parameters.AutoJoin = config.AutoJoin;
    parameters.AcceptSSL = config.AcceptSSL;
    parameters.GatewayAddress = config.GatewayAddress;
    parameters.SecureServerPort = config.SecureServerPort;
    parameters.SecureManagementPort = config.SecureManagementPort;
    parameters.LicenseKey = config.LicenseKey;
    command.HostParameters = parameters;
   }
   // Runs only after both kinds of input are set, so the command sees the single parameters and,
   // when one was given, the HostParameters at the same time.
   command.SetHostParameter();
  }
 }
}
