/*
 * Holds fixed names, defaults and choice lists for the Azure deployment: artifact, script and
 * installer file names, default resource names paired with display labels, default address ranges
 * and subnet names, security rule names, the default VM size and admin name, five default ports,
 * and the size labels offered for virtual networks and subnets.
 */
namespace Aldator.Azure;

public class Constants
{
    // Artifacts / Scripts
    // Setting ALDATOR_AZURE_ARTIFACTS_URL; the published artifacts location when unset.
    public static readonly string ArtifactsPublicUrl = System.Environment.GetEnvironmentVariable("ALDATOR_AZURE_ARTIFACTS_URL") ?? @"https://static.artifacts-host.example/azure_artifacts/";
    /// <summary>
    /// Matches the extension name that ArmClientHandler puts on scale sets, plus the .ps1
    /// extension.
    /// </summary>
    public const string AldaTorCustomScriptFileName = @"ConfigureScaleSetInstance.ps1";
    public const string AldaTorNICName = "SYDAVAN_NIC";
    public const string SydavanInstallerFileName = @"sydavan_setup64.msi";

    // Default values
    public const string DefaultResourceGroupLocation = "East US 2";
    /// <summary>
    /// Each pair holds a display label ending in a (new) marker and the bare resource name that is
    /// actually used.
    /// </summary>
    public static readonly (string displayName, string resourceGroupName) DefaultResourceGroup = ("SYDAVAN-RG-TEST (new)", "SYDAVAN-RG-TEST");
    public static readonly (string displayName, string networkSecurityGroupName) DefaultNetworkSecurityGroup = ("SYDAVAN-NSG (new)", "SYDAVAN-NSG");
    public static readonly (string displayName, string virtualNetworkName) DefaultVirtualNetwork = ("SYDAVAN-VNet (new)", "SYDAVAN-VNet");
    public const string DefaultVirtualNetworkAddressSpace = "10.10.0.0/16";
    /// <summary>
    /// Subnet defaults carry the same (new) marker after the range, so the text is a range plus a
    /// label, not a bare CIDR prefix.
    /// </summary>
    public const string DefaultClientAppSubnet = "10.10.1.0/24 (new)";
    public const string ClientAppSubnetName = "ClientAppSubnet";
    public const string DeploymentSubnetPrefix = "DeploymentSubnet";
    public const string DefaultDeploymentSubnet = "10.10.2.0/24 (new)";

    public const string NSGRuleOne_NameTemplate = "enable-sydavan-ports";
    public const string NSGRuleTwo_NameTemplate = "enable-sydavan-ports-between-sydavan-hosts";
    public const string NSGRuleThree_NameTemplate = "enable-sydavan-ports-for-registered-public-clients";

    public const string DefaultVirtualMachineSize = "Standard_D4as_v5";

    public const string DefaultAdminUserName = "sossadmin";

    /// <summary>
    /// Five consecutive default ports, 720 through 724.
    /// </summary>
    public const int DefaultManagementPort = 720;
    public const int DefaultServerPort = 721;
    public const int DefaultInterconnectPort = 722;
    public const int DefaultSecureManagementPort = 723;
    public const int DefaultSecureServerPort = 724;
    /// <summary>
    /// Each label's address count is 2 to the power of 32 minus the prefix length, so /16 gives
    /// 65,536.
    /// </summary>
    public static string[] VirtualNetworkSizes = new string[]
    {
            "/16 (65,536 addresses)", "/17 (32,768 addresses)", "/18 (16,384 addresses)", "/19 (8,192 addresses)",
            "/20 (4,096 addresses)", "/21 (2,048 addresses)", "/22 (1,024 addresses)", "/23 (512 addresses)"
    };

    /// <summary>
    /// Runs from /24 to /29, 256 down to 8 addresses; GetNextTwoSubnets in ArmClientHandler
    /// allocates /24 blocks only.
    /// </summary>
    public static string[] SubnetSizes = new string[]
    {
            "/24 (256 addresses)", "/25 (128 addresses)", "/26 (64 addresses)", "/27 (32 addresses)", "/28 (16 addresses)",
            "/29 (8 addresses)"
    };
}
