#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using gaxgrpc = Google.Api.Gax.Grpc;
using wkt = global::Google.Protobuf.WellKnownTypes;
using grpccore = global::Grpc.Core;
using lro = global::Google.LongRunning;
using pbc = global::Google.Protobuf.Collections;
using pb = global::Google.Protobuf;
using scg = global::System.Collections.Generic;
using st = global::System.Threading;
using sys = global::System;
namespace Google.Cloud.Compute.V1 {
  /// <summary>The RegionCommitments API.</summary>
  public static class RegionCommitments
  {
    static readonly string __ServiceName = "google.cloud.compute.v1.RegionCommitments";

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpccore::SerializationContext context)
    {
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpccore::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest> __Marshaller_google_cloud_compute_v1_AggregatedListRegionCommitmentsRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.CommitmentAggregatedList> __Marshaller_google_cloud_compute_v1_CommitmentAggregatedList = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.CommitmentAggregatedList.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest> __Marshaller_google_cloud_compute_v1_GetRegionCommitmentRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.Commitment> __Marshaller_google_cloud_compute_v1_Commitment = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.Commitment.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest> __Marshaller_google_cloud_compute_v1_InsertRegionCommitmentRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.Operation> __Marshaller_google_cloud_compute_v1_Operation = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.Operation.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest> __Marshaller_google_cloud_compute_v1_ListRegionCommitmentsRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.CommitmentList> __Marshaller_google_cloud_compute_v1_CommitmentList = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.CommitmentList.Parser));
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest> __Marshaller_google_cloud_compute_v1_UpdateRegionCommitmentRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest.Parser));

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentAggregatedList> __Method_AggregatedList = new grpccore::Method<global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentAggregatedList>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "AggregatedList",
        __Marshaller_google_cloud_compute_v1_AggregatedListRegionCommitmentsRequest,
        __Marshaller_google_cloud_compute_v1_CommitmentAggregatedList);

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Commitment> __Method_Get = new grpccore::Method<global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Commitment>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Get",
        __Marshaller_google_cloud_compute_v1_GetRegionCommitmentRequest,
        __Marshaller_google_cloud_compute_v1_Commitment);

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Insert = new grpccore::Method<global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Insert",
        __Marshaller_google_cloud_compute_v1_InsertRegionCommitmentRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentList> __Method_List = new grpccore::Method<global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentList>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "List",
        __Marshaller_google_cloud_compute_v1_ListRegionCommitmentsRequest,
        __Marshaller_google_cloud_compute_v1_CommitmentList);

    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Update = new grpccore::Method<global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Update",
        __Marshaller_google_cloud_compute_v1_UpdateRegionCommitmentRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.Services[45]; }
    }

    /// <summary>
    /// Base class for server-side implementations of RegionCommitments
    /// </summary>
    [grpccore::BindServiceMethod(typeof(RegionCommitments), "BindService")]
    public abstract class RegionCommitmentsBase
    {
      /// <summary>
      /// Retrieves an aggregated list of commitments.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Cloud.Compute.V1.CommitmentAggregatedList> AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Returns the specified commitment resource. Gets a list of available commitments by making a list() request.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Cloud.Compute.V1.Commitment> Get(global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Creates a commitment in the specified project using the data included in the request.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Cloud.Compute.V1.Operation> Insert(global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Retrieves a list of commitments contained within the specified region.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Cloud.Compute.V1.CommitmentList> List(global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Updates the specified commitment with the data included in the request. Update is performed only on selected fields included as part of update-mask. Only the following fields can be modified: auto_renew.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::Google.Cloud.Compute.V1.Operation> Update(global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for RegionCommitments</summary>
    public class RegionCommitmentsClient : grpccore::ClientBase<RegionCommitmentsClient>
    {
      /// <summary>
      /// Creates a new instance of <see cref="lro::Operations.OperationsClient"/> for the <c>RegionOperations</c> service,
      /// using the same call invoker as this client.
      /// </summary>
      /// <returns>
      /// The <see cref="lro::Operations.OperationsClient" /> for this service.
      /// </returns>
      public virtual lro::Operations.OperationsClient CreateOperationsClientForRegionOperations() => RegionOperations.RegionOperationsClient.CreateOperationsClient(CallInvoker);

      /// <summary>Creates a new client for RegionCommitments</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public RegionCommitmentsClient(grpccore::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for RegionCommitments that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public RegionCommitmentsClient(grpccore::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected RegionCommitmentsClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected RegionCommitmentsClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Retrieves an aggregated list of commitments.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.CommitmentAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedList(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Retrieves an aggregated list of commitments.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.CommitmentAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_AggregatedList, null, options, request);
      }
      /// <summary>
      /// Retrieves an aggregated list of commitments.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.CommitmentAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedListAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Retrieves an aggregated list of commitments.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.CommitmentAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_AggregatedList, null, options, request);
      }
      /// <summary>
      /// Returns the specified commitment resource. Gets a list of available commitments by making a list() request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Commitment Get(global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Get(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns the specified commitment resource. Gets a list of available commitments by making a list() request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Commitment Get(global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Get, null, options, request);
      }
      /// <summary>
      /// Returns the specified commitment resource. Gets a list of available commitments by making a list() request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Commitment> GetAsync(global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return GetAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns the specified commitment resource. Gets a list of available commitments by making a list() request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Commitment> GetAsync(global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Get, null, options, request);
      }
      /// <summary>
      /// Creates a commitment in the specified project using the data included in the request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Insert(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Creates a commitment in the specified project using the data included in the request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Insert, null, options, request);
      }
      /// <summary>
      /// Creates a commitment in the specified project using the data included in the request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return InsertAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Creates a commitment in the specified project using the data included in the request.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Insert, null, options, request);
      }
      /// <summary>
      /// Retrieves a list of commitments contained within the specified region.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.CommitmentList List(global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return List(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Retrieves a list of commitments contained within the specified region.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.CommitmentList List(global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_List, null, options, request);
      }
      /// <summary>
      /// Retrieves a list of commitments contained within the specified region.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.CommitmentList> ListAsync(global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return ListAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Retrieves a list of commitments contained within the specified region.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.CommitmentList> ListAsync(global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_List, null, options, request);
      }
      /// <summary>
      /// Updates the specified commitment with the data included in the request. Update is performed only on selected fields included as part of update-mask. Only the following fields can be modified: auto_renew.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Update(global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Update(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Updates the specified commitment with the data included in the request. Update is performed only on selected fields included as part of update-mask. Only the following fields can be modified: auto_renew.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Update(global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Update, null, options, request);
      }
      /// <summary>
      /// Updates the specified commitment with the data included in the request. Update is performed only on selected fields included as part of update-mask. Only the following fields can be modified: auto_renew.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> UpdateAsync(global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest request, grpccore::Metadata headers = null, sys::DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return UpdateAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Updates the specified commitment with the data included in the request. Update is performed only on selected fields included as part of update-mask. Only the following fields can be modified: auto_renew.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> UpdateAsync(global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Update, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override RegionCommitmentsClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new RegionCommitmentsClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static grpccore::ServerServiceDefinition BindService(RegionCommitmentsBase serviceImpl)
    {
      return grpccore::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_AggregatedList, serviceImpl.AggregatedList)
          .AddMethod(__Method_Get, serviceImpl.Get)
          .AddMethod(__Method_Insert, serviceImpl.Insert)
          .AddMethod(__Method_List, serviceImpl.List)
          .AddMethod(__Method_Update, serviceImpl.Update).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [sys::CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpccore::ServiceBinderBase serviceBinder, RegionCommitmentsBase serviceImpl)
    {
      serviceBinder.AddMethod(__Method_AggregatedList, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.AggregatedListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentAggregatedList>(serviceImpl.AggregatedList));
      serviceBinder.AddMethod(__Method_Get, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.GetRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Commitment>(serviceImpl.Get));
      serviceBinder.AddMethod(__Method_Insert, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.InsertRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Insert));
      serviceBinder.AddMethod(__Method_List, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.ListRegionCommitmentsRequest, global::Google.Cloud.Compute.V1.CommitmentList>(serviceImpl.List));
      serviceBinder.AddMethod(__Method_Update, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.UpdateRegionCommitmentRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Update));
    }
  }
}
#endregion
