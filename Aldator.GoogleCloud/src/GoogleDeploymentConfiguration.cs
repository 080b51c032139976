using Google;
using Google.Api.Gax;
using Google.Api.Gax.Grpc;
using Google.Api.Gax.ResourceNames;
using Google.Api.Gax.Rest;
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Compute.V1;
using Google.Cloud.Config.V1;
using Google.Cloud.SecretManager.V1;
using Google.Cloud.Storage.V1;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using CompressionLevel = System.IO.Compression.CompressionLevel;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Aldator.GoogleCloud
{
    public class GoogleDeploymentConfiguration
    {
        public static string GoogleCloudStorageTerraformBucket = "aldator-deployments";

        /// <summary>
        /// Represents config version used by SYDAVAN to find correct install scripts for the current version
        /// </summary>
        public int ConfigVersion { get; set; }
        public string ConfigFolderUrl { get; set; }
        public string ConfigId { get; set; }
        public string TerraformScript { get; set; }
        public string StartupScript { get; set; }
        public string ShutdownScript { get; set; }

        public List<GoogleDeploymentProperty> Properties { get; set; }

        /// <summary>
        /// Creates a Aldator Store using the current Configuration (TFScript and Parameters)
        /// </summary>
        public async Task CreateStoreUsingTerraformAsync(GoogleServiceAccountCredentials serviceAccountCredentials)
        {
            var deploymentRequest = CreateDeploymentRequestFromProperties(serviceAccountCredentials);
            await ApplyTerraform(GetConfigClientCredential(serviceAccountCredentials), deploymentRequest, serviceAccountCredentials.ProjectId);
        }

        /// <summary>
        /// Applies a Terraform deployment to the Google Cloud Project using the specified credentials and deployment settings.
        /// </summary>
        /// <param name="credential">The Google Cloud credentials used to authenticate and authorize the request.</param>
        /// <param name="deployment">The Terraform deployment configuration to be applied.</param>
        /// <param name="projectId">The ID of the Google Cloud Project where the deployment will be applied.</param>
        /// <returns>An asynchronous task representing the completion of the apply Terraform operation.</returns>
        /// <exception cref="Exception">Thrown if the specified region property is not found or has no value.</exception>
        private async Task ApplyTerraform(ServiceAccountCredential credential, Deployment deployment, string projectId)
        {
            var client = new ConfigClientBuilder { Credential = credential }.Build();
#pragma warning disable CS8602
            string region = GoogleEnvironment.GetRegionFromZone(Properties.FirstOrDefault(p => p.Name.ToLower() == "zone")?.StringValue);
#pragma warning restore CS8602
            if (string.IsNullOrEmpty(region))
                throw new Exception("The region has not been set.");

            var request = new CreateDeploymentRequest
            {
                Parent = LocationName.FromProjectLocation(projectId, region).ToString(),
                DeploymentId = ConfigId,
                Deployment = deployment
            };

            var operation = await client.CreateDeploymentAsync(request);
            await operation.PollUntilCompletedAsync();
        }

        public static GoogleDeploymentConfiguration GetConfigurationFromS3(string consoleVersion, ConfigurationType configurationType)
        {
            var configVersion = GetCurrentConfigVersion(consoleVersion);
            string url = _googleVersionMappingRoot + "/" + configVersion;

            string propertyName = $"ConfigProperties-{configurationType}.json";
            string tfname = "main.tf";
            string startup = "startup_install.sh.tftpl";
            string shutdown = "shutdown_script.sh";

            string propertyUrl = $"{url}/{propertyName}";

            string jsonData = string.Empty;

            //Make http request and get appropriate files for Store
            using (WebClient webClient = new WebClient())
            using (Stream s = webClient.OpenRead(propertyUrl))
            using (StreamReader sr = new StreamReader(s))
            {
                jsonData = sr.ReadToEnd();
            }

            //Deserialize json into our Config properties
            GoogleDeploymentConfiguration config = JsonConvert.DeserializeObject<GoogleDeploymentConfiguration>(jsonData);

            //Retrieve tf template, startup script, and shutdown script
            using (WebClient webClient = new WebClient())
            {
                using (Stream s = webClient.OpenRead($"{url}/{tfname}"))
                using (StreamReader sr = new StreamReader(s))
                {
                    config.TerraformScript = sr.ReadToEnd();
                }
                using (Stream s = webClient.OpenRead($"{url}/{startup}"))
                using (StreamReader sr = new StreamReader(s))
                {
                    config.StartupScript = sr.ReadToEnd();
                }
                using (Stream s = webClient.OpenRead($"{url}/{shutdown}"))
                using (StreamReader sr = new StreamReader(s))
                {
                    config.ShutdownScript = sr.ReadToEnd();
                }
            }

            config.ConfigId = "cnf" + Guid.NewGuid().ToString().ToLower();
            return config;
        }

        public List<string> ValidateConfigValues()
        {
            List<string> errors = new List<string>();
            //Validate Parameter Values
            foreach (var param in Properties)
            {
                if (!param.ValidateValue())
                {
                    errors.Add($"ERROR: {param.Name} - {param.StringValue} : {param.ConstraintDescription}");
                }
            }
            return errors;
        }

        /// <summary>
        /// Asynchronously deletes a Terraform deployment in Google Cloud Platform based on the provided configuration ID and region.
        /// </summary>
        /// <param name="configId">Concat of configurationId, used to lookup Google deployment</param>
        /// <param name="region">Region holding deployment to terminate</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal static async Task TerminateDeploymentAsync(GoogleServiceAccountCredentials serviceAccountCredentials, string region, string configId)
        {
            var client = new ConfigClientBuilder { Credential = GetConfigClientCredential(serviceAccountCredentials) }.Build();

            var request = new DeleteDeploymentRequest
            {
                DeploymentName = DeploymentName.FromProjectLocationDeployment(serviceAccountCredentials.ProjectId, region, configId),
                Force = true
            };
            var deploymentOperation = await client.DeleteDeploymentAsync(request);
            await deploymentOperation.PollUntilCompletedAsync();
        }

        /// <summary>
        /// Creates a Terraform parameter file from the stored deployment properties.
        /// </summary>
        /// <returns>
        /// A string representation of the Terraform parameter file.
        /// </returns>
        private string CreateTerraformParameterFile()
        {
            var sb = new StringBuilder();
            foreach (var property in Properties)
            {
                var value = string.IsNullOrEmpty(property.StringValue) ? property.DefaultValue : property.StringValue;
                if(property.Type == PropertyType.Number)
                {
                    sb.AppendLine($"{property.Name} = {value}");
                }
                else
                {
                    sb.AppendLine($"{property.Name} = \"{value}\"");
                }
            }
            return sb.ToString();
        }

        private static ServiceAccountCredential GetConfigClientCredential(GoogleServiceAccountCredentials serviceAccountCreds)
        {
            var initializer = new ServiceAccountCredential.Initializer(serviceAccountCreds.ClientEmail, GoogleCloudSettings.TokenServerUrl)
            {
                Scopes = ConfigClient.DefaultScopes,
            };
            return new ServiceAccountCredential(initializer.FromPrivateKey(serviceAccountCreds.PrivateKey));
        }

        private Deployment CreateDeploymentRequestFromProperties(GoogleServiceAccountCredentials serviceAccountCreds)
        {
            //Prepare input values from Properties using a temporary archive
            using (var outStream = new MemoryStream())
            {
                using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                {
                    //Zip terraform scripts for upload
                    var mainTerraformFile = archive.CreateEntry("main.tf", CompressionLevel.Optimal);
                    using (var entryStream = mainTerraformFile.Open())
                    using (var streamWriter = new StreamWriter(entryStream))
                    {
                        streamWriter.Write(TerraformScript);
                    }
                    var startupTerraformFile = archive.CreateEntry("startup_install.sh.tftpl", CompressionLevel.Optimal);
                    using (var entryStream = startupTerraformFile.Open())
                    using (var streamWriter = new StreamWriter(entryStream))
                    {
                        streamWriter.Write(StartupScript);
                    }
                    var shutdownTerraformFile = archive.CreateEntry("shutdown_script.sh", CompressionLevel.Optimal);
                    using (var entryStream = shutdownTerraformFile.Open())
                    using (var streamWriter = new StreamWriter(entryStream))
                    {
                        streamWriter.Write(ShutdownScript);
                    }

                    //.tfvars contains files parameters specified by deploying user
                    var tfvarsFile = archive.CreateEntry("terraform.tfvars", CompressionLevel.Optimal);
                    using (var entryStream = tfvarsFile.Open())
                    using (var streamWriter = new StreamWriter(entryStream))
                    {
                        streamWriter.Write(CreateTerraformParameterFile());
                    }
                }
                outStream.Position = 0;

                //Upload zipped terraform scripts to Storage
                using (var storageClient = new StorageClientBuilder { Credential = GetConfigClientCredential(serviceAccountCreds), BaseUri = GoogleCloudSettings.StorageUrl }.Build())
                {
                    try
                    {
                        storageClient.GetBucket(GoogleCloudStorageTerraformBucket);
                    }
                    catch (GoogleApiException e)
                    {
                        if (e.HttpStatusCode == HttpStatusCode.NotFound)
                        {
                            throw new GooglePermissionException("The Cloud Storage bucket to host Terraform files is not configured.");
                        }
                    }
                    storageClient.UploadObject(GoogleCloudStorageTerraformBucket, $"runs/{ConfigId}/terraform.zip", "application/zip", outStream);
                }
            }

            return new Deployment()
            {
                //A Cloud Storage bucket to be used for staging Terraform run binaries and files.
                TerraformBlueprint = new TerraformBlueprint()
                {
                    GcsSource = $"gs://{GoogleCloudStorageTerraformBucket}/runs/{ConfigId}/terraform.zip",
                },
                ServiceAccount = $"projects/{serviceAccountCreds.ProjectId}/serviceAccounts/{serviceAccountCreds.ClientEmail}"
            };
        }

        /// <summary>
        /// Resizes a deployment cluster in Google Compute Engine by updating the instance count for a specified deployment region and configuration ID.
        /// </summary>
        /// <param name="configId">The configuration ID used to uniquely identify the deployment.</param>
        /// <param name="newSize">The new instance count for the deployment cluster.</param>
        /// <param name="serviceAccountCredentials">The service account credentials used to authenticate and authorize the resize operation.</param>
        /// <param name="region">The region indicating where the deployment cluster resides.</param>
        /// <returns>A task representing the asynchronous resize operation.</returns>
        public static async Task ResizeClusterAsync(string configId, int newSize, GoogleServiceAccountCredentials serviceAccountCredentials, string region)
        {
            var client = new ConfigClientBuilder { Credential = GetConfigClientCredential(serviceAccountCredentials) }.Build();
            var deploymentName = $"projects/{serviceAccountCredentials.ProjectId}/locations/{region}/deployments/{configId}";

            // Get Current Deployment
            var deployment = client.GetDeployment(deploymentName);

            // Update Instance Count
            deployment.TerraformBlueprint.InputValues["instance_count"] = new TerraformVariable { 
                InputValue = Google.Protobuf.WellKnownTypes.Value.ForNumber(newSize)
            };

            var operation = await client.UpdateDeploymentAsync(deployment, new FieldMask { Paths = { "terraform_blueprint.input_values" } });
            await operation.PollUntilCompletedAsync();
        }

        /// <summary>
        /// Retrieves the latest config version (release) used to cause deployment to be initiated.
        /// </summary>
        /// <param name="consoleVersion">The deploying instance, used to fetch the version appropriate to this deploying context.</param>
        /// <returns>A string representation of the config version.</returns>
        private static string GetCurrentConfigVersion(string consoleVersion)
        {
            if(string.IsNullOrEmpty(_configVersion))
            {
                string versionUrl = $"{_googleVersionMappingRoot}/{_googleConfigVersionMappingFile}";

                string versionJson = string.Empty;

                //Make http request and get the config mapping for this console version
                using (WebClient webClient = new WebClient())
                using (Stream s = webClient.OpenRead(versionUrl))
                using (StreamReader sr = new StreamReader(s))
                {
                    versionJson = sr.ReadToEnd();
                }

                //Deserialize json into our Config properties
                ConfigVersion configVersion = JsonConvert.DeserializeObject<ConfigVersion>(versionJson);
                if (configVersion.PastVersionMappings.Count == 0)
                { //Deploying with the latest console version
                    _configVersion = configVersion.CurrentVersion;
                }
                //We have mapping for this version!
                else if (configVersion.PastVersionMappings.ContainsKey(consoleVersion))
                {
                    _configVersion = configVersion.PastVersionMappings[consoleVersion];
                }
                //Else: use current
                else
                { //Or using a console version beyond our previously mapped ones
                    _configVersion = configVersion.CurrentVersion;
                }
            }

            return _configVersion;
        }

        private const string _googleConfigVersionMappingFile = "VersionMapping.json";
        private static string _configVersion = string.Empty;
        private static string _googleVersionMappingRoot = GoogleCloudSettings.DeploymentsUrl("https://static.deployments.example/googleCloud");

        public string ValidateSecretRetrieval(GoogleServiceAccountCredentials creds)
        {
            var clientBuilder = new SecretManagerServiceClientBuilder
            {
                Credential = new ServiceAccountCredential(
                    new ServiceAccountCredential.Initializer(
                        creds.ClientEmail, GoogleCloudSettings.TokenServerUrl)
                    {
                        Scopes = SecretManagerServiceClient.DefaultScopes,
                    }
                    .FromPrivateKey(
                        creds.PrivateKey)),
                Endpoint = GoogleCloudSettings.SecretManagerUrl,
                GrpcAdapter = GoogleCloudSettings.SecretManagerUrl == null ? null : Google.Api.Gax.Grpc.Rest.RestGrpcAdapter.Default,
            };
            SecretManagerServiceClient client = clientBuilder.Build();

            string secretName = Properties.FirstOrDefault(p => p.Name == "sydavan_license_key_secret_name")?.StringValue;
            if(string.IsNullOrEmpty(secretName))
                return $"The name of the Google secret holding the SYDAVAN license key needs to be set.";
            string secretVersion = Properties.FirstOrDefault(p => p.Name == "sydavan_license_key_secret_version")?.StringValue;
            if(string.IsNullOrEmpty(secretVersion))
                return $"The version of the Google secret holding the SYDAVAN license key needs to be set.";

            var secretVersionName = new SecretVersionName(creds.ProjectId, secretName, secretVersion);
            try
            {
                var result = client.AccessSecretVersion(secretVersionName);
                var value = result.Payload.Data.ToStringUtf8();
            }
            catch (RpcException ex)
            {
                string message = ex.Message;
                var match = Regex.Match(message, "Detail=\"([^\"]*)\"");
                if (match.Success)
                {
                    message = match.Groups[1].Value;
                }
                return message;
            }
            return null;
        }
    }
}
