// Stand-in for Google Cloud Infra Manager (Google.Cloud.Config.V1, not served): the members Aldator.GoogleCloud calls.
// It can't run Terraform: "applying" a deployment reads the blueprint's terraform.tfvars from the zip in
// Cloud Storage (the endpoint named by GOOGLE_STORAGE_URL) with the deployment's input values over them,
// and keeps the store that main.tf describes in the Compute stand-in's project: an instance group named
// "<store_name>-ig" of instance_count instances of machine_type in zone, each with the store's metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Compute.V1;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace Google.Cloud.Config.V1
{
    public class Deployment
    {
        public string Name { get; set; }
        public TerraformBlueprint TerraformBlueprint { get; set; }
        public string ServiceAccount { get; set; }
        public string State { get; set; }
    }

    public class TerraformBlueprint
    {
        public string GcsSource { get; set; }
        public IDictionary<string, TerraformVariable> InputValues { get; set; } = new Dictionary<string, TerraformVariable>();
    }

    public class TerraformVariable
    {
        public Value InputValue { get; set; }
    }

    public class CreateDeploymentRequest
    {
        public string Parent { get; set; }
        public string DeploymentId { get; set; }
        public Deployment Deployment { get; set; }
    }

    public class DeleteDeploymentRequest
    {
        public DeploymentName DeploymentName { get; set; }
        public bool Force { get; set; }
    }

    public class OperationMetadata { }

    public sealed class DeploymentName
    {
        public string ProjectId { get; private set; }
        public string LocationId { get; private set; }
        public string DeploymentId { get; private set; }

        public static DeploymentName FromProjectLocationDeployment(string projectId, string locationId, string deploymentId) =>
            new DeploymentName { ProjectId = projectId, LocationId = locationId, DeploymentId = deploymentId };

        public override string ToString() => $"projects/{ProjectId}/locations/{LocationId}/deployments/{DeploymentId}";
    }

    /// <summary>A long-running operation; the stand-in's operations are done when they are returned.</summary>
    public sealed class Operation<TResponse, TMetadata>
    {
        internal Operation(TResponse result) => Result = result;

        public TResponse Result { get; }

        public bool IsCompleted => true;

        public Task<Operation<TResponse, TMetadata>> PollUntilCompletedAsync() => Task.FromResult(this);
    }

    public sealed class ConfigClientBuilder
    {
        public ICredential Credential { get; set; }

        /// <summary>
        /// Build ignores Credential, while the library's builder uses the credential to
        /// authenticate each call.
        /// </summary>
        public ConfigClient Build() => new ConfigClient();
    }

    public class ConfigClient
    {
        public static IReadOnlyList<string> DefaultScopes { get; } = new[] { "https://www.googleapis.com/auth/cloud-platform" };

        private static readonly HttpClient Http = new HttpClient();

        public virtual async Task<Operation<Deployment, OperationMetadata>> CreateDeploymentAsync(CreateDeploymentRequest request)
        {
            var name = $"{request.Parent}/deployments/{request.DeploymentId}";
            var inputs = await ReadInputsAsync(request.Deployment.TerraformBlueprint);
            var deployment = Apply(Project(name), name, inputs, create: true);
            return new Operation<Deployment, OperationMetadata>(deployment);
        }

        public virtual Deployment GetDeployment(string name) =>
            StandInCloud.Use(Project(name), s => s.Deployments.TryGetValue(name, out var inputs) ? ToDeployment(name, inputs)
                                                                                           : throw new RpcException(new Status(StatusCode.NotFound, $"Deployment '{name}' not found")));

        public virtual Task<Operation<Deployment, OperationMetadata>> UpdateDeploymentAsync(Deployment deployment, FieldMask updateMask)
        {
            var inputs = StandInCloud.Use(Project(deployment.Name), s => s.Deployments.TryGetValue(deployment.Name, out var i) ? new Dictionary<string, string>(i)
                                                                                                                         : throw new RpcException(new Status(StatusCode.NotFound, $"Deployment '{deployment.Name}' not found")));
            // Only the terraform_blueprint.input_values path is read from the mask; any other path
            // in it, which the service would apply, is ignored here.
            if (updateMask.Paths.Contains("terraform_blueprint.input_values"))
            {
                foreach (var input in deployment.TerraformBlueprint.InputValues)
                {
                    inputs[input.Key] = Text(input.Value.InputValue);
                }
            }
            return Task.FromResult(new Operation<Deployment, OperationMetadata>(Apply(Project(deployment.Name), deployment.Name, inputs, create: false)));
        }

        public virtual Task<Operation<Deployment, OperationMetadata>> DeleteDeploymentAsync(DeleteDeploymentRequest request)
        {
            // Force is not read here, while the library passes it on to the service with the
            // request.
            var name = request.DeploymentName.ToString();
            var deployment = StandInCloud.Use(request.DeploymentName.ProjectId, s =>
            {
                if (!s.Deployments.TryGetValue(name, out var inputs))
                {
                    throw new RpcException(new Status(StatusCode.NotFound, $"Deployment '{name}' not found"));
                }
                var group = s.Groups.FirstOrDefault(g => g.Name == inputs["store_name"] + "-ig");
                if (group != null)
                {
                    s.Instances.RemoveAll(i => group.Instances.Contains(i.Name));
                    s.Groups.Remove(group);
                }
                s.Deployments.Remove(name);
                return ToDeployment(name, inputs);
            });
            return Task.FromResult(new Operation<Deployment, OperationMetadata>(deployment));
        }

        private static string Project(string name) => name.Split('/')[1];

        private static string Text(Value value) =>
            value.KindCase == Value.KindOneofCase.NumberValue ? value.NumberValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : value.StringValue;

        private static Deployment ToDeployment(string name, Dictionary<string, string> inputs)
        {
            var blueprint = new TerraformBlueprint { GcsSource = inputs["$gcs_source"] };
            foreach (var input in inputs.Where(i => !i.Key.StartsWith("$")))
            {
                blueprint.InputValues[input.Key] = new TerraformVariable { InputValue = Value.ForString(input.Value) };
            }
            // Deployments come back with State ACTIVE and no ServiceAccount, whatever was sent on
            // creation, unlike the service, which reports the stored service account and the
            // deployment's current state.
            return new Deployment { Name = name, TerraformBlueprint = blueprint, State = "ACTIVE" };
        }

        /// <summary>The blueprint's terraform.tfvars, with its input values over them.</summary>
        private static async Task<Dictionary<string, string>> ReadInputsAsync(TerraformBlueprint blueprint)
        {
            var source = new Uri(blueprint.GcsSource);
            var storage = (Environment.GetEnvironmentVariable("GOOGLE_STORAGE_URL") ?? "https://storage.googleapis.com/storage/v1/").TrimEnd('/');
            var bytes = await Http.GetByteArrayAsync($"{storage}/b/{source.Host}/o/{Uri.EscapeDataString(source.AbsolutePath.TrimStart('/'))}?alt=media");
            var inputs = new Dictionary<string, string> { ["$gcs_source"] = blueprint.GcsSource };
            using (var zip = new ZipArchive(new MemoryStream(bytes)))
            using (var reader = new StreamReader(zip.GetEntry("terraform.tfvars").Open()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        inputs[parts[0].Trim()] = parts[1].Trim().Trim('"');
                    }
                }
            }
            foreach (var input in blueprint.InputValues)
            {
                inputs[input.Key] = Text(input.Value.InputValue);
            }
            return inputs;
        }

        private static Deployment Apply(string project, string name, Dictionary<string, string> inputs, bool create) =>
            StandInCloud.Use(project, s =>
            {
                if (create && s.Deployments.ContainsKey(name))
                {
                    throw new RpcException(new Status(StatusCode.AlreadyExists, $"Deployment '{name}' already exists"));
                }
                var store = inputs["store_name"];
                var zone = inputs["zone"];
                var count = (int)double.Parse(inputs["instance_count"], System.Globalization.CultureInfo.InvariantCulture);
                var group = s.Groups.FirstOrDefault(g => g.Name == store + "-ig");
                if (group == null)
                {
                    s.Groups.Add(group = new InstanceGroupManager { Name = store + "-ig", Zone = zone });
                }
                var metadata = $"1,{Get(inputs, "secure_management_port", "723")},{Get(inputs, "secure_server_port", "724")}," +
                               $"{Get(inputs, "management_port", "720")},{Get(inputs, "server_port", "721")},{Get(inputs, "interconnect_port", "722")}";
                for (var i = group.Instances.Count; i < count; i++)
                {
                    var instanceName = $"{store}-{Guid.NewGuid().ToString("N").Substring(0, 4)}";
                    StandInCloud.AddInstance(s, project, zone, instanceName, Get(inputs, "machine_type", "e2-medium"), Get(inputs, "vpc_name", "default"), new[]
                    {
                        new Items { Key = "__sydavan_store_name", Value = store },
                        new Items { Key = "__sydavan_config_id", Value = name.Split('/').Last() },
                        new Items { Key = "__sydavan_instance_group", Value = group.Name },
                        new Items { Key = "__sydavan_version", Value = Get(inputs, "sydavan_version", "") },
                        new Items { Key = "__sydavan_metadata", Value = metadata },
                        new Items { Key = "__sydavan_install_status", Value = "installed" },
                    });
                    group.Instances.Add(instanceName);
                }
                foreach (var extra in group.Instances.Skip(count).ToList())
                {
                    s.Instances.RemoveAll(i => i.Name == extra);
                    group.Instances.Remove(extra);
                }
                group.TargetSize = count;
                s.Deployments[name] = inputs;
                return ToDeployment(name, inputs);
            });

        private static string Get(Dictionary<string, string> inputs, string key, string fallback) =>
            inputs.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : fallback;
    }
}
