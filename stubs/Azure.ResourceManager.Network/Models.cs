// Stand-in for Azure.ResourceManager.Network (not served): the data types Aldator.Azure reads and writes,
// with their ARM JSON form.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Azure.Core;

namespace Azure.ResourceManager.Network.Models
{
    public abstract class NetworkResourceData
    {
        public ResourceIdentifier Id { get; set; }
        public string Name { get; set; }
        public AzureLocation? Location { get; set; }

        internal JsonObject ToJson()
        {
            var props = new JsonObject();
            WriteProperties(props);
            var obj = new JsonObject { ["name"] = Name, ["properties"] = props };
            if (Location.HasValue) obj["location"] = Location.Value.Name;
            return obj;
        }

        internal void Read(JsonNode json)
        {
            Id = json?["id"] == null ? null : new ResourceIdentifier(json["id"].ToString());
            Name = json?["name"]?.ToString();
            Location = json?["location"] == null ? (AzureLocation?)null : new AzureLocation(json["location"].ToString());
            ReadProperties(json?["properties"] ?? new JsonObject());
        }

        internal abstract void WriteProperties(JsonObject props);
        internal abstract void ReadProperties(JsonNode props);

        internal static JsonArray Strings(IEnumerable<string> values) => values == null ? null : new JsonArray(values.Select(v => (JsonNode)v).ToArray());
        internal static List<string> Strings(JsonNode node) => (node as JsonArray)?.Select(v => v.ToString()).ToList() ?? new List<string>();
        internal static List<T> Items<T>(JsonNode node) where T : NetworkResourceData, new() =>
            (node as JsonArray)?.Select(n => { var item = new T(); item.Read(n); return item; }).ToList() ?? new List<T>();
    }
}

namespace Azure.ResourceManager.Network
{
    using Azure.ResourceManager.Network.Models;

    public class VirtualNetworkData : NetworkResourceData
    {
        public IList<string> AddressPrefixes { get; set; } = new List<string>();
        public IList<SubnetData> Subnets { get; set; } = new List<SubnetData>();

        internal override void WriteProperties(JsonObject props)
        {
            props["addressSpace"] = new JsonObject { ["addressPrefixes"] = Strings(AddressPrefixes) };
            props["subnets"] = new JsonArray(Subnets.Select(s => (JsonNode)s.ToJson()).ToArray());
        }

        internal override void ReadProperties(JsonNode props)
        {
            AddressPrefixes = Strings(props["addressSpace"]?["addressPrefixes"]);
            Subnets = Items<SubnetData>(props["subnets"]);
        }
    }

    public class SubnetData : NetworkResourceData
    {
        public string AddressPrefix { get; set; }
        public NetworkSecurityGroupData NetworkSecurityGroup { get; set; }

        internal override void WriteProperties(JsonObject props)
        {
            props["addressPrefix"] = AddressPrefix;
            if (NetworkSecurityGroup?.Id != null) props["networkSecurityGroup"] = new JsonObject { ["id"] = NetworkSecurityGroup.Id.ToString() };
        }

        internal override void ReadProperties(JsonNode props)
        {
            AddressPrefix = props["addressPrefix"]?.ToString();
            // Only the security group's id is kept when reading, so the returned group has no
            // rules or name, unlike the SDK, which deserializes the whole nested object.
            var nsg = props["networkSecurityGroup"]?["id"];
            NetworkSecurityGroup = nsg == null ? null : new NetworkSecurityGroupData { Id = new ResourceIdentifier(nsg.ToString()) };
        }
    }

    public class NetworkSecurityGroupData : NetworkResourceData
    {
        public IList<SecurityRuleData> SecurityRules { get; set; } = new List<SecurityRuleData>();

        internal override void WriteProperties(JsonObject props) =>
            props["securityRules"] = new JsonArray(SecurityRules.Select(s => (JsonNode)s.ToJson()).ToArray());

        internal override void ReadProperties(JsonNode props) => SecurityRules = Items<SecurityRuleData>(props["securityRules"]);
    }

    public class SecurityRuleData : NetworkResourceData
    {
        public string Description { get; set; }
        /// <summary>
        /// Protocol, Access and Direction are plain strings in this stub, where the SDK types them
        /// as SecurityRuleProtocol, SecurityRuleAccess and SecurityRuleDirection.
        /// </summary>
        public string Protocol { get; set; }
        public string SourcePortRange { get; set; }
        public IList<string> SourcePortRanges { get; set; } = new List<string>();
        public string DestinationPortRange { get; set; }
        public IList<string> DestinationPortRanges { get; set; } = new List<string>();
        public string SourceAddressPrefix { get; set; }
        public IList<string> SourceAddressPrefixes { get; set; } = new List<string>();
        public string DestinationAddressPrefix { get; set; }
        public IList<string> DestinationAddressPrefixes { get; set; } = new List<string>();
        public string Access { get; set; }
        public int? Priority { get; set; }
        public string Direction { get; set; }

        /// <summary>
        /// Writes every property, null ones as JSON null and empty lists as [], whereas the SDK's
        /// serializer leaves unset properties out of the request body.
        /// </summary>
        internal override void WriteProperties(JsonObject props)
        {
            props["description"] = Description;
            props["protocol"] = Protocol;
            props["sourcePortRange"] = SourcePortRange;
            props["sourcePortRanges"] = Strings(SourcePortRanges);
            props["destinationPortRange"] = DestinationPortRange;
            props["destinationPortRanges"] = Strings(DestinationPortRanges);
            props["sourceAddressPrefix"] = SourceAddressPrefix;
            props["sourceAddressPrefixes"] = Strings(SourceAddressPrefixes);
            props["destinationAddressPrefix"] = DestinationAddressPrefix;
            props["destinationAddressPrefixes"] = Strings(DestinationAddressPrefixes);
            props["access"] = Access;
            props["priority"] = Priority;
            props["direction"] = Direction;
        }

        internal override void ReadProperties(JsonNode props)
        {
            Description = props["description"]?.ToString();
            Protocol = props["protocol"]?.ToString();
            SourcePortRange = props["sourcePortRange"]?.ToString();
            SourcePortRanges = Strings(props["sourcePortRanges"]);
            DestinationPortRange = props["destinationPortRange"]?.ToString();
            DestinationPortRanges = Strings(props["destinationPortRanges"]);
            SourceAddressPrefix = props["sourceAddressPrefix"]?.ToString();
            SourceAddressPrefixes = Strings(props["sourceAddressPrefixes"]);
            DestinationAddressPrefix = props["destinationAddressPrefix"]?.ToString();
            DestinationAddressPrefixes = Strings(props["destinationAddressPrefixes"]);
            Access = props["access"]?.ToString();
            Priority = props["priority"] == null ? (int?)null : props["priority"].GetValue<int>();
            Direction = props["direction"]?.ToString();
        }
    }

    public class PublicIPPrefixData : NetworkResourceData
    {
        public string IPPrefix { get; set; }

        internal override void WriteProperties(JsonObject props) => props["ipPrefix"] = IPPrefix;

        internal override void ReadProperties(JsonNode props) => IPPrefix = props["ipPrefix"]?.ToString();
    }

    public class NetworkInterfaceData : NetworkResourceData
    {
        public IList<NetworkInterfaceIPConfigurationData> IPConfigurations { get; set; } = new List<NetworkInterfaceIPConfigurationData>();

        internal override void WriteProperties(JsonObject props) =>
            props["ipConfigurations"] = new JsonArray(IPConfigurations.Select(s => (JsonNode)s.ToJson()).ToArray());

        internal override void ReadProperties(JsonNode props) => IPConfigurations = Items<NetworkInterfaceIPConfigurationData>(props["ipConfigurations"]);
    }

    public class NetworkInterfaceIPConfigurationData : NetworkResourceData
    {
        public string PrivateIPAddress { get; set; }
        public bool? Primary { get; set; }
        public PublicIPAddressData PublicIPAddress { get; set; }
        public SubnetData Subnet { get; set; }

        /// <summary>
        /// Writes only privateIPAddress and primary, so PublicIPAddress and Subnet are read but
        /// never sent back, unlike the SDK, which serializes both references.
        /// </summary>
        internal override void WriteProperties(JsonObject props)
        {
            props["privateIPAddress"] = PrivateIPAddress;
            props["primary"] = Primary;
        }

        internal override void ReadProperties(JsonNode props)
        {
            PrivateIPAddress = props["privateIPAddress"]?.ToString();
            Primary = props["primary"]?.GetValue<bool>();
            var ip = props["publicIPAddress"]?["properties"]?["ipAddress"];
            PublicIPAddress = ip == null ? null : new PublicIPAddressData { IPAddress = ip.ToString() };
            var subnet = props["subnet"]?["id"];
            Subnet = subnet == null ? null : new SubnetData { Id = new ResourceIdentifier(subnet.ToString()) };
        }
    }

    /// <summary>
    /// Holds only the address and does not derive from NetworkResourceData, whereas the SDK's
    /// PublicIPAddressData is a full resource with its own id, name and location.
    /// </summary>
    public class PublicIPAddressData
    {
        public string IPAddress { get; set; }
    }
}
