/*
 * Manages Compute Engine "stores" for one project and zone: groups of VM instances tied together
 * by a metadata item that holds the store name. The constructor builds the Compute clients once
 * from the service-account credentials. Listing, rebooting, resizing, creating and terminating
 * stores all start from GetInstances, and the first matching instance also supplies the deployment
 * config id and instance group name. Long operations hand off to GoogleDeploymentConfiguration,
 * then poll the Compute API about once a second, reporting through IProgress and checking the
 * cancellation token between polls. PermissionDenied gRPC errors are rethrown as
 * GooglePermissionException, and store creation and termination raise static events.
 */
using Google.Api.Gax.Rest;
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Compute.V1;
using Google.Cloud.Config.V1;
using Google.Cloud.Storage.V1;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Aldator.GoogleCloud
{
    public class GoogleEnvironment
    {
        /// <summary>
        /// Metadata item keys looked up on each instance. GetInstances groups instances into stores
        /// by exact match on the StoreNameTag value. CreateStoreAsync only checks that InstallTag
        /// is present, and the config id and instance group keys are read from the first instance
        /// of a store.
        /// </summary>
        public const string StoreNameTag = "__sydavan_store_name";
        public const string StoreSydavanVersion = "__sydavan_version";
        public const string StoreMetadataTag = "__sydavan_metadata";
        public const string ConfigIdTag = "__sydavan_config_id";
        public const string InstallTag = "__sydavan_install_status";
        public const string InstanceGroupTag = "__sydavan_instance_group";

        /// <summary>
        /// Supplies the project id for every request, and the client email and private key for
        /// credentials. The Compute clients are built from it only in the constructor, so assigning
        /// a new value later changes the project id and the Terraform bucket calls, but not the
        /// credential used by the Compute clients.
        /// </summary>
        public GoogleServiceAccountCredentials ServiceAccountCredentials { get; set; }
        /// <summary>
        /// Zone is used for instance listing, stop/start and instance group manager requests.
        /// Region is passed only to the resize call; TerminateStoreAsync derives its region from
        /// the instance's own zone instead.
        /// </summary>
        public string Zone { get; set; }
        public string Region { get; set; }
        public bool NeedsUpdateForConsole { get; set; }
        /// <summary>
        /// All five Compute clients are created once by InitServices and share a single credential.
        /// </summary>
        private InstancesClient _instancesClient;
        private InstanceGroupManagersClient _instanceGroupManagersClient;
        private NetworksClient _networksClient;
        private RegionsClient _regionsClient;
        private MachineTypesClient _machineTypesClient;

        /// <summary>
        /// InitServices must run after ServiceAccountCredentials is assigned, because it reads
        /// ClientEmail and PrivateKey from it.
        /// </summary>
        public GoogleEnvironment(GoogleServiceAccountCredentials serviceAccountCredentials, string zone, string region)
        {
            Zone = zone;
            Region = region;
            this.ServiceAccountCredentials = serviceAccountCredentials;
            InitServices();
        }

        /// <summary>
        /// Collects distinct store names through a HashSet, so a store with many instances appears
        /// once. Instances without the store-name tag are skipped, and the result is not sorted.
        /// </summary>
        public List<string> GetStoreNames()
        {
            HashSet<string> storeNames = new HashSet<string>();
            List<Instance> instances = GetInstances();
            foreach (Instance instance in instances)
            {
                // FirstOrDefault returns null when the tag is absent, and the null-conditional
                // access then yields a null name instead of throwing.
                string storeName = instance.Metadata.Items.FirstOrDefault(i => i.Key == StoreNameTag)?.Value;
                if (storeName != null)
                {
                    storeNames.Add(storeName);
                }
            }
            return storeNames.ToList();
        }

        /// <summary>
        /// Lists every instance in the configured zone. A null storeName returns them all;
        /// otherwise only instances whose store-name tag exactly equals storeName are kept, and
        /// untagged instances never match.
        /// </summary>
        public List<Instance> GetInstances(string storeName = null)
        {
            try
            {
                ListInstancesRequest listInstancesRequest = new ListInstancesRequest
                {
                    Zone = Zone,
                    Project = ServiceAccountCredentials.ProjectId,
                    ReturnPartialSuccess = false
                };

                // The returned paged sequence sends its requests as it is enumerated below. That
                // enumeration is still inside the try, so any RpcException raised while paging is
                // translated too.
                var instanceListPagedEnumerable = _instancesClient.List(listInstancesRequest);

                if (storeName == null)
                {
                    return new List<Instance>(instanceListPagedEnumerable);
                }
                else
                {
                    List<Instance> instances = new List<Instance>();
                    foreach (var instance in instanceListPagedEnumerable)
                    {
                        var storeNameItem = instance.Metadata.Items.FirstOrDefault(i => i.Key == StoreNameTag);
                        if (storeNameItem != null)
                        {
                            if (storeNameItem.Value == storeName)
                            {
                                instances.Add(instance);
                            }
                        }
                    }
                    return instances;
                }
            }
            catch (Grpc.Core.RpcException ex)
            {
                // Only PermissionDenied is rewrapped, with the server's status detail appended.
                // Every other status is rethrown unchanged by the bare throw, which keeps the
                // original stack trace.
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
        }

        public List<GoogleInstanceDTO> GetInstanceDTOs(string storeName = null)
        {
            // Runs a single instance listing and maps each result through GetInstanceDTO, so the
            // same storeName filter rules apply.
            return GetInstances(storeName).Select(i => GetInstanceDTO(i)).ToList();
        }

        /// <summary>
        /// Flattens an instance into a DTO and trims resource URLs to their last path segment. For
        /// example, a machine type ending in "/machineTypes/e2-medium" becomes "e2-medium"; a value
        /// with no slash is kept whole.
        /// </summary>
        private GoogleInstanceDTO GetInstanceDTO(Instance instance)
        {
            GoogleInstanceDTO googleInstanceDTO = new GoogleInstanceDTO();

            Items storeNameItem = instance.Metadata.Items.FirstOrDefault(i => i.Key == StoreNameTag);
            if (storeNameItem != null)
            {
                googleInstanceDTO.StoreName = storeNameItem.Value;
            }

            googleInstanceDTO.Name = instance.Name;
            googleInstanceDTO.Id = instance.Id.ToString();
            // Reads the first network interface by index, so the instance needs at least one
            // interface or the indexer throws.
            googleInstanceDTO.PrivateIp = instance.NetworkInterfaces[0].NetworkIP;
            googleInstanceDTO.MachineType = instance.MachineType;
            int index = googleInstanceDTO.MachineType.LastIndexOf("/");
            if (index != -1)
            {
                googleInstanceDTO.MachineType = googleInstanceDTO.MachineType.Substring(index+1);
            }

            googleInstanceDTO.Status = instance.Status;
            googleInstanceDTO.Zone = instance.Zone;
            index = googleInstanceDTO.Zone.LastIndexOf("/");
            if (index != -1)
            {
                googleInstanceDTO.Zone = googleInstanceDTO.Zone.Substring(index + 1);
            }
            googleInstanceDTO.VpcName = instance.NetworkInterfaces[0]?.Network;
            if (googleInstanceDTO.VpcName != null)
            {
                index = googleInstanceDTO.VpcName.LastIndexOf("/");
                // When there is no slash, index is -1 and Substring(0) keeps the whole value.
                googleInstanceDTO.VpcName = googleInstanceDTO.VpcName.Substring(index+1);
            }
            // "Unknown" stays when the instance has no version metadata item.
            googleInstanceDTO.SydavanVersion = "Unknown";
            Items item = instance.Metadata.Items.FirstOrDefault(i => i.Key == StoreSydavanVersion);
            if(item != null)
            {
                googleInstanceDTO.SydavanVersion = item.Value;
            }
            googleInstanceDTO.PublicIp = instance.NetworkInterfaces[0]?.AccessConfigs.FirstOrDefault()?.NatIP ?? "0.0.0.0";

            return googleInstanceDTO;
        }

        /// <summary>
        /// Runs a fresh instance listing for the store and reads the config id from the first
        /// instance only. Returns an empty string when the store has no instances or that instance
        /// lacks the tag.
        /// </summary>
        private string RetrieveConfigId(string storeName)
        {
            var instances = GetInstances(storeName);
            if (instances?.Count > 0)
            {
                var configId = instances[0].Metadata.Items.FirstOrDefault(m => m.Key == ConfigIdTag);
                if (configId != null)
                {
                    return configId.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the instance group manager's current target size. Nothing happens, and nothing is
        /// reported, when it already equals newSize. Otherwise the deployment is resized in Region,
        /// and the managed instances are polled until there are exactly newSize of them and each
        /// reports CurrentAction "NONE". Cancellation ends polling with an "aborted" report instead
        /// of an exception.
        /// </summary>
        public async Task ResizeClusterAsync(string storeName, int newSize, IProgress<string> progress = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // The group name comes from metadata on the store's first instance; it is an empty
                // string when the store has none.
                string instanceGroupName = RetrieveInstanceGroupName(storeName);
                GetInstanceGroupManagerRequest getManagerRequest = new GetInstanceGroupManagerRequest
                {
                    InstanceGroupManager = instanceGroupName,
                    Project = ServiceAccountCredentials.ProjectId,
                    Zone = Zone,
                };
                InstanceGroupManager manager = await _instanceGroupManagersClient.GetAsync(getManagerRequest);
                if (manager.TargetSize != newSize)
                {
                    // The config id is looked up only when a size change is actually needed, which
                    // costs another instance listing.
                    string configId = RetrieveConfigId(storeName);

                    progress?.Report("Updating store configuration.This may take several minutes...");

                    await GoogleDeploymentConfiguration.ResizeClusterAsync(configId, newSize, ServiceAccountCredentials, Region);

                    bool waiting = true;
                    bool canceled = false;
                    while (waiting)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            canceled = true;
                            break;
                        }

                        ListManagedInstancesInstanceGroupManagersRequest listManagedRequest = new ListManagedInstancesInstanceGroupManagersRequest
                        {
                            InstanceGroupManager = instanceGroupName,
                            Zone = Zone,
                            Project = ServiceAccountCredentials.ProjectId,
                        };

                        // Each poll takes a fresh, synchronous snapshot of the managed instances.
                        var requestedInstances = _instanceGroupManagersClient.ListManagedInstances(listManagedRequest).ToList();

                        // Example: with newSize 3, two listed instances keep it waiting. With
                        // three listed but one whose CurrentAction is "CREATING", the loop below
                        // sets waiting back to true.
                        waiting = !(requestedInstances.Count == newSize);
                        if (!waiting)
                        {
                            //we have collected the right number of instances, will look if all instances are ready indeed
                            foreach (var instance in requestedInstances)
                            {
                                if (instance.CurrentAction != "NONE")
                                {
                                    waiting = true;
                                }
                            }
                        }
                        if (waiting)
                        {
                            // The delay does not take the token, so a cancellation is noticed at
                            // the next check, up to a second later.
                            await Task.Delay(1000);
                        }
                    }
                    if (canceled)
                    {
                        progress?.Report("Operation aborted!");
                    }
                    else
                    {
                        progress?.Report("Store configuration updated!");
                    }
                }
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses instanceId as the instance name: it is sent as the request's Instance field and
        /// matched against Instance.Name. Stops the instance, polls until it is neither running nor
        /// stopping, starts it, then polls until it is running. Returns 1 on success and 0 when
        /// cancelled during either poll.
        /// </summary>
        public async Task<int> RebootInstanceAsync(string instanceId, IProgress<string> progress = null, CancellationToken cancellationToken = default)
        {
            progress?.Report("Shutting down instance " + instanceId + "...");

            try
            {
                StopInstanceRequest stopInstanceRequest = new StopInstanceRequest
                {
                    Zone = Zone,
                    Project = ServiceAccountCredentials.ProjectId,
                    Instance = instanceId
                };
                // Awaiting the stop request does not by itself show that the instance has stopped;
                // the loop below decides that from the reported status.
                await _instancesClient.StopAsync(stopInstanceRequest);
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }

            bool waiting = true;
            while (waiting)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    progress?.Report("Operation was cancelled before the operation was complete.");
                    return 0;
                }

                // Each poll lists every instance in the zone, with no store filter. If the named
                // instance is not found, waiting keeps its previous value, so polling continues.
                Instance instance = GetInstances().FirstOrDefault(i => i.Name == instanceId);
                if (instance != null)
                {
                    // Status is compared in lower case. For example, "TERMINATED" is neither
                    // "running" nor "stopping", so waiting ends and the start request follows.
                    waiting = instance.Status.ToLower() == "running" || instance.Status.ToLower() == "stopping";
                }
                if (waiting)
                {
                    await Task.Delay(1000);
                }
            }

            progress?.Report("Starting the instance " + instanceId + " now...");
            try
            {
                StartInstanceRequest startInstanceRequest = new StartInstanceRequest
                {
                    Zone = Zone,
                    Project = ServiceAccountCredentials.ProjectId,
                    Instance = instanceId
                };
                await _instancesClient.StartAsync(startInstanceRequest);

            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }

            waiting = true;
            while (waiting)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    progress?.Report("Operation was cancelled before the operation was complete.");
                    return 0;
                }

                Instance instance = GetInstances().FirstOrDefault(i => i.Name == instanceId);
                if(instance != null )
                {
                    // Waits until the status is exactly "running"; an instance that is missing
                    // from the listing keeps the loop going.
                    waiting = instance.Status.ToLower() != "running";
                }
                if (waiting)
                {
                    await Task.Delay(1000);
                }
            }
            progress?.Report("The instance " + instanceId + " has been restarted successfully.");
            return 1;
        }

        /// <summary>
        /// Starts every reboot at once and blocks until all finish. The progress reporter is not
        /// passed to the individual reboots, so only the summary messages appear.
        /// </summary>
        public bool RebootInstances(List<string> instanceIds, IProgress<string> progress = null, CancellationToken cancellationToken = default)
        {
            progress?.Report(string.Format("Attempting to restart {0} instances. This may take a few minutes...", instanceIds.Count));

            List<Task<int>> tasks = new List<Task<int>>();

            foreach (string id in instanceIds)
            {
                tasks.Add(RebootInstanceAsync(id, cancellationToken: cancellationToken));
            }

            // WaitAll throws OperationCanceledException if the token is cancelled while waiting,
            // and AggregateException if any reboot faults. In either case the summary below is
            // never reached.
            Task.WaitAll(tasks.ToArray(), cancellationToken);

            // Each reboot returns 1 on success and 0 on cancellation, so the sum equals the task
            // count only when every reboot succeeded. An empty id list gives 0 == 0 and returns
            // true.
            int result = tasks.Where(t => t.IsCompleted).Select(t => t.Result).Sum();

            if (result == tasks.Count())
            {
                progress?.Report("All instances were successfully restarted.");
                return true;
            }
            else
            {
                progress?.Report("Some instance(s) could not be restarted properly. Please use the Google Cloud console to investigate further.");
            }
            return false;
        }

        public string ValidateSecretRetrieval(GoogleDeploymentConfiguration configuration)
        {
            // Passes this environment's credentials to the configuration, which does the check.
            return configuration.ValidateSecretRetrieval(ServiceAccountCredentials);
        }

        /// <summary>
        /// Builds a separate credential scoped to ConfigClient.DefaultScopes and a storage client
        /// on GoogleCloudSettings.StorageUrl, then probes the Terraform bucket. NotFound means
        /// false, any other API error propagates, and the client is disposed in every case.
        /// </summary>
        public bool CheckTerraformBucket()
        {
            ServiceAccountCredential credential;
            credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(ServiceAccountCredentials.ClientEmail, GoogleCloudSettings.TokenServerUrl)
            {
                Scopes = ConfigClient.DefaultScopes,
            }.FromPrivateKey(ServiceAccountCredentials.PrivateKey));

            StorageClient storageClient = new StorageClientBuilder
            {
                Credential = credential,
                BaseUri = GoogleCloudSettings.StorageUrl,
            }.Build();
            bool exists = false;
            try
            {
                storageClient.GetBucket(GoogleDeploymentConfiguration.GoogleCloudStorageTerraformBucket);
                exists = true;
            }
            catch (Google.GoogleApiException ex)
            {
                if(ex.HttpStatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    exists = false;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                storageClient.Dispose();
            }
            return exists;
        }

        /// <summary>
        /// Creates the Terraform bucket in the credentials' project. Returns null on success, or
        /// the exception message on any failure, so callers must check the string rather than
        /// catch.
        /// </summary>
        public string CreateTerraformBucket()
        {
            ServiceAccountCredential credential;
            credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(ServiceAccountCredentials.ClientEmail, GoogleCloudSettings.TokenServerUrl)
            {
                Scopes = ConfigClient.DefaultScopes,
            }.FromPrivateKey(ServiceAccountCredentials.PrivateKey));

            StorageClient storageClient = new StorageClientBuilder
            {
                Credential = credential,
                BaseUri = GoogleCloudSettings.StorageUrl,
            }.Build();

            try
            {
                storageClient.CreateBucket(ServiceAccountCredentials.ProjectId, GoogleDeploymentConfiguration.GoogleCloudStorageTerraformBucket);
            }
            catch(Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                storageClient.Dispose();
            }
            return null;
        }


        /// <summary>
        /// Runs in three phases: Terraform creation, then an unbounded poll until the store has at
        /// least one instance and all are running, then a poll of up to about 60 rounds for the
        /// install tag on every instance. Here cancellation throws OperationCanceledException
        /// rather than returning. The method returns true whenever nothing was thrown.
        /// </summary>
        public async Task<bool> CreateStoreAsync(GoogleDeploymentConfiguration configuration, IProgress<string> progress = null, CancellationToken cancellationToken = default)
        {
            //create the store
            try
            {
                progress?.Report("Creating store...");
                await configuration.CreateStoreUsingTerraformAsync(ServiceAccountCredentials);
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
            //confirm that the instances are there
            bool waiting = true;
            while (waiting)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The store name comes from the configuration's "store_name" property. If that
                // property is missing, the name is null and GetInstances returns every instance in
                // the zone.
                List<Instance> instances = GetInstances(configuration.Properties.FirstOrDefault(p => p.Name == "store_name")?.StringValue);
                if (instances.Count > 0)
                {
                    waiting = false;
                    foreach (var i in instances)
                    {
                        if (i.Status.ToLower() != "running")
                        {
                            waiting = true;
                        }
                    }
                }
                if (waiting)
                {
                    await Task.Delay(1000);
                }
            }

            //confirm that the instances are installed
            progress?.Report("Instances have been successfully created. Now configuring the store...");
            waiting = true;
            // Caps the install-status wait: each round decrements maxWait, and when it reaches 0
            // on the 60th round the loop ends even if some instances still lack the install tag.
            int maxWait = 60;
            while (waiting)
            {
                cancellationToken.ThrowIfCancellationRequested();
                List<Instance> instances = GetInstances(configuration.Properties.FirstOrDefault(p => p.Name == "store_name")?.StringValue);
                if (instances.Count > 0)
                {
                    waiting = false;
                    foreach (var instance in instances)
                    {
                        Items installStatus = instance.Metadata.Items.FirstOrDefault(i => i.Key == InstallTag);
                        if (installStatus == null)
                        {
                            waiting = true;
                        }
                    }
                }
                maxWait--;
                if (maxWait <= 0)
                {
                    waiting = false;
                }
                if (waiting)
                {
                    await Task.Delay(1000);
                }
            }
            progress?.Report("Store is now ready!");

            //We are ready!
            string serviceAccountCredentialsJson = JsonConvert.SerializeObject(ServiceAccountCredentials, Newtonsoft.Json.Formatting.Indented);
            // Encoding.ASCII turns any non-ASCII character in the JSON into '?' before the Base64
            // step.
            string base64String = Convert.ToBase64String(Encoding.ASCII.GetBytes(serviceAccountCredentialsJson));

            // Subscribers receive the store name, the Base64 of the serialized credential object
            // and this environment's Zone.
            FireStoreCreatedEvent(this, new GoogleStoreCreatedEventArgs(configuration.Properties.FirstOrDefault(p => p.Name == "store_name")?.StringValue, base64String, Zone));
            return true;
        }

        /// <summary>
        /// Cuts the zone at its last hyphen: "us-central1-a" gives "us-central1". A zone with no
        /// hyphen throws ArgumentException.
        /// </summary>
        public static string GetRegionFromZone(string zone)
        {
            int lastHyphenIndex = zone.LastIndexOf('-');
            if (lastHyphenIndex < 0)
            {
                throw new ArgumentException("Invalid zone format", nameof(zone));
            }
            return zone.Substring(0, lastHyphenIndex);
        }

        /// <summary>
        /// Needs the store's first instance to carry a config id. The instance group name is read
        /// up front because it comes from metadata on instances that the termination removes. After
        /// the deployment is terminated, the group manager in the configured Zone is polled until
        /// it returns NotFound. Returns false when there are no instances, no config id, or on
        /// cancellation, and in those cases no event fires.
        /// </summary>
        public async Task<bool> TerminateStoreAsync(string storeName, IProgress<string> progress = null, CancellationToken cancellationToken = default)
        {
            List<Instance> instances = GetInstances(storeName);
            if (instances?.Count == 0)
            {
                progress?.Report("No instances could be found for the store named " + storeName + ".");
                return false;
            }
 
            Instance instance = instances.ElementAt(0);
            Items item = instance.Metadata.Items.FirstOrDefault(i => i.Key == ConfigIdTag);
            // HasValue checks that the metadata item actually carries a value, not just a key.
            if (item == null || !item.HasValue)
            {
                progress?.Report("We could not retrieve the deployment information about the given store.");
                return false;
            }


            string instanceGroupName = RetrieveInstanceGroupName(storeName);

            int lastSlashIndex = instance.Zone.LastIndexOf("/");
            // Example: a zone URL ending in "/zones/europe-west1-b" becomes "europe-west1-b", and
            // GetRegionFromZone then gives "europe-west1".
            string zone = instance.Zone.Substring(lastSlashIndex == -1 ? 0 : lastSlashIndex + 1);
            string region = GoogleEnvironment.GetRegionFromZone(zone);

            progress?.Report("Terminating instances for store " + storeName + "...");

            string googleDeploymentName = item.Value;
            //call to terminate user instances
            try
            {
                await GoogleDeploymentConfiguration.TerminateDeploymentAsync(ServiceAccountCredentials, region, googleDeploymentName);
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }

            //wait until all resources are terminated
            //we need to wait until instance group has been deleted

            bool waiting = !string.IsNullOrEmpty(instanceGroupName);
            // With an empty group name the wait is skipped entirely: success is reported, the
            // event fires, and the method returns true.
            while (!string.IsNullOrEmpty(instanceGroupName) && waiting)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                try
                {
                    GetInstanceGroupManagerRequest getManagerRequest = new GetInstanceGroupManagerRequest
                    {
                        InstanceGroupManager = instanceGroupName,
                        Project = ServiceAccountCredentials.ProjectId,
                        Zone = Zone,
                    };
                    await _instanceGroupManagersClient.GetAsync(getManagerRequest);
                }
                catch(Grpc.Core.RpcException ex)
                {
                    // NotFound means the group is gone; continue re-checks the loop condition,
                    // which is now false. RpcExceptions other than NotFound and PermissionDenied
                    // are swallowed, and polling goes on.
                    if (ex.StatusCode == Grpc.Core.StatusCode.NotFound)
                    {
                        //we should be ok, if we get an exception we're done
                        waiting = false;
                        continue;
                    }
                    else if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                    {
                        throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                    }
                }
                if (waiting)
                {
                    await Task.Delay(1000);
                }
            }
            progress?.Report("Store has been successfully terminated.");

            FireStoreTerminatedEvent(this, new GoogleStoreTerminatedEventArgs(storeName));
            // waiting is false on every path that reaches here, so this returns true.
            return !waiting;
        }

        /// <summary>
        /// Returns network names sorted with the default string comparer, or an empty list when the
        /// project has no networks.
        /// </summary>
        public List<string> GetVpcs()
        {
            List<string> vpcs = new List<string>();
            try
            {
                ListNetworksRequest listNetworksRequest = new ListNetworksRequest
                {
                    Project = ServiceAccountCredentials.ProjectId
                };

                var networks = _networksClient.List(listNetworksRequest).ToList();
                if (networks != null && networks.Count > 0)
                {
                    vpcs.AddRange(networks.Select(n => n.Name).OrderBy(s => s));
                }
                return vpcs;
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
        }
        public IEnumerable<string> GetAvailableZones()
        {
            List<string> zones = new List<string>();
            try
            {
                ListRegionsRequest listRegionsRequest = new ListRegionsRequest
                {
                    Project = ServiceAccountCredentials.ProjectId,
                };

                var regionsList = _regionsClient.List(listRegionsRequest);
                foreach (var region in regionsList)
                {
                    // Each region lists its zones as URLs; only the text after the last slash is
                    // kept, so a URL ending in "/zones/us-east1-b" becomes "us-east1-b".
                    IEnumerable<string> regionZones = region.Zones.Select(s => s.Substring(s.LastIndexOf("/") + 1));
                    zones.AddRange(regionZones);
                }
                // Zones from all regions are merged into one list sorted by name.
                return zones.OrderBy(z => z).ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Lists machine type names for the configured zone. Count() enumerates the paged sequence
        /// once and the Select enumerates it again, and an empty result returns an empty sequence.
        /// </summary>
        public IEnumerable<string> GetAvailableMachineTypes()
        {
            try
            {
                ListMachineTypesRequest listMachineTypesRequest = new ListMachineTypesRequest
                {
                    Project = ServiceAccountCredentials.ProjectId,
                    Zone = Zone,
                };

                var machineTypes = _machineTypesClient.List(listMachineTypesRequest);
                if (machineTypes.Count() > 0)
                {
                    return machineTypes.Select(m => m.Name).ToList();
                }
                return Enumerable.Empty<string>();
            }
            catch (Grpc.Core.RpcException ex)
            {
                if (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied)
                {
                    throw new GooglePermissionException("Permission issue for the Service Account you are using: \r\n\r\n" + ex.Status.Detail);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The events are static, so subscribers receive notifications from every GoogleEnvironment
        /// object, with the raising environment passed as sender.
        /// </summary>
        public static event EventHandler<GoogleStoreCreatedEventArgs> GoogleStoreCreated;
        public static event EventHandler<GoogleStoreUpdatedEventArgs> GoogleStoreUpdated;
        public static event EventHandler<GoogleStoreTerminatedEventArgs> GoogleStoreTerminated;

        protected static void FireStoreCreatedEvent(GoogleEnvironment googleEnvironment, GoogleStoreCreatedEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null invocation.
            EventHandler<GoogleStoreCreatedEventArgs> handler = GoogleStoreCreated;
            handler?.Invoke(googleEnvironment, e);
        }

        protected static void FireStoreTerminatedEvent(GoogleEnvironment googleEnvironment, GoogleStoreTerminatedEventArgs e)
        {
            EventHandler<GoogleStoreTerminatedEventArgs> handler = GoogleStoreTerminated;
            handler?.Invoke(googleEnvironment, e);
        }

        private void InitServices()
        {
            // A single credential scoped to InstancesClient.DefaultScopes, with its token endpoint
            // from GoogleCloudSettings, is shared by all five Compute clients. These clients set
            // no BaseUri, unlike the storage clients above.
            ServiceAccountCredential credential;
            credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(ServiceAccountCredentials.ClientEmail, GoogleCloudSettings.TokenServerUrl)
            {
                Scopes = InstancesClient.DefaultScopes,
            }.FromPrivateKey(ServiceAccountCredentials.PrivateKey));

            _instancesClient = new InstancesClientBuilder
            {
                Credential = credential
            }.Build();

            _networksClient = new NetworksClientBuilder
            {
                Credential = credential
            }.Build();

            _instanceGroupManagersClient = new InstanceGroupManagersClientBuilder
            {
                Credential = credential
            }.Build();

            _regionsClient = new RegionsClientBuilder
            {
                Credential = credential
            }.Build();

            _machineTypesClient = new MachineTypesClientBuilder
            {
                Credential = credential
            }.Build();
        }

        /// <summary>
        /// Same lookup as RetrieveConfigId but for the instance group tag, from a fresh listing.
        /// The empty string it returns when nothing is found makes TerminateStoreAsync skip its
        /// wait.
        /// </summary>
        private string RetrieveInstanceGroupName(string storeName)
        {
            var instances = GetInstances(storeName);
            if (instances?.Count > 0)
            {
                var instanceGroup = instances[0].Metadata.Items.FirstOrDefault(m => m.Key == InstanceGroupTag);
                if (instanceGroup != null)
                {
                    return instanceGroup.Value;
                }
            }
            return string.Empty;
        }
    }
}
