using proto = Google.Protobuf;
using protor = Google.Protobuf.Reflection;
using sys = System;

namespace Google.Cloud.Compute.V1 {
  /// <summary>A request to create a regional SSL policy.</summary>
  public sealed class InsertRegionSslPolicyRequest : proto::IMessage<InsertRegionSslPolicyRequest>, proto::IMessage, sys::IEquatable<InsertRegionSslPolicyRequest>, proto::IDeepCloneable<InsertRegionSslPolicyRequest>, proto::IBufferMessage {
    private static readonly proto::MessageParser<InsertRegionSslPolicyRequest> _parser = new proto::MessageParser<InsertRegionSslPolicyRequest>(() => new InsertRegionSslPolicyRequest());
    private proto::UnknownFieldSet _unknownFields;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<InsertRegionSslPolicyRequest> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static protor::MessageDescriptor Descriptor {
      get { return ComputeReflection.Descriptor.MessageTypes[521]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    protor::MessageDescriptor proto::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InsertRegionSslPolicyRequest() {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InsertRegionSslPolicyRequest(InsertRegionSslPolicyRequest other) : this() {
      project_ = other.project_;
      region_ = other.region_;
      requestId_ = other.requestId_;
      sslPolicyResource_ = other.sslPolicyResource_ != null ? other.sslPolicyResource_.Clone() : null;
      _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InsertRegionSslPolicyRequest Clone() {
      return new InsertRegionSslPolicyRequest(this);
    }

    /// <summary>Field number for the "project" field.</summary>
    public const int ProjectFieldNumber = 227560217;
    private string project_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Project {
      get { return project_; }
      set {
        project_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "region" field.</summary>
    public const int RegionFieldNumber = 138946292;
    private string region_ = "";
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Region {
      get { return region_; }
      set {
        region_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 37109963;
    private string requestId_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_ ?? ""; }
      set {
        requestId_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Gets whether the "request_id" field is set.</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRequestId {
      get { return requestId_ != null; }
    }

    /// <summary>Clears the value of the "request_id" field.</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRequestId() {
      requestId_ = null;
    }

    /// <summary>Field number for the "ssl_policy_resource" field.</summary>
    public const int SslPolicyResourceFieldNumber = 274891848;
    private SslPolicy sslPolicyResource_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SslPolicy SslPolicyResource {
      get { return sslPolicyResource_; }
      set {
        sslPolicyResource_ = value;
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as InsertRegionSslPolicyRequest);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(InsertRegionSslPolicyRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Project != other.Project) return false;
      if (Region != other.Region) return false;
      if (RequestId != other.RequestId) return false;
      if (!object.Equals(SslPolicyResource, other.SslPolicyResource)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Project.Length != 0) hash ^= Project.GetHashCode();
      if (Region.Length != 0) hash ^= Region.GetHashCode();
      if (HasRequestId) hash ^= RequestId.GetHashCode();
      if (sslPolicyResource_ != null) hash ^= SslPolicyResource.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return proto::JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(proto::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output) {
      if (HasRequestId) {
        output.WriteRawTag(218, 140, 200, 141, 1);
        output.WriteString(RequestId);
      }
      if (Region.Length != 0) {
        output.WriteRawTag(162, 239, 132, 146, 4);
        output.WriteString(Region);
      }
      if (Project.Length != 0) {
        output.WriteRawTag(202, 177, 137, 228, 6);
        output.WriteString(Project);
      }
      if (sslPolicyResource_ != null) {
        output.WriteRawTag(194, 196, 208, 152, 8);
        output.WriteMessage(SslPolicyResource);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Project.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
      }
      if (Region.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(Region);
      }
      if (HasRequestId) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (sslPolicyResource_ != null) {
        size += 5 + proto::CodedOutputStream.ComputeMessageSize(SslPolicyResource);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(InsertRegionSslPolicyRequest other) {
      if (other == null) {
        return;
      }
      if (other.Project.Length != 0) {
        Project = other.Project;
      }
      if (other.Region.Length != 0) {
        Region = other.Region;
      }
      if (other.HasRequestId) {
        RequestId = other.RequestId;
      }
      if (other.sslPolicyResource_ != null) {
        if (sslPolicyResource_ == null) {
          SslPolicyResource = new SslPolicy();
        }
        SslPolicyResource.MergeFrom(other.SslPolicyResource);
      }
      _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(proto::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
          case 1111570338: {
            Region = input.ReadString();
            break;
          }
          case 1820481738: {
            Project = input.ReadString();
            break;
          }
          case 2199134786: {
            if (sslPolicyResource_ == null) {
              SslPolicyResource = new SslPolicy();
            }
            input.ReadMessage(SslPolicyResource);
            break;
          }
        }
      }
    }

    internal void PopulatePollRequestFields(GetRegionOperationRequest pollRequest) {
      pollRequest.Region = Region;
      pollRequest.Project = Project;
    }
  }
}
