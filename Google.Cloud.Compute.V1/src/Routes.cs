/*
 * Sets up the gRPC wiring for a routes service with four unary calls: Delete, Get, Insert and
 * List. Marshallers turn each protobuf request and response type into bytes and back. Method
 * descriptors pair those marshallers with the service name and the call name. The client class
 * sends requests through its CallInvoker using these shared descriptors, either blocking or async.
 * On the server side, a handler object derived from RoutesBase is bound to the same descriptors by
 * BindService, so both sides agree on names and wire formats. Delete and Insert both answer with
 * an Operation, Get answers with a Route, and List answers with a RouteList.
 */
using Google.Cloud.Compute.V1;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using grpc = global::Grpc.Core;

namespace Google.Cloud.Compute.V1
{
  /// <summary>
  /// Holds only static read-only state (service name, marshallers, method descriptors) that is
  /// built once and shared by every client instance and every server binding.
  /// </summary>
  public static class Routes
  {
    /// <summary>
    /// Fully qualified service name shared by all four method descriptors; gRPC joins it with each
    /// method name to form the call path, such as "/google.cloud.compute.v1.Routes/Get", so client
    /// and server must use the same value.
    /// </summary>
    private static readonly string __ServiceName = "google.cloud.compute.v1.Routes";

    /// <summary>
    /// Serializes any protobuf message into the outgoing payload. A message that implements
    /// IBufferMessage is written straight into the context's buffer writer. Any other message is
    /// first copied into a byte array, which is then handed over. Each path completes the context
    /// exactly once.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The exact encoded size is declared before the writer is requested, so the whole message
        // can be written into a buffer of the right length.
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        // Returning here keeps the byte-array branch from calling Complete a second time on a
        // context that is already finished.
        return;
      }
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// A static readonly field in a generic class is evaluated once for each closed type T. As a
    /// result, the reflection check on IBufferMessage runs once per message type rather than once
    /// per call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage =
          global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>
    /// Parses an incoming payload with the type's parser. Buffer-capable messages read the payload
    /// as a read-only sequence without copying it. Other messages get the payload copied into a new
    /// byte array first. The cached flag decides which path is used.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser)
        where T : global::Google.Protobuf.IMessage<T>
    {
      // The result comes from the per-type cache above, so choosing a branch costs only a field
      // read.
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// Each marshaller pairs the shared serializer, which works for any IMessage, with a
    /// deserializer bound to one type's Parser. The Operation marshaller is reused by both Delete
    /// and Insert.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<DeleteRouteRequest> __Marshaller_google_cloud_compute_v1_DeleteRouteRequest =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, DeleteRouteRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<Operation> __Marshaller_google_cloud_compute_v1_Operation =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, Operation.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<GetRouteRequest> __Marshaller_google_cloud_compute_v1_GetRouteRequest =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, GetRouteRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<Route> __Marshaller_google_cloud_compute_v1_Route =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, Route.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<InsertRouteRequest> __Marshaller_google_cloud_compute_v1_InsertRouteRequest =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, InsertRouteRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<ListRoutesRequest> __Marshaller_google_cloud_compute_v1_ListRoutesRequest =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ListRoutesRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Marshaller<RouteList> __Marshaller_google_cloud_compute_v1_RouteList =
        grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, RouteList.Parser));

    /// <summary>
    /// Every descriptor is Unary: one request message goes out and one response message comes back.
    /// The string is the method name appended to the service name, and it must match the name used
    /// by the remote server.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Method<DeleteRouteRequest, Operation> __Method_Delete = new grpc::Method<DeleteRouteRequest, Operation>(
        grpc::MethodType.Unary, __ServiceName, "Delete",
        __Marshaller_google_cloud_compute_v1_DeleteRouteRequest, __Marshaller_google_cloud_compute_v1_Operation);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Method<GetRouteRequest, Route> __Method_Get = new grpc::Method<GetRouteRequest, Route>(
        grpc::MethodType.Unary, __ServiceName, "Get",
        __Marshaller_google_cloud_compute_v1_GetRouteRequest, __Marshaller_google_cloud_compute_v1_Route);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Method<InsertRouteRequest, Operation> __Method_Insert = new grpc::Method<InsertRouteRequest, Operation>(
        grpc::MethodType.Unary, __ServiceName, "Insert",
        __Marshaller_google_cloud_compute_v1_InsertRouteRequest, __Marshaller_google_cloud_compute_v1_Operation);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    private static readonly grpc::Method<ListRoutesRequest, RouteList> __Method_List = new grpc::Method<ListRoutesRequest, RouteList>(
        grpc::MethodType.Unary, __ServiceName, "List",
        __Marshaller_google_cloud_compute_v1_ListRoutesRequest, __Marshaller_google_cloud_compute_v1_RouteList);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor => ComputeReflection.Descriptor.Services[69];

    /// <summary>Base class for server-side implementations of Routes</summary>
    [grpc::BindServiceMethod(typeof(Routes), "BindService")]
    public abstract class RoutesBase
    {
      /// <summary>
      /// Default server handlers throw an RpcException with status Unimplemented and empty details.
      /// A subclass overrides only the calls it supports. Calls that are not overridden stay bound
      /// in BindService, so a caller still reaches the handler and gets Unimplemented rather than a
      /// missing-method error.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Task<Operation> Delete(DeleteRouteRequest request, grpc::ServerCallContext context) =>
          throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Task<Route> Get(GetRouteRequest request, grpc::ServerCallContext context) =>
          throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Task<Operation> Insert(InsertRouteRequest request, grpc::ServerCallContext context) =>
          throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Task<RouteList> List(ListRoutesRequest request, grpc::ServerCallContext context) =>
          throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>Client for Routes</summary>
    public class RoutesClient : grpc::ClientBase<RoutesClient>
    {
      /// <summary>
      /// Builds a client over a channel. Every call made through this client goes out on that
      /// channel's connection.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public RoutesClient(grpc::ChannelBase channel) : base(channel)
      {
      }

      /// <summary>
      /// Builds a client over an existing CallInvoker. Calls go through that invoker, including any
      /// interceptors it already wraps.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public RoutesClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected RoutesClient() : base()
      {
      }

      /// <summary>
      /// Used by NewInstance to make copies of the client that carry a changed configuration.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected RoutesClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload that packs headers, deadline and cancellation token into a
      /// CallOptions and forwards to the overload below. A null header set or null deadline means
      /// none is applied.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Operation Delete(DeleteRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          Delete(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      /// <summary>
      /// Blocks the calling thread until the response arrives or the call fails. Failures surface
      /// as an RpcException. The null host argument leaves the channel's own target in place.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Operation Delete(DeleteRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.BlockingUnaryCall(__Method_Delete, null, options, request);

      /// <summary>
      /// Async form of Delete. The returned AsyncUnaryCall can be awaited for the Operation and
      /// also exposes response headers and the final status.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Operation> DeleteAsync(DeleteRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          DeleteAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      /// <summary>
      /// Starts the call without blocking, using the same descriptor and null host as the blocking
      /// form.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Operation> DeleteAsync(DeleteRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.AsyncUnaryCall(__Method_Delete, null, options, request);

      /// <summary>
      /// Returns the Route itself, unlike Delete and Insert, which return an Operation.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Route Get(GetRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          Get(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Route Get(GetRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.BlockingUnaryCall(__Method_Get, null, options, request);

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Route> GetAsync(GetRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          GetAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      /// <summary>
      /// Non-blocking Get; the Route is parsed by the Route marshaller when the response arrives.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Route> GetAsync(GetRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.AsyncUnaryCall(__Method_Get, null, options, request);

      /// <summary>
      /// Insert answers with an Operation describing the request, not with the created Route. A Get
      /// call is needed to read the Route itself.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Operation Insert(InsertRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          Insert(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual Operation Insert(InsertRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.BlockingUnaryCall(__Method_Insert, null, options, request);

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Operation> InsertAsync(InsertRouteRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          InsertAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      /// <summary>
      /// Non-blocking Insert, sharing the Operation marshaller with Delete.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<Operation> InsertAsync(InsertRouteRequest request, grpc::CallOptions options) =>
          CallInvoker.AsyncUnaryCall(__Method_Insert, null, options, request);

      /// <summary>
      /// Returns one RouteList response per call. Any paging over several calls is left to the
      /// caller.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual RouteList List(ListRoutesRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          List(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual RouteList List(ListRoutesRequest request, grpc::CallOptions options) =>
          CallInvoker.BlockingUnaryCall(__Method_List, null, options, request);

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<RouteList> ListAsync(ListRoutesRequest request, grpc::Metadata headers = null, DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default) =>
          ListAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));

      /// <summary>
      /// Non-blocking List; the RouteList is available once the returned call completes.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<RouteList> ListAsync(ListRoutesRequest request, grpc::CallOptions options) =>
          CallInvoker.AsyncUnaryCall(__Method_List, null, options, request);

      /// <summary>
      /// ClientBase calls this when it derives a client with a changed configuration, for example
      /// with another host. Returning the concrete type keeps those derived clients typed as
      /// RoutesClient.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override RoutesClient NewInstance(ClientBaseConfiguration configuration) =>
          new RoutesClient(configuration);

      /// <summary>
      /// Returns a <see cref="Google.LongRunning.Operations.OperationsClient" /> for global operations.
      /// </summary>
      public virtual Google.LongRunning.Operations.OperationsClient
          CreateOperationsClientForGlobalOperations() =>
          GlobalOperations.GlobalOperationsClient.CreateOperationsClient(base.CallInvoker);
    }

    /// <summary>Creates a service definition that can be registered with a server</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(RoutesBase serviceImpl) =>
        grpc::ServerServiceDefinition.CreateBuilder()
            .AddMethod(__Method_Delete, new grpc::UnaryServerMethod<DeleteRouteRequest, Operation>(serviceImpl.Delete))
            .AddMethod(__Method_Get, new grpc::UnaryServerMethod<GetRouteRequest, Route>(serviceImpl.Get))
            .AddMethod(__Method_Insert, new grpc::UnaryServerMethod<InsertRouteRequest, Operation>(serviceImpl.Insert))
            .AddMethod(__Method_List, new grpc::UnaryServerMethod<ListRoutesRequest, RouteList>(serviceImpl.List))
            .Build();

    /// <summary>Registers the service's methods with the given binder</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, RoutesBase serviceImpl)
    {
      // When serviceImpl is null, each method is added with a null handler. This lets a binder
      // collect the method descriptors without an implementation. Otherwise each call is routed to
      // the matching virtual method on serviceImpl.
      serviceBinder.AddMethod(__Method_Delete, serviceImpl == null ? null : new grpc::UnaryServerMethod<DeleteRouteRequest, Operation>(serviceImpl.Delete));
      serviceBinder.AddMethod(__Method_Get, serviceImpl == null ? null : new grpc::UnaryServerMethod<GetRouteRequest, Route>(serviceImpl.Get));
      serviceBinder.AddMethod(__Method_Insert, serviceImpl == null ? null : new grpc::UnaryServerMethod<InsertRouteRequest, Operation>(serviceImpl.Insert));
      // Registers the four methods in the same order as the descriptor fields and the
      // builder-based BindService overload. Each descriptor is paired with the handler of matching
      // request and response types.
      serviceBinder.AddMethod(__Method_List, serviceImpl == null ? null : new grpc::UnaryServerMethod<ListRoutesRequest, RouteList>(serviceImpl.List));
    }
  }
}
