using proto = Google.Protobuf;
using pbr = Google.Protobuf.Reflection;
using sys = System;
using sd = System.Diagnostics;
using scc = System.CodeDom.Compiler;

namespace Google.Cloud.Compute.V1
{
    /// <summary>A request message for Reservations.Delete.</summary>
    public sealed class DeleteReservationRequest : proto::IMessage<DeleteReservationRequest>, sys::IEquatable<DeleteReservationRequest>, proto::IDeepCloneable<DeleteReservationRequest>, proto::IBufferMessage
    {
        private static readonly proto::MessageParser<DeleteReservationRequest> _parser = new proto::MessageParser<DeleteReservationRequest>(() => new DeleteReservationRequest());
        private proto::UnknownFieldSet _unknownFields;

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public static proto::MessageParser<DeleteReservationRequest> Parser { get { return _parser; } }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor
        {
            get { return ComputeReflection.Descriptor.MessageTypes[217]; }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        pbr::MessageDescriptor proto::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteReservationRequest()
        {
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteReservationRequest(DeleteReservationRequest other) : this()
        {
            project_ = other.project_;
            requestId_ = other.requestId_;
            reservation_ = other.reservation_;
            zone_ = other.zone_;
            _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public DeleteReservationRequest Clone()
        {
            return new DeleteReservationRequest(this);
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

        /// <summary>Field number for the "reservation" field.</summary>
        public const int ReservationFieldNumber = 47530956;
        private string reservation_ = "";
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string Reservation
        {
            get { return reservation_; }
            set
            {
                reservation_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "zone" field.</summary>
        public const int ZoneFieldNumber = 3744684;
        private string zone_ = "";
        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public string Zone
        {
            get { return zone_; }
            set
            {
                zone_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DeleteReservationRequest);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public bool Equals(DeleteReservationRequest other)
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
            if (RequestId != other.RequestId) return false;
            if (Reservation != other.Reservation) return false;
            if (Zone != other.Zone) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Project.Length != 0) hash ^= Project.GetHashCode();
            if (HasRequestId) hash ^= RequestId.GetHashCode();
            if (Reservation.Length != 0) hash ^= Reservation.GetHashCode();
            if (Zone.Length != 0) hash ^= Zone.GetHashCode();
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
            if (Reservation.Length != 0)
            {
                output.WriteRawTag(226, 188, 168, 181, 1);
                output.WriteString(Reservation);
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

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Project.Length != 0)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(Project);
            }
            if (HasRequestId)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
            }
            if (Reservation.Length != 0)
            {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(Reservation);
            }
            if (Zone.Length != 0)
            {
                size += 4 + proto::CodedOutputStream.ComputeStringSize(Zone);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [sd::DebuggerNonUserCode]
        [scc::GeneratedCode("protoc", null)]
        public void MergeFrom(DeleteReservationRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Project.Length != 0)
            {
                Project = other.Project;
            }
            if (other.HasRequestId)
            {
                RequestId = other.RequestId;
            }
            if (other.Reservation.Length != 0)
            {
                Reservation = other.Reservation;
            }
            if (other.Zone.Length != 0)
            {
                Zone = other.Zone;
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
                    case 29957474:
                        {
                            Zone = input.ReadString();
                            break;
                        }
                    case 296879706:
                        {
                            RequestId = input.ReadString();
                            break;
                        }
                    case 380247650:
                        {
                            Reservation = input.ReadString();
                            break;
                        }
                    case 1820481738:
                        {
                            Project = input.ReadString();
                            break;
                        }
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
