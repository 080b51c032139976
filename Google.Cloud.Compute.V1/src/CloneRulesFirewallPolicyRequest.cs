using gaxgrpc = Google.Api.Gax.Grpc;
using proto = Google.Protobuf;
using pbr = Google.Protobuf.Reflection;
using sys = System;

namespace Google.Cloud.Compute.V1 {

    /// <summary>
    ///  A request message for OrganizationFirewallPolicies.CloneRules. See the
    /// method description for details.
    /// </summary>
    public sealed class CloneRulesFirewallPolicyRequest : proto::IMessage<CloneRulesFirewallPolicyRequest>, proto::IDeepCloneable<CloneRulesFirewallPolicyRequest>, proto::IBufferMessage {
        private static readonly proto::MessageParser<CloneRulesFirewallPolicyRequest> _parser = new proto::MessageParser<CloneRulesFirewallPolicyRequest>(() => new CloneRulesFirewallPolicyRequest());
        private proto::UnknownFieldSet _unknownFields;
        /// <summary>A parser for this message type.</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static proto::MessageParser<CloneRulesFirewallPolicyRequest> Parser { get { return _parser; } }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[135]; }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor proto::IMessage.Descriptor {
            get { return Descriptor; }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CloneRulesFirewallPolicyRequest() {
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CloneRulesFirewallPolicyRequest(CloneRulesFirewallPolicyRequest other) : this() {
            firewallPolicy_ = other.firewallPolicy_;
            requestId_ = other.requestId_;
            sourceFirewallPolicy_ = other.sourceFirewallPolicy_;
            _unknownFields = proto::UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CloneRulesFirewallPolicyRequest Clone() {
            return new CloneRulesFirewallPolicyRequest(this);
        }

        /// <summary>Field number for the "firewall_policy" field.</summary>
        public const int FirewallPolicyFieldNumber = 498173265;
        private string firewallPolicy_ = "";
        /// <summary>
        ///  Name of the firewall policy to update.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string FirewallPolicy {
            get { return firewallPolicy_; }
            set {
                firewallPolicy_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>Field number for the "request_id" field.</summary>
        public const int RequestIdFieldNumber = 37109963;
        private string requestId_;
        /// <summary>
        ///  An optional request ID to identify requests. Specify a unique request
        /// ID so that if you must retry your request, the server will know to ignore
        /// the request if it has already been completed.
        /// 
        /// For example, consider a situation where you make an initial request and
        /// the request times out. If you make the request again with the same
        /// request ID, the server can check if original operation with the same
        /// request ID was received, and if so, will ignore the second request. This
        /// prevents clients from accidentally creating duplicate commitments.
        /// 
        /// The request ID must be a valid UUID with the exception that zero UUID is
        /// not supported (00000000-0000-0000-0000-000000000000).
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string RequestId {
            get { return requestId_ ?? ""; }
            set {
                requestId_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }
        /// <summary>Gets whether the "request_id" field is set</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool HasRequestId {
            get { return requestId_ != null; }
        }
        /// <summary>Clears the value of the "request_id" field</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearRequestId() {
            requestId_ = null;
        }

        /// <summary>Field number for the "source_firewall_policy" field.</summary>
        public const int SourceFirewallPolicyFieldNumber = 25013549;
        private string sourceFirewallPolicy_;
        /// <summary>
        ///  The firewall policy from which to copy rules.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SourceFirewallPolicy {
            get { return sourceFirewallPolicy_ ?? ""; }
            set {
                sourceFirewallPolicy_ = proto::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }
        /// <summary>Gets whether the "source_firewall_policy" field is set</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool HasSourceFirewallPolicy {
            get { return sourceFirewallPolicy_ != null; }
        }
        /// <summary>Clears the value of the "source_firewall_policy" field</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearSourceFirewallPolicy() {
            sourceFirewallPolicy_ = null;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as CloneRulesFirewallPolicyRequest);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CloneRulesFirewallPolicyRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (FirewallPolicy != other.FirewallPolicy) return false;
            if (RequestId != other.RequestId) return false;
            if (SourceFirewallPolicy != other.SourceFirewallPolicy) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (FirewallPolicy.Length != 0) hash ^= FirewallPolicy.GetHashCode();
            if (HasRequestId) hash ^= RequestId.GetHashCode();
            if (HasSourceFirewallPolicy) hash ^= SourceFirewallPolicy.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            return proto::JsonFormatter.ToDiagnosticString(this);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(proto::CodedOutputStream output) {
            output.WriteRawMessage(this);
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output) {
            if (HasSourceFirewallPolicy) {
                output.WriteRawTag(234, 210, 181, 95);
                output.WriteString(SourceFirewallPolicy);
            }
            if (HasRequestId) {
                output.WriteRawTag(218, 140, 200, 141, 1);
                output.WriteString(RequestId);
            }
            if (FirewallPolicy.Length != 0) {
                output.WriteRawTag(138, 213, 176, 236, 14);
                output.WriteString(FirewallPolicy);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (FirewallPolicy.Length != 0) {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(FirewallPolicy);
            }
            if (HasRequestId) {
                size += 5 + proto::CodedOutputStream.ComputeStringSize(RequestId);
            }
            if (HasSourceFirewallPolicy) {
                size += 4 + proto::CodedOutputStream.ComputeStringSize(SourceFirewallPolicy);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CloneRulesFirewallPolicyRequest other) {
            if (other == null) {
                return;
            }
            if (other.FirewallPolicy.Length != 0) {
                FirewallPolicy = other.FirewallPolicy;
            }
            if (other.HasRequestId) {
                RequestId = other.RequestId;
            }
            if (other.HasSourceFirewallPolicy) {
                SourceFirewallPolicy = other.SourceFirewallPolicy;
            }
            _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(proto::CodedInputStream input) {
            input.ReadRawMessage(this);
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void proto::IBufferMessage.InternalMergeFrom(ref proto::ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                    case 200108394: {
                        SourceFirewallPolicy = input.ReadString();
                        break;
                    }
                    case 296879706: {
                        RequestId = input.ReadString();
                        break;
                    }
                    case 3985386122: {
                        // FirewallPolicy
                        FirewallPolicy = input.ReadString();
                        break;
                    }
                    default: {
                        _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    }
                }
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        internal void PopulatePollRequestFields(GetGlobalOrganizationOperationRequest pollRequest) { }
    }
}
