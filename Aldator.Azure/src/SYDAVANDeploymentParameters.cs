/*
 * Models an Azure Resource Manager deployment parameters document. ParametersRoot holds the
 * schema, the content version and a SYDAVANDeploymentParameters. Every member of that class is a
 * wrapper with one "value" member, giving each parameter the {"name": {"value": ...}} shape such
 * files use. Metadata and helper members carry JsonIgnore and no DataMember, so both
 * System.Text.Json and data-contract serializers leave them out. SydavanPorts alone computes its
 * value, from five port numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Aldator.Azure
{
    /// <summary>
    /// Under a data-contract serializer the JSON keys are the DataMember names below, not the
    /// property names. A key is therefore changed only in its attribute.
    /// </summary>
    [DataContract]
    public class SYDAVANDeploymentParameters
    {
        /// <summary>
        /// Every wrapper is created up front so callers can assign .Value without null checks.
        /// Values then hold type defaults: null strings, false flags and zero counts, with Metadata
        /// left null. With all five ports at zero, the SydavanPorts getter throws, so the ports
        /// must be set before serializing.
        /// </summary>
        public SYDAVANDeploymentParameters()
        {
            ResourceGroup = new ResourceGroup();
            Location = new Location();
            DeploymentName = new DeploymentName();
            WindowsServerImageSku = new WindowsServerImageSku();
            VirtualNetworkName = new VirtualNetworkName();
            VirtualNetworkAddress = new VirtualNetworkAddress();
            ClientAppSubnet = new ClientAppSubnet();
            DeploymentSubnet = new DeploymentSubnet();
            DoesDeploymentSubnetExist = new DoesDeploymentSubnetExist();
            DeploymentSubnetName = new DeploymentSubnetName();
            NetworkSecurityGroupName = new NetworkSecurityGroupName();
            VMSize = new VmSize();
            NumberOfSYDAVANInstances = new NumberOfSYDAVANInstances();
            UseProximityPlacementGroup = new UseProximityPlacementGroup();
            AdminUserName = new AdminUsername();
            AdminPassword = new AdminPassword();
            PublicIPUsage = new PublicIPUsage();
            PIPPrefixName = new PIPPrefixName();
            UsePrivateGateway = new UsePrivateGateway();
            ArtifactsPublicUrl = new ArtifactsPublicUrl();
            SydavanInstallerFileName = new SydavanInstallerFileName();
            SydavanLicenseKey = new SydavanLicenseKey();
            SydavanPorts = new SydavanPorts();
            EnableAcceleratedNetworking = new EnableAcceleratedNetworking();
            EnableClientRestService = new EnableClientRestService();
            InstallLatestSYDAVANVersion = new InstallLatestSYDAVANVersion();
            PriorityOrderForNSGRules = new PriorityOrderForNSGRules();
            ArtifactsResourceGroup = new ArtifactsResourceGroup();
            ArtifactsStorageAccountName = new ArtifactsStorageAccountName();
            ArtifactsContainerName = new ArtifactsContainerName();
            DeploymentUniqueId = new DeploymentUniqueId();
        }

        [DataMember(Name = "resourceGroup")]
        public ResourceGroup ResourceGroup { get; set; }

        [DataMember(Name = "location")]
        public Location Location { get; set; }

        [DataMember(Name = "deploymentName")]
        public DeploymentName DeploymentName { get; set; }

        /// <summary>
        /// This key keeps its capital W, unlike the camel-case keys of most members.
        /// </summary>
        [DataMember(Name = "WindowsServerImageSku")]
        public WindowsServerImageSku WindowsServerImageSku { get; set; }

        [DataMember(Name = "virtualNetworkName")]
        public VirtualNetworkName VirtualNetworkName { get; set; }

        [DataMember(Name = "virtualNetworkAddress")]
        public VirtualNetworkAddress VirtualNetworkAddress { get; set; }

        [DataMember(Name = "clientAppSubnet")]
        public ClientAppSubnet ClientAppSubnet { get; set; }

        [DataMember(Name = "deploymentSubnet")]
        public DeploymentSubnet DeploymentSubnet { get; set; }

        [DataMember(Name = "doesDeploymentSubnetExist")]
        public DoesDeploymentSubnetExist DoesDeploymentSubnetExist { get; set; }

        [DataMember(Name = "deploymentSubnetName")]
        public DeploymentSubnetName DeploymentSubnetName { get; set; }

        [DataMember(Name = "networkSecurityGroupName")]
        public NetworkSecurityGroupName NetworkSecurityGroupName { get; set; }

        [DataMember(Name = "vmSize")]
        public VmSize VMSize { get; set; }

        [DataMember(Name = "numberOfSYDAVANInstances")]
        public NumberOfSYDAVANInstances NumberOfSYDAVANInstances { get; set; }

        [DataMember(Name = "useProximityPlacementGroup")]
        public UseProximityPlacementGroup UseProximityPlacementGroup { get; set; }

        [DataMember(Name = "adminUsername")]
        public AdminUsername AdminUserName { get; set; }

        [DataMember(Name = "adminPassword")]
        public AdminPassword AdminPassword { get; set; }

        [DataMember(Name = "publicIPUsage")]
        public PublicIPUsage PublicIPUsage { get; set; }

        /// <summary>
        /// This key is also capitalized, matching the property name exactly.
        /// </summary>
        [DataMember(Name = "PIPPrefixName")]
        public PIPPrefixName PIPPrefixName { get; set; }

        [DataMember(Name = "usePrivateGateway")]
        public UsePrivateGateway UsePrivateGateway { get; set; }

        [DataMember(Name = "artifactsPublicUrl")]
        public ArtifactsPublicUrl ArtifactsPublicUrl { get; set; }

        [DataMember(Name = "sydavanInstallerFileName")]
        public SydavanInstallerFileName SydavanInstallerFileName { get; set; }

        [DataMember(Name = "sydavanLicenseKey")]
        public SydavanLicenseKey SydavanLicenseKey { get; set; }

        /// <summary>
        /// This value is computed from five port properties rather than stored.
        /// </summary>
        [DataMember(Name = "sydavanPorts")]
        public SydavanPorts SydavanPorts { get; set; }

        [DataMember(Name = "enableAcceleratedNetworking")]
        public EnableAcceleratedNetworking EnableAcceleratedNetworking { get; set; }

        [DataMember(Name = "enableClientRestService")]
        public EnableClientRestService EnableClientRestService { get; set; }

        [DataMember(Name = "installLatestSYDAVANVersion")]
        public InstallLatestSYDAVANVersion InstallLatestSYDAVANVersion { get; set; }

        [DataMember(Name = "priorityOrderForNSGRules")]
        public PriorityOrderForNSGRules PriorityOrderForNSGRules { get; set; }

        [DataMember(Name = "artifactsResourceGroup")]
        public ArtifactsResourceGroup ArtifactsResourceGroup { get; set; }

        [DataMember(Name = "artifactsStorageAccountName")]
        public ArtifactsStorageAccountName ArtifactsStorageAccountName { get; set; }

        [DataMember(Name = "artifactsContainerName")]
        public ArtifactsContainerName ArtifactsContainerName { get; set; }

        [DataMember(Name = "deploymentUniqueId")]
        public DeploymentUniqueId DeploymentUniqueId { get; set; }

        /// <summary>
        /// ClientIPs has JsonIgnore and no DataMember, so it is never written. Unlike the wrappers,
        /// the constructor does not create it, so it starts null.
        /// </summary>
        [JsonIgnore]
        public List<string> ClientIPs { get; set; }
    }

    /// <summary>
    /// This has the same single-value shape as the other wrappers, and Value is written out as is.
    /// </summary>
    [DataContract]
    public class AdminPassword
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class AdminUsername
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class ArtifactsContainerName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class ArtifactsPublicUrl
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class ArtifactsResourceGroup
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class ArtifactsStorageAccountName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// Adds IsExist and Name beside the value. Serialization ignores both, so they only carry state
    /// between callers in the process.
    /// </summary>
    [DataContract]
    public class ClientAppSubnet
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;

        [JsonIgnore]
        public bool IsExist;

        [JsonIgnore]
        public string Name;
    }

    [DataContract]
    public class DeploymentName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class WindowsServerImageSku
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }


    /// <summary>
    /// A serialized bool, separate from DeploymentSubnet.IsExist, which is never written. Nothing
    /// here keeps the two in step.
    /// </summary>
    [DataContract]
    public class DoesDeploymentSubnetExist
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// Has the same extra unserialized IsExist and Name fields as ClientAppSubnet.
    /// </summary>
    [DataContract]
    public class DeploymentSubnet
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;

        [JsonIgnore]
        public bool IsExist;

        [JsonIgnore]
        public string Name;
    }

    [DataContract]
    public class DeploymentSubnetName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class DeploymentUniqueId
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// Boolean wrappers like this default to false, so the feature is off in the output unless set.
    /// </summary>
    [DataContract]
    public class EnableAcceleratedNetworking
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class EnableClientRestService
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class InstallLatestSYDAVANVersion
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class Location
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class NetworkSecurityGroupName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// Because the wrapper always exists, an unset count goes out as 0 rather than being absent.
    /// </summary>
    [DataContract]
    public class NumberOfSYDAVANInstances
    {
        [DataMember(Name = "value")]
        public int Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class PIPPrefixName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// A plain int with no range check here; 0 is sent when it is unset.
    /// </summary>
    [DataContract]
    public class PriorityOrderForNSGRules
    {
        [DataMember(Name = "value")]
        public int Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// A free-form string; no allowed values are enforced here.
    /// </summary>
    [DataContract]
    public class PublicIPUsage
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class ResourceGroup
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class SydavanInstallerFileName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class SydavanLicenseKey
    {
        [DataMember(Name = "value")]
        public string Value;
        [JsonIgnore]
        public Metadata Metadata;
    }

    /// <summary>
    /// Unlike the other wrappers, the serialized value is not stored. It is built on read from five
    /// ignored port properties, which must be consecutive.
    /// </summary>
    [DataContract]
    public class SydavanPorts
    {
        [JsonIgnore]
        public Metadata Metadata;

        /// <summary>
        /// This property is get-only, and reading it during serialization validates the ports and
        /// returns the range.
        /// </summary>
        [DataMember(Name = "value")]
        public string Value
        {
            get
            {
                // Each port must equal ManagementPort plus its position. With ManagementPort 720
                // the others must be 721, 722, 723 and 724. Any gap, reordering or duplicate
                // throws ArgumentException instead of yielding a range.
                if (ManagementPort + 1 != ServerPort ||
                    ManagementPort + 2 != InterconnectPort ||
                    ManagementPort + 3 != SecureManagementPort ||
                    ManagementPort + 4 != SecureServerPort)
                {
                    throw new ArgumentException("Invalid port range. AldaTor ports' values must following the order: Management Port, Server Port, Interconnect Port, Secure Management Port, and Secure Server Port and each next value should be for 1 more than the previous value (e.g. 720, 721, 722, 723, 723).");
                }

                // Only the two ends appear, as in "720-724"; the check above fixes the ports in
                // between.
                return $"{ManagementPort}-{SecureServerPort}";
            }
        }
        /// <summary>
        /// These five ports carry JsonIgnore and no DataMember, so only the combined range string
        /// leaves the object.
        /// </summary>
        [JsonIgnore]
        public int ManagementPort { get; set; }

        [JsonIgnore]
        public int ServerPort { get; set; }

        [JsonIgnore]
        public int InterconnectPort { get; set; }

        [JsonIgnore]
        public int SecureManagementPort { get; set; }

        [JsonIgnore]
        public int SecureServerPort { get; set; }
    }

    [DataContract]
    public class UsePrivateGateway
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class UseProximityPlacementGroup
    {
        [DataMember(Name = "value")]
        public bool Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class VirtualNetworkAddress
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class VirtualNetworkName
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }

    [DataContract]
    public class VmSize
    {
        [DataMember(Name = "value")]
        public string Value;

        [JsonIgnore]
        public Metadata Metadata;
    }


    /// <summary>
    /// Description is a DataMember, but every field that references a Metadata is excluded from
    /// serialization. It is therefore never emitted through these wrappers.
    /// </summary>
    [DataContract]
    public class Metadata
    {
        [DataMember(Name = "Description")]
        public string Description;
    }

    /// <summary>
    /// The top-level document: schema, content version and the parameter set, laid out as a
    /// deployment parameters file.
    /// </summary>
    [DataContract]
    public class ParametersRoot
    {
        /// <summary>
        /// Field initializers fix the schema and content version, so only Parameters needs setting.
        /// The "$schema" key cannot be a C# identifier, which is why the name is given explicitly.
        /// </summary>
        [DataMember(Name = "$schema")]
        public string Schema = "https://schema.management.azure.com/schemas/2019-04-01/deploymentParameters.json#";

        [DataMember(Name = "contentVersion")]
        public string ContentVersion = "1.0.0.0";

        /// <summary>
        /// This is null until assigned; nothing here creates it.
        /// </summary>
        [DataMember(Name = "parameters")]
        public SYDAVANDeploymentParameters Parameters;
    }

}
