/*
 * Defines the gRPC contract for the PublicDelegatedPrefixes service: six unary calls
 * (AggregatedList, Delete, Get, Insert, List and Patch), plus the client and server code around
 * them. Protobuf messages go through one shared serialize helper and one shared deserialize
 * helper. Each marshaller pairs these helpers with a single message type's parser. Each static
 * Method descriptor then combines the service name, a method name and two marshallers. The client
 * sends every request through its CallInvoker using one of these descriptors, and BindService maps
 * the same descriptors onto the virtual methods of an abstract base class. Because both ends share
 * these static objects, the method paths and message types on client and server stay consistent.
 */
#pragma warning disable 1591

#region Designer generated code

using grpc = global::Grpc.Core;
using pbc = global::Google.Protobuf.Reflection;
using gco = global::Google.Cloud.Compute.V1;
using sys = global::System;
using st = global::System.Threading;
using stt = global::System.Threading.Tasks;
using lro = global::Google.LongRunning;

namespace Google.Cloud.Compute.V1 {

  /// <summary>The PublicDelegatedPrefixes API.</summary>
  public static class PublicDelegatedPrefixes
  {
    /// <summary>
    /// Fully qualified service name that every Method descriptor below combines with its own method
    /// name to build the call path. For example, "AggregatedList" becomes the path of the service
    /// name followed by that method name. Changing this string changes the path of all six calls at
    /// once, on both client and server.
    /// </summary>
    static readonly string __ServiceName = "google.cloud.compute.v1.PublicDelegatedPrefixes";

    /// <summary>
    /// Serializes any protobuf message into the outgoing gRPC payload. It takes one of two routes,
    /// depending on whether the message supports writing straight into a buffer.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The payload length must be declared before the buffer writer is used, so CalculateSize
        // runs first. The message is then written directly into the context's buffer, avoiding an
        // intermediate byte array.
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        // Complete is called once per message. The early return keeps the array-based Complete
        // call below from running a second time for buffer-capable messages.
        context.Complete();
        return;
      }
      // Fallback for messages that cannot write into a buffer writer: the whole message is copied
      // into a new byte array, and that array is handed to Complete in one call.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// Holds a per-type flag. The static field of a generic class is initialized separately for
    /// each closed type T, so the reflection check runs once per message type rather than on every
    /// deserialization.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// True when T implements IBufferMessage, meaning its parser can read straight from a
      /// read-only byte sequence. The check uses GetTypeInfo and IsAssignableFrom on the type
      /// objects, not on an instance.
      /// </summary>
      public static readonly bool IsBufferMessage = sys::Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>
    /// Parses one incoming payload into a message of type T using the parser given by the
    /// marshaller. It uses the cached flag to choose between reading the payload in place and
    /// copying it into a fresh array.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        // Buffer-capable messages parse directly from the payload as a ReadOnlySequence, which can
        // span several segments without being joined into one array first.
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      // Other messages need a contiguous array, so the payload is copied into a new buffer before
      // parsing.
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// Each marshaller pairs the shared serializer with a lambda that deserializes one specific
    /// message type through its static Parser. There are ten marshallers for the ten distinct
    /// request and response types used by the six methods.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest> __Marshaller_google_cloud_compute_v1_AggregatedListPublicDelegatedPrefixesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList> __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefixAggregatedList = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest> __Marshaller_google_cloud_compute_v1_DeletePublicDelegatedPrefixeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest.Parser));
    /// <summary>
    /// Delete, Insert and Patch all return Operation, so this one marshaller serves as the response
    /// marshaller for all three Method descriptors below.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.Operation> __Marshaller_google_cloud_compute_v1_Operation = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.Operation.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest> __Marshaller_google_cloud_compute_v1_GetPublicDelegatedPrefixeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.PublicDelegatedPrefix> __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefix = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.PublicDelegatedPrefix.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest> __Marshaller_google_cloud_compute_v1_InsertPublicDelegatedPrefixeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest> __Marshaller_google_cloud_compute_v1_ListPublicDelegatedPrefixesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList> __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefixList = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest> __Marshaller_google_cloud_compute_v1_PatchPublicDelegatedPrefixeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest.Parser));

    /// <summary>
    /// Describes the AggregatedList call as Unary, meaning one request message in and one response
    /// message out. The marshallers given here decide how the request is encoded and how the
    /// response is decoded; the same object is used by the client call and by server binding.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList> __Method_AggregatedList = new grpc::Method<global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AggregatedList",
        __Marshaller_google_cloud_compute_v1_AggregatedListPublicDelegatedPrefixesRequest,
        __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefixAggregatedList);

    /// <summary>
    /// Delete answers with an Operation message rather than a PublicDelegatedPrefix, so callers
    /// receive a record of the requested change instead of the resource itself.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Delete = new grpc::Method<global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Delete",
        __Marshaller_google_cloud_compute_v1_DeletePublicDelegatedPrefixeRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    /// <summary>
    /// Get is the only method here whose response is a single PublicDelegatedPrefix.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefix> __Method_Get = new grpc::Method<global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefix>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Get",
        __Marshaller_google_cloud_compute_v1_GetPublicDelegatedPrefixeRequest,
        __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefix);

    /// <summary>
    /// Insert follows the same shape as Delete: a specific request type in, the shared Operation
    /// type out.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Insert = new grpc::Method<global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Insert",
        __Marshaller_google_cloud_compute_v1_InsertPublicDelegatedPrefixeRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    /// <summary>
    /// List and AggregatedList use different request and response types, so each has its own pair
    /// of marshallers even though both return collections.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList> __Method_List = new grpc::Method<global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList>(
        grpc::MethodType.Unary,
        __ServiceName,
        "List",
        __Marshaller_google_cloud_compute_v1_ListPublicDelegatedPrefixesRequest,
        __Marshaller_google_cloud_compute_v1_PublicDelegatedPrefixList);

    /// <summary>
    /// Patch is the third method that returns Operation, again reusing the shared Operation
    /// marshaller.
    /// </summary>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Patch = new grpc::Method<global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Patch",
        __Marshaller_google_cloud_compute_v1_PatchPublicDelegatedPrefixeRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    /// <summary>Service descriptor</summary>
    public static pbc::ServiceDescriptor Descriptor
    {
      // Looks up this service's descriptor by position in the services list of the
      // ComputeReflection file descriptor. The index has to match this service's place in that
      // list; if the list order changes, this property would return a different service's
      // descriptor.
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.Services[42]; }
    }

    /// <summary>Base class for server-side implementations of PublicDelegatedPrefixes</summary>
    [grpc::BindServiceMethod(typeof(PublicDelegatedPrefixes), "BindService")]
    public abstract class PublicDelegatedPrefixesBase
    {
      /// <summary>
      /// Each virtual method of the base class throws an RpcException with status Unimplemented and
      /// an empty detail string. A server subclass overrides only the calls it supports. Calls it
      /// leaves alone are still bound by BindService, and they report Unimplemented to the caller.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList> AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> Delete(global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.PublicDelegatedPrefix> Get(global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> Insert(global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList> List(global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> Patch(global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for PublicDelegatedPrefixes</summary>
    public class PublicDelegatedPrefixesClient : grpc::ClientBase<PublicDelegatedPrefixesClient>
    {
      /// <summary>Creates a new client for PublicDelegatedPrefixes</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PublicDelegatedPrefixesClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for PublicDelegatedPrefixes that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PublicDelegatedPrefixesClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PublicDelegatedPrefixesClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PublicDelegatedPrefixesClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// The convenience overload packs headers, deadline and cancellation token into a CallOptions
      /// and forwards to the CallOptions overload. A null deadline and a default token are passed
      /// through as they are.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedList(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest request, grpc::CallOptions options)
      {
        // Runs the call synchronously, blocking the calling thread until the response arrives or
        // the call fails. The null argument is the host, so the call goes to the channel's own
        // target.
        return CallInvoker.BlockingUnaryCall(__Method_AggregatedList, null, options, request);
      }
      /// <summary>
      /// The Async variants follow the same forwarding pattern but return an AsyncUnaryCall at
      /// once. The response, along with headers and status, is read later from that object.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedListAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest request, grpc::CallOptions options)
      {
        // Starts the call without blocking; failures surface when the AsyncUnaryCall's response is
        // awaited, not here.
        return CallInvoker.AsyncUnaryCall(__Method_AggregatedList, null, options, request);
      }
      /// <summary>
      /// The Operation returned by Delete can be followed with the operations client created by
      /// CreateOperationsClientForRegionOperations below.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Delete(global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Delete(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Delete(global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Delete, null, options, request);
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> DeleteAsync(global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return DeleteAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> DeleteAsync(global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Delete, null, options, request);
      }
      /// <summary>
      /// Get uses the same two-overload pattern, and the headers overload always delegates to the
      /// CallOptions overload. Overriding only the CallOptions overload in a test double is
      /// therefore enough to intercept both.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefix Get(global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Get(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefix Get(global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Get, null, options, request);
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefix> GetAsync(global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return GetAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefix> GetAsync(global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Get, null, options, request);
      }
      /// <summary>
      /// Insert returns an Operation in the same way as Delete and Patch.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Insert(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Insert, null, options, request);
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return InsertAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Insert, null, options, request);
      }
      /// <summary>
      /// List sends a single request and returns a single PublicDelegatedPrefixList. Any paging is
      /// handled by the caller through the request and response messages, not by this method.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList List(global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return List(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList List(global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_List, null, options, request);
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList> ListAsync(global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return ListAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList> ListAsync(global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_List, null, options, request);
      }
      /// <summary>
      /// Patch mirrors Insert and Delete: the request is sent once and an Operation comes back.
      /// </summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Patch(global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Patch(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Patch(global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Patch, null, options, request);
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> PatchAsync(global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest request, grpc::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return PatchAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> PatchAsync(global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Patch, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override PublicDelegatedPrefixesClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it needs a copy of the client with changed configuration, for
        // example through WithHost. The new instance is built through the protected configuration
        // constructor.
        return new PublicDelegatedPrefixesClient(configuration);
      }

      /// <summary>
      /// Creates a long-running operations client for region operations over this client's own
      /// CallInvoker. It therefore shares the same channel, and any interceptors or options already
      /// applied to this client, rather than opening a new connection.
      /// </summary>
      public virtual lro::Operations.OperationsClient CreateOperationsClientForRegionOperations() => gco::RegionOperations.RegionOperationsClient.CreateOperationsClient(CallInvoker);

    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(PublicDelegatedPrefixesBase serviceImpl)
    {
      // Builds a complete service definition by pairing each of the six Method descriptors with
      // the matching method on serviceImpl. The method group is taken from serviceImpl, so a
      // non-null implementation is required here, unlike the binder overload below.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_AggregatedList, serviceImpl.AggregatedList)
          .AddMethod(__Method_Delete, serviceImpl.Delete)
          .AddMethod(__Method_Get, serviceImpl.Get)
          .AddMethod(__Method_Insert, serviceImpl.Insert)
          .AddMethod(__Method_List, serviceImpl.List)
          .AddMethod(__Method_Patch, serviceImpl.Patch).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, PublicDelegatedPrefixesBase serviceImpl)
    {
      // Every registration passes a null handler when serviceImpl is null. In that case the binder
      // receives the descriptors without handlers, which lets it learn the service's methods
      // without an implementation being present.
      serviceBinder.AddMethod(__Method_AggregatedList, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.AggregatedListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixAggregatedList>(serviceImpl.AggregatedList));
      serviceBinder.AddMethod(__Method_Delete, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.DeletePublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Delete));
      serviceBinder.AddMethod(__Method_Get, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.GetPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefix>(serviceImpl.Get));
      serviceBinder.AddMethod(__Method_Insert, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.InsertPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Insert));
      serviceBinder.AddMethod(__Method_List, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.ListPublicDelegatedPrefixesRequest, global::Google.Cloud.Compute.V1.PublicDelegatedPrefixList>(serviceImpl.List));
      // Patch is registered last, but the binder is given all six methods whatever their order.
      // Each registration is independent of the others, so adding a method only needs one more
      // line in each BindService overload.
      serviceBinder.AddMethod(__Method_Patch, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Google.Cloud.Compute.V1.PatchPublicDelegatedPrefixeRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Patch));
    }

  }
}
#endregion

#pragma warning restore 1591
