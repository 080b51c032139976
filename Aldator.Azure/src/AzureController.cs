/*
 * Manages an Azure deployment of SYDAVAN store hosts through a single controller object.
 * Initialize stores the connection. AuthenticateAsync then fills in its token and builds the
 * ArmClientHandler that nearly every public method delegates to. LaunchNewGroupAsync runs
 * LaunchNewGroup on a worker thread, which creates the resource group, security rules, virtual
 * network and deployment in a fixed order, with each step needing the one before it. Progress and
 * completion are posted through an AsyncOperation to the ProgressChanged and OperationCompleted
 * events. RetrieveSYDAVANStoresDetails fills RunningSYDAVANStores, which the delete, upgrade and
 * cancel-upgrade methods search by store name.
 */
using Azure.Identity;
using Azure.ResourceManager;
using Azure.ResourceManager.Compute;
using Azure.ResourceManager.Compute.Models;
using Azure.ResourceManager.Network.Models;
using Azure.ResourceManager.Resources;
using Azure.ResourceManager.Resources.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Aldator.Azure
{
    /// <summary>
    /// Holds one connection, one ARM handler and one list of discovered stores. Callers must run
    /// Initialize, then AuthenticateAsync, before any method that touches ArmClientHandler. Until
    /// then that property is null and those calls throw.
    /// </summary>
    public class AzureController
    {
        #region Properties Definition
        /// <summary>
        /// Set only by a successful Initialize, and later mutated in place by AuthenticateAsync as
        /// tokens arrive. Token refresh and handler construction read it without a null check.
        /// </summary>
        public AzureConnection CurrentConnection;

        // Status variables
        private List<string> _azureRegions;

        // Constants
        private const int HOST_CONFIG_VERSION = 1;
        /// <summary>
        /// Together with HOST_CONFIG_VERSION, this is a fixed version number of 1 kept alongside
        /// the other class constants.
        /// </summary>
        private const int METADATA_VERSION = 1;
        /// <summary>
        /// Returned through strMessage by RetrieveSYDAVANStoresDetails when that method is called
        /// before Initialize has succeeded.
        /// </summary>
        private const string CLASS_NOT_INITIALIZED = "AldaTor Azure Controller component was not properly initialized. Please try the last operation again...";

        // AldaTor StateServer Service-related constants
        public const string SYDAVAN_PREFIX = "SYDAVAN_";

        // Event handlers and event delegates
        public event EventHandler<AzureProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// Raised on the synchronization context that was current when LaunchNewGroupAsync created
        /// the AsyncOperation. Under Windows Forms that is usually the UI thread, so handlers may
        /// touch controls directly.
        /// </summary>
        public event EventHandler<AzureCompletedEventArgs> OperationCompleted;

        /// <summary>
        /// Backing field for IsInitialized. Write it through the property so that resetting it also
        /// clears the last request id.
        /// </summary>
        private bool _bIsInitialized;
        /// <summary>
        /// Both callbacks are built once in the constructor and reused for every Post, so each
        /// progress or completion message funnels through the same On... raisers.
        /// </summary>
        private SendOrPostCallback onProgressReportDelegate;
        private SendOrPostCallback onCompletedDelegate;

        /// <summary>
        /// Kept between calls so that a non-interactive refresh can reuse the same authenticator.
        /// It is replaced on every interactive sign-in, or when none exists yet.
        /// </summary>
        private AzureADAuth _authenticator;
        #endregion

        #region Properties Access Methods

        /// <summary>
        /// Rebuilt at the end of every AuthenticateAsync call with the current token, expiry and
        /// subscription. Code holding an older reference keeps using the older token.
        /// </summary>
        public ArmClientHandler ArmClientHandler { get; set; }
        public string LastRequestID
        {
            // Nothing in this class assigns a value other than empty, so this returns an empty
            // string unless it is set elsewhere.
            get { return _LatestRequestId; }
        }

        // Running SYDAVAN StateServer instances
        public List<AldaTorStoreInfo> RunningSYDAVANStores { get; set; }

        // True if the component was successfully initialized with valid connection information
        public bool IsInitialized
        {
            // Reads the flag without taking AzureThreadLocker, unlike the reset path in the
            // setter.
            get { return _bIsInitialized; }
            set
            {
                // The flag is stored before the lock is taken, so other threads can see false
                // slightly before the request id is cleared.
                _bIsInitialized = value;

                // Only the transition to false does cleanup. Setting true leaves the request id
                // untouched.
                if (!_bIsInitialized)
                {
                    // Clear the class-scope variables
                    try
                    {
                        // Lock and Unlock are always paired in try/finally throughout this class,
                        // so an exception inside never leaves the locker held.
                        AzureThreadLocker.Lock();
                        _LatestRequestId = String.Empty;
                    }
                    finally
                    {
                        AzureThreadLocker.Unlock();
                    }
                }
            }
        }
        /// <summary>
        /// Starts empty and is reset to empty whenever IsInitialized is set to false.
        /// </summary>
        private string _LatestRequestId = string.Empty;
        #endregion

        #region Interface Methods

        // Keeps track of outstanding operations.
        private HybridDictionary userStateToLifetime = new HybridDictionary();

        // Interval and number of attempts to poll for VM launch success (5 minutes overall).
        readonly TimeSpan LAUNCH_POLL_INTERVAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Five-second interval times 60 retries gives 300 seconds, which is the five-minute
        /// ceiling described above.
        /// </summary>
        const int LAUNCH_POLL_RETRIES = 60;

        #region AzureController Class Methods

        /// <summary>
        /// Builds the marshaling callbacks and an empty store list. It deliberately does not touch
        /// the network, so construction cannot fail on Azure errors.
        /// </summary>
        public AzureController()
        {
            // Wrapping the instance methods as SendOrPostCallback lets AsyncOperation.Post invoke
            // them on the captured context instead of the worker thread.
            this.onProgressReportDelegate = new SendOrPostCallback(this.ReportProgressCallback);
            this.onCompletedDelegate = new SendOrPostCallback(this.OperationCompletedCallback);

            // Initially, server instance list should be empty
            RunningSYDAVANStores = new List<AldaTorStoreInfo>();
            // Going through the property setter also runs its reset branch, so the request id is
            // cleared under the lock from the start.
            IsInitialized = false;
        }

        // The Initialize() method must be called to set up the class's core functionality
        public bool Initialize(AzureConnection azureConnection,
                               out string strErrorMessage)
        {
            // Messages are appended rather than assigned, so a missing tenant id and a missing
            // subscription id both appear together in one string.
            strErrorMessage = string.Empty;

            // The whole check-and-store runs under AzureThreadLocker, so two concurrent Initialize
            // calls cannot both install a connection.
            try
            {
                // Acquired inside the try, so the finally's Unlock runs even if Lock itself
                // throws.
                AzureThreadLocker.Lock();

                // Does nothing when already initialized or when the connection is null. In those
                // cases the method returns the current flag and leaves the message empty, so an
                // already-initialized controller reports true and keeps its old connection.
                if ((!IsInitialized) && azureConnection != null)
                {
                    // Ensure Directory ID (TenantID) is set
                    if (String.IsNullOrEmpty(azureConnection.TenantId))
                    {
                        // Both fields are checked before anything is stored. The connection is
                        // accepted only when neither check added text.
                        strErrorMessage += "Azure Tenant ID (Directory Name) was not specified. ";
                    }

                    // Ensure SubscriptionId is set
                    if (String.IsNullOrEmpty(azureConnection.SubscriptionId))
                    {
                        strErrorMessage += "Microsoft Azure subscription ID was not specified. ";
                    }

                    // An empty message means both required ids were present, so the connection is
                    // stored and the controller becomes initialized.
                    if (String.IsNullOrEmpty(strErrorMessage))
                    {
                        // Create the deployment related instances structure
                        CurrentConnection = azureConnection;

                        // Initialize the Idle status
                        this.IsInitialized = true;
                    }
                }
            }
            catch (Exception excep)
            {
                // Any exception text is appended after the validation messages. The flag keeps
                // whatever value it had, so the method still returns false on a failed first
                // attempt.
                strErrorMessage += excep.Message;
            }
            finally
            {
                // Released before reading IsInitialized for the return value. The getter does not
                // lock, so this is a plain read.
                AzureThreadLocker.Unlock();
            }

            // True means a connection is stored. The caller must still authenticate before
            // ArmClientHandler is usable.
            return this.IsInitialized;
        }

        /// <summary>
        /// Needs CurrentConnection from Initialize. The control, when given, supplies a window
        /// handle for an interactive sign-in prompt and may be passed from any thread.
        /// </summary>
        public async Task AuthenticateAsync(bool interactive, System.Windows.Forms.Control control = null)
        {
            // A non-interactive call with an existing authenticator reuses it. An interactive call
            // always starts a fresh one, bound to the current application, tenant and control.
            if (interactive || _authenticator is null)
            {
                _authenticator = new AzureADAuth(CurrentConnection.ApplicationId,
                                                  CurrentConnection.TenantId,
                                                  control);
            }

            // Zero is passed through unchanged when no control is supplied, for example on the
            // silent refresh from EnsureAccessTokenIsValidAsync.
            IntPtr handle = IntPtr.Zero;
            // Control.Handle must be read on the thread that owns the control, so a call from a
            // worker thread marshals the read through Invoke and waits for it.
            if (control != null && control.InvokeRequired)
            {
                control.Invoke(new System.Windows.Forms.MethodInvoker(() => { handle = control.Handle; }));
            }
            else if (control != null)
            {
                handle = control.Handle;
            }

            // Forwards the stored user account name as a sign-in hint together with the
            // interactive flag.
            var result = await _authenticator.AcquireTokenAsync(handle, CurrentConnection.UserAccountName, interactive);
            // A null result leaves the previous token fields in place rather than clearing them.
            if (result != null)
            {
                // The four token fields are copied together so the type, value, id token and
                // expiry always describe the same token.
                CurrentConnection.TokenType = result.TokenType;
                CurrentConnection.AccessToken = result.AccessToken;
                CurrentConnection.IdToken = result.IdToken;
                CurrentConnection.AccessTokenExpiresOn = result.AccessTokenExpiresOn;
            }

            // Runs whether or not a new token arrived. A null result therefore produces a handler
            // built from the previous, possibly expired, token.
            ArmClientHandler = new ArmClientHandler(CurrentConnection.AccessToken,
                                                    CurrentConnection.AccessTokenExpiresOn,
                                                    CurrentConnection.SubscriptionId);
        }

        /// <summary>
        /// Intended to be called before ARM work that may outlast the token. It refreshes only once
        /// the token has expired and never prompts the user.
        /// </summary>
        public async Task EnsureAccessTokenIsValidAsync()
        {
            // DateTimeOffset compares by absolute instant, so the local-time conversion does not
            // change the outcome. For example, an expiry one second in the past triggers a
            // refresh.
            if (CurrentConnection.AccessTokenExpiresOn.ToLocalTime() < DateTimeOffset.Now)
            {
                // The silent path reuses the existing authenticator and passes no control, so no
                // window handle is supplied.
                await AuthenticateAsync(interactive: false);
            }
        }

        /// <summary>
        /// Region names rarely change, so the list is fetched once and cached in _azureRegions for
        /// later calls.
        /// </summary>
        public List<string> GetAzureRegionNames(out string possibleError)
        {
            // Reset first so that a cache hit returns an empty message even though no request was
            // made.
            possibleError = string.Empty;

            // Request the list of Azure Regions the first time
            if (_azureRegions is null || _azureRegions.Count == 0)
            {
                // A null or empty cache is treated as not yet loaded. A failed fetch that returned
                // an empty list is therefore retried on the next call instead of being cached.
                _azureRegions = ArmClientHandler.GetLocations(out possibleError);
            }

            // The cached list instance itself is returned, so a caller who modifies it changes
            // what later calls see.
            return _azureRegions;
        }

        /// <summary>
        /// This and the following pass-through methods forward to ArmClientHandler unchanged,
        /// including its error text in the out parameter. They all throw if AuthenticateAsync has
        /// not yet created the handler.
        /// </summary>
        public List<string> GetAzureResourceGroupNames(out string possibleError)
        {
            return ArmClientHandler.GetResourceGroups(out possibleError);
        }

        public List<string> GetVirtualNetworkNames(string resourceGroupName, out string possibleError)
        {
            return ArmClientHandler.GetVirtualNetworks(resourceGroupName, out possibleError);
        }

        public string GetResourceGroupLocation(string resourceGroupName, out string possibleError)
        {
            return ArmClientHandler.GetResourceGroupLocation(resourceGroupName, out possibleError);
        }

        /// <summary>
        /// The result is a named tuple: the virtual network's address range plus a name and prefix
        /// for each subnet.
        /// </summary>
        public (string AddressRange, List<(string Name, string Prefix)> Subnets) GetVirtualNetworkDetails(string resourceGroupName, string virtualNetworkName, out string possibleError)
        {
            return ArmClientHandler.GetVNetAddressRangeAndSubnets(resourceGroupName, virtualNetworkName, out possibleError);
        }

        /// <summary>
        /// Uses subnets as plain name/prefix pairs, unlike CreateVirtualNetworkIfNotExists, whose
        /// tuples also carry a flag saying whether to add each subnet.
        /// </summary>
        public bool CreateVirtualNetwork(string resourceGroupName,
                                         string securityGroupName,
                                         string vnetName,
                                         string vnetAddressSpace,
                                         List<(string Name, string Prefix)> vnetSubnets,
                                         out string errMessage)
        {
            return ArmClientHandler.CreateOrUpdateVirtualNetwork(resourceGroupName,
                                                                        securityGroupName,
                                                                        vnetName,
                                                                        vnetAddressSpace,
                                                                        vnetSubnets,
                                                                        out errMessage);
        }

        public List<string> GetNetworkSecurityGroupNames(string resourceGroupName, out string possibleError)
        {
            return ArmClientHandler.GetNetworkSecurityGroups(resourceGroupName, out possibleError);
        }

        public bool CreateNewAzureResourceGroup(string resourceGroupName, string location, out string possibleError)
        {
            return ArmClientHandler.CreateResourceGroup(resourceGroupName, location, out possibleError);
        }

        public bool CreateResourceGroupIfNotExists(string resourceGroupName, string location, out string possibleError)
        {
            return ArmClientHandler.CreateResourceGroupIfNotExists(resourceGroupName, location, out possibleError);
        }

        public bool CreateNetworkSecurityGroupIfNotExists(string resourceGroupName, string networkSecurityGroupName, out string possibleError)
        {
            return ArmClientHandler.CreateNetworkSecurityGroupIfNotExists(resourceGroupName, networkSecurityGroupName, out possibleError);
        }

        public bool AddNewRuleToExistingSecurityGroup(string resourceGroupName,
                                                     string networkSecurityGroupName,
                                                     NetworkSecurityGroupRule ruleDetails,
                                                     out string possibleError)
        {
            return ArmClientHandler.AddNewRuleToExistingSecurityGroup(resourceGroupName, networkSecurityGroupName, ruleDetails, out possibleError);
        }

        /// <summary>
        /// Returns the handler's message string. LaunchNewGroup and DeleteDeploymentAsync treat an
        /// empty result as success.
        /// </summary>
        public async Task<string> RemoveRuleFromSecurityGroup(string resourceGroupName, string networkSecurityGroupName, string ruleName)
        {
            return await ArmClientHandler.RemoveRuleFromSecurityGroupAsync(resourceGroupName, networkSecurityGroupName, ruleName);
        }

        public async Task<string> AddNewDeploymentAsync(SYDAVANDeploymentParameters deploymentParams)
        {
            return await ArmClientHandler.AddNewDeploymentAsync(deploymentParams);
        }

        public async Task<string> DeleteExistingDeploymentAsync(string resourceGroupName, string deploymentName)
        {
            return await ArmClientHandler.DeleteExistingDeploymentAsync(resourceGroupName, deploymentName);
        }

        /// <summary>
        /// Each subnet tuple's toAdd flag tells the handler which subnets still need creating.
        /// LaunchNewGroup sets it from the inverse of IsExist.
        /// </summary>
        public bool CreateVirtualNetworkIfNotExists(string resourceGroupName,
                                                    string securityGroupName,
                                                    string vnetName,
                                                    string vnetAddressSpace,
                                                    List<(string Name, string Prefix, bool toAdd)> vnetSubnets,
                                                    out string possibleError)
        {
            return this.ArmClientHandler.CreateVirtualNetworkIfNotExists(resourceGroupName,
                                                                         securityGroupName,
                                                                         vnetName,
                                                                         vnetAddressSpace,
                                                                         vnetSubnets,
                                                                         out possibleError);
        }

        /// <summary>
        /// Returns two subnet strings proposed by the handler for the named virtual network.
        /// </summary>
        public ValueTuple<string, string> GetNextTwoSubnets(string resourceGroupName,
                                                            string vnetName,
                                                            out string possibleError)
        {
            return ArmClientHandler.GetNextTwoSubnets(resourceGroupName, vnetName, out possibleError);
        }

        public async Task<string> RemoveSubnetAsync(string resourceGroupName, string vnetName, string subnetName)
        {
            return await ArmClientHandler.RemoveSubnetAsync(resourceGroupName, vnetName, subnetName);
        }

        public List<AzureVMSizeInfo> GetVirtualMachineSizes(string location, out string possibleError)
        {
            return ArmClientHandler.GetVirtualMachineSizes(location, out possibleError);
        }

        public List<string> GetPublicIPPrefixes(string resourceGroupName, out string possibleError)
        {
            return ArmClientHandler.GetPublicIPPrefixes(resourceGroupName, out possibleError);
        }

        /// <summary>
        /// LaunchNewGroup treats a return of -1 as failure, with the reason in possibleError. Any
        /// other value is used directly as a rule priority.
        /// </summary>
        public int GetNextAvailableRulePriority(string resourceGroupName, string networkSecurityGroupName, int desiredPriority, out string possibleError)
        {
            return ArmClientHandler.GetNextAvailableRulePriority(resourceGroupName, networkSecurityGroupName, desiredPriority, out possibleError);
        }

        /// <summary>
        /// Feeds RetrieveSYDAVANStoresDetails, which copies the result into RunningSYDAVANStores.
        /// </summary>
        public List<AldaTorStoreInfo> GetVMInstances(out string possibleError) => ArmClientHandler.GetVMInstances(out possibleError);

        /// <summary>
        /// Forwards the requested instance count and VM size for the named scale set.
        /// </summary>
        public async Task ResizeOrUpdateScaleSetAsync(string resourceGroupName, string scaleSetName, int newScaleSetSize, string vmSize)
        {
            await ArmClientHandler.ResizeOrUpdateScaleSetAsync(resourceGroupName, scaleSetName, newScaleSetSize, vmSize);
        }

        public async Task<string> DeleteScaleSetAsync(string resourceGroupName, string scaleSetName)
        {
            return await ArmClientHandler.DeleteScaleSetAsync(resourceGroupName, scaleSetName);
        }

        public async Task<string> RebootScaleSetInstanceAsync(string resourceGroupName, string scaleSetName, IEnumerable<string> instanceIds)
        {
            return await ArmClientHandler.RebootScaleSetInstanceAsync(resourceGroupName, scaleSetName, instanceIds);
        }

        public async Task<string> RemoveProximityPlacementGroupAsync(string resourceGroupName, string proximityPlacementGroupName)
        {
            return await ArmClientHandler.RemoveProximityPlacementGroupAsync(resourceGroupName, proximityPlacementGroupName);
        }

        /// <summary>
        /// The string-based UpgradeAldaTorVersionAsync calls this after resolving the store's
        /// resource group.
        /// </summary>
        public async Task<string> RunRollingUpgradeWithCustomScriptAsync(string resourceGroupName, string deploymentName, string scaleSetName, string upgradeScriptFileUri)
        {
            return await ArmClientHandler.RunRollingUpgradeWithCustomScriptAsync(resourceGroupName, deploymentName, scaleSetName, upgradeScriptFileUri);
        }

        /// <summary>
        /// The single-argument overload further down resolves the resource group and scale set
        /// name, then calls this overload.
        /// </summary>
        public async Task<string> CancelRollingUpgradeAsync(string resourceGroupName, string deploymentName, string scaleSetName)
        {
            return await ArmClientHandler.CancelRollingUpgradeAsync(resourceGroupName, deploymentName, scaleSetName);
        }

        #endregion

        #region Azure specific methods

        /// <summary>
        /// Helper for percent-based progress. progressPercentage is a fraction that is scaled by
        /// 100 and converted, so 0.25 becomes 25. The message is formatted with the current
        /// culture.
        /// </summary>
        private void ProgressUpdate(AsyncOperation asyncOp,
                                    float progressPercentage,
                                    String messageFormat,
                                    params object[] args)
        {
            // Format the progress message as desired by the caller...
            String progressMessage =
            String.Format(System.Globalization.CultureInfo.CurrentCulture,
                          messageFormat, args);

            AzureProgressChangedEventArgs eventArgs = new AzureProgressChangedEventArgs(
                                                           progressMessage,
                                                           Convert.ToInt32(progressPercentage * 100),
                                                           asyncOp.UserSuppliedState);

            // Post queues the callback on the captured context and returns immediately, so
            // progress events may arrive after this call has returned.
            asyncOp.Post(this.onProgressReportDelegate, eventArgs);
        }

        // Method to provide asynchronous state server instance(s) launch operation
        public void LaunchNewGroup(SYDAVANDeploymentParameters deploymentParams, AsyncOperation asyncOp)
        {
            // Stays null on success. Otherwise it holds the first exception raised, because every
            // failing step throws and skips all later steps.
            Exception outerEx = null;
            string resultString = string.Empty;

            // Every failure check below throws an Exception whose text combines the step and the
            // handler's message, so the completion event carries a readable reason.
            try
            {
                // Provision a new resource group
                if (deploymentParams.ResourceGroup.Value == Constants.DefaultResourceGroup.resourceGroupName)
                {
                    asyncOp.Post(this.onProgressReportDelegate,
                                    new AzureProgressChangedEventArgs("Creating a new Azure resource group '" + Constants.DefaultResourceGroup.resourceGroupName + "'...", 0, asyncOp.UserSuppliedState));

                    // Creates the group in the deployment's chosen region. If a group with that
                    // name already exists, the handler is asked to leave it in place.
                    if (!CreateResourceGroupIfNotExists(Constants.DefaultResourceGroup.resourceGroupName, deploymentParams.Location.Value, out resultString))
                    {
                        throw new Exception(string.Format("Unable to create a new resource group '{0}' in the '{1}' Azure region. {2}",
                            Constants.DefaultResourceGroup.resourceGroupName, deploymentParams.Location, resultString));
                    }
                }

                // Provision a new network security group
                if (deploymentParams.NetworkSecurityGroupName.Value == Constants.DefaultNetworkSecurityGroup.networkSecurityGroupName)
                {
                    asyncOp.Post(this.onProgressReportDelegate,
                                    new AzureProgressChangedEventArgs("Creating a new network security group '" + deploymentParams.NetworkSecurityGroupName.Value + "'...", 0, asyncOp.UserSuppliedState));

                    if (!CreateNetworkSecurityGroupIfNotExists(deploymentParams.ResourceGroup.Value,
                                                                        Constants.DefaultNetworkSecurityGroup.networkSecurityGroupName, out resultString))
                    {
                        throw new Exception("Unable to create a new network security group '" + Constants.DefaultResourceGroup.resourceGroupName +
                            "' in the '" + deploymentParams.ResourceGroup.Value + "' Azure resource group. " + resultString);
                    }
                }

                asyncOp.Post(this.onProgressReportDelegate,
                                new AzureProgressChangedEventArgs("Adding a new RDP-related rule to the network security group " +
                                deploymentParams.NetworkSecurityGroupName.Value + "...", 0, asyncOp.UserSuppliedState));

                // Rule priorities are chosen as a chain. The first rule asks from 100, the next
                // from 100 above the value returned, and the last two from one above the previous
                // value. For example, if every slot is free the results are 100, 200, 201 and 202.
                int desiredPriority = 100;
                desiredPriority = GetNextAvailableRulePriority(deploymentParams.ResourceGroup.Value, deploymentParams.NetworkSecurityGroupName.Value,
                    desiredPriority, out resultString);

                // -1 is the handler's failure signal. Continuing would create a rule with an
                // invalid priority.
                if (desiredPriority == -1)
                {
                    throw new Exception("Failed to get/check the next available priority for a new adding RDP-related rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // Opens inbound TCP 3389 from any source to any destination in the security group.
                var newRDPRule = new NetworkSecurityGroupRule()
                {
                    Name = "Allow-RDP-port",
                    Priority = desiredPriority,
                    Access = "Allow",
                    Direction = "Inbound",
                    SourceAddressPrefix = "*",
                    SourcePortRange = "*",
                    DestinationAddressPrefix = "*",
                    DestinationPortRange = "3389",
                    Protocol = "Tcp",
                    Description = "Allow RDP access to the AldaTor Azure VM ScaleSet instances."
                };

                if (!AddNewRuleToExistingSecurityGroup(deploymentParams.ResourceGroup.Value, deploymentParams.NetworkSecurityGroupName.Value,
                        newRDPRule, out resultString))
                {
                    throw new Exception("Unable to add a new RDP-related rule to the network security group " + deploymentParams.NetworkSecurityGroupName.Value +
                        ". " + resultString);
                }

                asyncOp.Post(this.onProgressReportDelegate,
                                new AzureProgressChangedEventArgs("Configuring the virtual network '" + deploymentParams.VirtualNetworkName.Value + "'...", 0, asyncOp.UserSuppliedState));

                // Lists both subnets the deployment needs. The third tuple element is true only
                // for subnets that do not exist yet, so existing ones are left untouched.
                List<(string Name, string Prefix, bool toAdd)> subnets = new List<(string Name, string Prefix, bool toAdd)>
                {
                    (deploymentParams.DeploymentSubnet.Name, deploymentParams.DeploymentSubnet.Value, !deploymentParams.DeploymentSubnet.IsExist),
                    (deploymentParams.ClientAppSubnet.Name, deploymentParams.ClientAppSubnet.Value, !deploymentParams.ClientAppSubnet.IsExist)
                };

                // Must run before the SYDAVAN rules, because those rules use the subnet prefixes
                // configured here as source and destination.
                if (!CreateVirtualNetworkIfNotExists(deploymentParams.ResourceGroup.Value,
                                                     deploymentParams.NetworkSecurityGroupName.Value,
                                                     deploymentParams.VirtualNetworkName.Value,
                                                     deploymentParams.VirtualNetworkAddress.Value,
                                                     subnets,
                                                     out resultString))
                {
                    throw new Exception("Unable to configure a virtual network '" + deploymentParams.VirtualNetworkName.Value + "'. " + resultString);
                }

                // The three rule names are built from the deployment name plus fixed suffixes.
                // DeleteDeploymentAsync later rebuilds the same names from the store name, so they
                // match only when the two names agree.
                string firstRuleName = deploymentParams.DeploymentName.Value + "-enable-sydavan-ports";

                asyncOp.Post(this.onProgressReportDelegate,
                             new AzureProgressChangedEventArgs("Adding 1st firewall rule: " + firstRuleName + ".", 0, asyncOp.UserSuppliedState));

                // Get next available priority, starting after the last one
                desiredPriority = GetNextAvailableRulePriority(deploymentParams.ResourceGroup.Value, deploymentParams.NetworkSecurityGroupName.Value,
                    desiredPriority + 100, out resultString);

                if (desiredPriority == -1)
                {
                    throw new Exception("Failed to get/check the next available priority for a new '" + firstRuleName +
                        "' rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // Lets the client-application subnet reach the deployment subnet on the SYDAVAN
                // port range and on ports 4000 and 4001.
                var firstRule = new NetworkSecurityGroupRule()
                {
                    Name = firstRuleName,
                    Priority = desiredPriority,
                    Access = "Allow",
                    Direction = "Inbound",
                    SourceAddressPrefix = deploymentParams.ClientAppSubnet.Value,
                    SourcePortRange = "*",
                    DestinationAddressPrefix = deploymentParams.DeploymentSubnet.Value,
                    DestinationPortRanges = new List<string> { deploymentParams.SydavanPorts.Value ?? "", "4000", "4001" },
                    Protocol = "Tcp",
                    Description = "Enables access to SYDAVAN TCP ports and to the REST Cli & Mgt API services from a gateway subnet (" +
                    deploymentParams.DeploymentName.Value + ")."
                };

                if (!AddNewRuleToExistingSecurityGroup(deploymentParams.ResourceGroup.Value,
                                                       deploymentParams.NetworkSecurityGroupName.Value,
                                                       firstRule,
                                                       out resultString))
                {
                    throw new Exception("Unable to add a new '" + firstRuleName + "' rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // The second rule keeps traffic open between hosts inside the deployment subnet on
                // the SYDAVAN ports only.
                string secondRuleName = deploymentParams.DeploymentName.Value + "-enable-sydavan-ports-between-sydavan-hosts";

                asyncOp.Post(this.onProgressReportDelegate,
                             new AzureProgressChangedEventArgs("Adding 2nd firewall rule: " + secondRuleName + ".", 0, asyncOp.UserSuppliedState));

                // Get next available priority, starting after the last one
                desiredPriority = GetNextAvailableRulePriority(deploymentParams.ResourceGroup.Value, deploymentParams.NetworkSecurityGroupName.Value,
                    desiredPriority + 1, out resultString);

                if (desiredPriority == -1)
                {
                    throw new Exception("Failed to get/check the next available priority for a new '" + secondRuleName +
                        "' rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                var secondRule = new NetworkSecurityGroupRule()
                {
                    Name = secondRuleName,
                    Priority = desiredPriority,
                    Access = "Allow",
                    Direction = "Inbound",
                    SourceAddressPrefix = deploymentParams.DeploymentSubnet.Value,
                    SourcePortRange = "*",
                    DestinationAddressPrefix = deploymentParams.DeploymentSubnet.Value,
                    DestinationPortRange = deploymentParams.SydavanPorts.Value,
                    Protocol = "Tcp",
                    Description = "Enables TCP traffic between SYDAVAN ports within the SYDAVAN cluster subnet (" +
                    deploymentParams.DeploymentName.Value + ")."
                };

                if (!AddNewRuleToExistingSecurityGroup(deploymentParams.ResourceGroup.Value,
                                                       deploymentParams.NetworkSecurityGroupName.Value,
                                                       secondRule,
                                                       out resultString))
                {
                    throw new Exception("Unable to add a new " + secondRuleName + " rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // The third rule admits public clients. Its source addresses come from ClientIPs,
                // and its ports depend on whether a private gateway is used.
                string thirdRuleName = deploymentParams.DeploymentName.Value + "-enable-sydavan-ports-for-registered-public-clients";

                asyncOp.Post(this.onProgressReportDelegate,
                             new AzureProgressChangedEventArgs("Adding 3rd firewall rule: " + thirdRuleName + ".", 0, asyncOp.UserSuppliedState));

                // Get next available priority, starting after the last one
                desiredPriority = GetNextAvailableRulePriority(deploymentParams.ResourceGroup.Value, deploymentParams.NetworkSecurityGroupName.Value,
                    desiredPriority + 1, out resultString);

                if (desiredPriority == -1)
                {
                    throw new Exception("Failed to get/check the next available priority for a new '" + thirdRuleName +
                        "' rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // Built in stages because the port list, description and source addresses depend
                // on the gateway choice and on the client list.
                var thirdRule = new NetworkSecurityGroupRule()
                {
                    Name = thirdRuleName,
                    Priority = desiredPriority,
                    Access = "Allow",
                    Direction = "Inbound",
                    SourcePortRange = "*",
                    DestinationAddressPrefix = deploymentParams.DeploymentSubnet.Value
                };

                // Without a private gateway, public clients get the SYDAVAN ports plus 4000 and
                // 4001. With one, they get only 4000 and 4001.
                if (!deploymentParams.UsePrivateGateway.Value)
                {
                    thirdRule.DestinationPortRanges = new List<string> { deploymentParams.SydavanPorts.Value ?? "", "4000", "4001" };
                }
                else
                {
                    thirdRule.DestinationPortRanges = new List<string> { "4000", "4001" };
                }

                thirdRule.Protocol = "Tcp";
                // The description follows the same gateway choice, so it mentions SYDAVAN ports
                // only when they are opened.
                thirdRule.Description = deploymentParams.UsePrivateGateway.Value ? "Enables access to the REST Cli & Mgt API services from public clients (" +
                deploymentParams.DeploymentName.Value + ")." : "Enables access to SYDAVAN TCP ports and the REST Cli & Mgt API services from public clients (" +
                deploymentParams.DeploymentName.Value + ").";

                // A count is never negative, so this block always runs. Only the inner
                // empty-versus-non-empty choice decides the source.
                if (deploymentParams.ClientIPs.Count.CompareTo(0) >= 0)
                {
                    // An empty client list opens the rule to any source address. A non-empty list
                    // restricts it to exactly those entries, for example two IPs giving two
                    // prefixes.
                    if (deploymentParams.ClientIPs.Count == 0)
                    {
                        thirdRule.SourceAddressPrefix = "*";
                    }
                    else
                    {
                        thirdRule.SourceAddressPrefixes = new List<string>();
                        // Copies every client entry in list order. Entries are not validated here;
                        // ParseClientIPList is the one that trims them.
                        deploymentParams.ClientIPs.ForEach(delegate (String ip) { thirdRule.SourceAddressPrefixes.Add(ip); });
                    }
                }

                if (!AddNewRuleToExistingSecurityGroup(deploymentParams.ResourceGroup.Value,
                                                       deploymentParams.NetworkSecurityGroupName.Value,
                                                       thirdRule,
                                                       out resultString))
                {
                    throw new Exception("Unable to add a new " + thirdRuleName + " rule to the network security group " +
                        deploymentParams.NetworkSecurityGroupName.Value + ". " + resultString);
                }

                // All network prerequisites now exist, so the template deployment can reference
                // the group, subnets and rules created above.
                asyncOp.Post(this.onProgressReportDelegate,
                             new AzureProgressChangedEventArgs("Deploying AldaTor StateServer to Azure. It might take a few minutes...", 0, asyncOp.UserSuppliedState));

                // Blocks this worker thread on the async deployment call, which is acceptable
                // because the method already runs off the caller's thread.
                resultString = AddNewDeploymentAsync(deploymentParams).GetAwaiter().GetResult();

                // The handler signals success with an empty string. Any text is treated as an
                // error and wrapped in an exception.
                if (!string.IsNullOrEmpty(resultString))
                {
                    throw new Exception("Failed to create a new Azure deployment. " + resultString);
                }
            }
            catch (Exception e)
            {
                // Catching everything here means the completion event below is always raised,
                // whether the launch succeeded or failed.
                outerEx = e;
            }

            // End the task.
            this.CompletionMethod(null, deploymentParams.DeploymentUniqueId.Value, AzureOperationType.LaunchNew, outerEx,
                                  this.TaskCancelled(asyncOp.UserSuppliedState), asyncOp);
        }

        /// <summary>
        /// Refreshes RunningSYDAVANStores from Azure. Returns true only when the lookup produced no
        /// error message, with the message in strMessage otherwise.
        /// </summary>
        public bool RetrieveSYDAVANStoresDetails(ref string strMessage)
        {
            bool bSuccess = false;
            // Starts empty, so a controller that is not initialized ends up clearing the shared
            // list rather than keeping stale entries.
            List<AldaTorStoreInfo> runningStoreServers = new List<AldaTorStoreInfo>();
            strMessage = string.Empty;

            if (IsInitialized)
            {
                try
                {
                    AzureThreadLocker.Lock();
                    runningStoreServers = GetVMInstances(out strMessage);

                    // Success is judged only by the message being empty. The returned list is
                    // copied into the shared store list in either case.
                    if (string.IsNullOrEmpty(strMessage))
                    {
                        bSuccess = true;
                    }
                    else
                    {
                        bSuccess = false;
                    }
                }
                finally
                {
                    AzureThreadLocker.Unlock();
                }
            }
            else
            {
                // The lookup is skipped entirely and this fixed message is returned, with the
                // result false.
                strMessage = CLASS_NOT_INITIALIZED;
            }

            // The list object itself is the lock, the same one used by delete, upgrade and cancel,
            // so readers never see it half cleared.
            lock (RunningSYDAVANStores)
            {
                // Update the class-scope variables
                RunningSYDAVANStores.Clear();
                RunningSYDAVANStores.AddRange(runningStoreServers);
            }

            return bSuccess;
        }

        /// <summary>
        /// Tears down a store found in RunningSYDAVANStores by name, so
        /// RetrieveSYDAVANStoresDetails must have run first. An unknown store returns an empty
        /// string, the same value as success. Every step runs even if earlier ones fail, and their
        /// messages accumulate into the returned string.
        /// </summary>
        public async Task<string> DeleteDeploymentAsync(string storeName, AsyncOperation asyncOp, string deploymentUniqueName = null)
        {
            string aggregatedMessage = string.Empty;
            string resourceGroupName = string.Empty;
            string NSGName = string.Empty;
            string VNetName = string.Empty;
            // An explicit unique name from the caller wins. Otherwise the one recorded in the
            // store's deployment details is used below.
            string uniqueDeploymentId = deploymentUniqueName;
            string deploymentSubnetName = string.Empty;
            string resultString = string.Empty;

            // Find store instance
            AldaTorStoreInfo storeToDelete = null;
            // Only the lookup is held under the lock. The awaited deletions below run outside it
            // so the list is not locked during network calls.
            lock (RunningSYDAVANStores)
            {
                storeToDelete = RunningSYDAVANStores.FirstOrDefault(x => x.StoreName == storeName);
            }

            if (storeToDelete != null)
            {
                resourceGroupName = storeToDelete.ResourceGroup;
                VNetName = storeToDelete.VirtualNetwork;

                if (string.IsNullOrEmpty(uniqueDeploymentId))
                {
                    uniqueDeploymentId = storeToDelete.DeploymentDetails.UniqueDeploymentName;
                }

                // The security group and subnet names are read from the first scale-set instance.
                // A store with no instances skips rule removal and subnet removal.
                if (storeToDelete.ScaleSetInstances.FirstOrDefault() != null)
                {
                    NSGName = storeToDelete.ScaleSetInstances.FirstOrDefault()?.SecurityGroup;
                    deploymentSubnetName = storeToDelete.ScaleSetInstances.FirstOrDefault()?.SubnetName;
                }

                // Without a resource group no resource can be addressed, so nothing is deleted and
                // the empty message is returned.
                if (!string.IsNullOrEmpty(resourceGroupName))
                {
                    if (!string.IsNullOrEmpty(NSGName))
                    {
                        // Remove 1st SYDAVAN rule
                        string ruleOne = storeName + "-enable-sydavan-ports";
                        // Each rule removal posts progress, then awaits the handler. Failures are
                        // recorded with the rule name, and the remaining rules are still
                        // attempted.
                        asyncOp.Post(this.onProgressReportDelegate,
                                new AzureProgressChangedEventArgs("Deleting the firewall rule '" + ruleOne + "'.", 0, asyncOp.UserSuppliedState));

                        resultString = await RemoveRuleFromSecurityGroup(resourceGroupName, NSGName, ruleOne);

                        if (!string.IsNullOrEmpty(resultString))
                        {
                            aggregatedMessage = "Unable to remove the rule '" + ruleOne + "' (" + resultString + ").\n\r";
                        }

                        // Remove 2nd SYDAVAN rule
                        string ruleTwo = storeName + "-enable-sydavan-ports-between-sydavan-hosts";
                        asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Deleting the firewall rule '" + ruleTwo + "'.", 0, asyncOp.UserSuppliedState));

                        resultString = await RemoveRuleFromSecurityGroup(resourceGroupName, NSGName, ruleTwo);

                        if (!string.IsNullOrEmpty(resultString))
                        {
                            aggregatedMessage += "Unable to remove the rule '" + ruleTwo + "' (" + resultString + ").\n\r";
                        }

                        // Remove 3rd SYDAVAN rule
                        string ruleThree = storeName + "-enable-sydavan-ports-for-registered-public-clients";

                        asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Deleting the firewall rule '" + ruleThree + "'.", 0, asyncOp.UserSuppliedState));

                        resultString = await RemoveRuleFromSecurityGroup(resourceGroupName, NSGName, ruleThree);

                        if (!string.IsNullOrEmpty(resultString))
                        {
                            aggregatedMessage += "Unable to remove the rule '" + ruleThree + "' (" + resultString + ").\n\r";
                        }
                    }

                    // Delete VM ScaleSet with all instances
                    asyncOp.Post(this.onProgressReportDelegate,
                        new AzureProgressChangedEventArgs("Deleting the Azure virtual machine scale set with AldaTor hosts...", 0, asyncOp.UserSuppliedState));
                    // The scale set name is derived from the store name with the same fixed suffix
                    // used by the upgrade methods.
                    string scaleSetName = storeName + "-AldaTorSet";
                    resultString = await DeleteScaleSetAsync(resourceGroupName, scaleSetName);

                    // Appended even when empty. Any non-empty handler result makes the final
                    // message non-empty and suppresses the success notice.
                    aggregatedMessage += resultString;

                    // If the deployment subnet was created for this store, delete it as well
                    if (!string.IsNullOrEmpty(deploymentSubnetName) && string.Equals("DeploymentSubnet-" + storeName,
                        deploymentSubnetName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        asyncOp.Post(this.onProgressReportDelegate,
                                new AzureProgressChangedEventArgs("Removing the corresponding deployment subnet '" + deploymentSubnetName + "'.", 0, asyncOp.UserSuppliedState));
                        resultString = await RemoveSubnetAsync(resourceGroupName, VNetName, deploymentSubnetName);

                        aggregatedMessage += resultString;
                    }

                    // Remove the proximity placement group
                    string placementGroupName = storeName + "-PlacementGroup";

                    asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Removing the proximity placement group.", 0, asyncOp.UserSuppliedState));
                    resultString = await RemoveProximityPlacementGroupAsync(resourceGroupName, placementGroupName);

                    aggregatedMessage += resultString;

                    // Remove resources related deployment
                    string identityDeploymentName = storeName + "-" + uniqueDeploymentId + "-identity";
                    asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Removing resource-related deployment '" + identityDeploymentName + "'.", 0, asyncOp.UserSuppliedState));

                    resultString = await DeleteExistingDeploymentAsync(resourceGroupName, identityDeploymentName);

                    aggregatedMessage += resultString;

                    // Remove resources related VMSS RBAC acct
                    string rbacDeploymentName = storeName + "-" + uniqueDeploymentId + "-rbac-vmss";

                    asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Removing resource-related deployment '" + rbacDeploymentName + "'.", 0, asyncOp.UserSuppliedState));

                    resultString = await DeleteExistingDeploymentAsync(resourceGroupName, rbacDeploymentName);

                    aggregatedMessage += resultString;

                    // Removing scaleset deployment
                    string scaleSetDeploymentName = storeName + "-" + uniqueDeploymentId + "-scaleset";

                    asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Removing resource-related deployment '" + scaleSetDeploymentName + "'.", 0, asyncOp.UserSuppliedState));

                    resultString = await DeleteExistingDeploymentAsync(resourceGroupName, scaleSetDeploymentName);

                    aggregatedMessage += resultString;

                    // Removing the master deployment
                    string masterDeploymentName = storeName + "-" + uniqueDeploymentId + "-master";

                    asyncOp.Post(this.onProgressReportDelegate,
                            new AzureProgressChangedEventArgs("Removing the master deployment '" + masterDeploymentName + "'.", 0, asyncOp.UserSuppliedState));

                    resultString = await DeleteExistingDeploymentAsync(resourceGroupName, masterDeploymentName);

                    aggregatedMessage += resultString;

                    // Only a run with no message at all counts as a full removal and produces the
                    // success notice.
                    if (string.IsNullOrEmpty(aggregatedMessage))
                    {
                        asyncOp.Post(this.onProgressReportDelegate,
                                new AzureProgressChangedEventArgs("The SYDAVAN store '" + storeName + "' was successfully removed from Azure.", 0, asyncOp.UserSuppliedState));
                        
                        // The two-second pause keeps this method from returning until two seconds
                        // after the success notice has been posted.
                        await Task.Delay(2000);
                    }
                }
            }

            // Empty means success or a store that was not found. Otherwise the text concatenates
            // every failing step's message.
            return aggregatedMessage;
        }

        /// <summary>
        /// Starts a rolling upgrade of the store's scale set using a custom configuration script.
        /// It needs the store in RunningSYDAVANStores, and returns an empty string when the store
        /// is not found.
        /// </summary>
        public async Task<string> UpgradeAldaTorVersionAsync(string storeName)
        {
            // Setting ALDATOR_AZURE_UPGRADE_SCRIPT_URL; the published script when unset.
            string customPowerShellConfigScriptFileUri = Environment.GetEnvironmentVariable("ALDATOR_AZURE_UPGRADE_SCRIPT_URL") ??
                "https://static.vendor.example/azure_artifacts/ConfigureScaleSetInstance.ps1";

            string possibleResult = string.Empty;

            // Find store instance
            AldaTorStoreInfo storeToUpgrade = null;

            string resourceGroupName = string.Empty;
            lock (RunningSYDAVANStores)
            {
                storeToUpgrade = RunningSYDAVANStores.FirstOrDefault(x => x.StoreName == storeName);
            }

            if (storeToUpgrade != null)
            {
                resourceGroupName = storeToUpgrade.ResourceGroup;

                // Passes the store name as the deployment name and derives the scale set name, as
                // the delete path does.
                possibleResult = await RunRollingUpgradeWithCustomScriptAsync(resourceGroupName,
                    storeName, storeName + "-AldaTorSet", customPowerShellConfigScriptFileUri);
            }

            return possibleResult;
        }

        /// <summary>
        /// Looks up the store's resource group and calls the three-argument overload above. An
        /// unknown store returns an empty string without any call.
        /// </summary>
        public async Task<string> CancelRollingUpgradeAsync(string storeName)
        {
            string possibleResult = string.Empty;

            // Find store instance
            AldaTorStoreInfo storeToCancelUpgradeFor = null;

            string resourceGroupName = string.Empty;
            lock (RunningSYDAVANStores)
            {
                storeToCancelUpgradeFor = RunningSYDAVANStores.FirstOrDefault(x => x.StoreName == storeName);
            }

            if (storeToCancelUpgradeFor != null)
            {
                resourceGroupName = storeToCancelUpgradeFor.ResourceGroup;

                // Overload resolution picks the three-string CancelRollingUpgradeAsync of this
                // class, not this method, so there is no recursion.
                possibleResult = await CancelRollingUpgradeAsync(resourceGroupName,
                    storeName, storeName + "-AldaTorSet");
            }

            return possibleResult;
        }

        /// <summary>
        /// Validates, registers the operation under userState, starts LaunchNewGroup on a worker,
        /// and returns a completed task at once. Callers must wait for OperationCompleted for the
        /// real outcome, not for this task.
        /// </summary>
        public virtual Task LaunchNewGroupAsync(SYDAVANDeploymentParameters deploymentParams, object userState)
        {
            // Only an instance count of exactly zero is rejected here.
            if (deploymentParams.NumberOfSYDAVANInstances.Value == 0)
            {
                throw new ArgumentOutOfRangeException("deploymentParams.NumberOfSYDAVANInstances");
            }
            else if (string.IsNullOrEmpty(deploymentParams.VMSize.Value) || string.IsNullOrEmpty(deploymentParams.DeploymentName.Value))
            {
                // The message's StoreName and InstanceType correspond to the DeploymentName and
                // VMSize values checked above.
                throw new ArgumentException("StoreName and InstanceType properties must be set when launching a new group.");
            }

            // CreateOperation captures the current synchronization context. Calling this from the
            // UI thread makes every progress and completion event arrive on that thread.
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(userState);
            // Check and insert happen under one lock, so two concurrent launches with the same
            // userState cannot both register.
            lock (this.userStateToLifetime.SyncRoot)
            {
                // Each userState must be unique among live operations, because it is the key that
                // both CancelAsync and completion use to find the operation.
                if (this.userStateToLifetime.Contains(userState))
                {
                    throw new ArgumentException(
                        "userState parameter must be unique", "userState");
                }
                this.userStateToLifetime[userState] = asyncOp;
            }

            LaunchWorkerEventHandler workerDelegate = LaunchNewGroup;
            // BeginInvoke runs LaunchNewGroup on a thread-pool thread. With null callback and
            // state, EndInvoke is never called.
            workerDelegate.BeginInvoke(deploymentParams, asyncOp, null, null);

            return (Task.CompletedTask); // Task that does nothing
        }

        // Allows caller to cancel a task.
        private bool TaskCancelled(object userState)
        {
            lock (this.userStateToLifetime.SyncRoot)
            {
                // HybridDictionary returns null for a missing key, so a state removed by
                // CancelAsync reads as cancelled.
                return this.userStateToLifetime[userState] == null;
            }
        }

        /// <summary>
        /// Cancellation only removes the registration. LaunchNewGroup notices it once, when it
        /// finishes, and then reports the operation as cancelled.
        /// </summary>
        public void CancelAsync(object userState)
        {
            lock (this.userStateToLifetime.SyncRoot)
            {
                object objAsyncLifetime = this.userStateToLifetime[userState];

                // The type check means unknown keys are ignored, so cancelling twice or after
                // completion does nothing.
                if (objAsyncLifetime is AsyncOperation)
                {
                    this.userStateToLifetime.Remove(userState);
                }
            }
        }

        // Event callback from the completed asynchornous operation
        private void OperationCompletedCallback(object operationState)
        {
            // The as-cast yields null for any other payload, and the handlers would then receive
            // null.
            AzureCompletedEventArgs e = operationState as AzureCompletedEventArgs;

            this.OnOperationCompleted(e);
        }

        private void ReportProgressCallback(object operationState)
        {
            AzureProgressChangedEventArgs e = operationState as AzureProgressChangedEventArgs;

            this.OnProgressChanged(e);
        }

        protected void OnOperationCompleted(AzureCompletedEventArgs e)
        {
            // The null check avoids a NullReferenceException when no one has subscribed.
            if (this.OperationCompleted != null)
            {
                this.OperationCompleted(this, e);
            }
        }

        protected void OnProgressChanged(AzureProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Signature used to run LaunchNewGroup through BeginInvoke in LaunchNewGroupAsync.
        /// </summary>
        private delegate void LaunchWorkerEventHandler(SYDAVANDeploymentParameters deploymentParams, AsyncOperation asyncOp);

        /// <summary>
        /// Final step of every launch. It unregisters the operation unless a cancel already removed
        /// it, then hands the result to OperationCompleted on the captured context.
        /// </summary>
        private void CompletionMethod(String result,
                                             String deploymentName,
                                             AzureOperationType operationType,
                                             Exception exception,
                                             bool cancelled,
                                             AsyncOperation asyncOp)
        {
            // A cancelled operation was already removed by CancelAsync, so removal is skipped.
            // Removing a missing key would be harmless in any case.
            if (!cancelled)
            {
                lock (this.userStateToLifetime.SyncRoot)
                {
                    this.userStateToLifetime.Remove(asyncOp.UserSuppliedState);
                }
            }

            // Package the results of the operation in a AzureCompletedEventArgs.
            AzureCompletedEventArgs e = new AzureCompletedEventArgs(result, deploymentName, operationType, exception, cancelled, asyncOp.UserSuppliedState);

            // End the task. The asyncOp object is responsible 
            // for marshaling the call.
            asyncOp.PostOperationCompleted(this.onCompletedDelegate, e);

            // Note that after the call to PostOperationCompleted, asyncOp
            // is guaranteed to be invalidated/
        }

        #endregion

        // Splits a comma-separated list of client IPs into separate strings.
        public List<string> ParseClientIPList(string strAllowedClientIPs)
        {
            List<string> allowedClientIPs = new List<string>();

            string[] ips = strAllowedClientIPs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ips.Length > 0)
            {
                foreach (string ip in ips)
                {
                    if (!string.IsNullOrWhiteSpace(ip))
                    {
                        allowedClientIPs.Add(ip.Trim());
                    }
                }
            }

            // An input with no usable entries, such as ",,", returns an empty list, never null.
            return allowedClientIPs;
        }

        // Convert regular string to read-only SecureString
        public static SecureString CreateSecureString(string value)
        {

            // A null value throws instead of producing an empty secure string. An empty string
            // yields an empty read-only one.
            if (value is null)
            {
                throw new ArgumentNullException("value");
            }

            SecureString tmpString = new SecureString();

            foreach (char letter in value)
            {
                tmpString.AppendChar(letter);
            }

            // Once read-only, later AppendChar or Clear calls on the returned instance throw
            // InvalidOperationException.
            tmpString.MakeReadOnly();

            return (tmpString);
        }

        /// <summary>
        /// Copies the secure contents into an ordinary managed string through a temporary unmanaged
        /// buffer. The returned string is a normal string the garbage collector can move and keep.
        /// </summary>
        public static String GetUnsecuredString(SecureString secureString)
        {
            if (secureString is null)
            {
                throw new ArgumentNullException(nameof(secureString));
            }

            // Starts as zero so the finally block can run even when the copy into unmanaged memory
            // fails.
            IntPtr pointer = IntPtr.Zero;
            // The return happens inside try, so the buffer is zeroed and freed after the string is
            // read, on every exit path.
            try
            {
                // convert to unmanaged buffer
                pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(secureString);
                // read from unmanaged buffer
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // zero-out unmanaged buffer for safety
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
        #endregion
    }
}
