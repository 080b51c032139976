// Generated code. DO NOT EDIT!

using Google.Protobuf;
using Google.Protobuf.Reflection;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace Google.Cloud.Compute.V1
{
  /// <summary>Request message for deleting an instance group.</summary>
  public sealed class DeleteInstanceGroupRequest : IMessage<DeleteInstanceGroupRequest>, IMessage, System.IEquatable<DeleteInstanceGroupRequest>, IDeepCloneable<DeleteInstanceGroupRequest>, IBufferMessage
  {
    private static readonly MessageParser<DeleteInstanceGroupRequest> _parser = new MessageParser<DeleteInstanceGroupRequest>(() => new DeleteInstanceGroupRequest());
    private UnknownFieldSet _unknownFields;

    public const int InstanceGroupFieldNumber = 81095253;
    public const int ProjectFieldNumber = 227560217;
    public const int RequestIdFieldNumber = 37109963;
    public const int ZoneFieldNumber = 3744684;

    private string instanceGroup_ = "";
    private string project_ = "";
    private string requestId_;
    private string zone_ = "";

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<DeleteInstanceGroupRequest> Parser => _parser;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => ComputeReflection.Descriptor.MessageTypes[176];

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DeleteInstanceGroupRequest()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DeleteInstanceGroupRequest(DeleteInstanceGroupRequest other) : this()
    {
      instanceGroup_ = other.instanceGroup_;
      project_ = other.project_;
      requestId_ = other.requestId_;
      zone_ = other.zone_;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DeleteInstanceGroupRequest Clone()
    {
      return new DeleteInstanceGroupRequest(this);
    }

    /// <summary>
    /// The name of the instance group to delete.
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string InstanceGroup
    {
      get { return instanceGroup_; }
      set { instanceGroup_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>Project ID for this request.</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Project
    {
      get { return project_; }
      set { project_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>Optional request ID identifying this request.</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string RequestId
    {
      get { return requestId_ ?? ""; }
      set { requestId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>Whether the request ID has been set.</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasRequestId
    {
      get { return requestId_ != null; }
    }

    /// <summary>Clears the request ID.</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearRequestId()
    {
      requestId_ = null;
    }

    /// <summary>
    /// Name of the zone where the instance group is located.
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Zone
    {
      get { return zone_; }
      set { zone_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
      return Equals(other as DeleteInstanceGroupRequest);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(DeleteInstanceGroupRequest other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }
      if (InstanceGroup != other.InstanceGroup) return false;
      if (Project != other.Project) return false;
      if (RequestId != other.RequestId) return false;
      if (Zone != other.Zone) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
      int hash = 1;
      if (InstanceGroup.Length != 0) hash ^= InstanceGroup.GetHashCode();
      if (Project.Length != 0) hash ^= Project.GetHashCode();
      if (HasRequestId) hash ^= RequestId.GetHashCode();
      if (Zone.Length != 0) hash ^= Zone.GetHashCode();
      if (_unknownFields != null)
      {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString()
    {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
      if (Zone.Length != 0)
      {
        output.WriteRawTag(226, 186, 164, 14);
        output.WriteString(Zone);
      }
      if (HasRequestId)
      {
        output.WriteRawTag(218, 140, 200, 141, 1);
        output.WriteString(RequestId);
      }
      if (InstanceGroup.Length != 0)
      {
        output.WriteRawTag(170, 165, 173, 181, 2);
        output.WriteString(InstanceGroup);
      }
      if (Project.Length != 0)
      {
        output.WriteRawTag(202, 177, 137, 228, 6);
        output.WriteString(Project);
      }
      if (_unknownFields != null)
      {
        _unknownFields.WriteTo(ref output);
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
      int size = 0;
      if (InstanceGroup.Length != 0)
      {
        size += 5 + CodedOutputStream.ComputeStringSize(InstanceGroup);
      }
      if (Project.Length != 0)
      {
        size += 5 + CodedOutputStream.ComputeStringSize(Project);
      }
      if (HasRequestId)
      {
        size += 5 + CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (Zone.Length != 0)
      {
        size += 4 + CodedOutputStream.ComputeStringSize(Zone);
      }
      if (_unknownFields != null)
      {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(DeleteInstanceGroupRequest other)
    {
      if (other == null)
      {
        return;
      }
      if (other.InstanceGroup.Length != 0)
      {
        InstanceGroup = other.InstanceGroup;
      }
      if (other.Project.Length != 0)
      {
        Project = other.Project;
      }
      if (other.HasRequestId)
      {
        RequestId = other.RequestId;
      }
      if (other.Zone.Length != 0)
      {
        Zone = other.Zone;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
      uint tag;
      while ((tag = input.ReadTag()) != 0)
      {
        switch (tag)
        {
          default:
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 29957474:
            Zone = input.ReadString();
            break;
          case 296879706:
            RequestId = input.ReadString();
            break;
          case 648762026:
            InstanceGroup = input.ReadString();
            break;
          case 1820481738:
            Project = input.ReadString();
            break;
        }
      }
    }

    internal void PopulatePollRequestFields(GetZoneOperationRequest pollRequest)
    {
      pollRequest.Zone = Zone;
      pollRequest.Project = Project;
    }
  }
}
