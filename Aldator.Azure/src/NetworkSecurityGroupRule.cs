/*
 * Mirrors one network security group rule. Each port and address field exists both as a single
 * string and as a list. Nothing here chooses between the two forms or checks Priority.
 */
using System.Collections.Generic;

namespace Aldator.Azure;

public class NetworkSecurityGroupRule
{
    #region Properties
    public string Name { get; set; }
    public string Description { get; set; }
    public string Protocol { get; set; }
    public string SourcePortRange { get; set; }
    public List<string> SourcePortRanges { get; set; }
    public string DestinationPortRange { get; set; }
    public List<string> DestinationPortRanges { get; set; }
    public string SourceAddressPrefix { get; set; }
    public List<string> SourceAddressPrefixes { get; set; }
    public string DestinationAddressPrefix { get; set; }
    public List<string> DestinationAddressPrefixes { get; set; }
    public string Access { get; set; }
    public int Priority { get; set; }
    public string Direction { get; set; }
    #endregion
}
