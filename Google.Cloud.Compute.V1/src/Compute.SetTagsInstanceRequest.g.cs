using gax = Google.Api.Gax;
using proto = Google.Protobuf;
using gcl = Google.Cloud.Compute.V1;
using sys = System;
using scg = System.Collections.Generic;
using wkt = Google.Protobuf.WellKnownTypes;

namespace Google.Cloud.Compute.V1 {
  /// <summary>
  /// <para>A request message for Instances.SetTags. See the method description for details.</para>
  /// </summary>
  public sealed class SetTagsInstanceRequest : proto::IMessage<SetTagsInstanceRequest>
      , proto::IBufferMessage
  {
    private static readonly proto::MessageParser<SetTagsInstanceRequest> _parser = new proto::MessageParser<SetTagsInstanceRequest>(() => new SetTagsInstanceRequest());
    private proto::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "instance" field.</summary>
    public const int InstanceFieldNumber = 18257045;

    /// <summary>Field number for the "project" field.</summary>
    public const int ProjectFieldNumber = 227560217;

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 37109963;
    private string requestId_;

    /// <summary>Field number for the "tags_resource" field.</summary>
    public const int TagsResourceFieldNumber = 331435380;
    private gcl::Tags tagsResource_;

    /// <summary>Field number for the "zone" field.</summary>
    public const int ZoneFieldNumber = 3744684;

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<SetTagsInstanceRequest> Parser { get { return _parser; } }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::Reflection.MessageDescriptor Descriptor {
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[1133]; }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    proto::Reflection.MessageDescriptor proto::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private string instance_ = "";
    private string project_ = "";
    private string zone_ = "";

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTagsInstanceRequest() {
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTagsInstanceRequest(SetTagsInstanceRequest other) : this() {
      instance_ = other.instance_;
      project_ = other.project_;
      requestId_ = other.requestId_;
      TagsResource = other.tagsResource_ != null ? other.TagsResource.Clone() : null;
      zone_ = other.zone_;
      _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTagsInstanceRequest Clone() {
      return new SetTagsInstanceRequest(this);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Instance {
      get { return instance_; }
      set {
        instance_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Project {
      get { return project_; }
      set {
        project_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_ ?? ""; }
      set {
        requestId_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "request_id" field is set</summary>
    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRequestId {
      get { return requestId_ != null; }
    }
    /// <summary>Clears the value of the "request_id" field</summary>
    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRequestId() {
      requestId_ = null;
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public gcl::Tags TagsResource {
      get { return tagsResource_; }
      set {
        tagsResource_ = value;
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Zone {
      get { return zone_; }
      set {
        zone_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SetTagsInstanceRequest);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SetTagsInstanceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Instance != other.Instance) return false;
      if (Project != other.Project) return false;
      if (RequestId != other.RequestId) return false;
      if (!object.Equals(TagsResource, other.TagsResource)) return false;
      if (Zone != other.Zone) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Instance.Length != 0) hash ^= Instance.GetHashCode();
      if (Project.Length != 0) hash ^= Project.GetHashCode();
      if (HasRequestId) hash ^= RequestId.GetHashCode();
      if (tagsResource_ != null) hash ^= TagsResource.GetHashCode();
      if (Zone.Length != 0) hash ^= Zone.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return proto::JsonFormatter.ToDiagnosticString(this);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(proto::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output) {
      if (Zone.Length != 0) {
        output.WriteRawTag(226, 186, 164, 14);
        output.WriteString(Zone);
      }
      if (Instance.Length != 0) {
        output.WriteRawTag(170, 201, 210, 69);
        output.WriteString(Instance);
      }
      if (HasRequestId) {
        output.WriteRawTag(218, 140, 200, 141, 1);
        output.WriteString(RequestId);
      }
      if (Project.Length != 0) {
        output.WriteRawTag(202, 177, 137, 228, 6);
        output.WriteString(Project);
      }
      if (tagsResource_ != null) {
        output.WriteRawTag(162, 215, 169, 240, 9);
        output.WriteMessage(TagsResource);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Instance.Length != 0) {
        size += 4 + proto::CodedOutputStream.ComputeStringSize(Instance);
      }
      if (Project.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
      }
      if (HasRequestId) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (tagsResource_ != null) {
        size += 5 + proto::CodedOutputStream.ComputeMessageSize(TagsResource);
      }
      if (Zone.Length != 0) {
        size += 4 + proto::CodedOutputStream.ComputeStringSize(Zone);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SetTagsInstanceRequest other) {
      if (other == null) {
        return;
      }
      if (other.Instance.Length != 0) {
        Instance = other.Instance;
      }
      if (other.Project.Length != 0) {
        Project = other.Project;
      }
      if (other.HasRequestId) {
        RequestId = other.RequestId;
      }
      if (other.tagsResource_ != null) {
        if (tagsResource_ == null) {
          TagsResource = new global::Google.Cloud.Compute.V1.Tags();
        }
        TagsResource.MergeFrom(other.TagsResource);
      }
      if (other.Zone.Length != 0) {
        Zone = other.Zone;
      }
      _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(proto::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalMergeFrom(ref proto::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 29957474: {
            Zone = input.ReadString();
            break;
          }
          case 146056362: {
            Instance = input.ReadString();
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
          case 2651483042: {
            if (tagsResource_ == null) {
              TagsResource = new global::Google.Cloud.Compute.V1.Tags();
            }
            input.ReadMessage(TagsResource);
            break;
          }
        }
      }
    }

    internal void PopulatePollRequestFields(gcl::GetZoneOperationRequest pollRequest) {
              pollRequest.Zone = this.Zone;
              pollRequest.Project = this.Project;
            }

  }

}
