using gax = Google.Api.Gax;
using proto = Google.Protobuf;
using gcl = Google.Cloud.Compute.V1;
using sys = System;
using scg = System.Collections.Generic;
using wkt = Google.Protobuf.WellKnownTypes;

namespace Google.Cloud.Compute.V1 {
  /// <summary>
  /// <para>A request message for ForwardingRules.SetTarget. See the method description for details.</para>
  /// </summary>
  public sealed class SetTargetForwardingRuleRequest : proto::IMessage<SetTargetForwardingRuleRequest>
      , proto::IBufferMessage
  {
    private static readonly proto::MessageParser<SetTargetForwardingRuleRequest> _parser = new proto::MessageParser<SetTargetForwardingRuleRequest>(() => new SetTargetForwardingRuleRequest());
    private proto::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "forwarding_rule" field.</summary>
    public const int ForwardingRuleFieldNumber = 269964030;

    /// <summary>Field number for the "project" field.</summary>
    public const int ProjectFieldNumber = 227560217;

    /// <summary>Field number for the "region" field.</summary>
    public const int RegionFieldNumber = 138946292;

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 37109963;
    private string requestId_;

    /// <summary>Field number for the "target_reference_resource" field.</summary>
    public const int TargetReferenceResourceFieldNumber = 523721712;
    private gcl::TargetReference targetReferenceResource_;

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<SetTargetForwardingRuleRequest> Parser { get { return _parser; } }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::Reflection.MessageDescriptor Descriptor {
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[1134]; }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    proto::Reflection.MessageDescriptor proto::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private string forwardingRule_ = "";
    private string project_ = "";
    private string region_ = "";

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTargetForwardingRuleRequest() {
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTargetForwardingRuleRequest(SetTargetForwardingRuleRequest other) : this() {
      forwardingRule_ = other.forwardingRule_;
      project_ = other.project_;
      region_ = other.region_;
      requestId_ = other.requestId_;
      TargetReferenceResource = other.targetReferenceResource_ != null ? other.TargetReferenceResource.Clone() : null;
      _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetTargetForwardingRuleRequest Clone() {
      return new SetTargetForwardingRuleRequest(this);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ForwardingRule {
      get { return forwardingRule_; }
      set {
        forwardingRule_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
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
    public string Region {
      get { return region_; }
      set {
        region_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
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
    public gcl::TargetReference TargetReferenceResource {
      get { return targetReferenceResource_; }
      set {
        targetReferenceResource_ = value;
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SetTargetForwardingRuleRequest);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SetTargetForwardingRuleRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ForwardingRule != other.ForwardingRule) return false;
      if (Project != other.Project) return false;
      if (Region != other.Region) return false;
      if (RequestId != other.RequestId) return false;
      if (!object.Equals(TargetReferenceResource, other.TargetReferenceResource)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ForwardingRule.Length != 0) hash ^= ForwardingRule.GetHashCode();
      if (Project.Length != 0) hash ^= Project.GetHashCode();
      if (Region.Length != 0) hash ^= Region.GetHashCode();
      if (HasRequestId) hash ^= RequestId.GetHashCode();
      if (targetReferenceResource_ != null) hash ^= TargetReferenceResource.GetHashCode();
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
      if (ForwardingRule.Length != 0) {
        output.WriteRawTag(242, 175, 234, 133, 8);
        output.WriteString(ForwardingRule);
      }
      if (targetReferenceResource_ != null) {
        output.WriteRawTag(130, 191, 235, 205, 15);
        output.WriteMessage(TargetReferenceResource);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ForwardingRule.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(ForwardingRule);
      }
      if (Project.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
      }
      if (Region.Length != 0) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(Region);
      }
      if (HasRequestId) {
        size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (targetReferenceResource_ != null) {
        size += 5 + proto::CodedOutputStream.ComputeMessageSize(TargetReferenceResource);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [sys::Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SetTargetForwardingRuleRequest other) {
      if (other == null) {
        return;
      }
      if (other.ForwardingRule.Length != 0) {
        ForwardingRule = other.ForwardingRule;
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
      if (other.targetReferenceResource_ != null) {
        if (targetReferenceResource_ == null) {
          TargetReferenceResource = new global::Google.Cloud.Compute.V1.TargetReference();
        }
        TargetReferenceResource.MergeFrom(other.TargetReferenceResource);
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
          case 2159712242: {
            ForwardingRule = input.ReadString();
            break;
          }
          case 4189773698: {
            if (targetReferenceResource_ == null) {
              TargetReferenceResource = new global::Google.Cloud.Compute.V1.TargetReference();
            }
            input.ReadMessage(TargetReferenceResource);
            break;
          }
        }
      }
    }

    internal void PopulatePollRequestFields(gcl::GetRegionOperationRequest pollRequest) {
              pollRequest.Region = this.Region;
              pollRequest.Project = this.Project;
            }

  }

}
