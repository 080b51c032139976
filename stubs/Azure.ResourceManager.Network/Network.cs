// Stand-in for Azure.ResourceManager.Network (not served): the collections, resources and extension
// methods Aldator.Azure calls, sent as ARM REST requests through the ArmClient's own pipeline and endpoint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Azure.Core.Pipeline;
using Azure.ResourceManager.Network.Models;
using Azure.ResourceManager.Resources;

namespace Azure.ResourceManager.Network
{
    public static class NetworkExtensions
    {
        public static VirtualNetworkCollection GetVirtualNetworks(this ResourceGroupResource resourceGroup) => new VirtualNetworkCollection(Client(resourceGroup), resourceGroup.Id);

        public static NetworkSecurityGroupCollection GetNetworkSecurityGroups(this ResourceGroupResource resourceGroup) => new NetworkSecurityGroupCollection(Client(resourceGroup), resourceGroup.Id);

        public static PublicIPPrefixCollection GetPublicIPPrefixes(this ResourceGroupResource resourceGroup) => new PublicIPPrefixCollection(Client(resourceGroup), resourceGroup.Id);

        /// <summary>The network interfaces of one scale-set instance.</summary>
        public static NetworkInterfaceCollection GetVirtualMachineScaleSetNetworkInterfaces(this ResourceGroupResource resourceGroup, string virtualMachineScaleSetName, string instanceId) =>
            new NetworkInterfaceCollection(Client(resourceGroup), new ResourceIdentifier(
                $"{resourceGroup.Id}/providers/Microsoft.Compute/virtualMachineScaleSets/{virtualMachineScaleSetName}/virtualMachines/{instanceId}"));

        private static ArmClient Client(ArmResource resource) => resource.GetCachedClient(client => client);
    }

    public abstract class NetworkCollection<TResource, TData> : ArmCollection, IEnumerable<TResource>
        where TData : NetworkResourceData, new()
    {
        private readonly string childPath;

        protected NetworkCollection() { }

        internal NetworkCollection(ArmClient client, ResourceIdentifier parent, string childPath) : base(client, parent) => this.childPath = childPath;

        internal abstract TResource Wrap(TData data);

        /// <summary>
        /// The name is not checked and goes into the request path as it is (a null name leaves the
        /// path ending in a slash), unlike the library, whose Get throws an ArgumentNullException
        /// or ArgumentException before sending anything.
        /// </summary>
        public virtual Response<TResource> Get(string name, CancellationToken cancellationToken = default)
        {
            var (response, json) = Rest.Send(Pipeline, Endpoint, RequestMethod.Get, $"{Id}/{childPath}/{name}", null, cancellationToken);
            return Response.FromValue(Wrap(Rest.Read<TData>(json)), response);
        }

        public virtual Response<bool> Exists(string name, CancellationToken cancellationToken = default)
        {
            try
            {
                return Response.FromValue(true, Get(name, cancellationToken).GetRawResponse());
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                return Response.FromValue(false, e.GetRawResponse());
            }
        }

        /// <summary>
        /// waitUntil is ignored and the PUT's reply is wrapped as an operation that has already
        /// completed, unlike the library, which returns a long-running operation that, with
        /// WaitUntil.Completed, polls until provisioning finishes.
        /// </summary>
        public virtual ArmOperation<TResource> CreateOrUpdate(WaitUntil waitUntil, string name, TData data, CancellationToken cancellationToken = default)
        {
            var (response, json) = Rest.Send(Pipeline, Endpoint, RequestMethod.Put, $"{Id}/{childPath}/{name}", data.ToJson(), cancellationToken);
            return new Completed<TResource>(Wrap(Rest.Read<TData>(json)), response);
        }

        /// <summary>
        /// Only the first page is read and the reply's nextLink is ignored, unlike the library,
        /// whose Pageable fetches further pages as it is enumerated.
        /// </summary>
        public virtual Pageable<TResource> GetAll(CancellationToken cancellationToken = default)
        {
            var (response, json) = Rest.Send(Pipeline, Endpoint, RequestMethod.Get, $"{Id}/{childPath}", null, cancellationToken);
            var items = (json?["value"] as JsonArray ?? new JsonArray()).Select(n => Wrap(Rest.Read<TData>(n))).ToList();
            return Pageable<TResource>.FromPages(new[] { Page<TResource>.FromValues(items, null, response) });
        }

        IEnumerator<TResource> IEnumerable<TResource>.GetEnumerator() => GetAll().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetAll().GetEnumerator();
    }

    public abstract class NetworkResource<TData> : ArmResource where TData : NetworkResourceData
    {
        protected NetworkResource() { }

        internal NetworkResource(ArmClient client, TData data) : base(client, data.Id) => Data = data;

        public virtual TData Data { get; }

        /// <summary>
        /// The DELETE is sent synchronously before the task is returned and waitUntil is ignored,
        /// unlike the library, which sends it asynchronously and, with WaitUntil.Completed, waits
        /// for the long-running delete to finish.
        /// </summary>
        public virtual Task<ArmOperation> DeleteAsync(WaitUntil waitUntil, CancellationToken cancellationToken = default)
        {
            var (response, _) = Rest.Send(Pipeline, Endpoint, RequestMethod.Delete, Id.ToString(), null, cancellationToken);
            return Task.FromResult<ArmOperation>(new Completed(response));
        }
    }

    public class VirtualNetworkCollection : NetworkCollection<VirtualNetworkResource, VirtualNetworkData>
    {
        protected VirtualNetworkCollection() { }
        internal VirtualNetworkCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "providers/Microsoft.Network/virtualNetworks") { }
        internal override VirtualNetworkResource Wrap(VirtualNetworkData data) => new VirtualNetworkResource(Client, data);
    }

    public class VirtualNetworkResource : NetworkResource<VirtualNetworkData>
    {
        protected VirtualNetworkResource() { }
        internal VirtualNetworkResource(ArmClient client, VirtualNetworkData data) : base(client, data) { }
        public virtual SubnetCollection GetSubnets() => new SubnetCollection(Client, Id);
    }

    public class SubnetCollection : NetworkCollection<SubnetResource, SubnetData>
    {
        protected SubnetCollection() { }
        internal SubnetCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "subnets") { }
        internal override SubnetResource Wrap(SubnetData data) => new SubnetResource(Client, data);
    }

    public class SubnetResource : NetworkResource<SubnetData>
    {
        protected SubnetResource() { }
        internal SubnetResource(ArmClient client, SubnetData data) : base(client, data) { }
    }

    public class NetworkSecurityGroupCollection : NetworkCollection<NetworkSecurityGroupResource, NetworkSecurityGroupData>
    {
        protected NetworkSecurityGroupCollection() { }
        internal NetworkSecurityGroupCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "providers/Microsoft.Network/networkSecurityGroups") { }
        internal override NetworkSecurityGroupResource Wrap(NetworkSecurityGroupData data) => new NetworkSecurityGroupResource(Client, data);
    }

    public class NetworkSecurityGroupResource : NetworkResource<NetworkSecurityGroupData>
    {
        protected NetworkSecurityGroupResource() { }
        internal NetworkSecurityGroupResource(ArmClient client, NetworkSecurityGroupData data) : base(client, data) { }
        public virtual SecurityRuleCollection GetSecurityRules() => new SecurityRuleCollection(Client, Id);
    }

    public class SecurityRuleCollection : NetworkCollection<SecurityRuleResource, SecurityRuleData>
    {
        protected SecurityRuleCollection() { }
        internal SecurityRuleCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "securityRules") { }
        internal override SecurityRuleResource Wrap(SecurityRuleData data) => new SecurityRuleResource(Client, data);
    }

    public class SecurityRuleResource : NetworkResource<SecurityRuleData>
    {
        protected SecurityRuleResource() { }
        internal SecurityRuleResource(ArmClient client, SecurityRuleData data) : base(client, data) { }
    }

    public class PublicIPPrefixCollection : NetworkCollection<PublicIPPrefixResource, PublicIPPrefixData>
    {
        protected PublicIPPrefixCollection() { }
        internal PublicIPPrefixCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "providers/Microsoft.Network/publicIPPrefixes") { }
        internal override PublicIPPrefixResource Wrap(PublicIPPrefixData data) => new PublicIPPrefixResource(Client, data);
    }

    public class PublicIPPrefixResource : NetworkResource<PublicIPPrefixData>
    {
        protected PublicIPPrefixResource() { }
        internal PublicIPPrefixResource(ArmClient client, PublicIPPrefixData data) : base(client, data) { }
    }

    public class NetworkInterfaceCollection : NetworkCollection<NetworkInterfaceResource, NetworkInterfaceData>
    {
        protected NetworkInterfaceCollection() { }
        internal NetworkInterfaceCollection(ArmClient client, ResourceIdentifier id) : base(client, id, "networkInterfaces") { }
        internal override NetworkInterfaceResource Wrap(NetworkInterfaceData data) => new NetworkInterfaceResource(Client, data);
    }

    public class NetworkInterfaceResource : NetworkResource<NetworkInterfaceData>
    {
        protected NetworkInterfaceResource() { }
        internal NetworkInterfaceResource(ArmClient client, NetworkInterfaceData data) : base(client, data) { }
    }

    internal static class Rest
    {
        /// <summary>
        /// One api-version serves every resource type here, whereas the library sends the version
        /// each operation was generated for.
        /// </summary>
        private const string ApiVersion = "2023-09-01";

        internal static (Response, JsonNode) Send(HttpPipeline pipeline, Uri endpoint, RequestMethod method, string path, JsonNode body, CancellationToken cancellationToken)
        {
            var message = pipeline.CreateMessage();
            var request = message.Request;
            request.Method = method;
            request.Uri.Reset(endpoint);
            request.Uri.AppendPath(path, false);
            request.Uri.AppendQuery("api-version", ApiVersion, true);
            request.Headers.Add("Accept", "application/json");
            if (body != null)
            {
                request.Headers.Add("Content-Type", "application/json");
                request.Content = RequestContent.Create(Encoding.UTF8.GetBytes(body.ToJsonString()));
            }
            pipeline.Send(message, cancellationToken);
            var response = message.Response;
            if (response.Status >= 400)
            {
                throw new RequestFailedException(response);
            }
            var text = response.Content?.ToString();
            return (response, string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text));
        }

        internal static T Read<T>(JsonNode json) where T : NetworkResourceData, new()
        {
            var data = new T();
            data.Read(json);
            return data;
        }
    }

    internal class Completed : ArmOperation
    {
        private readonly Response response;
        internal Completed(Response response) => this.response = response;
        public override string Id => null;
        public override bool HasCompleted => true;
        public override Response GetRawResponse() => response;
        public override Response UpdateStatus(CancellationToken cancellationToken = default) => response;
        public override ValueTask<Response> UpdateStatusAsync(CancellationToken cancellationToken = default) => new ValueTask<Response>(response);
    }

    internal class Completed<T> : ArmOperation<T>
    {
        private readonly T value;
        private readonly Response response;
        internal Completed(T value, Response response) { this.value = value; this.response = response; }
        public override string Id => null;
        public override T Value => value;
        public override bool HasValue => true;
        public override bool HasCompleted => true;
        public override Response GetRawResponse() => response;
        public override Response UpdateStatus(CancellationToken cancellationToken = default) => response;
        public override ValueTask<Response> UpdateStatusAsync(CancellationToken cancellationToken = default) => new ValueTask<Response>(response);
    }
}
