// Generated code. DO NOT EDIT!

using gr = global::Google.Api.Gax.Grpc;
using gcv = global::Google.Cloud.Compute.V1;
using sys = global::System;
using sc = global::System.Collections;
using scg = global::System.Collections.Generic;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scm = global::System.ComponentModel;
using st = global::System.Threading;
using stt = global::System.Threading.Tasks;
namespace Google.Cloud.Compute.V1 {

  public sealed class PublicDelegatedPrefix : pb::IMessage<PublicDelegatedPrefix>
      , pb::IBufferMessage
  {
    private pb::UnknownFieldSet _unknownFields;
    private int _hasBits0;

      /// <summary>Container for nested types declared in the PublicDelegatedPrefix message type.</summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static class Types {
      public enum Status {
        [pbr::OriginalName("UNDEFINED_STATUS")] UndefinedStatus = 0,
        /// <summary>
        /// 365103355
        /// </summary>
        [pbr::OriginalName("ANNOUNCED")] Announced = 365103355,
        /// <summary>
        /// 528602024
        /// </summary>
        [pbr::OriginalName("DELETING")] Deleting = 528602024,
        /// <summary>
        /// 306588749
        /// </summary>
        [pbr::OriginalName("INITIALIZING")] Initializing = 306588749,
        /// <summary>
        /// 64641265
        /// </summary>
        [pbr::OriginalName("READY_TO_ANNOUNCE")] ReadyToAnnounce = 64641265,
      }
      }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PublicDelegatedPrefix> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<PublicDelegatedPrefix> _parser = new pb::MessageParser<PublicDelegatedPrefix>(() => new PublicDelegatedPrefix());
    private readonly pbc::RepeatedField<gcv::PublicDelegatedPrefixPublicDelegatedSubPrefix> publicDelegatedSubPrefixs_ = new pbc::RepeatedField<gcv::PublicDelegatedPrefixPublicDelegatedSubPrefix>();
    private static readonly pb::FieldCodec<gcv::PublicDelegatedPrefixPublicDelegatedSubPrefix> _repeated_publicDelegatedSubPrefixs_codec
        = pb::FieldCodec.ForMessage(1511520354, gcv::PublicDelegatedPrefixPublicDelegatedSubPrefix.Parser);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[904]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PublicDelegatedPrefix() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PublicDelegatedPrefix(PublicDelegatedPrefix other) : this() {
      _hasBits0 = other._hasBits0;
      creationTimestamp_ = other.creationTimestamp_;
      description_ = other.description_;
      fingerprint_ = other.fingerprint_;
      id_ = other.id_;
      ipCidrRange_ = other.ipCidrRange_;
      isLiveMigration_ = other.isLiveMigration_;
      kind_ = other.kind_;
      name_ = other.name_;
      parentPrefix_ = other.parentPrefix_;
      publicDelegatedSubPrefixs_ = other.publicDelegatedSubPrefixs_.Clone();
      region_ = other.region_;
      selfLink_ = other.selfLink_;
      status_ = other.status_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PublicDelegatedPrefix Clone() {
      return new PublicDelegatedPrefix(this);
    }

    /// <summary>Field number for the "creation_timestamp" field.</summary>
    public const int CreationTimestampFieldNumber = 30525366;
    private string creationTimestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CreationTimestamp {
      get { return creationTimestamp_ ?? ""; }
      set {
        creationTimestamp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "creation_timestamp" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCreationTimestamp {
      get { return creationTimestamp_ != null; }
    }
    /// <summary>Clears the value of the "creation_timestamp" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCreationTimestamp() {
      creationTimestamp_ = null;
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 422937596;
    private string description_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_ ?? ""; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "description" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasDescription {
      get { return description_ != null; }
    }
    /// <summary>Clears the value of the "description" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearDescription() {
      description_ = null;
    }

    /// <summary>Field number for the "fingerprint" field.</summary>
    public const int FingerprintFieldNumber = 234678500;
    private string fingerprint_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Fingerprint {
      get { return fingerprint_ ?? ""; }
      set {
        fingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "fingerprint" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasFingerprint {
      get { return fingerprint_ != null; }
    }
    /// <summary>Clears the value of the "fingerprint" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearFingerprint() {
      fingerprint_ = null;
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 3355;
    private readonly static ulong IdDefaultValue = 0UL;

    private ulong id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Id {
      get { if ((_hasBits0 & 1) != 0) { return id_; } else { return IdDefaultValue; } }
      set {
        _hasBits0 |= 1;
        id_ = value;
      }
    }
    /// <summary>Gets whether the "id" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasId {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "id" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearId() {
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "ip_cidr_range" field.</summary>
    public const int IpCidrRangeFieldNumber = 98117322;
    private string ipCidrRange_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IpCidrRange {
      get { return ipCidrRange_ ?? ""; }
      set {
        ipCidrRange_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "ip_cidr_range" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasIpCidrRange {
      get { return ipCidrRange_ != null; }
    }
    /// <summary>Clears the value of the "ip_cidr_range" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearIpCidrRange() {
      ipCidrRange_ = null;
    }

    /// <summary>Field number for the "is_live_migration" field.</summary>
    public const int IsLiveMigrationFieldNumber = 511823856;
    private readonly static bool IsLiveMigrationDefaultValue = false;

    private bool isLiveMigration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsLiveMigration {
      get { if ((_hasBits0 & 2) != 0) { return isLiveMigration_; } else { return IsLiveMigrationDefaultValue; } }
      set {
        _hasBits0 |= 2;
        isLiveMigration_ = value;
      }
    }
    /// <summary>Gets whether the "is_live_migration" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasIsLiveMigration {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "is_live_migration" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearIsLiveMigration() {
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 3292052;
    private string kind_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Kind {
      get { return kind_ ?? ""; }
      set {
        kind_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "kind" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasKind {
      get { return kind_ != null; }
    }
    /// <summary>Clears the value of the "kind" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearKind() {
      kind_ = null;
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 3373707;
    private string name_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_ ?? ""; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "name" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasName {
      get { return name_ != null; }
    }
    /// <summary>Clears the value of the "name" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearName() {
      name_ = null;
    }

    /// <summary>Field number for the "parent_prefix" field.</summary>
    public const int ParentPrefixFieldNumber = 15233991;
    private string parentPrefix_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ParentPrefix {
      get { return parentPrefix_ ?? ""; }
      set {
        parentPrefix_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "parent_prefix" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasParentPrefix {
      get { return parentPrefix_ != null; }
    }
    /// <summary>Clears the value of the "parent_prefix" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearParentPrefix() {
      parentPrefix_ = null;
    }

    /// <summary>Field number for the "public_delegated_sub_prefixs" field.</summary>
    public const int PublicDelegatedSubPrefixsFieldNumber = 188940044;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<gcv::PublicDelegatedPrefixPublicDelegatedSubPrefix> PublicDelegatedSubPrefixs {
      get { return publicDelegatedSubPrefixs_; }
    }

    /// <summary>Field number for the "region" field.</summary>
    public const int RegionFieldNumber = 138946292;
    private string region_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Region {
      get { return region_ ?? ""; }
      set {
        region_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "region" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRegion {
      get { return region_ != null; }
    }
    /// <summary>Clears the value of the "region" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRegion() {
      region_ = null;
    }

    /// <summary>Field number for the "self_link" field.</summary>
    public const int SelfLinkFieldNumber = 456214797;
    private string selfLink_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SelfLink {
      get { return selfLink_ ?? ""; }
      set {
        selfLink_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "self_link" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSelfLink {
      get { return selfLink_ != null; }
    }
    /// <summary>Clears the value of the "self_link" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSelfLink() {
      selfLink_ = null;
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 181260274;
    private string status_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Status {
      get { return status_ ?? ""; }
      set {
        status_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "status" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasStatus {
      get { return status_ != null; }
    }
    /// <summary>Clears the value of the "status" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearStatus() {
      status_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PublicDelegatedPrefix);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PublicDelegatedPrefix other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CreationTimestamp != other.CreationTimestamp) return false;
      if (Description != other.Description) return false;
      if (Fingerprint != other.Fingerprint) return false;
      if (Id != other.Id) return false;
      if (IpCidrRange != other.IpCidrRange) return false;
      if (IsLiveMigration != other.IsLiveMigration) return false;
      if (Kind != other.Kind) return false;
      if (Name != other.Name) return false;
      if (ParentPrefix != other.ParentPrefix) return false;
      if(!publicDelegatedSubPrefixs_.Equals(other.publicDelegatedSubPrefixs_)) return false;
      if (Region != other.Region) return false;
      if (SelfLink != other.SelfLink) return false;
      if (Status != other.Status) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (HasCreationTimestamp) hash ^= CreationTimestamp.GetHashCode();
      if (HasDescription) hash ^= Description.GetHashCode();
      if (HasFingerprint) hash ^= Fingerprint.GetHashCode();
      if (HasId) hash ^= Id.GetHashCode();
      if (HasIpCidrRange) hash ^= IpCidrRange.GetHashCode();
      if (HasIsLiveMigration) hash ^= IsLiveMigration.GetHashCode();
      if (HasKind) hash ^= Kind.GetHashCode();
      if (HasName) hash ^= Name.GetHashCode();
      if (HasParentPrefix) hash ^= ParentPrefix.GetHashCode();
      hash ^= publicDelegatedSubPrefixs_.GetHashCode();
      if (HasRegion) hash ^= Region.GetHashCode();
      if (HasSelfLink) hash ^= SelfLink.GetHashCode();
      if (HasStatus) hash ^= Status.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasId) {
        output.WriteRawTag(216, 209, 1);
        output.WriteUInt64(Id);
      }
      if (HasKind) {
        output.WriteRawTag(162, 185, 199, 12);
        output.WriteString(Kind);
      }
      if (HasName) {
        output.WriteRawTag(218, 168, 239, 12);
        output.WriteString(Name);
      }
      if (HasParentPrefix) {
        output.WriteRawTag(186, 188, 142, 58);
        output.WriteString(ParentPrefix);
      }
      if (HasCreationTimestamp) {
        output.WriteRawTag(178, 251, 184, 116);
        output.WriteString(CreationTimestamp);
      }
      if (HasIpCidrRange) {
        output.WriteRawTag(210, 236, 164, 246, 2);
        output.WriteString(IpCidrRange);
      }
      if (HasRegion) {
        output.WriteRawTag(162, 239, 132, 146, 4);
        output.WriteString(Region);
      }
      if (HasStatus) {
        output.WriteRawTag(146, 255, 185, 179, 5);
        output.WriteString(Status);
      }
      publicDelegatedSubPrefixs_.WriteTo(ref output, _repeated_publicDelegatedSubPrefixs_codec);
      if (HasFingerprint) {
        output.WriteRawTag(162, 142, 157, 255, 6);
        output.WriteString(Fingerprint);
      }
      if (HasDescription) {
        output.WriteRawTag(226, 191, 176, 205, 12);
        output.WriteString(Description);
      }
      if (HasSelfLink) {
        output.WriteRawTag(234, 144, 169, 204, 13);
        output.WriteString(SelfLink);
      }
      if (HasIsLiveMigration) {
        output.WriteRawTag(128, 255, 185, 160, 15);
        output.WriteBool(IsLiveMigration);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasCreationTimestamp) {
        size += 4 + pb::CodedOutputStream.ComputeStringSize(CreationTimestamp);
      }
      if (HasDescription) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (HasFingerprint) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(Fingerprint);
      }
      if (HasId) {
        size += 3 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (HasIpCidrRange) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(IpCidrRange);
      }
      if (HasIsLiveMigration) {
        size += 5 + 1;
      }
      if (HasKind) {
        size += 4 + pb::CodedOutputStream.ComputeStringSize(Kind);
      }
      if (HasName) {
        size += 4 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (HasParentPrefix) {
        size += 4 + pb::CodedOutputStream.ComputeStringSize(ParentPrefix);
      }
      size += publicDelegatedSubPrefixs_.CalculateSize(_repeated_publicDelegatedSubPrefixs_codec);
      if (HasRegion) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(Region);
      }
      if (HasSelfLink) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(SelfLink);
      }
      if (HasStatus) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(Status);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PublicDelegatedPrefix other) {
      if (other == null) {
        return;
      }
      if (other.HasCreationTimestamp) {
        CreationTimestamp = other.CreationTimestamp;
      }
      if (other.HasDescription) {
        Description = other.Description;
      }
      if (other.HasFingerprint) {
        Fingerprint = other.Fingerprint;
      }
      if (other.HasId) {
        Id = other.Id;
      }
      if (other.HasIpCidrRange) {
        IpCidrRange = other.IpCidrRange;
      }
      if (other.HasIsLiveMigration) {
        IsLiveMigration = other.IsLiveMigration;
      }
      if (other.HasKind) {
        Kind = other.Kind;
      }
      if (other.HasName) {
        Name = other.Name;
      }
      if (other.HasParentPrefix) {
        ParentPrefix = other.ParentPrefix;
      }
      publicDelegatedSubPrefixs_.Add(other.publicDelegatedSubPrefixs_);
      if (other.HasRegion) {
        Region = other.Region;
      }
      if (other.HasSelfLink) {
        SelfLink = other.SelfLink;
      }
      if (other.HasStatus) {
        Status = other.Status;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 26840: {
            Id = input.ReadUInt64();
            break;
          }
          case 26336418: {
            Kind = input.ReadString();
            break;
          }
          case 26989658: {
            Name = input.ReadString();
            break;
          }
          case 121871930: {
            ParentPrefix = input.ReadString();
            break;
          }
          case 244202930: {
            CreationTimestamp = input.ReadString();
            break;
          }
          case 784938578: {
            IpCidrRange = input.ReadString();
            break;
          }
          case 1111570338: {
            Region = input.ReadString();
            break;
          }
          case 1450082194: {
            Status = input.ReadString();
            break;
          }
          case 1511520354: {
            publicDelegatedSubPrefixs_.AddEntriesFrom(ref input, _repeated_publicDelegatedSubPrefixs_codec);
            break;
          }
          case 1877428002: {
            Fingerprint = input.ReadString();
            break;
          }
          case 3383500770: {
            Description = input.ReadString();
            break;
          }
          case 3649718378: {
            SelfLink = input.ReadString();
            break;
          }
          case 4094590848: {
            IsLiveMigration = input.ReadBool();
            break;
          }
        }
      }
    }
  }
}
