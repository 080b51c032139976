using proto = Google.Protobuf;
using pbr = Google.Protobuf.Reflection;
using sys = System;
using sd = System.Diagnostics;
using scc = System.CodeDom.Compiler;

namespace Google.Cloud.Compute.V1
{
    /// <summary>A request message for RegionUrlMaps.Delete.</summary>
    public sealed class DeleteRegionUrlMapRequest : proto::IMessage<DeleteRegionUrlMapRequest>, sys::IEquatable<DeleteRegionUrlMapRequest>, proto::IDeepCloneable<DeleteRegionUrlMapRequest>, proto::IBufferMessage
    {
        private static readonly proto::MessageParser<DeleteRegionUrlMapRequest> _parser = new proto::MessageParser<DeleteRegionUrlMapRequest>(() => new DeleteRegionUrlMapRequest());
        private proto::UnknownFieldSet _unknownFields;

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public static proto::MessageParser<DeleteRegionUrlMapRequest> Parser { get { return _parser; } }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor
        {
            get { return ComputeReflection.Descriptor.MessageTypes[216]; }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        pbr::MessageDescriptor proto::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteRegionUrlMapRequest()
        {
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteRegionUrlMapRequest(DeleteRegionUrlMapRequest other) : this()
        {
            project_ = other.project_;
            region_ = other.region_;
            requestId_ = other.requestId_;
            urlMap_ = other.urlMap_;
            _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteRegionUrlMapRequest Clone()
        {
            return new DeleteRegionUrlMapRequest(this);
        }

        /// <summary>Field number for the "project" field.</summary>
        public const int ProjectFieldNumber = 227560217;
        private string project_ = "";
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string Project
        {
            get { return project_; }
            set
            {
                project_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "region" field.</summary>
        public const int RegionFieldNumber = 138946292;
        private string region_ = "";
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string Region
        {
            get { return region_; }
            set
            {
                region_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "request_id" field.</summary>
        public const int RequestIdFieldNumber = 37109963;
        private string requestId_;
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string RequestId
        {
            get { return requestId_ ?? ""; }
            set
            {
                requestId_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Gets whether the "request_id" field is set</summary>
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public bool HasRequestId
        {
            get { return requestId_ != null; }
        }

        /// <summary>Clears the value of the "request_id" field</summary>
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public void ClearRequestId()
        {
            requestId_ = null;
        }

        /// <summary>Field number for the "url_map" field.</summary>
        public const int UrlMapFieldNumber = 367020684;
        private string urlMap_ = "";
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string UrlMap
        {
            get { return urlMap_; }
            set
            {
                urlMap_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DeleteRegionUrlMapRequest);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public bool Equals(DeleteRegionUrlMapRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Project != other.Project) return false;
            if (Region != other.Region) return false;
            if (RequestId != other.RequestId) return false;
            if (UrlMap != other.UrlMap) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Project.Length != 0) hash ^= Project.GetHashCode();
            if (Region.Length != 0) hash ^= Region.GetHashCode();
            if (HasRequestId) hash ^= RequestId.GetHashCode();
            if (UrlMap.Length != 0) hash ^= UrlMap.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return proto::JsonFormatter.ToDiagnosticString(this);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public void WriteTo(proto::CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output)
        {
            if (HasRequestId)
            {
                output.WriteRawTag(218, 140, 200, 141, 1);
                output.WriteString(RequestId);
            }
            if (Region.Length != 0)
            {
                output.WriteRawTag(162, 239, 132, 146, 4);
                output.WriteString(Region);
            }
            if (Project.Length != 0)
            {
                output.WriteRawTag(202, 177, 137, 228, 6);
                output.WriteString(Project);
            }
            if (UrlMap.Length != 0)
            {
                output.WriteRawTag(226, 168, 137, 248, 10);
                output.WriteString(UrlMap);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Project.Length != 0)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
            }
            if (Region.Length != 0)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(Region);
            }
            if (HasRequestId)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
            }
            if (UrlMap.Length != 0)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(UrlMap);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public void MergeFrom(DeleteRegionUrlMapRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Project.Length != 0)
            {
                Project = other.Project;
            }
            if (other.Region.Length != 0)
            {
                Region = other.Region;
            }
            if (other.HasRequestId)
            {
                RequestId = other.RequestId;
            }
            if (other.UrlMap.Length != 0)
            {
                UrlMap = other.UrlMap;
            }
            _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public void MergeFrom(proto::CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        void proto::IBufferMessage.InternalMergeFrom(ref proto::ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 296879706:
                        {
                            RequestId = input.ReadString();
                            break;
                        }
                    case 1111570338:
                        {
                            Region = input.ReadString();
                            break;
                        }
                    case 1820481738:
                        {
                            Project = input.ReadString();
                            break;
                        }
                    case 2936165474:
                        {
                            UrlMap = input.ReadString();
                            break;
                        }
                }
            }
        }

        internal void PopulatePollRequestFields(GetRegionOperationRequest pollRequest)
        {
            pollRequest.Region = Region;
            pollRequest.Project = Project;
        }
    }
}
