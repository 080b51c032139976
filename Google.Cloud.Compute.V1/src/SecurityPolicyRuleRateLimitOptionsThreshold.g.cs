using lro = Google.LongRunning;
using pb = Google.Protobuf;
using pbc = Google.Protobuf.Collections;
using pbr = Google.Protobuf.Reflection;
using pbwkt = Google.Protobuf.WellKnownTypes;
using rpc = Google.Rpc;
using sys = System;
using sc = System.Collections;
using scg = System.Collections.Generic;
using grpcv = Grpc.Core; // Define grpcv as an alias for Grpc.Core.

namespace Google.Cloud.Compute.V1 {
    public sealed class SecurityPolicyRuleRateLimitOptionsThreshold : pb::IMessage<SecurityPolicyRuleRateLimitOptionsThreshold> , pb::IMessage, sys::IEquatable<SecurityPolicyRuleRateLimitOptionsThreshold> , pb::IDeepCloneable<SecurityPolicyRuleRateLimitOptionsThreshold> , pb::IBufferMessage
	{
		private pb::UnknownFieldSet _unknownFields;

		private int _hasBits0;

		/// <summary>Field number for the "count" field.</summary>
		public const int CountFieldNumber = 94851343;
		private int count_;

		/// <summary>Field number for the "interval_sec" field.</summary>
		public const int IntervalSecFieldNumber = 41084375;
		private int intervalSec_;
		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<SecurityPolicyRuleRateLimitOptionsThreshold> Parser
		{
			get { return _parser; }
		}



		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			get { return Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[1049]; }
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public SecurityPolicyRuleRateLimitOptionsThreshold()
		{
		}



		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public SecurityPolicyRuleRateLimitOptionsThreshold(SecurityPolicyRuleRateLimitOptionsThreshold other) : this()
		{
			_hasBits0 = other._hasBits0;
			count_ = other.count_;
			intervalSec_ = other.intervalSec_;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public SecurityPolicyRuleRateLimitOptionsThreshold Clone()
		{
			return new SecurityPolicyRuleRateLimitOptionsThreshold(this);
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int Count
		{
			get
			{
				if ((_hasBits0 & 2) != 0)
				{
					return count_;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				_hasBits0 |= 2;
				count_ = value;
			}
		}

		/// <summary>Gets whether the "count" field is set</summary>
		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasCount
		{
			get { return (_hasBits0 & 2) != 0; }
		}

		/// <summary>Clears the value of the "count" field</summary>
		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearCount()
		{
			_hasBits0 &= ~2;
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int IntervalSec
		{
			get
			{
				if ((_hasBits0 & 1) != 0)
				{
					return intervalSec_;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				_hasBits0 |= 1;
				intervalSec_ = value;
			}
		}

		/// <summary>Gets whether the "interval_sec" field is set</summary>
		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasIntervalSec
		{
			get { return (_hasBits0 & 1) != 0; }
		}

		/// <summary>Clears the value of the "interval_sec" field</summary>
		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearIntervalSec()
		{
			_hasBits0 &= ~1;
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as SecurityPolicyRuleRateLimitOptionsThreshold);
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(SecurityPolicyRuleRateLimitOptionsThreshold other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(other, this))
			{
				return true;
			}
			if (Count != other.Count)
			{
				return false;
			}
			if (IntervalSec != other.IntervalSec)
			{
				return false;
			}
			return Equals(_unknownFields, other._unknownFields);
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (HasCount)
				hash ^= Count.GetHashCode();
			if (HasIntervalSec)
				hash ^= IntervalSec.GetHashCode();
			if (_unknownFields != null)
			{
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (HasIntervalSec)
			{
				output.WriteRawTag(184, 221, 220, 156, 1);
				output.WriteInt32(IntervalSec);
			}
			if (HasCount)
			{
				output.WriteRawTag(248, 144, 234, 233, 2);
				output.WriteInt32(Count);
			}
			if (_unknownFields != null)
			{
				_unknownFields.WriteTo(ref output);
			}
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (HasCount)
			{
				size += 5 + pb::CodedOutputStream.ComputeInt32Size(Count);
			}
			if (HasIntervalSec)
			{
				size += 5 + pb::CodedOutputStream.ComputeInt32Size(IntervalSec);
			}
			if (_unknownFields != null)
			{
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(SecurityPolicyRuleRateLimitOptionsThreshold other)
		{
			if (other == null)
			{
				return;
			}
			if (other.HasCount)
			{
				Count = other.Count;
			}
			if (other.HasIntervalSec)
			{
				IntervalSec = other.IntervalSec;
			}
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}


		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[sys::Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			while ((tag = input.ReadTag()) != 0)
			{
				switch (tag)
				{
					default:
					{
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
					}

					case 328675000:
					{
						IntervalSec = input.ReadInt32();
						break;
					}
					case 758810744:
					{
						Count = input.ReadInt32();
						break;
					}
				}
			}
		}

		private static readonly pb::MessageParser<SecurityPolicyRuleRateLimitOptionsThreshold> _parser = new pb::MessageParser<SecurityPolicyRuleRateLimitOptionsThreshold>(() => new SecurityPolicyRuleRateLimitOptionsThreshold());
	}


}
