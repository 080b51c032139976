namespace Aldator.Aws
{
    using System;
    using System.Collections.Generic;
    using Amazon.CloudFormation.Model;

    /// <summary>
    /// Represents a store instance configuration.
    /// </summary>
    public class StoreConfiguration
    {
        /// <summary>
        /// Defines instance tenacy options.
        /// </summary>
        public enum InstanceTenancy
        {
            /// <summary>
            /// Virtual instances.
            /// </summary>
            Default,

            /// <summary>
            /// Bare metal instances.
            /// </summary>
            Dedicated
        }

        /// <summary>
        /// Defines network binding options for a service.
        /// </summary>
        public enum ServiceNetworkBinding
        {
            /// <summary>
            /// Accepts connections from multiple network interfaces.
            /// </summary>
            External,

            /// <summary>
            /// Accepts connections from a single network interface.
            /// </summary>
            Internal
        }

        /// <summary>
        /// Configuration version for adding GeoServer parameters to the template.
        /// </summary>
        public static readonly int GeoServerParametersVersion = 2;

        /// <summary>
        /// Configuration version with LaunchTemplates.
        /// </summary>
        public static readonly int LaunchTemplatesVersion = 3;

        /// <summary>
        /// Configuration version that supports setting network params for a new or existing VPC.
        /// </summary>
        public static readonly int NetworkParamsVersion = 4;

        /// <summary>
        /// Configuration version that supports setting network params for all resources, new or existing VPC.
        /// </summary>
        public static readonly int NetworkParamsForAllVersion = 5;

        private const int DefaultManagementPort = 720;
        private const int DefaultServerPort = 721;
        private const int DefaultInterconnectPort = 722;
        private const int DefaultSecureManagementPort = 723;
        private const int DefaultSecureServerPort = 724;

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreConfiguration"/> class.
        /// </summary>
        /// <param name="storeName">The store name.</param>
        /// <param name="templateUrl">Template URL.</param>
        /// <param name="instanceCount">Number of instances to deploy.</param>
        /// <param name="instanceType">EC2 instance type.</param>
        /// <param name="keyPairName">EC2 instance key pair name.</param>
        public StoreConfiguration(string storeName, string templateUrl, int instanceCount, string instanceType, string keyPairName)
        {
            StoreName = storeName;
            InstanceType = instanceType;
            InstanceCount = instanceCount;
            KeyPairName = keyPairName;
            TemplateUrl = templateUrl;
        }

        /// <summary>
        /// Initializes a new instance of the for given StoreConfiguration parameters.
        /// </summary>
        /// <param name="parameters">Template parameters.</param>
        internal StoreConfiguration(List<Parameter> parameters)
        {
            foreach (var p in parameters)
            {
                switch (p.ParameterKey)
                {
                    case "StoreName":
                        StoreName = p.ParameterValue;
                        break;
                    case "InstanceCount":
                        InstanceCount = int.Parse(p.ParameterValue);
                        break;
                    case "Tenancy":
                        Tenancy = (InstanceTenancy)Enum.Parse(typeof(InstanceTenancy), p.ParameterValue, true);
                        break;
                    case "ServiceNetworkBinding":
                        NetworkBinding = (ServiceNetworkBinding)Enum.Parse(typeof(ServiceNetworkBinding), p.ParameterValue, true);
                        break;
                    case "EnableClientRESTService":
                        EnableClientRestService = p.ParameterValue == "yes" ? true : false;
                        break;
                    case "EnableManagementRESTService":
                        EnableManagementRestService = p.ParameterValue == "yes" ? true : false;
                        break;
                    case "ManagementPort":
                        ManagementPort = int.Parse(p.ParameterValue);
                        break;
                    case "ServerPort":
                        ServerPort = int.Parse(p.ParameterValue);
                        break;
                    case "InterconnectPort":
                        InterconnectPort = int.Parse(p.ParameterValue);
                        break;
                    case "SecureManagementPort":
                        SecureManagementPort = int.Parse(p.ParameterValue);
                        break;
                    case "SecureServerPort":
                        SecureServerPort = int.Parse(p.ParameterValue);
                        break;
                    case "EnableCloudWatch":
                        EnableCloudwatch = p.ParameterValue == "yes" ? true : false;
                        break;
                    case "VPC":
                    case "VPCId":
                        VpcId = p.ParameterValue;
                        TemplateRequiresNetworkParams = true;
                        break;
                    case "SubnetId":
                        SubnetId = p.ParameterValue;
                        TemplateRequiresNetworkParams = true;
                        break;
                    case "SecurityGroupId":
                        SecurityGroupId = p.ParameterValue;
                        TemplateRequiresNetworkParams = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the store.
        /// </summary>
        public string StoreName { get; set; }

        /// <summary>
        /// Gets or sets CloudFormation template URL.
        /// </summary>
        public string TemplateUrl { get; set; }

        /// <summary>
        /// Gets or sets CloudFormation template version as specified in the template Metadata section.
        /// </summary>
        public int TemplateVersion { get; set; }

        /// <summary>
        /// Gets or sets Sydavan version contained within the template.
        /// </summary>
        public Version SydavanVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the template supports network parameters.
        /// </summary>
        public bool TemplateRequiresNetworkParams { get; set; }

        /// <summary>
        /// Gets or sets a number of instances in the store.
        /// </summary>
        public int InstanceCount { get; set; }

        /// <summary>
        /// Gets or sets EC2 instance type.
        /// </summary>
        public string InstanceType { get; set; }

        /// <summary>
        /// Gets or sets EC2 instance key pair name.
        /// </summary>
        public string KeyPairName { get; set; }

        /// <summary>
        /// Gets or sets access limitations for SSH.
        /// </summary>
        public string AllowedSshIp { get; set; }

        /// <summary>
        /// Gets or sets access limitations for AldaTor StateServer.
        /// </summary>
        public string AllowedSydavanIp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether dedicated or virtual instances should be deployed.
        /// </summary>
        public InstanceTenancy Tenancy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ServiceNetworkBinding should bind  external or internal interface.
        /// </summary>
        public ServiceNetworkBinding NetworkBinding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Client REST service should be enabled.
        /// </summary>
        public bool EnableClientRestService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether management REST service should be enabled.
        /// </summary>
        public bool EnableManagementRestService { get; set; } = true;

        /// <summary>
        /// Gets or sets  the HTTP management port for the REST gateway.
        /// </summary>
        public int ManagementPort { get; set; } = DefaultManagementPort;

        /// <summary>
        /// Gets or sets the server (Websocket) port for the REST gateway.
        /// </summary>
        public int ServerPort { get; set; } = DefaultServerPort;

        /// <summary>
        /// Gets or sets the interconnect port for the REST gateway.
        /// </summary>
        public int InterconnectPort { get; set; } = DefaultInterconnectPort;

        /// <summary>
        /// Gets or sets the secure HTTPS management port for the REST gateway.
        /// </summary>
        public int SecureManagementPort { get; set; } = DefaultSecureManagementPort;

        /// <summary>
        /// Gets or sets the secure HTTPS Websocket server port for the REST gateway.
        /// </summary>
        public int SecureServerPort { get; set; } = DefaultSecureServerPort;

        /// <summary>
        /// Gets or sets the SKU of the store.
        /// </summary>
        public string SKU { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether CloudWatch monitoring agent should be installed and enabled.
        /// </summary>
        public bool EnableCloudwatch { get; set; }

        /// <summary>
        /// Gets or sets  an VPC identifier to be deployed with resources.
        /// </summary>
        public string VpcId { get; set; }

        /// <summary>
        /// Gets or sets  a subnet identifier to deploy resources.
        /// </summary>
        public string SubnetId { get; set; }

        /// <summary>
        /// Gets or sets  a security group identifier to be used by resources.
        /// </summary>
        public string SecurityGroupId { get; set; }

        /// <summary>
        /// Gets or sets a value of the CloudFormation StackId, which correlates the store configuration to a deployed store.
        /// </summary>
        public string StackId { get; set; }

        /// <summary>
        /// Checks to see if the stack was created with its own network resources.
        /// </summary>
        /// <returns>True if it has its own network resources.</returns>
        public bool DidStackCreateNetworkResources()
        {
            if (string.IsNullOrEmpty(SubnetId))
            {
                return true;
            }

            return false;
        }

        internal List<Parameter> ToParameterList(bool assumePrevious = false)
        {
            var parameters = new List<Parameter>(16);

            TryAddParameter(parameters, "StoreName", StoreName, assumePrevious);
            TryAddParameter(parameters, "InstanceCount", InstanceCount.ToString(), assumePrevious);
            TryAddParameter(parameters, "InstanceType", InstanceType, assumePrevious);
            TryAddParameter(parameters, "KeyPairName", KeyPairName, assumePrevious);
            TryAddParameter(parameters, "SSHAllowIP", AllowedSshIp, assumePrevious);
            TryAddParameter(parameters, "AldaTorAllowIP", AllowedSydavanIp, assumePrevious);
            TryAddParameter(parameters, "Tenancy", Tenancy.ToString().ToLowerInvariant(), assumePrevious);
            TryAddParameter(parameters, "ServiceNetworkBinding", NetworkBinding.ToString().ToLowerInvariant(), assumePrevious);
            TryAddParameter(parameters, "EnableClientRESTService", EnableClientRestService ? "yes" : "no", assumePrevious);
            TryAddParameter(parameters, "EnableManagementRESTService", EnableManagementRestService ? "yes" : "no", assumePrevious);
            TryAddParameter(parameters, "ManagementPort", ManagementPort.ToString(), assumePrevious);
            TryAddParameter(parameters, "ServerPort", ServerPort.ToString(), assumePrevious);
            TryAddParameter(parameters, "InterconnectPort", InterconnectPort.ToString(), assumePrevious);
            TryAddParameter(parameters, "SecureManagementPort", SecureManagementPort.ToString(), assumePrevious);
            TryAddParameter(parameters, "SecureServerPort", SecureServerPort.ToString(), assumePrevious);
            TryAddParameter(parameters, "EnableCloudWatch", EnableCloudwatch ? "yes" : "no", assumePrevious);

            if (TemplateVersion >= NetworkParamsForAllVersion)
            {
                parameters.Add(new Parameter { ParameterKey = "VPCId", ParameterValue = VpcId ?? string.Empty });
                parameters.Add(new Parameter { ParameterKey = "SubnetId", ParameterValue = SubnetId ?? string.Empty });
                parameters.Add(new Parameter { ParameterKey = "SecurityGroupId", ParameterValue = SecurityGroupId ?? string.Empty });
            }
            else if (TemplateVersion >= GeoServerParametersVersion &&
                !string.IsNullOrEmpty(SubnetId) && !string.IsNullOrEmpty(SecurityGroupId) && TemplateRequiresNetworkParams)
            {
                if (TemplateVersion < LaunchTemplatesVersion)
                {
                    TryAddParameter(parameters, "VPC", VpcId, assumePrevious);
                }

                TryAddParameter(parameters, "SubnetId", SubnetId, assumePrevious);
                TryAddParameter(parameters, "SecurityGroupId", SecurityGroupId, assumePrevious);
            }

            return parameters;
        }

        private bool TryAddParameter(List<Parameter> parameters, string parameterKey, string parameterValue, bool assumePrevious = false)
        {
            if (string.IsNullOrEmpty(parameterValue))
            {
                if (assumePrevious)
                {
                    parameters.Add(new Parameter { ParameterKey = parameterKey, UsePreviousValue = true });
                    return true;
                }

                return false;
            }

            parameters.Add(new Parameter { ParameterKey = parameterKey, ParameterValue = parameterValue });

            return true;
        }
    }
}
