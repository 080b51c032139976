/*
 * Manages stores as CloudFormation stacks and the EC2 instances those stacks launch. It creates,
 * reads, updates and deletes stacks, and can then poll until a stack reaches a target status and
 * until a TCP port on its instances accepts connections. Store identity travels through tags:
 * stacks carry template-version, SKU and product-version tags that are read back into a
 * StoreConfiguration, while instances carry a store-name tag, a stack-ID tag and a comma-separated
 * port metadata tag. Reads feed the update methods, which change a configuration and resend it.
 * Operations report back through static events seen by every subscriber, whichever controller
 * instance raised them.
 */
using Amazon;
using Amazon.CloudFormation;
using Amazon.CloudFormation.Model;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.Runtime;
using Gateway = Aldator.Aws.Gateway;
using Stack = Amazon.CloudFormation.Model.Stack;
using StackResource = Amazon.CloudFormation.Model.StackResource;
using Tag = Amazon.CloudFormation.Model.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
[assembly: InternalsVisibleTo("AwsEc2.Tests")]
namespace Aldator.Aws
{
    /// <summary>
    /// Holds one CloudFormation client and one EC2 client built from the same credentials and
    /// region; Dispose releases both, so later calls on the instance go to disposed clients.
    /// </summary>
    public class AwsController : IDisposable
    {
        /// <summary>
        /// Tag key on EC2 instances naming the store they belong to; GetInstancesAsync filters on
        /// the key's presence, GetStackIdAsync matches its value, and the literal filter in
        /// GetGatewaysAsync spells the same key.
        /// </summary>
        public const string StoreNameTag = "__sydavan_store_name";
        /// <summary>
        /// Instance tag holding comma-separated integers, a format version first and then ports,
        /// parsed by GetPortsFromTag.
        /// </summary>
        private const string StoreMetadataTag = "__sydavan_metadata";
        /// <summary>
        /// Instance tag whose value GetStackIdAsync returns as the stack identifier for a store.
        /// </summary>
        private const string StackIdTag = "StackID";
        /// <summary>
        /// These three stack tags are written on creation and on new-template updates, and
        /// GetStoreConfigurationAsync reads them back into TemplateVersion, SKU and SydavanVersion.
        /// </summary>
        private const string SydavanCftTemplateVersionTag = "SydavanCftTemplateVersionTag";
        private const string SydavanSkuTag = "SydavanSKU";
        private const string SydavanVersionTag = "SydavanVersion";
        /// <summary>
        /// Highest metadata format version this code parses; a tag reporting a larger version is
        /// rejected rather than misread.
        /// </summary>
        private const int MetadataVersion = 1;
        /// <summary>
        /// Sent as TimeoutInMinutes on stack creation only; update and delete requests carry no
        /// timeout.
        /// </summary>
        private const int OperationTimeoutInMinutes = 10;

        private readonly AmazonCloudFormationClient cloudFormationClient;
        private readonly AmazonEC2Client ec2Client;
        /// <summary>
        /// The credentials and region are kept only to be passed in the store event arguments next
        /// to the configuration or store name.
        /// </summary>
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly RegionEndpoint regionEndpoint;

        static AwsController()
        {
            // The served AWSSDK 4 leaves request and response lists null unless asked; this code expects v3's lists.
            AWSConfigs.InitializeCollections = true;
        }

        /// <summary>
        /// Creates both clients up front from one key pair and region.
        /// </summary>
        public AwsController(string accessKey, string secretKey, RegionEndpoint region)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.regionEndpoint = region;
            cloudFormationClient = new AmazonCloudFormationClient(accessKey, secretKey, region);
            ec2Client = new AmazonEC2Client(accessKey, secretKey, region);
        }
        /// <summary>
        /// Static events: a handler attached once receives notifications from every AwsController
        /// instance, with the raising controller as sender.
        /// </summary>
        public static event EventHandler<AwsStoreCreatedEventArgs> AwsStoreCreated;
        public static event EventHandler<AwsStoreUpdatedEventArgs> AwsStoreUpdated;
        public static event EventHandler<AwsStoreTerminatedEventArgs> AwsStoreTerminated;

        /// <summary>
        /// Sends CreateStack, optionally polls to CREATE_COMPLETE, optionally probes the service
        /// port, then raises AwsStoreCreated. Returns false only when the port probe gives up; in
        /// that case no event is raised and the stack is left in place. Any
        /// OperationCanceledException inside the try deletes the stack before rethrowing.
        /// </summary>
        public async Task<bool> CreateGroupAsync(StoreConfiguration storeConfiguration, bool waitForCompletion = false, bool waitForServiceStartup = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (storeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(storeConfiguration));
            }

            // Parameters come from ToParameterList(false), whereas both update paths use
            // ToParameterList(true). CAPABILITY_IAM acknowledges that the template may create IAM
            // resources, which CloudFormation otherwise refuses.
            var request = new CreateStackRequest
            {
                StackName = storeConfiguration.StoreName,
                TemplateURL = storeConfiguration.TemplateUrl,
                Parameters = storeConfiguration.ToParameterList(false),
                TimeoutInMinutes = OperationTimeoutInMinutes,
                Capabilities = new List<string> { "CAPABILITY_IAM" },
                Tags = new List<Tag>
                {
                    new Tag
                    {
                        Key = SydavanCftTemplateVersionTag,
                        Value = storeConfiguration.TemplateVersion.ToString()
                    },
                    new Tag
                    {
                        Key = SydavanSkuTag,
                        Value = storeConfiguration.SKU
                    },
                    new Tag
                    {
                        Key = SydavanVersionTag,
                        Value = storeConfiguration.SydavanVersion.ToString()
                    }
                }
            };
            // The try spans the create call and every wait, so cancellation at any of these points
            // leads to teardown.
            try
            {
                progress?.Report("Creating AWS resources...");
                await this.cloudFormationClient.CreateStackAsync(request, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
                // Without waitForCompletion the method returns as soon as CloudFormation accepts
                // the request, and the created event fires while resources are still launching.
                if (waitForCompletion)
                {
                    // Checked between steps so a cancel requested during the create call stops
                    // before the long wait and still reaches the cleanup in the catch.
                    cancellationToken.ThrowIfCancellationRequested();
                    progress?.Report("Waiting for store resources to launch. This may take several minutes...");
                    // A rollback or failure status ends this wait with OperationCanceledException,
                    // which the catch below handles exactly like a caller's cancel and so deletes
                    // the stack.
                    await WaitForStoreStatus(storeConfiguration.StoreName, StackStatus.CREATE_COMPLETE, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);

                    progress?.Report("Resources launched!");
                    cancellationToken.ThrowIfCancellationRequested();
                    if (waitForServiceStartup)
                    {
                        progress?.Report("Waiting for AldaTor service to become available. This may take several minutes...");
                        if (await WaitForSydavanServiceStartup(storeConfiguration.StoreName, cancellationToken))
                        {
                            progress?.Report("Service available!");
                        }
                        else
                        {
                            // Returns without raising the created event and without deleting the
                            // stack; it stays in whatever state it reached.
                            return false;
                        }
                    }
                }

                // A cancel arriving after all waits still triggers teardown instead of announcing
                // the store.
                cancellationToken.ThrowIfCancellationRequested();
                OnStoreCreated(this, new AwsStoreCreatedEventArgs(storeConfiguration, accessKey, secretKey, this.regionEndpoint));
            }
            catch (OperationCanceledException)
            {
                // CancellationToken.None keeps the teardown from being cancelled by the same token
                // that triggered it; waitForCompletion is mirrored, so a caller who waited for
                // creation also waits for deletion.
                await this.TerminateStoreAsync(
                    storeConfiguration.StoreName,
                    waitForCompletion: waitForCompletion,
                    progress: progress,
                    cancellationToken: CancellationToken.None);
                // The original exception is rethrown after cleanup; if the delete itself throws,
                // that exception propagates instead.
                throw;
            }

            return true;
        }
        /// <summary>
        /// Rebuilds a StoreConfiguration from the live stack: its parameters feed the constructor,
        /// its tags give versions and SKU, and the presence of a VPC or SubnetId parameter marks a
        /// network-aware template. Returns null when DescribeStacks yields anything other than
        /// exactly one stack.
        /// </summary>
        public async Task<StoreConfiguration> GetStoreConfigurationAsync(string storeName, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }

            // Resolves the store name to a stack ID through instance tags when possible, otherwise
            // keeps the name; DescribeStacks accepts either form.
            var stackId = await GetStackIdAsync(storeName);
            var describeRequest = new DescribeStacksRequest
            {
                StackName = stackId
            };
            progress?.Report("Retrieving current AWS configuration...");
            var response =
                await cloudFormationClient.DescribeStacksAsync(describeRequest, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            if (response.Stacks.Count != 1)
            {
                return null;
            }

            var stack = response.Stacks[0];
            var parameters = stack.Parameters;
            var templateRequiresNetworkParams = false;
            // Keys are compared exactly, so a stack whose parameters include SubnetId gives true,
            // while a key such as "Vpc" does not.
            if (parameters.Select(p => p.ParameterKey).Any(s => s == "VPC" || s == "SubnetId"))
            {
                templateRequiresNetworkParams = true;
            }

            // Defaults used when the stack has no tags or lacks one: template version 0, empty
            // SKU, version 0.0.0.0.
            var templateVersion = 0;
            var sku = string.Empty;
            var sydavanVersion = new Version(0, 0, 0, 0);
            if (stack.Tags?.Count > 0)
            {
                var versionTag = stack.Tags.FirstOrDefault(t => t.Key == SydavanCftTemplateVersionTag);
                if (versionTag != null)
                {
                    // TryParse leaves templateVersion at 0 when the tag value is not an integer,
                    // so a damaged tag reads as version 0 instead of failing.
                    int.TryParse(versionTag.Value, out templateVersion);
                }

                var skuTag = stack.Tags.FirstOrDefault(t => t.Key == SydavanSkuTag);
                if (skuTag != null)
                {
                    sku = skuTag.Value;
                }

                var sydavanTag = stack.Tags.FirstOrDefault(t => t.Key == SydavanVersionTag);
                if (sydavanTag != null)
                {
                    // Unlike the integer tag, this parse throws on a malformed value such as "abc"
                    // or "1", since Version needs at least major.minor.
                    sydavanVersion = new Version(sydavanTag.Value);
                }
            }

            // StackId holds whatever GetStackIdAsync resolved, which may simply be the store name.
            return new StoreConfiguration(parameters)
            {
                StackId = stackId,
                TemplateVersion = templateVersion,
                TemplateRequiresNetworkParams = templateRequiresNetworkParams,
                SKU = sku,
                SydavanVersion = sydavanVersion
            };
        }

        /// <summary>
        /// Adds the physical IDs of the logical resources VPC, PublicSubnet and
        /// InstanceSecurityGroup to the base configuration; each stays unset when the stack has no
        /// such resource. A null from the base lookup passes straight through.
        /// </summary>
        public async Task<StoreConfiguration> GetStoreConfigurationWithResourcesAsync(string storeName, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var configuration = await GetStoreConfigurationAsync(storeName, progress, cancellationToken);
            if (configuration == null)
            {
                return null;
            }

            var resourceRequest = new DescribeStackResourcesRequest
            {
                StackName = configuration.StackId
            };

            // Uses the resolved StackId so the resource list belongs to the stack just described.
            var stackResourceResponse = await cloudFormationClient.DescribeStackResourcesAsync(resourceRequest);

            if (stackResourceResponse != null)
            {
                var resources = stackResourceResponse.StackResources;

                var vpc = resources.FirstOrDefault(r => r.LogicalResourceId == "VPC");

                if (vpc != null)
                {
                    configuration.VpcId = vpc.PhysicalResourceId;
                }

                var subnet = resources.FirstOrDefault(r => r.LogicalResourceId == "PublicSubnet");

                if (subnet != null)
                {
                    configuration.SubnetId = subnet.PhysicalResourceId;
                }

                var securityGroup = resources.FirstOrDefault(r => r.LogicalResourceId == "InstanceSecurityGroup");
                if (securityGroup != null)
                {
                    configuration.SecurityGroupId = securityGroup.PhysicalResourceId;
                }
            }

            return configuration;
        }

        /// <summary>
        /// Scans all running instances that carry the store-name tag key, across every store, and
        /// returns the StackID tag of the first whose store name matches. A matching instance
        /// lacking StackID is skipped and the scan continues. With no match, for example before any
        /// instance is running, the store name itself is returned as the fallback.
        /// </summary>
        public async Task<string> GetStackIdAsync(string storeName)
        {
            var stackId = storeName;
            var instances = await GetInstancesAsync();
            if (instances == null || instances.Count() == 0)
            {
                return stackId;
            }

            foreach(var instance in instances)
            {
                var tag = instance.Tags.FirstOrDefault(t => t.Key == StoreNameTag);
                if (tag != null && tag.Value == storeName)
                {
                    var idTag = instance.Tags.FirstOrDefault(t => t.Key == StackIdTag);
                    if (idTag != null)
                    {
                        stackId = idTag.Value;
                        break;
                    }
                }
            }
            return stackId;
        }

        /// <summary>
        /// Reads the current parameters, changes only InstanceCount and resubmits against the
        /// stack's existing template; throws InvalidOperationException when the store cannot be
        /// described as a single stack.
        /// </summary>
        public async Task<UpdateStackResponse> UpdateInstanceCountAsync(string storeName, int newInstanceCount, bool waitForCompletion = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }

            progress?.Report("Retrieving current store configuration...");
            var storeConfig = await GetStoreConfigurationAsync(storeName, progress, cancellationToken);
            if (storeConfig == null)
            {
                throw new InvalidOperationException($"Store {storeName} does not exist");
            }

            storeConfig.InstanceCount = newInstanceCount;
            return
                await UpdateStoreUsingPreviousTemplateAsync(storeConfig, waitForCompletion, progress, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
        }
        /// <summary>
        /// Moves a store to a new template and product version. It starts from the
        /// resource-enriched configuration, so the VPC, subnet and security group IDs of the
        /// running stack are filled in before the parameters are rebuilt.
        /// </summary>
        public async Task<UpdateStackResponse> UpdateSydavanVersionAsync(string storeName, string templateUrl, int templateVersion, Version sydavanVersion, bool waitForCompletion = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (this.cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }

            progress?.Report("Retrieving current store configuration...");
            var currentStoreConfig = await GetStoreConfigurationWithResourcesAsync(storeName, progress, cancellationToken);
            if (currentStoreConfig == null)
            {
                throw new InvalidOperationException($"Store {storeName} does not exist");
            }

            // Only the template location and the two version values change; the SKU read from the
            // stack tag is carried into the new tag set.
            currentStoreConfig.TemplateUrl = templateUrl;
            currentStoreConfig.TemplateVersion = templateVersion;
            currentStoreConfig.SydavanVersion = sydavanVersion;
            return
                await UpdateStoreUsingNewTemplateAsync(currentStoreConfig, waitForCompletion: waitForCompletion, progress: progress, cancellationToken: cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
        }
        /// <summary>
        /// Resubmits parameters against the stack's current template and sends no tags, unlike the
        /// new-template path. When the parameters match the current ones, CloudFormation rejects
        /// the update with a validation error and the exception propagates without raising the
        /// event.
        /// </summary>
        public async Task<UpdateStackResponse> UpdateStoreUsingPreviousTemplateAsync(StoreConfiguration storeConfiguration, bool waitForCompletion = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (storeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(storeConfiguration));
            }

            // StackName is the store name, not a resolved stack ID.
            var updateRequest = new UpdateStackRequest
            {
                StackName = storeConfiguration.StoreName,
                Parameters = storeConfiguration.ToParameterList(true),
                UsePreviousTemplate = true,
                Capabilities = new List<string> { "CAPABILITY_IAM" }
            };
            progress?.Report("Updating store configuration. This may take several minutes...");
            var response = await cloudFormationClient.UpdateStackAsync(updateRequest, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            // Without waitForCompletion the updated event fires once CloudFormation accepts the
            // request, before the change has been applied.
            if (waitForCompletion)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress?.Report("Waiting for store configuration to update. This may take several minutes...");
                await WaitForStoreStatus(storeConfiguration.StoreName, StackStatus.UPDATE_COMPLETE, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            progress?.Report("Store configuration updated!");
            OnStoreUpdated(this, new AwsStoreUpdatedEventArgs(storeConfiguration, accessKey, secretKey, regionEndpoint));
            return response;
        }

        /// <summary>
        /// Same flow as the previous-template update, but it points CloudFormation at TemplateUrl
        /// and resends the three version tags, so a later GetStoreConfigurationAsync reports the
        /// new template and product versions.
        /// </summary>
        public async Task<UpdateStackResponse> UpdateStoreUsingNewTemplateAsync(StoreConfiguration storeConfiguration, bool waitForCompletion = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (storeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(storeConfiguration));
            }

            var updateRequest = new UpdateStackRequest
            {
                StackName = storeConfiguration.StoreName,
                Parameters = storeConfiguration.ToParameterList(true),
                UsePreviousTemplate = false,
                TemplateURL = storeConfiguration.TemplateUrl,
                Tags = new List<Tag>
                {
                    new Tag
                    {
                        Key = SydavanCftTemplateVersionTag,
                        Value = storeConfiguration.TemplateVersion.ToString()
                    },
                    new Tag
                    {
                        Key = SydavanSkuTag,
                        Value = storeConfiguration.SKU
                    },
                    new Tag
                    {
                        Key = SydavanVersionTag,
                        Value = storeConfiguration.SydavanVersion.ToString()
                    }
                },
                Capabilities = new List<string> { "CAPABILITY_IAM" }
            };
            progress?.Report("Updating store configuration. This may take several minutes...");
            var response =
                await
                    cloudFormationClient.UpdateStackAsync(updateRequest, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
            if (waitForCompletion)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress?.Report("Waiting for store configuration to update. This may take several minutes...");
                await WaitForStoreStatus(storeConfiguration.StoreName, StackStatus.UPDATE_COMPLETE, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            progress?.Report("Store configuration updated!");
            OnStoreUpdated(this, new AwsStoreUpdatedEventArgs(storeConfiguration, accessKey, secretKey, regionEndpoint));
            return response;
        }

        /// <summary>
        /// Sends DeleteStack by store name and optionally waits for DELETE_COMPLETE, which
        /// WaitForStoreStatus also accepts once the stack can no longer be found.
        /// AwsStoreTerminated is raised after the request is accepted, even without waiting.
        /// CreateGroupAsync also calls this to undo a cancelled creation.
        /// </summary>
        public async Task<Amazon.CloudFormation.Model.DeleteStackResponse> TerminateStoreAsync(string storeName, bool waitForCompletion = false, IProgress<string> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }

            var deleteRequest = new Amazon.CloudFormation.Model.DeleteStackRequest
            {
                StackName = storeName
            };
            progress?.Report("Terminating store. This may take several minutes...");
            var response =
                await cloudFormationClient.DeleteStackAsync(deleteRequest, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            if (waitForCompletion)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress?.Report("Waiting for all store resources to terminate. This may take several minutes...");
                await WaitForStoreStatus(storeName, StackStatus.DELETE_COMPLETE, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            progress?.Report("Termination complete!");

            OnStoreTerminated(this, new AwsStoreTerminatedEventArgs(storeName, accessKey, secretKey, regionEndpoint));
            return response;
        }

        /// <summary>
        /// Turns each running instance whose store-name tag equals storeName into a Gateway holding
        /// its public and private IPs and four ports from the metadata tag. One instance with a
        /// missing or malformed tag makes the whole call throw. Stopped or pending instances are
        /// excluded, so the list can be empty while a stack is still starting.
        /// </summary>
        public async Task<IReadOnlyCollection<Gateway>> GetGatewaysAsync(string storeName, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (ec2Client == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }

            List<Gateway> gateways = new List<Gateway>();
            // This filter matches the tag's value, unlike GetInstancesAsync, which only tests for
            // the key.
            var request = new DescribeInstancesRequest
            {
                Filters = new List<Filter>
                {
                    new Filter("tag:__sydavan_store_name", new List<string> { storeName }),
                    new Filter("instance-state-name", new List<string> { InstanceStateName.Running })
                }
            };
            var response = await ec2Client.DescribeInstancesAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            foreach (var reservation in response.Reservations)
            {
                foreach (var instance in reservation.Instances)
                {
                    var ports = GetPortsFromTag(instance);
                    // Metadata positions 1 to 4 map to management, server, secure management and
                    // secure server ports; position 0 is the format version. For example
                    // "1,10,20,30,40" gives ManagementPort 10, ServerPort 20, SecureManagementPort
                    // 30 and SecureServerPort 40.
                    gateways.Add(new Gateway
                    {
                        PublicIp = instance.PublicIpAddress,
                        PrivateIp = instance.PrivateIpAddress,
                        ManagementPort = ports[1],
                        ServerPort = ports[2],
                        SecureManagementPort = ports[3],
                        SecureServerPort = ports[4]
                    });
                }
            }
            return gateways;
        }

        /// <summary>
        /// Returns running instances from every store in the region, identified only by having the
        /// store-name tag key. The result is a lazy SelectMany over the response, and it is empty
        /// when nothing matches.
        /// </summary>
        public async Task<IEnumerable<Instance>> GetInstancesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (ec2Client == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            var request = new DescribeInstancesRequest
            {
                Filters = new List<Filter>
                {
                    new Filter("tag-key", new List<string> { StoreNameTag }),
                    new Filter("instance-state-name", new List<string> { InstanceStateName.Running })
                }
            };
            var response = await ec2Client.DescribeInstancesAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return response.Reservations.SelectMany((Reservation reservation) => reservation.Instances);
        }

        /// <summary>
        /// Polls DescribeStacks every five seconds until the stack reaches status. Rollback and
        /// failure states end the wait with OperationCanceledException, so callers treat them like
        /// cancellation; other states, such as in-progress ones, keep polling. Nothing here bounds
        /// the total wait: it ends only on the target status, a failure status, an exception or
        /// cancellation.
        /// </summary>
        public async Task WaitForStoreStatus(string storeName, StackStatus status, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cloudFormationClient == null)
            {
                throw new ArgumentNullException(nameof(cloudFormationClient));
            }

            if (string.IsNullOrWhiteSpace(storeName))
            {
                throw new ArgumentNullException(nameof(storeName));
            }
            var describeRequest = new DescribeStacksRequest
            {
                StackName = storeName
            };
            while (true)
            {
                try
                {
                    var response =
                        await cloudFormationClient.DescribeStacksAsync(describeRequest, cancellationToken)
                            .ConfigureAwait(continueOnCapturedContext: false);
                    // The returned StackName is compared with storeName, so this method must be
                    // given the stack's name, not its ID.
                    if (response.Stacks.Count != 1 || response.Stacks[0].StackName != storeName)
                    {
                        throw new InvalidOperationException($"Store {storeName} does not exist");
                    }

                    var stack = response.Stacks[0];
                    if (stack.StackStatus == status)
                    {
                        return;
                    }

                    // ROLLBACK_COMPLETE and UPDATE_ROLLBACK_COMPLETE count as failures even though
                    // they are settled states, because the requested change was undone.
                    if (stack.StackStatus == StackStatus.ROLLBACK_IN_PROGRESS ||
                        stack.StackStatus == StackStatus.ROLLBACK_COMPLETE ||
                        stack.StackStatus == StackStatus.UPDATE_ROLLBACK_IN_PROGRESS ||
                        stack.StackStatus == StackStatus.UPDATE_ROLLBACK_COMPLETE ||
                        stack.StackStatus == StackStatus.CREATE_FAILED ||
                        stack.StackStatus == StackStatus.DELETE_FAILED ||
                        stack.StackStatus == StackStatus.ROLLBACK_FAILED ||
                        stack.StackStatus == StackStatus.UPDATE_ROLLBACK_FAILED)
                    {
                        throw new OperationCanceledException($"Store {storeName} encountered an error and could not complete the operation.");
                    }
                }
                catch (AmazonCloudFormationException ex) when (status == StackStatus.DELETE_COMPLETE &&
                                                               ex.StatusCode == System.Net.HttpStatusCode.BadRequest &&
                                                               ex.ErrorCode == "ValidationError")
                {
                    // The expected result is that the stack doesn't exist, so this is a good thing
                    // because it implies that the stack has been successfully deleted
                    return;
                }

                // The pause is not tied to the token; cancellation is checked right after it.
                await Task.Delay(5000);
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
        /// <summary>
        /// Waits until any gateway of the store accepts a TCP connection on its secure management
        /// port, returning true on the first success and false once the attempts run out. Each pass
        /// confirms that the stack still exists, refetches gateways while none are known, and then
        /// tries them in order, pausing three seconds after each failed connection.
        /// </summary>
        public async Task<bool> WaitForSydavanServiceStartup(string storeName, CancellationToken cancellationToken = default(CancellationToken))
        {
            var serviceStarted = false;
            var describeRequest = new DescribeStacksRequest
            {
                StackName = storeName
            };
            var gateways = await this.GetGatewaysAsync(storeName, cancellationToken);
            // The attempt budget shrinks as gateways increase, since each pass tries every
            // gateway. With the post-decrement test at the loop's end, passes total budget + 2:
            // two gateways give 6 / 2 = 3 and five passes; zero or one gateway give 6 and eight
            // passes; seven or more give 0 and two passes.
            var numberOfAttempts = 6 / Math.Max(1, gateways.Count);
            // Check to see if we can connect to the secure management port of our gateways. If a connection is possible, then
            // we'll assume that the product has been set up properly.
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                var response = await cloudFormationClient.DescribeStacksAsync(describeRequest, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Each pass throws InvalidOperationException if the stack can no longer be
                // described as one stack with this name.
                if (response.Stacks.Count != 1 || response.Stacks[0].StackName != storeName)
                {
                    throw new InvalidOperationException($"Store {storeName} does not exist");
                }

                // While no running instance is known, this waits three seconds and asks again; the
                // budget computed earlier is not recalculated for the new list.
                if (gateways.Count == 0)
                {
                    await Task.Delay(3000).ConfigureAwait(continueOnCapturedContext: false);
                    gateways = await this.GetGatewaysAsync(storeName, cancellationToken);
                }

                foreach (var gateway in gateways)
                {
                    // Stops trying the remaining gateways in this pass once one has connected.
                    if (serviceStarted)
                    {
                        break;
                    }

                    using (var tcpClient = new TcpClient())
                    {
                        try
                        {
                            // A completed connect with Connected true counts as the service being
                            // up; nothing is sent over the connection.
                            await tcpClient.ConnectAsync(gateway.PublicIp, gateway.SecureManagementPort).ConfigureAwait(continueOnCapturedContext: false);
                            if (tcpClient.Connected)
                            {
                                serviceStarted = true;
                            }
                        }
                        catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                        {
                            // Only socket and disposed-object errors are absorbed; any other
                            // exception ends the wait by propagating.
                            await Task.Delay(3000).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        finally
                        {
                            tcpClient.Close();
                        }
                    }
                }
            } while (!serviceStarted && numberOfAttempts-- >= 0);
            return serviceStarted;
        }
        /// <summary>
        /// Delegates to the virtual overload, which subclasses can override to release more.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        /// <summary>
        /// These raise helpers pass the controller as sender and do nothing without subscribers.
        /// Handlers run synchronously on the calling thread, so a throwing handler fails the
        /// operation that raised it after the AWS change has already been requested.
        /// </summary>
        protected static void OnStoreCreated(AwsController awsController, AwsStoreCreatedEventArgs e)
        {
            AwsStoreCreated?.Invoke(awsController, e);
        }

        protected static void OnStoreUpdated(AwsController awsController, AwsStoreUpdatedEventArgs e)
        {
            AwsStoreUpdated?.Invoke(awsController, e);
        }

        protected static void OnStoreTerminated(AwsController awsController, AwsStoreTerminatedEventArgs e)
        {
            AwsStoreTerminated?.Invoke(awsController, e);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.ec2Client != null)
            {
                this.ec2Client.Dispose();
            }

            if (this.cloudFormationClient != null)
            {
                this.cloudFormationClient.Dispose();
            }
        }
        
        /// <summary>
        /// Parses StoreMetadataTag into integers. It needs at least five comma-separated fields and
        /// a first field no greater than MetadataVersion, and every field, the version included,
        /// must parse as an integer. "1,10,20,30,40" yields [1,10,20,30,40], while "1,10,x,30,40"
        /// or "1,10,20" throws InvalidOperationException. Fields beyond five are parsed and kept,
        /// but the only caller reads indexes 1 to 4.
        /// </summary>
        private static int[] GetPortsFromTag(Instance instance)
        {
            // The key comparison is exact and case-sensitive.
            var metadataTag = instance.Tags.Find(t => string.Equals(t.Key, StoreMetadataTag, StringComparison.InvariantCulture));
            if (metadataTag == null)
            {
                            throw new InvalidOperationException($"The required {StoreMetadataTag} tag is missing on instance {instance.InstanceId}. Unable to continue.");
            }

            var metadata = metadataTag.Value.Split(',');
            if (metadata.Length < 5)
            {
                throw new InvalidOperationException($"The {StoreMetadataTag} tag on instance {instance.InstanceId} is invalid. Unable to continue.");
            }

            // A version such as 2 is refused as coming from newer tools; any integer up to 1,
            // including 0, passes.
            if (!int.TryParse(metadata[0], out int tagVersion) || tagVersion > MetadataVersion)
            {
                throw new InvalidOperationException($"The {StoreMetadataTag} tag on instance {instance.InstanceId} was configured with newer tools that are incompatible with this version of the Console. Unable to continue.");
            }

            var ports = new int[metadata.Length];
            try
            {
                for (var i = 0; i < metadata.Length; i++)
                {
                    // int.Parse accepts surrounding spaces, so "1, 10, 20, 30, 40" also parses.
                    ports[i] = int.Parse(metadata[i]);
                }
            }
            catch
            {
                // Any parse failure, including overflow, is rethrown with the same invalid-tag
                // message, and the original exception is dropped.
                throw new InvalidOperationException($"The {StoreMetadataTag} tag on instance {instance.InstanceId} is invalid. Unable to continue.");
            }
            return ports;
        }
    }
}
