/*
 * Wraps Azure Resource Manager calls for resource groups, virtual networks, security groups,
 * template deployments and virtual machine scale sets behind methods that report failure instead
 * of throwing. Synchronous methods run their SDK work through Try, which returns a fallback value
 * and fills possibleError. Asynchronous ones run through TryAsync, which returns the error text,
 * or an empty string on success. ResizeOrUpdateScaleSetAsync is not wrapped, so SDK exceptions
 * from it reach its caller. The subscription is looked up once and cached, while the named
 * resource group is fetched again on every call. Callers should test the error text for emptiness,
 * because fallbacks such as an empty list or false also look like ordinary results.
 */
using Azure;
using Azure.Core;
using Azure.ResourceManager;
using Azure.ResourceManager.Compute;
using Azure.ResourceManager.Compute.Models;
using Azure.ResourceManager.Network;
using Azure.ResourceManager.Network.Models;
using Azure.ResourceManager.Resources;
using Azure.ResourceManager.Resources.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Aldator.Azure
{
    /// <summary>
    /// The Azure Resource Manager operations of the controller and the adapter, over the Azure SDK.
    /// </summary>
    public class ArmClientHandler
    {
        // Setting naming the ARM endpoint; Azure's public cloud when unset.
        public const string ArmEndpointSetting = "ALDATOR_AZURE_ARM_ENDPOINT";

        /// <summary>
        /// Scale sets whose names end with this suffix, compared ignoring case, are the ones
        /// GetVMInstances reports as stores; the part before the suffix is the store name.
        /// </summary>
        private const string ScaleSetSuffix = "-AldaTorSet";
        /// <summary>
        /// Tag keys that GetVMInstances reads back from a scale set; UpdateScaleSetPortsAsync also
        /// writes PortsTag.
        /// </summary>
        private const string PortsTag = AzureController.SYDAVAN_PREFIX + "Ports";
        private const string UniqueIdTag = AzureController.SYDAVAN_PREFIX + "DeploymentUniqueId";
        private const string SecurityGroupTag = AzureController.SYDAVAN_PREFIX + "SecurityGroup";
        /// <summary>
        /// With a fixed extension name, each rolling upgrade replaces the same custom-script
        /// extension instead of adding another.
        /// </summary>
        private const string UpgradeExtensionName = "ConfigureScaleSetInstance";

        private readonly ArmClient _armClient;
        /// <summary>
        /// Filled on first use by Subscription and then reused for the life of the handler.
        /// </summary>
        private SubscriptionResource _subscription;

        public ArmClientHandler(string accessToken, DateTimeOffset expiresOn, string subscriptionId)
        {
            // Makes the given subscription id the client's default subscription and uses the
            // supplied token as it stands.
            _armClient = new ArmClient(new StaticTokenCredential(accessToken, expiresOn), subscriptionId, ClientOptions());
        }

        public ArmClientHandler(TokenCredential credential, string accessToken, DateTimeOffset expiresOn)
        {
            // No subscription id is passed, so the default subscription is the one the ArmClient
            // selects. The token given here serves until it nears expiry, and after that the
            // credential supplies new ones.
            _armClient = new ArmClient(new RenewedTokenCredential(new AccessToken(accessToken, expiresOn), credential), null, ClientOptions());
        }

        /// <summary>
        /// The token already acquired while it is valid, then the credential's.
        /// </summary>
        private sealed class RenewedTokenCredential : TokenCredential
        {
            private readonly TokenCredential _credential;
            /// <summary>
            /// Replaced each time the credential is asked for a new token, so later calls reuse the
            /// renewed one.
            /// </summary>
            private AccessToken _token;

            internal RenewedTokenCredential(AccessToken token, TokenCredential credential)
            {
                _token = token;
                _credential = credential;
            }

            /// <summary>
            /// Reuses the held token while more than five minutes remain before it expires. With
            /// six minutes left it is returned as is; with four, the credential is asked and its
            /// token is cached.
            /// </summary>
            public override AccessToken GetToken(TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken) =>
                _token.ExpiresOn > DateTimeOffset.UtcNow.AddMinutes(5) ? _token : (_token = _credential.GetToken(requestContext, cancellationToken));

            /// <summary>
            /// Uses the same five-minute margin as GetToken and shares the one cached token with
            /// it.
            /// </summary>
            public override async ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken) =>
                _token.ExpiresOn > DateTimeOffset.UtcNow.AddMinutes(5) ? _token : (_token = await _credential.GetTokenAsync(requestContext, cancellationToken));
        }

        /// <summary>
        /// Resolves the default subscription once; every resource group lookup goes through it.
        /// </summary>
        private SubscriptionResource Subscription => _subscription ?? (_subscription = _armClient.GetDefaultSubscription());

        private static ArmClientOptions ClientOptions()
        {
            var options = new ArmClientOptions();
            // Read each time a handler is constructed; an unset or empty setting keeps the SDK's
            // default public-cloud environment.
            var endpoint = Environment.GetEnvironmentVariable(ArmEndpointSetting);
            if (!string.IsNullOrEmpty(endpoint))
            {
                // Only the endpoint changes, and the token audience stays the public cloud's. A
                // malformed value makes Uri throw from the constructor.
                options.Environment = new ArmEnvironment(new Uri(endpoint), ArmEnvironment.AzurePublicCloud.Audience);
            }
            return options;
        }

        /// <summary>
        /// Fetches the group on every call. A missing group makes Get throw RequestFailedException,
        /// which the surrounding Try or TryAsync turns into an error message.
        /// </summary>
        private ResourceGroupResource ResourceGroup(string resourceGroupName) => Subscription.GetResourceGroups().Get(resourceGroupName).Value;

        /// <summary>
        /// Keeps the leading message of an Azure SDK exception, without its status, content and headers.
        /// </summary>
        public static string ParseAzureSDKException(string exceptionMessage)
        {
            if (string.IsNullOrEmpty(exceptionMessage))
            {
                return string.Empty;
            }
            // Cuts the message at the first Status: marker, or at Headers: when there is none. For
            // a message reading Not found followed by a Status: 404 line, the result is Not found.
            var end = exceptionMessage.IndexOf("Status:", StringComparison.Ordinal);
            if (end < 0)
            {
                end = exceptionMessage.IndexOf("Headers:", StringComparison.Ordinal);
            }
            // When neither marker is present, the whole message is kept and only trimmed.
            return (end < 0 ? exceptionMessage : exceptionMessage.Substring(0, end)).Trim();
        }

        /// <summary>
        /// Runs action and returns its result with possibleError empty. On any exception it returns
        /// failed and sets possibleError, so callers must test the error text, since an empty list
        /// or false is also the fallback.
        /// </summary>
        private static T Try<T>(Func<T> action, T failed, out string possibleError)
        {
            possibleError = string.Empty;
            try
            {
                return action();
            }
            catch (Exception e)
            {
                // Azure request failures are shortened through ParseAzureSDKException; other
                // exceptions keep their full message.
                possibleError = e is RequestFailedException ? ParseAzureSDKException(e.Message) : e.Message;
                return failed;
            }
        }

        /// <summary>
        /// Async counterpart of Try with no result value: it returns an empty string on success and
        /// the error text otherwise, and no exception escapes it.
        /// </summary>
        private static async Task<string> TryAsync(Func<Task> action)
        {
            try
            {
                await action();
                return string.Empty;
            }
            catch (Exception e)
            {
                return e is RequestFailedException ? ParseAzureSDKException(e.Message) : e.Message;
            }
        }

        /// <summary>
        /// On failure this returns an empty list of location names with possibleError set.
        /// </summary>
        public List<string> GetLocations(out string possibleError) =>
            Try(() => Subscription.GetLocations().Select(l => l.Name).ToList(), new List<string>(), out possibleError);

        public List<string> GetResourceGroups(out string possibleError) =>
            Try(() => Subscription.GetResourceGroups().GetAll().Select(g => g.Data.Name).ToList(), new List<string>(), out possibleError);

        public List<string> GetVirtualNetworks(string resourceGroupName, out string possibleError) =>
            Try(() => ResourceGroup(resourceGroupName).GetVirtualNetworks().GetAll().Select(v => v.Data.Name).ToList(), new List<string>(), out possibleError);

        /// <summary>
        /// Returns the location's short name from AzureLocation.Name, not its display name.
        /// </summary>
        public string GetResourceGroupLocation(string resourceGroupName, out string possibleError) =>
            Try(() => ResourceGroup(resourceGroupName).Data.Location.Name, string.Empty, out possibleError);

        /// <summary>
        /// Reports only the first address prefix of the network, or null if it has none, along with
        /// each subnet's name and single prefix. On failure the result is null plus an empty list.
        /// </summary>
        public (string AddressRange, List<(string Name, string Prefix)> Subnets) GetVNetAddressRangeAndSubnets(string resourceGroupName, string virtualNetworkName, out string possibleError) =>
            Try(() =>
            {
                var vnet = ResourceGroup(resourceGroupName).GetVirtualNetworks().Get(virtualNetworkName).Value.Data;
                return (vnet.AddressPrefixes.FirstOrDefault(), vnet.Subnets.Select(s => (s.Name, s.AddressPrefix)).ToList());
            }, (null, new List<(string Name, string Prefix)>()), out possibleError);

        public bool CreateOrUpdateVirtualNetwork(string resourceGroupName, string securityGroupName, string vnetName, string vnetAddressSpace,
                                                 List<(string Name, string Prefix)> vnetSubnets, out string possibleError) =>
            Try(() =>
            {
                var group = ResourceGroup(resourceGroupName);
                // The named security group must already exist; otherwise Get throws and the method
                // returns false with the error.
                var nsg = group.GetNetworkSecurityGroups().Get(securityGroupName).Value.Data;
                // The network takes the resource group's location and exactly one address prefix,
                // vnetAddressSpace.
                var data = new VirtualNetworkData { Location = group.Data.Location, AddressPrefixes = { vnetAddressSpace } };
                foreach (var subnet in vnetSubnets)
                {
                    // Each subnet is bound to the security group by the group's id alone.
                    data.Subnets.Add(new SubnetData { Name = subnet.Name, AddressPrefix = subnet.Prefix, NetworkSecurityGroup = new NetworkSecurityGroupData { Id = nsg.Id } });
                }
                // Waits for the operation to complete, so true means the network is in place.
                group.GetVirtualNetworks().CreateOrUpdate(WaitUntil.Completed, vnetName, data);
                return true;
            }, false, out possibleError);

        public bool CreateVirtualNetworkIfNotExists(string resourceGroupName, string securityGroupName, string vnetName, string vnetAddressSpace,
                                                    List<(string Name, string Prefix, bool toAdd)> vnetSubnets, out string possibleError)
        {
            // An error from the existence check stops here and returns false before anything is
            // created.
            var exists = Try(() => ResourceGroup(resourceGroupName).GetVirtualNetworks().Exists(vnetName).Value, false, out possibleError);
            if (!string.IsNullOrEmpty(possibleError))
            {
                return false;
            }
            if (!exists)
            {
                // For a new network, every listed subnet is created regardless of its toAdd flag.
                return CreateOrUpdateVirtualNetwork(resourceGroupName, securityGroupName, vnetName, vnetAddressSpace,
                                                    vnetSubnets.Select(s => (s.Name, s.Prefix)).ToList(), out possibleError);
            }
            // For an existing network, the address space is left unchanged. Only subnets flagged
            // toAdd are created or updated, one call each, and each is bound to the security
            // group.
            return Try(() =>
            {
                var group = ResourceGroup(resourceGroupName);
                var nsg = group.GetNetworkSecurityGroups().Get(securityGroupName).Value.Data;
                var subnets = group.GetVirtualNetworks().Get(vnetName).Value.GetSubnets();
                foreach (var subnet in vnetSubnets.Where(s => s.toAdd))
                {
                    subnets.CreateOrUpdate(WaitUntil.Completed, subnet.Name,
                        new SubnetData { Name = subnet.Name, AddressPrefix = subnet.Prefix, NetworkSecurityGroup = new NetworkSecurityGroupData { Id = nsg.Id } });
                }
                return true;
            }, false, out possibleError);
        }

        public List<string> GetNetworkSecurityGroups(string resourceGroupName, out string possibleError) =>
            Try(() => ResourceGroup(resourceGroupName).GetNetworkSecurityGroups().GetAll().Select(n => n.Data.Name).ToList(), new List<string>(), out possibleError);

        public bool CreateResourceGroup(string resourceGroupName, string location, out string possibleError) =>
            Try(() =>
            {
                // CreateOrUpdate with an existing name updates that group instead of failing.
                Subscription.GetResourceGroups().CreateOrUpdate(WaitUntil.Completed, resourceGroupName, new ResourceGroupData(new AzureLocation(location)));
                return true;
            }, false, out possibleError);

        public bool CreateResourceGroupIfNotExists(string resourceGroupName, string location, out string possibleError)
        {
            var exists = Try(() => Subscription.GetResourceGroups().Exists(resourceGroupName).Value, false, out possibleError);
            if (!string.IsNullOrEmpty(possibleError))
            {
                return false;
            }
            // An existing group short-circuits to true without any create call; only a create
            // fills possibleError again.
            return exists || CreateResourceGroup(resourceGroupName, location, out possibleError);
        }

        public bool CreateNetworkSecurityGroupIfNotExists(string resourceGroupName, string networkSecurityGroupName, out string possibleError) =>
            Try(() =>
            {
                var group = ResourceGroup(resourceGroupName);
                // Only a missing group is created, in the resource group's location. An existing
                // group is left unchanged and the method still returns true.
                if (!group.GetNetworkSecurityGroups().Exists(networkSecurityGroupName).Value)
                {
                    group.GetNetworkSecurityGroups().CreateOrUpdate(WaitUntil.Completed, networkSecurityGroupName, new NetworkSecurityGroupData { Location = group.Data.Location });
                }
                return true;
            }, false, out possibleError);

        public bool AddNewRuleToExistingSecurityGroup(string resourceGroupName, string networkSecurityGroupName, NetworkSecurityGroupRule ruleDetails, out string possibleError) =>
            Try(() =>
            {
                // Each plural range or prefix list that is null in ruleDetails becomes an empty
                // list; every other field is copied as given.
                var rule = new SecurityRuleData
                {
                    Name = ruleDetails.Name,
                    Description = ruleDetails.Description,
                    Protocol = ruleDetails.Protocol,
                    SourcePortRange = ruleDetails.SourcePortRange,
                    SourcePortRanges = ruleDetails.SourcePortRanges ?? new List<string>(),
                    DestinationPortRange = ruleDetails.DestinationPortRange,
                    DestinationPortRanges = ruleDetails.DestinationPortRanges ?? new List<string>(),
                    SourceAddressPrefix = ruleDetails.SourceAddressPrefix,
                    SourceAddressPrefixes = ruleDetails.SourceAddressPrefixes ?? new List<string>(),
                    DestinationAddressPrefix = ruleDetails.DestinationAddressPrefix,
                    DestinationAddressPrefixes = ruleDetails.DestinationAddressPrefixes ?? new List<string>(),
                    Access = ruleDetails.Access,
                    Priority = ruleDetails.Priority,
                    Direction = ruleDetails.Direction,
                };
                // The rule is stored under ruleDetails.Name, so a rule of that name already in the
                // group is updated in place.
                ResourceGroup(resourceGroupName).GetNetworkSecurityGroups().Get(networkSecurityGroupName).Value
                    .GetSecurityRules().CreateOrUpdate(WaitUntil.Completed, ruleDetails.Name, rule);
                return true;
            }, false, out possibleError);

        public Task<string> RemoveRuleFromSecurityGroupAsync(string resourceGroupName, string networkSecurityGroupName, string ruleName) =>
            TryAsync(async () =>
            {
                var rules = ResourceGroup(resourceGroupName).GetNetworkSecurityGroups().Get(networkSecurityGroupName).Value.GetSecurityRules();
                // A missing rule is not an error; the method then returns an empty string without
                // deleting anything.
                if (rules.Exists(ruleName).Value)
                {
                    await rules.Get(ruleName).Value.DeleteAsync(WaitUntil.Completed);
                }
            });

        /// <summary>
        /// Deploys the store's master template from the artifacts location with the deployment parameters.
        /// </summary>
        public Task<string> AddNewDeploymentAsync(SYDAVANDeploymentParameters deploymentParams) =>
            TryAsync(async () =>
            {
                // The parameters' data contract gives their ARM names.
                var parameters = Newtonsoft.Json.JsonConvert.SerializeObject(deploymentParams);
                // Incremental mode leaves in place any resources in the group that the template
                // does not name. The template link is built by plain concatenation, so the
                // artifacts URL must end with a slash.
                var properties = new ArmDeploymentProperties(ArmDeploymentMode.Incremental)
                {
                    TemplateLink = new ArmDeploymentTemplateLink { Uri = new Uri(deploymentParams.ArtifactsPublicUrl.Value + "mainTemplate.json") },
                    Parameters = BinaryData.FromString(parameters),
                };
                // For a deployment named Shop with unique id ab12, the name is Shop-ab12-master;
                // calling again with the same values reuses that deployment name.
                var name = deploymentParams.DeploymentName.Value + "-" + deploymentParams.DeploymentUniqueId.Value + "-master";
                var deployments = ResourceGroup(deploymentParams.ResourceGroup.Value).GetArmDeployments();
                // Returns as soon as ARM accepts the deployment; the loop below waits for the
                // outcome.
                await deployments.CreateOrUpdateAsync(WaitUntil.Started, name, new ArmDeploymentContent(properties));
                // Polled by its provisioning state: the served SDK can't read the operation's final result.
                while (true)
                {
                    // Reads the stored deployment every five seconds. Succeeded ends the loop, and
                    // any state other than Failed or Canceled keeps it polling.
                    var state = (await deployments.GetAsync(name)).Value.Data.Properties.ProvisioningState;
                    if (state == ResourcesProvisioningState.Succeeded)
                    {
                        break;
                    }
                    if (state == ResourcesProvisioningState.Failed || state == ResourcesProvisioningState.Canceled)
                    {
                        // TryAsync returns this message to the caller as the error text.
                        throw new InvalidOperationException($"The deployment '{name}' ended {state}.");
                    }
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }
            });

        public Task<string> DeleteExistingDeploymentAsync(string resourceGroupName, string deploymentName) =>
            TryAsync(async () =>
            {
                var deployments = ResourceGroup(resourceGroupName).GetArmDeployments();
                // A missing deployment is skipped, and the method returns an empty result.
                if ((await deployments.ExistsAsync(deploymentName)).Value)
                {
                    // WaitUntil.Started returns once the deletion is accepted, so the deployment
                    // may still exist when this method returns.
                    await (await deployments.GetAsync(deploymentName)).Value.DeleteAsync(WaitUntil.Started);
                }
            });

        /// <summary>
        /// Finds the first two /24 ranges of the virtual network's address space that no subnet uses.
        /// </summary>
        public (string, string) GetNextTwoSubnets(string resourceGroupName, string vnetName, out string possibleError)
        {
            // An error from the lookup is passed straight through as this method's error.
            var details = GetVNetAddressRangeAndSubnets(resourceGroupName, vnetName, out possibleError);
            if (!string.IsNullOrEmpty(possibleError))
            {
                return (null, null);
            }
            // Only the first address prefix is searched. A space narrower than /24, such as /25,
            // cannot hold a /24 block.
            var (start, length) = ParsePrefix(details.AddressRange);
            if (length > 24)
            {
                possibleError = $"The address space {details.AddressRange} of '{vnetName}' is too small for new /24 subnets.";
                return (null, null);
            }
            // Each existing subnet becomes an aligned start address and prefix length for the
            // overlap test.
            var used = details.Subnets.Select(s => ParsePrefix(s.Prefix)).ToList();
            var free = new List<string>();
            for (ulong candidate = start; candidate < start + (1UL << (32 - length)) && free.Count < 2; candidate += 256)
            {
                if (!used.Any(u => candidate < u.Start + (1UL << (32 - u.Length)) && u.Start < candidate + 256))
                {
                    // Rebuilds the dotted form from the top three bytes with a zero last byte.
                    free.Add(new IPAddress(new[] { (byte)(candidate >> 24), (byte)(candidate >> 16), (byte)(candidate >> 8), (byte)0 }) + "/24");
                }
            }
            // There is no partial result: with fewer than two free blocks, both values are null
            // and possibleError is set.
            if (free.Count < 2)
            {
                possibleError = $"The virtual network '{vnetName}' has no two free /24 subnets left.";
                return (null, null);
            }
            return (free[0], free[1]);
        }

        /// <summary>
        /// Parses an IPv4 CIDR string into its network start, as a 32-bit number, and its prefix
        /// length. The input must contain a slash followed by the length, or Split indexing or
        /// Parse throws.
        /// </summary>
        private static (ulong Start, int Length) ParsePrefix(string prefix)
        {
            var parts = prefix.Split('/');
            var bytes = IPAddress.Parse(parts[0]).GetAddressBytes();
            var length = int.Parse(parts[1]);
            var address = (ulong)bytes[0] << 24 | (ulong)bytes[1] << 16 | (ulong)bytes[2] << 8 | bytes[3];
            return (address & ~((1UL << (32 - length)) - 1) & 0xFFFFFFFF, length);
        }

        public Task<string> RemoveSubnetAsync(string resourceGroupName, string vnetName, string subnetName) =>
            TryAsync(async () =>
            {
                var subnets = ResourceGroup(resourceGroupName).GetVirtualNetworks().Get(vnetName).Value.GetSubnets();
                // A missing subnet counts as success, with nothing deleted.
                if (subnets.Exists(subnetName).Value)
                {
                    await subnets.Get(subnetName).Value.DeleteAsync(WaitUntil.Completed);
                }
            });

        /// <summary>
        /// Memory is converted to gigabytes by dividing by 1024, so 16384 MB becomes 16.0. Family
        /// is the second underscore-separated part of the name, such as D4as for Standard_D4as_v5,
        /// or null when the name has no underscore.
        /// </summary>
        public List<AzureVMSizeInfo> GetVirtualMachineSizes(string location, out string possibleError) =>
            Try(() => Subscription.GetVirtualMachineSizes(new AzureLocation(location)).Select(s => new AzureVMSizeInfo
            {
                Name = s.Name,
                Cores = s.NumberOfCores,
                MemoryGB = s.MemoryInMB / 1024.0,
                Family = s.Name.Split('_').ElementAtOrDefault(1),
            }).ToList(), new List<AzureVMSizeInfo>(), out possibleError);

        public List<string> GetPublicIPPrefixes(string resourceGroupName, out string possibleError) =>
            Try(() => ResourceGroup(resourceGroupName).GetPublicIPPrefixes().GetAll().Select(p => p.Data.Name).ToList(), new List<string>(), out possibleError);

        /// <summary>
        /// The first priority at or above the desired one that no rule of the security group holds; -1 on failure.
        /// </summary>
        public int GetNextAvailableRulePriority(string resourceGroupName, string networkSecurityGroupName, int desiredPriority, out string possibleError)
        {
            // Collects every rule's priority, reading a missing priority as 0. On failure, used is
            // null and the method returns -1 with the error from Try.
            var used = Try(() => ResourceGroup(resourceGroupName).GetNetworkSecurityGroups().Get(networkSecurityGroupName).Value
                                     .GetSecurityRules().GetAll().Select(r => r.Data.Priority ?? 0).ToList(), null, out possibleError);
            if (used == null)
            {
                return -1;
            }
            var priority = desiredPriority;
            // Counts up from the desired value past taken priorities; desired 100 with 100 and 101
            // taken gives 102.
            while (used.Contains(priority))
            {
                priority++;
            }
            // A result above 4096 is rejected with its own error and -1.
            if (priority > 4096)
            {
                possibleError = $"No rule priority is free at or above {desiredPriority} in '{networkSecurityGroupName}'.";
                return -1;
            }
            return priority;
        }

        /// <summary>
        /// The stores of the subscription: each scale set named "&lt;store&gt;-AldaTorSet" with its instances.
        /// </summary>
        public List<AldaTorStoreInfo> GetVMInstances(out string possibleError) =>
            Try(() =>
            {
                // Scans every scale set in the subscription, not just one resource group.
                var stores = new List<AldaTorStoreInfo>();
                foreach (var scaleSet in Subscription.GetVirtualMachineScaleSets())
                {
                    var data = scaleSet.Data;
                    // Only names ending in the suffix, in any letter case, count; for
                    // Shop-AldaTorSet the store name is Shop.
                    if (!data.Name.EndsWith(ScaleSetSuffix, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var storeName = data.Name.Substring(0, data.Name.Length - ScaleSetSuffix.Length);
                    var resourceGroupName = scaleSet.Id.ResourceGroupName;
                    // A missing tag leaves its value null, and the store and its instances carry
                    // that null forward.
                    data.Tags.TryGetValue(PortsTag, out var ports);
                    data.Tags.TryGetValue(UniqueIdTag, out var uniqueId);
                    data.Tags.TryGetValue(SecurityGroupTag, out var securityGroup);
                    var store = new AldaTorStoreInfo
                    {
                        StoreName = storeName,
                        ResourceGroup = resourceGroupName,
                        Location = data.Location.Name,
                        AllowedClientIPList = new List<string>(),
                        DeploymentDetails = new AzureDeploymentDetails
                        {
                            DeploymentName = storeName,
                            UniqueDeploymentName = uniqueId,
                            VMSSName = data.Name,
                            DeploymentStatus = data.ProvisioningState,
                        },
                    };
                    // Looked up once per store and used for every instance's network interfaces.
                    var group = ResourceGroup(resourceGroupName);
                    foreach (var vm in scaleSet.GetVirtualMachineScaleSetVms().GetAll())
                    {
                        var instance = new AzureVMInstance
                        {
                            DeploymentName = storeName,
                            ResourceGroup = resourceGroupName,
                            ComputerName = vm.Data.OSProfile?.ComputerName,
                            UniqueInstanceID = vm.Data.Name,
                            Location = data.Location.Name,
                            VMSize = data.Sku?.Name,
                            DNSName = vm.Data.OSProfile?.ComputerName,
                            InstanceStatus = vm.Data.ProvisioningState,
                            SYDAVANPorts = ports,
                            SecurityGroup = securityGroup,
                        };
                        // Takes the first IP configuration across the instance's network
                        // interfaces. An instance with none keeps its IP and subnet fields unset.
                        var ipConfiguration = group.GetVirtualMachineScaleSetNetworkInterfaces(data.Name, vm.Data.InstanceId).GetAll()
                            .SelectMany(n => n.Data.IPConfigurations).FirstOrDefault();
                        if (ipConfiguration != null)
                        {
                            instance.PrivateIP = IPAddress.Parse(ipConfiguration.PrivateIPAddress);
                            // An instance without a public address gets IPAddress.None instead of
                            // null.
                            instance.PublicIP = ipConfiguration.PublicIPAddress == null ? IPAddress.None : IPAddress.Parse(ipConfiguration.PublicIPAddress.IPAddress);
                            instance.SubnetName = ipConfiguration.Subnet?.Id?.Name;
                            // The virtual network is the parent of the subnet id. Each instance
                            // with a configuration sets it again on the store, so the last one
                            // wins.
                            store.VirtualNetwork = ipConfiguration.Subnet?.Id?.Parent?.Name;
                        }
                        store.ScaleSetInstances.Add(instance);
                    }
                    stores.Add(store);
                }
                return stores;
            }, new List<AldaTorStoreInfo>(), out possibleError);

        /// <summary>
        /// Throws RequestFailedException when the group or scale set is missing. The callers here
        /// rely on their surrounding TryAsync for that, except ResizeOrUpdateScaleSetAsync.
        /// </summary>
        private VirtualMachineScaleSetResource ScaleSet(string resourceGroupName, string scaleSetName) =>
            ResourceGroup(resourceGroupName).GetVirtualMachineScaleSets().Get(scaleSetName).Value;

        public async Task ResizeOrUpdateScaleSetAsync(string resourceGroupName, string scaleSetName, int newScaleSetSize, string vmSize)
        {
            var scaleSet = ScaleSet(resourceGroupName, scaleSetName);
            // An empty vmSize keeps the current size, and the tier is always carried over, so in
            // that case only the capacity changes. Because this method is not wrapped in TryAsync,
            // failures reach the caller as exceptions.
            var patch = new VirtualMachineScaleSetPatch
            {
                Sku = new ComputeSku { Name = string.IsNullOrEmpty(vmSize) ? scaleSet.Data.Sku.Name : vmSize, Capacity = newScaleSetSize, Tier = scaleSet.Data.Sku.Tier },
            };
            await scaleSet.UpdateAsync(WaitUntil.Completed, patch);
        }

        public Task<string> DeleteScaleSetAsync(string resourceGroupName, string scaleSetName) =>
            TryAsync(async () =>
            {
                var scaleSets = ResourceGroup(resourceGroupName).GetVirtualMachineScaleSets();
                // A missing scale set counts as success.
                if ((await scaleSets.ExistsAsync(scaleSetName)).Value)
                {
                    await (await scaleSets.GetAsync(scaleSetName)).Value.DeleteAsync(WaitUntil.Completed);
                }
            });

        public Task<string> RebootScaleSetInstanceAsync(string resourceGroupName, string scaleSetName, IEnumerable<string> instanceIds) =>
            TryAsync(async () =>
            {
                // Copies the ids into the request's list before the single restart call, which
                // waits for completion.
                var ids = new VirtualMachineScaleSetVmInstanceIds();
                foreach (var id in instanceIds)
                {
                    ids.InstanceIds.Add(id);
                }
                await ScaleSet(resourceGroupName, scaleSetName).RestartAsync(WaitUntil.Completed, ids);
            });

        public Task<string> RemoveProximityPlacementGroupAsync(string resourceGroupName, string proximityPlacementGroupName) =>
            TryAsync(async () =>
            {
                var groups = ResourceGroup(resourceGroupName).GetProximityPlacementGroups();
                // A missing proximity placement group is skipped and counts as success.
                if ((await groups.ExistsAsync(proximityPlacementGroupName)).Value)
                {
                    await (await groups.GetAsync(proximityPlacementGroupName)).Value.DeleteAsync(WaitUntil.Completed);
                }
            });

        /// <summary>
        /// Puts the upgrade script on the scale set as its custom-script extension and rolls it out instance by instance.
        /// </summary>
        public Task<string> RunRollingUpgradeWithCustomScriptAsync(string resourceGroupName, string deploymentName, string scaleSetName, string upgradeScriptFileUri) =>
            TryAsync(async () =>
            {
                var scaleSet = ScaleSet(resourceGroupName, scaleSetName);
                // The settings JSON lists the script URI for download and runs the script's file
                // name with -Upgrade and the deployment name. For a URI ending in
                // ConfigureScaleSetInstance.ps1?v=1, the file name is
                // ConfigureScaleSetInstance.ps1, since the query is not part of AbsolutePath.
                var extension = new VirtualMachineScaleSetExtensionData
                {
                    Publisher = "Microsoft.Compute",
                    ExtensionType = "CustomScriptExtension",
                    TypeHandlerVersion = "1.10",
                    Settings = BinaryData.FromString(
                        "{\"fileUris\":[\"" + upgradeScriptFileUri + "\"],\"commandToExecute\":\"powershell -ExecutionPolicy Unrestricted -File " +
                        Path.GetFileName(new Uri(upgradeScriptFileUri).AbsolutePath) + " -Upgrade " + deploymentName + "\"}"),
                };
                // The extension is written to the scale set before the upgrade starts, so the
                // rollout that follows runs with it.
                await scaleSet.GetVirtualMachineScaleSetExtensions().CreateOrUpdateAsync(WaitUntil.Completed, UpgradeExtensionName, extension);
                // Waits for the rolling extension upgrade to complete, so the returned text
                // reflects its outcome.
                await scaleSet.StartExtensionUpgradeVirtualMachineScaleSetRollingUpgradeAsync(WaitUntil.Completed);
            });

        /// <summary>
        /// Sets the store's gateway port range ("management-secure server") on its scale set.
        /// </summary>
        public Task<string> UpdateScaleSetPortsAsync(string resourceGroupName, string scaleSetName, string ports) =>
            TryAsync(async () =>
            {
                var scaleSet = ScaleSet(resourceGroupName, scaleSetName);
                var patch = new VirtualMachineScaleSetPatch();
                // Copies every existing tag first, so the patch carries the full tag set with only
                // the ports entry changed or added. GetVMInstances later reads this value back as
                // each instance's SYDAVANPorts.
                foreach (var tag in scaleSet.Data.Tags)
                {
                    patch.Tags[tag.Key] = tag.Value;
                }
                patch.Tags[PortsTag] = ports;
                await scaleSet.UpdateAsync(WaitUntil.Completed, patch);
            });

        /// <summary>
        /// Deletes the single given instance and waits for the deletion to finish.
        /// </summary>
        public Task<string> DeleteScaleSetInstanceAsync(string resourceGroupName, string scaleSetName, string instanceId) =>
            TryAsync(() => ScaleSet(resourceGroupName, scaleSetName).DeleteInstancesAsync(WaitUntil.Completed, new VirtualMachineScaleSetVmInstanceRequiredIds(new[] { instanceId })));

        /// <summary>
        /// Cancels the rolling upgrade on the named scale set and waits for the cancellation to
        /// finish.
        /// </summary>
        public Task<string> CancelRollingUpgradeAsync(string resourceGroupName, string deploymentName, string scaleSetName) =>
            TryAsync(() => ScaleSet(resourceGroupName, scaleSetName).CancelVirtualMachineScaleSetRollingUpgradeAsync(WaitUntil.Completed));
    }
}
