using gax = Google.Api.Gax;
using pb = Google.Protobuf;
using pbc = Google.Protobuf.Collections;
using pbr = Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
using sys = System;
namespace Google.Cloud.Compute.V1 {

  #region Messages
  /// <summary>
  /// The available logging options for this subnetwork.
  /// </summary>
  public sealed class SubnetworkLogConfig : pb::IMessage<SubnetworkLogConfig>, pb::IBufferMessage {
    private static readonly pb::MessageParser<SubnetworkLogConfig> _parser = new pb::MessageParser<SubnetworkLogConfig>(() => new SubnetworkLogConfig());
    private pb::UnknownFieldSet _unknownFields;
    private int hasBits0_;
    public static pb::MessageParser<SubnetworkLogConfig> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return ComputeReflection.Descriptor.MessageTypes[1178]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public SubnetworkLogConfig() {
    }

    public SubnetworkLogConfig(SubnetworkLogConfig other) : this() {
      hasBits0_ = other.hasBits0_;
      aggregationInterval_ = other.aggregationInterval_;
      enable_ = other.enable_;
      filterExpr_ = other.filterExpr_;
      flowSampling_ = other.flowSampling_;
      metadata_ = other.metadata_;
      metadataFields_ = other.metadataFields_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public SubnetworkLogConfig Clone() {
      return new SubnetworkLogConfig(this);
    }

    /// <summary>Field number for the "aggregation_interval" field.</summary>
    public const int AggregationIntervalFieldNumber = 174919042;
    private string aggregationInterval_;
    /// <summary>
    /// Can only be specified if VPC flow logging for this subnetwork is enabled.
    /// Toggles the aggregation interval for collecting flow logs. Increasing the
    /// interval time will reduce the amount of generated flow logs for long
    /// lasting connections. Default is an interval of 5 seconds per connection.
    /// Check the enum AggregationInterval for the list of possible values.
    /// </summary>
    public string AggregationInterval {
      get { return aggregationInterval_ ?? ""; }
      set {
        aggregationInterval_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "aggregation_interval" field is set</summary>
    public bool HasAggregationInterval {
      get { return aggregationInterval_ != null; }
    }
    /// <summary>Clears the value of the "aggregation_interval" field</summary>
    public void ClearAggregationInterval() {
      aggregationInterval_ = null;
    }

    /// <summary>Field number for the "enable" field.</summary>
    public const int EnableFieldNumber = 311764355;
    private bool enable_;
    /// <summary>
    /// Can only be specified if VPC flow logging for this subnetwork is enabled.
    /// Whether to enable flow logging for this subnetwork. If this field is not
    /// explicitly set, it will not appear in get listings. If not set the default
    /// behavior is to disable flow logging.
    /// </summary>
    public bool Enable {
      get { return (hasBits0_ & 1) != 0 && enable_; }
      set {
        hasBits0_ |= 1;
        enable_ = value;
      }
    }
    /// <summary>Gets whether the "enable" field is set</summary>
    public bool HasEnable {
      get { return (hasBits0_ & 1) != 0; }
    }
    /// <summary>Clears the value of the "enable" field</summary>
    public void ClearEnable() {
      hasBits0_ &= ~1;
    }

    /// <summary>Field number for the "filter_expr" field.</summary>
    public const int FilterExprFieldNumber = 183374428;
    private string filterExpr_;
    /// <summary>
    /// Can only be specified if VPC flow logs for this subnetwork is enabled.
    /// Export filter used to define which VPC flow logs should be logged.
    /// </summary>
    public string FilterExpr {
      get { return filterExpr_ ?? ""; }
      set {
        filterExpr_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "filter_expr" field is set</summary>
    public bool HasFilterExpr {
      get { return filterExpr_ != null; }
    }
    /// <summary>Clears the value of the "filter_expr" field</summary>
    public void ClearFilterExpr() {
      filterExpr_ = null;
    }

    /// <summary>Field number for the "flow_sampling" field.</summary>
    public const int FlowSamplingFieldNumber = 530150360;
    private float flowSampling_;
    /// <summary>
    /// Can only be specified if VPC flow logging for this subnetwork is enabled.
    /// The value of the field must be in [0, 1]. Set the sampling rate of VPC
    /// flow logs within the subnetwork where 1.0 means all collected logs are
    /// reported and 0.0 means no logs are reported. Default is 0.5 which means
    /// half of all collected logs are reported.
    /// </summary>
    public float FlowSampling {
      get { return (hasBits0_ & 2) != 0 ? flowSampling_ : 0f; }
      set {
        hasBits0_ |= 2;
        flowSampling_ = value;
      }
    }
    /// <summary>Gets whether the "flow_sampling" field is set</summary>
    public bool HasFlowSampling {
      get { return (hasBits0_ & 2) != 0; }
    }
    /// <summary>Clears the value of the "flow_sampling" field</summary>
    public void ClearFlowSampling() {
      hasBits0_ &= ~2;
    }

    /// <summary>Field number for the "metadata" field.</summary>
    public const int MetadataFieldNumber = 86866735;
    private string metadata_;
    /// <summary>
    /// Can only be specified if VPC flow logs for this subnetwork is enabled.
    /// Configures whether metadata fields should be added to the reported VPC
    /// flow logs.
    /// Check the enum Metadata for the list of possible values.
    /// </summary>
    public string Metadata {
      get { return metadata_ ?? ""; }
      set {
        metadata_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "metadata" field is set</summary>
    public bool HasMetadata {
      get { return metadata_ != null; }
    }
    /// <summary>Clears the value of the "metadata" field</summary>
    public void ClearMetadata() {
      metadata_ = null;
    }

    /// <summary>Field number for the "metadata_fields" field.</summary>
    public const int MetadataFieldsFieldNumber = 378461641;
    private static readonly pb::FieldCodec<string> _repeated_metadataFields_codec
        = pb::FieldCodec.ForString(3027693130U);
    private readonly pbc::RepeatedField<string> metadataFields_ = new pbc::RepeatedField<string>();
    /// <summary>
    /// Can only be specified if VPC flow logs for this subnetwork is enabled and
    /// "metadata" was set to CUSTOM_METADATA.
    /// </summary>
    public pbc::RepeatedField<string> MetadataFields {
      get { return metadataFields_; }
    }

    public override bool Equals(object other) {
      return Equals(other as SubnetworkLogConfig);
    }

    public bool Equals(SubnetworkLogConfig other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (AggregationInterval != other.AggregationInterval) return false;
      if (Enable != other.Enable) return false;
      if (FilterExpr != other.FilterExpr) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(FlowSampling, other.FlowSampling)) return false;
      if (Metadata != other.Metadata) return false;
      if (!metadataFields_.Equals(other.metadataFields_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (HasAggregationInterval) hash ^= AggregationInterval.GetHashCode();
      if (HasEnable) hash ^= Enable.GetHashCode();
      if (HasFilterExpr) hash ^= FilterExpr.GetHashCode();
      if (HasFlowSampling) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(FlowSampling);
      if (HasMetadata) hash ^= Metadata.GetHashCode();
      hash ^= metadataFields_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasMetadata) {
        output.WriteRawTag(250, 178, 175, 203, 2);
        output.WriteString(Metadata);
      }
      if (HasAggregationInterval) {
        output.WriteRawTag(146, 216, 161, 155, 5);
        output.WriteString(AggregationInterval);
      }
      if (HasFilterExpr) {
        output.WriteRawTag(226, 165, 194, 187, 5);
        output.WriteString(FilterExpr);
      }
      if (HasEnable) {
        output.WriteRawTag(152, 216, 164, 165, 9);
        output.WriteBool(Enable);
      }
      metadataFields_.WriteTo(ref output, _repeated_metadataFields_codec);
      if (HasFlowSampling) {
        output.WriteRawTag(197, 189, 174, 230, 15);
        output.WriteFloat(FlowSampling);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (HasAggregationInterval) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(AggregationInterval);
      }
      if (HasEnable) {
        size += 5 + 1;
      }
      if (HasFilterExpr) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(FilterExpr);
      }
      if (HasFlowSampling) {
        size += 5 + 4;
      }
      if (HasMetadata) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(Metadata);
      }
      size += metadataFields_.CalculateSize(_repeated_metadataFields_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(SubnetworkLogConfig other) {
      if (other == null) {
        return;
      }
      if (other.HasAggregationInterval) {
        AggregationInterval = other.AggregationInterval;
      }
      if (other.HasEnable) {
        Enable = other.Enable;
      }
      if (other.HasFilterExpr) {
        FilterExpr = other.FilterExpr;
      }
      if (other.HasFlowSampling) {
        FlowSampling = other.FlowSampling;
      }
      if (other.HasMetadata) {
        Metadata = other.Metadata;
      }
      metadataFields_.Add(other.metadataFields_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 694933882: {
            Metadata = input.ReadString();
            break;
          }
          case 1399352338: {
            AggregationInterval = input.ReadString();
            break;
          }
          case 1466995426: {
            FilterExpr = input.ReadString();
            break;
          }
          case 2494114840: {
            Enable = input.ReadBool();
            break;
          }
          case 3027693130: {
            metadataFields_.AddEntriesFrom(ref input, _repeated_metadataFields_codec);
            break;
          }
          case 4241202885: {
            FlowSampling = input.ReadFloat();
            break;
          }
        }
      }
    }

    /// <summary>
    /// Container for nested types declared in the SubnetworkLogConfig message type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static class Types {
      /// <summary>
      /// Can only be specified if VPC flow logging for this subnetwork is enabled.
      /// Toggles the aggregation interval for collecting flow logs. Increasing the
      /// interval time will reduce the amount of generated flow logs for long
      /// lasting connections. Default is an interval of 5 seconds per connection.
      /// </summary>
      public enum AggregationInterval {
        /// <summary>
        /// A value indicating that the enum field is not set.
        /// </summary>
        [pbr::OriginalName("UNDEFINED_AGGREGATION_INTERVAL")] UndefinedAggregationInterval = 0,
        /// <summary>
        /// An interval of 10 minutes per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_10_MIN")] Interval10Min = 487155916,
        /// <summary>
        /// An interval of 15 minutes per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_15_MIN")] Interval15Min = 491773521,
        /// <summary>
        /// An interval of 1 minute per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_1_MIN")] Interval1Min = 69052714,
        /// <summary>
        /// An interval of 30 seconds per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_30_SEC")] Interval30Sec = 7548937,
        /// <summary>
        /// An interval of 5 minutes per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_5_MIN")] Interval5Min = 72746798,
        /// <summary>
        /// An interval of 5 seconds per connection.
        /// </summary>
        [pbr::OriginalName("INTERVAL_5_SEC")] Interval5Sec = 72752429,
      }

      /// <summary>
      /// Can only be specified if VPC flow logs for this subnetwork is enabled.
      /// Configures whether metadata fields should be added to the reported VPC
      /// flow logs.
      /// </summary>
      public enum Metadata {
        /// <summary>
        /// A value indicating that the enum field is not set.
        /// </summary>
        [pbr::OriginalName("UNDEFINED_METADATA")] UndefinedMetadata = 0,
        /// <summary>
        /// Custom metadata fields are added to the reported VPC flow logs.
        /// </summary>
        [pbr::OriginalName("CUSTOM_METADATA")] CustomMetadata = 62450749,
        /// <summary>
        /// Omit all metadata fields from the reported VPC flow logs.
        /// </summary>
        [pbr::OriginalName("EXCLUDE_ALL_METADATA")] ExcludeAllMetadata = 334519954,
        /// <summary>
        /// Include all metadata fields from the reported VPC flow logs.
        /// </summary>
        [pbr::OriginalName("INCLUDE_ALL_METADATA")] IncludeAllMetadata = 164619908,
      }

    }

  }

  /// <summary>
  /// Represents a secondary IP range of a subnetwork.
  /// </summary>
  public sealed class SubnetworkSecondaryRange : pb::IMessage<SubnetworkSecondaryRange>, pb::IBufferMessage {
    private static readonly pb::MessageParser<SubnetworkSecondaryRange> _parser = new pb::MessageParser<SubnetworkSecondaryRange>(() => new SubnetworkSecondaryRange());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<SubnetworkSecondaryRange> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return ComputeReflection.Descriptor.MessageTypes[1179]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public SubnetworkSecondaryRange() {
    }

    public SubnetworkSecondaryRange(SubnetworkSecondaryRange other) : this() {
      ipCidrRange_ = other.ipCidrRange_;
      rangeName_ = other.rangeName_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public SubnetworkSecondaryRange Clone() {
      return new SubnetworkSecondaryRange(this);
    }

    /// <summary>Field number for the "ip_cidr_range" field.</summary>
    public const int IpCidrRangeFieldNumber = 98117322;
    private string ipCidrRange_;
    /// <summary>
    /// [Required] The range of IP addresses belonging to this subnetwork secondary
    /// range. Provide this property when you create the subnetwork. Ranges must be
    /// unique and non-overlapping with all primary and secondary IP ranges within
    /// a network. Only IPv4 is supported. Set the value to a CIDR block, for
    /// example: '192.168.0.0/16'.
    /// </summary>
    public string IpCidrRange {
      get { return ipCidrRange_ ?? ""; }
      set {
        ipCidrRange_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "ip_cidr_range" field is set</summary>
    public bool HasIpCidrRange {
      get { return ipCidrRange_ != null; }
    }
    /// <summary>Clears the value of the "ip_cidr_range" field</summary>
    public void ClearIpCidrRange() {
      ipCidrRange_ = null;
    }

    /// <summary>Field number for the "range_name" field.</summary>
    public const int RangeNameFieldNumber = 332216397;
    private string rangeName_;
    /// <summary>
    /// [Required] The name associated with this subnetwork secondary range, used
    /// when adding an alias IP range to a VM instance. The name must be 1-63
    /// characters long, and comply with RFC1035. The name must be unique within
    /// the subnetwork.
    /// </summary>
    public string RangeName {
      get { return rangeName_ ?? ""; }
      set {
        rangeName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "range_name" field is set</summary>
    public bool HasRangeName {
      get { return rangeName_ != null; }
    }
    /// <summary>Clears the value of the "range_name" field</summary>
    public void ClearRangeName() {
      rangeName_ = null;
    }

    public override bool Equals(object other) {
      return Equals(other as SubnetworkSecondaryRange);
    }

    public bool Equals(SubnetworkSecondaryRange other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IpCidrRange != other.IpCidrRange) return false;
      if (RangeName != other.RangeName) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (HasIpCidrRange) hash ^= IpCidrRange.GetHashCode();
      if (HasRangeName) hash ^= RangeName.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasIpCidrRange) {
        output.WriteRawTag(210, 236, 164, 246, 2);
        output.WriteString(IpCidrRange);
      }
      if (HasRangeName) {
        output.WriteRawTag(234, 132, 167, 243, 9);
        output.WriteString(RangeName);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (HasIpCidrRange) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(IpCidrRange);
      }
      if (HasRangeName) {
        size += 5 + pb::CodedOutputStream.ComputeStringSize(RangeName);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(SubnetworkSecondaryRange other) {
      if (other == null) {
        return;
      }
      if (other.HasIpCidrRange) {
        IpCidrRange = other.IpCidrRange;
      }
      if (other.HasRangeName) {
        RangeName = other.RangeName;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 784938578: {
            IpCidrRange = input.ReadString();
            break;
          }
          case 2657731178: {
            RangeName = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion
}
