/*
 * Holds the settings for one store deployment: its name, resource group, location and virtual
 * network, plus its scale set instances, deployment details and allowed client IPs.
 */
using System.Collections.Generic;

namespace Aldator.Azure
{
    /// <summary>
    /// AldaTor Store being deployed
    /// </summary>
    public class AldaTorStoreInfo
    {
        public AldaTorStoreInfo()
        {
            // Both collections start empty rather than null. AllowedClientIPList is not set here
            // and stays null until it is assigned.
            ScaleSetInstances = new List<AzureVMInstance>();
            DeploymentDetails = new AzureDeploymentDetails();
        }

        public string StoreName { get; set; }

        public string ResourceGroup { get; set; }
        public string Location { get; set; }
        public string VirtualNetwork { get; set; }

        public List<AzureVMInstance> ScaleSetInstances { get; set; }

        public AzureDeploymentDetails DeploymentDetails { get; set; }

        public List<string> AllowedClientIPList { get; set; }
    }
}
