/*
 * Holds one instance's network names and addresses as plain strings, not parsed addresses.
 */
namespace Aldator.Azure;

public class InstanceNetworkSettings
{
    public string PublicIP { get; set; }
    public string PrivateIP { get; set; }
    public string DNSName { get; set; }
    public string VNetName { get; set; }
    public string NSGName { get; set; }
    public string AldaTorSubnetName { get; set; }
}
