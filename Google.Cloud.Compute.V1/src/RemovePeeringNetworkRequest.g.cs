using proto = Google.Protobuf;
using pbr = Google.Protobuf.Reflection;
using sys = System;
namespace Google.Cloud.Compute.V1 {

/// <summary>A request message for Networks.RemovePeering.</summary>
public sealed class RemovePeeringNetworkRequest : proto::IMessage<RemovePeeringNetworkRequest>, proto::IMessage, sys::IEquatable<RemovePeeringNetworkRequest>, proto::IDeepCloneable<RemovePeeringNetworkRequest>, proto::IBufferMessage {
    private static readonly proto::MessageParser<RemovePeeringNetworkRequest> _parser = new proto::MessageParser<RemovePeeringNetworkRequest>(() => new RemovePeeringNetworkRequest());
    private proto::UnknownFieldSet _unknownFields;

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<RemovePeeringNetworkRequest> Parser { get { return _parser; } }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
        get { return ComputeReflection.Descriptor.MessageTypes[952]; }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor proto::IMessage.Descriptor {
        get { return Descriptor; }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemovePeeringNetworkRequest() {
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemovePeeringNetworkRequest(RemovePeeringNetworkRequest other) : this() {
        network_ = other.network_;
        networksRemovePeeringRequestResource_ = other.networksRemovePeeringRequestResource_ != null ? other.networksRemovePeeringRequestResource_.Clone() : null;
        project_ = other.project_;
        requestId_ = other.requestId_;
        _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemovePeeringNetworkRequest Clone() {
        return new RemovePeeringNetworkRequest(this);
    }

    /// <summary>Field number for the "network" field.</summary>
    public const int NetworkFieldNumber = 232872494;
    private string network_ = "";
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Network {
        get { return network_; }
        set {
            network_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "networks_remove_peering_request_resource" field.</summary>
    public const int NetworksRemovePeeringRequestResourceFieldNumber = 421162494;
    private NetworksRemovePeeringRequest networksRemovePeeringRequestResource_;
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NetworksRemovePeeringRequest NetworksRemovePeeringRequestResource {
        get { return networksRemovePeeringRequestResource_; }
        set {
            networksRemovePeeringRequestResource_ = value;
        }
    }

    /// <summary>Field number for the "project" field.</summary>
    public const int ProjectFieldNumber = 227560217;
    private string project_ = "";
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Project {
        get { return project_; }
        set {
            project_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 37109963;
    private string requestId_;
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
        get { return requestId_ ?? ""; }
        set {
            requestId_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Gets whether the "request_id" field is set.</summary>
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRequestId {
        get { return requestId_ != null; }
    }

    /// <summary>Clears the value of the "request_id" field.</summary>
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRequestId() {
        requestId_ = null;
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as RemovePeeringNetworkRequest);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemovePeeringNetworkRequest other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (Network != other.Network) return false;
        if (!object.Equals(NetworksRemovePeeringRequestResource, other.NetworksRemovePeeringRequestResource)) return false;
        if (Project != other.Project) return false;
        if (RequestId != other.RequestId) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (Network.Length != 0) hash ^= Network.GetHashCode();
        if (networksRemovePeeringRequestResource_ != null) hash ^= NetworksRemovePeeringRequestResource.GetHashCode();
        if (Project.Length != 0) hash ^= Project.GetHashCode();
        if (HasRequestId) hash ^= RequestId.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
        return proto::JsonFormatter.ToDiagnosticString(this);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(proto::CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output) {
        if (HasRequestId) {
            output.WriteRawTag(218, 140, 200, 141, 1);
            output.WriteString(RequestId);
        }
        if (Project.Length != 0) {
            output.WriteRawTag(202, 177, 137, 228, 6);
            output.WriteString(Project);
        }
        if (Network.Length != 0) {
            output.WriteRawTag(242, 162, 171, 248, 6);
            output.WriteString(Network);
        }
        if (networksRemovePeeringRequestResource_ != null) {
            output.WriteRawTag(242, 223, 205, 198, 12);
            output.WriteMessage(NetworksRemovePeeringRequestResource);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
        int size = 0;
        if (Network.Length != 0) {
            size += 5 + proto::CodedOutputStream.ComputeStringSize(Network);
        }
        if (networksRemovePeeringRequestResource_ != null) {
            size += 5 + proto::CodedOutputStream.ComputeMessageSize(NetworksRemovePeeringRequestResource);
        }
        if (Project.Length != 0) {
            size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
        }
        if (HasRequestId) {
            size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemovePeeringNetworkRequest other) {
        if (other == null) {
            return;
        }
        if (other.Network.Length != 0) {
            Network = other.Network;
        }
        if (other.networksRemovePeeringRequestResource_ != null) {
            if (networksRemovePeeringRequestResource_ == null) {
                NetworksRemovePeeringRequestResource = new NetworksRemovePeeringRequest();
            }
            NetworksRemovePeeringRequestResource.MergeFrom(other.NetworksRemovePeeringRequestResource);
        }
        if (other.Project.Length != 0) {
            Project = other.Project;
        }
        if (other.HasRequestId) {
            RequestId = other.RequestId;
        }
        _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(proto::CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalMergeFrom(ref proto::ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            switch (tag) {
                default:
                    _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 296879706: {
                    RequestId = input.ReadString();
                    break;
                }
                case 1820481738: {
                    Project = input.ReadString();
                    break;
                }
                case 1862979954: {
                    Network = input.ReadString();
                    break;
                }
                case 3369299954: {
                    if (networksRemovePeeringRequestResource_ == null) {
                        NetworksRemovePeeringRequestResource = new NetworksRemovePeeringRequest();
                    }
                    input.ReadMessage(NetworksRemovePeeringRequestResource);
                    break;
                }
            }
        }
    }

    internal void PopulatePollRequestFields(GetGlobalOperationRequest pollRequest) {
        pollRequest.Project = Project;
    }
}
}
