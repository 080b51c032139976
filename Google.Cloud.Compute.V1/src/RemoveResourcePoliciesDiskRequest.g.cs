using proto = Google.Protobuf;
using pbr = Google.Protobuf.Reflection;
using sys = System;
namespace Google.Cloud.Compute.V1 {

/// <summary>A request message for Disks.RemoveResourcePolicies.</summary>
public sealed class RemoveResourcePoliciesDiskRequest : proto::IMessage<RemoveResourcePoliciesDiskRequest>, proto::IMessage, sys::IEquatable<RemoveResourcePoliciesDiskRequest>, proto::IDeepCloneable<RemoveResourcePoliciesDiskRequest>, proto::IBufferMessage {
    private static readonly proto::MessageParser<RemoveResourcePoliciesDiskRequest> _parser = new proto::MessageParser<RemoveResourcePoliciesDiskRequest>(() => new RemoveResourcePoliciesDiskRequest());
    private proto::UnknownFieldSet _unknownFields;

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<RemoveResourcePoliciesDiskRequest> Parser { get { return _parser; } }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
        get { return ComputeReflection.Descriptor.MessageTypes[953]; }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor proto::IMessage.Descriptor {
        get { return Descriptor; }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveResourcePoliciesDiskRequest() {
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveResourcePoliciesDiskRequest(RemoveResourcePoliciesDiskRequest other) : this() {
        disk_ = other.disk_;
        disksRemoveResourcePoliciesRequestResource_ = other.disksRemoveResourcePoliciesRequestResource_ != null ? other.disksRemoveResourcePoliciesRequestResource_.Clone() : null;
        project_ = other.project_;
        requestId_ = other.requestId_;
        zone_ = other.zone_;
        _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveResourcePoliciesDiskRequest Clone() {
        return new RemoveResourcePoliciesDiskRequest(this);
    }

    /// <summary>Field number for the "disk" field.</summary>
    public const int DiskFieldNumber = 3083677;
    private string disk_ = "";
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Disk {
        get { return disk_; }
        set {
            disk_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "disks_remove_resource_policies_request_resource" field.</summary>
    public const int DisksRemoveResourcePoliciesRequestResourceFieldNumber = 436756718;
    private DisksRemoveResourcePoliciesRequest disksRemoveResourcePoliciesRequestResource_;
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DisksRemoveResourcePoliciesRequest DisksRemoveResourcePoliciesRequestResource {
        get { return disksRemoveResourcePoliciesRequestResource_; }
        set {
            disksRemoveResourcePoliciesRequestResource_ = value;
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

    /// <summary>Field number for the "zone" field.</summary>
    public const int ZoneFieldNumber = 3744684;
    private string zone_ = "";
    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Zone {
        get { return zone_; }
        set {
            zone_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as RemoveResourcePoliciesDiskRequest);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemoveResourcePoliciesDiskRequest other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (Disk != other.Disk) return false;
        if (!object.Equals(DisksRemoveResourcePoliciesRequestResource, other.DisksRemoveResourcePoliciesRequestResource)) return false;
        if (Project != other.Project) return false;
        if (RequestId != other.RequestId) return false;
        if (Zone != other.Zone) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (Disk.Length != 0) hash ^= Disk.GetHashCode();
        if (disksRemoveResourcePoliciesRequestResource_ != null) hash ^= DisksRemoveResourcePoliciesRequestResource.GetHashCode();
        if (Project.Length != 0) hash ^= Project.GetHashCode();
        if (HasRequestId) hash ^= RequestId.GetHashCode();
        if (Zone.Length != 0) hash ^= Zone.GetHashCode();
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
        if (Disk.Length != 0) {
            output.WriteRawTag(234, 217, 225, 11);
            output.WriteString(Disk);
        }
        if (Zone.Length != 0) {
            output.WriteRawTag(226, 186, 164, 14);
            output.WriteString(Zone);
        }
        if (HasRequestId) {
            output.WriteRawTag(218, 140, 200, 141, 1);
            output.WriteString(RequestId);
        }
        if (Project.Length != 0) {
            output.WriteRawTag(202, 177, 137, 228, 6);
            output.WriteString(Project);
        }
        if (disksRemoveResourcePoliciesRequestResource_ != null) {
            output.WriteRawTag(242, 142, 140, 130, 13);
            output.WriteMessage(DisksRemoveResourcePoliciesRequestResource);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
        int size = 0;
        if (Disk.Length != 0) {
            size += 4 + proto::CodedOutputStream.ComputeStringSize(Disk);
        }
        if (disksRemoveResourcePoliciesRequestResource_ != null) {
            size += 5 + proto::CodedOutputStream.ComputeMessageSize(DisksRemoveResourcePoliciesRequestResource);
        }
        if (Project.Length != 0) {
            size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
        }
        if (HasRequestId) {
            size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
        }
        if (Zone.Length != 0) {
            size += 4 + proto::CodedOutputStream.ComputeStringSize(Zone);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [sys::Diagnostics.DebuggerNonUserCode]
    [sys::CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemoveResourcePoliciesDiskRequest other) {
        if (other == null) {
            return;
        }
        if (other.Disk.Length != 0) {
            Disk = other.Disk;
        }
        if (other.disksRemoveResourcePoliciesRequestResource_ != null) {
            if (disksRemoveResourcePoliciesRequestResource_ == null) {
                DisksRemoveResourcePoliciesRequestResource = new DisksRemoveResourcePoliciesRequest();
            }
            DisksRemoveResourcePoliciesRequestResource.MergeFrom(other.DisksRemoveResourcePoliciesRequestResource);
        }
        if (other.Project.Length != 0) {
            Project = other.Project;
        }
        if (other.HasRequestId) {
            RequestId = other.RequestId;
        }
        if (other.Zone.Length != 0) {
            Zone = other.Zone;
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
                case 24669418: {
                    Disk = input.ReadString();
                    break;
                }
                case 29957474: {
                    Zone = input.ReadString();
                    break;
                }
                case 296879706: {
                    RequestId = input.ReadString();
                    break;
                }
                case 1820481738: {
                    Project = input.ReadString();
                    break;
                }
                case 3494053746: {
                    if (disksRemoveResourcePoliciesRequestResource_ == null) {
                        DisksRemoveResourcePoliciesRequestResource = new DisksRemoveResourcePoliciesRequest();
                    }
                    input.ReadMessage(DisksRemoveResourcePoliciesRequestResource);
                    break;
                }
            }
        }
    }

    internal void PopulatePollRequestFields(GetZoneOperationRequest pollRequest) {
        pollRequest.Zone = Zone;
        pollRequest.Project = Project;
    }
}
}
