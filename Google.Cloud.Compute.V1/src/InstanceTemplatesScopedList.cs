/*
 * Holds, for one scope, a list of InstanceTemplate messages and an optional Warning, and converts
 * it to and from the protobuf binary format. Reading goes through MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which dispatches on each tag. Writing goes through WriteTo into
 * InternalWriteTo, and CalculateSize must count exactly the bytes that method emits. A static
 * codec, shared by the write, size and read paths, fixes the tag for the template list. Fields
 * this type does not recognise are kept in _unknownFields, so a parse-then-write round trip keeps
 * them.
 */
#pragma warning disable 0618, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Google.Cloud.Compute.V1 {

  #region Messages
  public sealed class InstanceTemplatesScopedList : pb::IMessage<InstanceTemplatesScopedList>
      , pb::IBufferMessage
  {
      /// <summary>
      /// Shared parser whose factory gives each parse a fresh empty instance, which
      /// InternalMergeFrom then fills.
      /// </summary>
      private static readonly pb::MessageParser<InstanceTemplatesScopedList> _parser = new pb::MessageParser<InstanceTemplatesScopedList>(() => new InstanceTemplatesScopedList());
      /// <summary>
      /// Stays null until an unrecognised field is read or merged, which is why every use checks
      /// for null first.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pb::MessageParser<InstanceTemplatesScopedList> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public static pbr::MessageDescriptor Descriptor {
        // The descriptor is picked by its position in the reflected message type list, so this
        // index must agree with that list's order.
        get { return global::Google.Cloud.Compute.V1.ComputeReflection.Descriptor.MessageTypes[597]; }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      /// <summary>
      /// Never null, so an empty list simply means no templates; callers add entries through the
      /// InstanceTemplates property.
      /// </summary>
      private readonly pbc::RepeatedField<global::Google.Cloud.Compute.V1.InstanceTemplate> instanceTemplates_ = new pbc::RepeatedField<global::Google.Cloud.Compute.V1.InstanceTemplate>();
      /// <summary>
      /// Null means no warning was present; writing, sizing, hashing and merging all skip it in
      /// that case.
      /// </summary>
      private global::Google.Cloud.Compute.V1.Warning warning_;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public InstanceTemplatesScopedList() {
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public InstanceTemplatesScopedList(InstanceTemplatesScopedList other) : this() {
        // Deep copy: the cloned list also clones each template, so edits made on the copy do not
        // reach the source.
        instanceTemplates_ = other.instanceTemplates_.Clone();
        warning_ = other.warning_ != null ? other.warning_.Clone() : null;
        // Unrecognised fields are carried over to the copy as well.
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public InstanceTemplatesScopedList Clone() {
        return new InstanceTemplatesScopedList(this);
      }

      /// <summary>Field number for the "instance_templates" field.</summary>
      public const int InstanceTemplatesFieldNumber = 459889679;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public pbc::RepeatedField<global::Google.Cloud.Compute.V1.InstanceTemplate> InstanceTemplates {
        get { return instanceTemplates_; }
      }

      /// <summary>Field number for the "warning" field.</summary>
      public const int WarningFieldNumber = 50704284;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public global::Google.Cloud.Compute.V1.Warning Warning {
        get { return warning_; }
        set {
          warning_ = value;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override bool Equals(object other) {
        return Equals(other as InstanceTemplatesScopedList);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public bool Equals(InstanceTemplatesScopedList other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // List equality goes element by element in order, so the same templates in a different
        // order compare unequal.
        if(!instanceTemplates_.Equals(other.instanceTemplates_)) return false;
        // object.Equals treats two null warnings as equal and a single null as unequal.
        if (!object.Equals(Warning, other.Warning)) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override int GetHashCode() {
        int hash = 1;
        hash ^= instanceTemplates_.GetHashCode();
        // Only the fields that Equals compares feed the XOR, which keeps the hash consistent with
        // Equals; an absent warning adds nothing.
        if (warning_ != null) hash ^= Warning.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void WriteTo(pb::CodedOutputStream output) {
        output.WriteRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        // Fields are written in ascending field-number order: warning (50704284) comes before the
        // template list (459889679).
        if (warning_ != null) {
          // These five tag bytes must match the 1 + 4 bytes that CalculateSize counts for this
          // tag.
          output.WriteRawTag(226, 249, 181, 193, 1);
          output.WriteMessage(Warning);
        }
        instanceTemplates_.WriteTo(ref output, _repeated_instanceTemplates_codec);
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public int CalculateSize() {
        int size = 0;
        // Counts each template's tag, length prefix and body through the same codec used for
        // writing.
        size += instanceTemplates_.CalculateSize(_repeated_instanceTemplates_codec);
        if (warning_ != null) {
          size += 1 + 4 + pb::CodedOutputStream.ComputeMessageSize(Warning);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(InstanceTemplatesScopedList other) {
        if (other == null) {
          return;
        }
        // Templates from other are appended after the existing ones rather than replacing them;
        // for example, merging lists of 2 and 3 gives 5.
        instanceTemplates_.Add(other.instanceTemplates_);
        if (other.warning_ != null) {
          // A missing warning is first created empty, so the incoming one is merged field by field
          // into a separate object instead of being shared.
          if (warning_ == null) {
            Warning = new global::Google.Cloud.Compute.V1.Warning();
          }
          Warning.MergeFrom(other.Warning);
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // A tag of 0 marks the end of the input and stops the loop.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              // Unrecognised tags are kept rather than dropped, so writing the message again
              // reproduces them.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            // The tag is the field number shifted left three bits plus wire type 2
            // (length-delimited): 50704284 × 8 + 2 = 405634274.
            case 405634274: {
              // A second warning in the same input merges into the first rather than replacing it.
              if (warning_ == null) {
                Warning = new global::Google.Cloud.Compute.V1.Warning();
              }
              input.ReadMessage(Warning);
              break;
            }
            // Same rule applies here: 459889679 × 8 + 2 = 3679117434; each occurrence of this tag
            // adds entries to the list.
            case 3679117434: {
              instanceTemplates_.AddEntriesFrom(ref input, _repeated_instanceTemplates_codec);
              break;
            }
          }
        }
      }

      /// <summary>
      /// One codec serves writing, sizing and reading, so the three stay in step. It is keyed by
      /// the template list's tag and uses InstanceTemplate's parser.
      /// </summary>
      private static readonly pb::FieldCodec<global::Google.Cloud.Compute.V1.InstanceTemplate> _repeated_instanceTemplates_codec
          = pb::FieldCodec.ForMessage(3679117434, global::Google.Cloud.Compute.V1.InstanceTemplate.Parser);
  }
  #endregion

}

#endregion Designer generated code
