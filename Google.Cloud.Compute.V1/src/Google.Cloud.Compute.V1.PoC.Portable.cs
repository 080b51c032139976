using gax = Google.Api.Gax;
using gcba = Google.Cloud.Compute.V1;
using grpccore = global::Grpc.Core;
using lro = Google.LongRunning;
using pb = global::Google.Protobuf;
using pbr = global::System.Reflection;
using sc = System.Collections;
using scg = System.Collections.Generic;
using sco = System.Collections.ObjectModel;
using st = System.Threading;
using stt = System.Threading.Tasks;
namespace Google.Cloud.Compute.V1
{
  public static class TargetVpnGateways
  {
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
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

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = pbr::IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }  

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpccore::DeserializationContext context, pb::MessageParser<T> parser) where T : pb::IMessage<T>
    {
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    static readonly string __ServiceName = "google.cloud.compute.v1.TargetVpnGateways";

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest> __Marshaller_google_cloud_compute_v1_AggregatedListTargetVpnGatewaysRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList> __Marshaller_google_cloud_compute_v1_TargetVpnGatewayAggregatedList = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest> __Marshaller_google_cloud_compute_v1_DeleteTargetVpnGatewayRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.Operation> __Marshaller_google_cloud_compute_v1_Operation = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.Operation.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest> __Marshaller_google_cloud_compute_v1_GetTargetVpnGatewayRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.TargetVpnGateway> __Marshaller_google_cloud_compute_v1_TargetVpnGateway = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.TargetVpnGateway.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest> __Marshaller_google_cloud_compute_v1_InsertTargetVpnGatewayRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest> __Marshaller_google_cloud_compute_v1_ListTargetVpnGatewaysRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.TargetVpnGatewayList> __Marshaller_google_cloud_compute_v1_TargetVpnGatewayList = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.TargetVpnGatewayList.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Marshaller<global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest> __Marshaller_google_cloud_compute_v1_SetLabelsTargetVpnGatewayRequest = grpccore::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest.Parser));

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList> __Method_AggregatedList = new grpccore::Method<global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "AggregatedList",
        __Marshaller_google_cloud_compute_v1_AggregatedListTargetVpnGatewaysRequest,
        __Marshaller_google_cloud_compute_v1_TargetVpnGatewayAggregatedList);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Delete = new grpccore::Method<global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Delete",
        __Marshaller_google_cloud_compute_v1_DeleteTargetVpnGatewayRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.TargetVpnGateway> __Method_Get = new grpccore::Method<global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.TargetVpnGateway>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Get",
        __Marshaller_google_cloud_compute_v1_GetTargetVpnGatewayRequest,
        __Marshaller_google_cloud_compute_v1_TargetVpnGateway);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation> __Method_Insert = new grpccore::Method<global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "Insert",
        __Marshaller_google_cloud_compute_v1_InsertTargetVpnGatewayRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayList> __Method_List = new grpccore::Method<global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayList>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "List",
        __Marshaller_google_cloud_compute_v1_ListTargetVpnGatewaysRequest,
        __Marshaller_google_cloud_compute_v1_TargetVpnGatewayList);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpccore::Method<global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation> __Method_SetLabels = new grpccore::Method<global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(
        grpccore::MethodType.Unary,
        __ServiceName,
        "SetLabels",
        __Marshaller_google_cloud_compute_v1_SetLabelsTargetVpnGatewayRequest,
        __Marshaller_google_cloud_compute_v1_Operation);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.Services[83]; }
    }

    [grpccore::BindServiceMethod(typeof(global::Google.Cloud.Compute.V1.TargetVpnGateways), "BindService")]
    public abstract class TargetVpnGatewaysBase
    {
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList> AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> Delete(global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.TargetVpnGateway> Get(global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> Insert(global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.TargetVpnGatewayList> List(global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual stt::Task<global::Google.Cloud.Compute.V1.Operation> SetLabels(global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest request, grpccore::ServerCallContext context)
      {
        throw new grpccore::RpcException(new grpccore::Status(grpccore::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for TargetVpnGateways</summary>
    public class TargetVpnGatewaysClient : grpccore::ClientBase<TargetVpnGatewaysClient>
    {
      /// <summary>Creates a new client for TargetVpnGateways</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public TargetVpnGatewaysClient(grpccore::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for TargetVpnGateways that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public TargetVpnGatewaysClient(grpccore::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected TargetVpnGatewaysClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected TargetVpnGatewaysClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedList(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList AggregatedList(global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_AggregatedList, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return AggregatedListAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList> AggregatedListAsync(global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_AggregatedList, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Delete(global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Delete(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Delete(global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Delete, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> DeleteAsync(global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return DeleteAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> DeleteAsync(global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Delete, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGateway Get(global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Get(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGateway Get(global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Get, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGateway> GetAsync(global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return GetAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGateway> GetAsync(global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Get, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return Insert(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation Insert(global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Insert, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return InsertAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> InsertAsync(global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Insert, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGatewayList List(global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return List(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.TargetVpnGatewayList List(global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_List, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGatewayList> ListAsync(global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return ListAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.TargetVpnGatewayList> ListAsync(global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_List, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation SetLabels(global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return SetLabels(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Google.Cloud.Compute.V1.Operation SetLabels(global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetLabels, null, options, request);
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> SetLabelsAsync(global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest request, grpccore::Metadata headers = null, global::System.DateTime? deadline = null, st::CancellationToken cancellationToken = default(st::CancellationToken))
      {
        return SetLabelsAsync(request, new grpccore::CallOptions(headers, deadline, cancellationToken));
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpccore::AsyncUnaryCall<global::Google.Cloud.Compute.V1.Operation> SetLabelsAsync(global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest request, grpccore::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetLabels, null, options, request);
      }

      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override TargetVpnGatewaysClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new TargetVpnGatewaysClient(configuration);
      }
      public virtual global::Google.LongRunning.Operations.OperationsClient CreateOperationsClientForRegionOperations()
      {
        return global::Google.Cloud.Compute.V1.RegionOperations.RegionOperationsClient.CreateOperationsClient(CallInvoker);
      }
    }

      /// <summary>Creates service definition that can be registered with a server</summary>
      /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public static grpccore::ServerServiceDefinition BindService(TargetVpnGatewaysBase serviceImpl)
      {
        return grpccore::ServerServiceDefinition.CreateBuilder()
            .AddMethod(__Method_AggregatedList, serviceImpl.AggregatedList)
            .AddMethod(__Method_Delete, serviceImpl.Delete)
            .AddMethod(__Method_Get, serviceImpl.Get)
            .AddMethod(__Method_Insert, serviceImpl.Insert)
            .AddMethod(__Method_List, serviceImpl.List)
            .AddMethod(__Method_SetLabels, serviceImpl.SetLabels).Build();
      }

      /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
      /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
      /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
      /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public static void BindService(grpccore::ServiceBinderBase serviceBinder, TargetVpnGatewaysBase serviceImpl)
      {
        serviceBinder.AddMethod(__Method_AggregatedList, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.AggregatedListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayAggregatedList>(serviceImpl.AggregatedList));
        serviceBinder.AddMethod(__Method_Delete, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.DeleteTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Delete));
        serviceBinder.AddMethod(__Method_Get, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.GetTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.TargetVpnGateway>(serviceImpl.Get));
        serviceBinder.AddMethod(__Method_Insert, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.InsertTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.Insert));
        serviceBinder.AddMethod(__Method_List, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.ListTargetVpnGatewaysRequest, global::Google.Cloud.Compute.V1.TargetVpnGatewayList>(serviceImpl.List));
        serviceBinder.AddMethod(__Method_SetLabels, serviceImpl == null ? null : new grpccore::UnaryServerMethod<global::Google.Cloud.Compute.V1.SetLabelsTargetVpnGatewayRequest, global::Google.Cloud.Compute.V1.Operation>(serviceImpl.SetLabels));
      }

  }
}
