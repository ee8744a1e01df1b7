/*
 * Represents a protobuf message with one field for each common scalar type, a repeated string list
 * and a second string field. The parser builds an empty instance and fills it through
 * MergeFrom(CodedInputStream). WriteTo and CalculateSize walk the same fields in the same way. Any
 * field left at its default value (zero, false or empty) is skipped on the wire and reads back as
 * that default. Tags the class does not recognize are kept in a shared unknown-field set, so they
 * survive a read-write round trip and also count in equality and hashing.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EvviNo.Hub.Sdk.ClientPlatform.Api {
#region Messages
/// <summary>
/// Test message.
/// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class TestMessage : pb::IMessage<TestMessage> {
    /// <summary>
    /// One parser instance is shared by all callers. Its factory gives each parse a fresh empty
    /// TestMessage, which MergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<TestMessage> _parser = new pb::MessageParser<TestMessage>(() => new TestMessage());
    /// <summary>
    /// Holds fields read from the wire whose tags this class does not handle. It stays null until
    /// such a field is met, and is then written back out by WriteTo and counted in CalculateSize,
    /// Equals and GetHashCode.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<TestMessage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up entry 31 in the message types of the HubapiReflection file descriptor, so the
      // result depends on the position of this message in that descriptor's list.
      get { return global::EvviNo.Hub.Sdk.ClientPlatform.Api.HubapiReflection.Descriptor.MessageTypes[31]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TestMessage() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TestMessage(TestMessage other) : this() {
      // Strings and scalars are assigned directly because they are immutable or value types. The
      // list and the unknown fields are cloned so that later edits to the copy do not reach the
      // original.
      testValue_ = other.testValue_;
      nullValue_ = other.nullValue_;
      stringValue_ = other.stringValue_;
      int32Value_ = other.int32Value_;
      int64Value_ = other.int64Value_;
      uint32Value_ = other.uint32Value_;
      uint64Value_ = other.uint64Value_;
      boolValue_ = other.boolValue_;
      floatValue_ = other.floatValue_;
      doubleValue_ = other.doubleValue_;
      valueList_ = other.valueList_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TestMessage Clone() {
      return new TestMessage(this);
    }

    /// <summary>Field number for the "TestValue" field.</summary>
    public const int TestValueFieldNumber = 11;
    /// <summary>
    /// Defaults to an empty string, never null. The setter rejects null through CheckNotNull, so
    /// the Length checks further down cannot meet a null.
    /// </summary>
    private string testValue_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TestValue {
      get { return testValue_; }
      set {
        testValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "NullValue" field.</summary>
    public const int NullValueFieldNumber = 1;
    /// <summary>
    /// NullValue.NullValue is the enum's zero value, so a message in its default state skips this
    /// field like every other default.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.NullValue nullValue_ = global::Google.Protobuf.WellKnownTypes.NullValue.NullValue;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.NullValue NullValue {
      get { return nullValue_; }
      set {
        nullValue_ = value;
      }
    }

    /// <summary>Field number for the "StringValue" field.</summary>
    public const int StringValueFieldNumber = 2;
    private string stringValue_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StringValue {
      get { return stringValue_; }
      set {
        stringValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Int32Value" field.</summary>
    public const int Int32ValueFieldNumber = 3;
    private int int32Value_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Int32Value {
      get { return int32Value_; }
      set {
        int32Value_ = value;
      }
    }

    /// <summary>Field number for the "Int64Value" field.</summary>
    public const int Int64ValueFieldNumber = 4;
    private long int64Value_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long Int64Value {
      get { return int64Value_; }
      set {
        int64Value_ = value;
      }
    }

    /// <summary>Field number for the "Uint32Value" field.</summary>
    public const int Uint32ValueFieldNumber = 5;
    private uint uint32Value_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Uint32Value {
      get { return uint32Value_; }
      set {
        uint32Value_ = value;
      }
    }

    /// <summary>Field number for the "Uint64Value" field.</summary>
    public const int Uint64ValueFieldNumber = 6;
    private ulong uint64Value_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Uint64Value {
      get { return uint64Value_; }
      set {
        uint64Value_ = value;
      }
    }

    /// <summary>Field number for the "BoolValue" field.</summary>
    public const int BoolValueFieldNumber = 7;
    private bool boolValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool BoolValue {
      get { return boolValue_; }
      set {
        boolValue_ = value;
      }
    }

    /// <summary>Field number for the "FloatValue" field.</summary>
    public const int FloatValueFieldNumber = 8;
    private float floatValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float FloatValue {
      get { return floatValue_; }
      set {
        floatValue_ = value;
      }
    }

    /// <summary>Field number for the "DoubleValue" field.</summary>
    public const int DoubleValueFieldNumber = 9;
    private double doubleValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double DoubleValue {
      get { return doubleValue_; }
      set {
        doubleValue_ = value;
      }
    }

    /// <summary>Field number for the "ValueList" field.</summary>
    public const int ValueListFieldNumber = 10;
    /// <summary>
    /// Tag 82 is field 10 shifted left three bits with wire type 2 (length-delimited): (10 &lt;&lt;
    /// 3) | 2 = 82. Each string in the list is written under its own tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_valueList_codec
        = pb::FieldCodec.ForString(82);
    /// <summary>
    /// The list is read-only and has no setter, so callers change its contents in place rather than
    /// replace it.
    /// </summary>
    private readonly pbc::RepeatedField<string> valueList_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> ValueList {
      get { return valueList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as TestMessage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(TestMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TestValue != other.TestValue) return false;
      if (NullValue != other.NullValue) return false;
      if (StringValue != other.StringValue) return false;
      if (Int32Value != other.Int32Value) return false;
      if (Int64Value != other.Int64Value) return false;
      if (Uint32Value != other.Uint32Value) return false;
      if (Uint64Value != other.Uint64Value) return false;
      if (BoolValue != other.BoolValue) return false;
      // Floats and doubles are compared by bit pattern. As a result, NaN equals a NaN with the
      // same bits, and 0.0 differs from -0.0, unlike with the == operator.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(FloatValue, other.FloatValue)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(DoubleValue, other.DoubleValue)) return false;
      if(!valueList_.Equals(other.valueList_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts from 1 and XORs in the hash of each field that holds a non-default value. The list
      // hash is always mixed in, and the unknown fields only when present.
      int hash = 1;
      if (TestValue.Length != 0) hash ^= TestValue.GetHashCode();
      if (NullValue != global::Google.Protobuf.WellKnownTypes.NullValue.NullValue) hash ^= NullValue.GetHashCode();
      if (StringValue.Length != 0) hash ^= StringValue.GetHashCode();
      if (Int32Value != 0) hash ^= Int32Value.GetHashCode();
      if (Int64Value != 0L) hash ^= Int64Value.GetHashCode();
      if (Uint32Value != 0) hash ^= Uint32Value.GetHashCode();
      if (Uint64Value != 0UL) hash ^= Uint64Value.GetHashCode();
      if (BoolValue != false) hash ^= BoolValue.GetHashCode();
      if (FloatValue != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(FloatValue);
      if (DoubleValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(DoubleValue);
      hash ^= valueList_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as diagnostic JSON text, which the DebuggerDisplay attribute on the
      // class shows in the debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 8 is field 1 with wire type 0 (varint): (1 << 3) | 0 = 8. The tags that follow are
      // built the same way, for example field 2 gives (2 << 3) | 2 = 18.
      if (NullValue != global::Google.Protobuf.WellKnownTypes.NullValue.NullValue) {
        output.WriteRawTag(8);
        output.WriteEnum((int) NullValue);
      }
      if (StringValue.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(StringValue);
      }
      if (Int32Value != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Int32Value);
      }
      if (Int64Value != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(Int64Value);
      }
      if (Uint32Value != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(Uint32Value);
      }
      if (Uint64Value != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(Uint64Value);
      }
      if (BoolValue != false) {
        output.WriteRawTag(56);
        output.WriteBool(BoolValue);
      }
      if (FloatValue != 0F) {
        // Tag 69 is field 8 with wire type 5 (fixed 32-bit): (8 << 3) | 5 = 69. Tag 73 below is
        // field 9 with wire type 1 (fixed 64-bit): (9 << 3) | 1 = 73.
        output.WriteRawTag(69);
        output.WriteFloat(FloatValue);
      }
      if (DoubleValue != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(DoubleValue);
      }
      // Fields are written in field-number order, so TestValue (field 11, tag 90) comes after the
      // list even though it is declared first.
      valueList_.WriteTo(output, _repeated_valueList_codec);
      if (TestValue.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(TestValue);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each present field adds one byte for its tag, because every field number here is at most
      // 15 and so its tag fits in one varint byte. For example, StringValue "abc" adds 1 tag byte
      // + 1 length byte + 3 = 5.
      if (TestValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TestValue);
      }
      if (NullValue != global::Google.Protobuf.WellKnownTypes.NullValue.NullValue) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NullValue);
      }
      if (StringValue.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StringValue);
      }
      if (Int32Value != 0) {
        // A negative Int32Value is sign-extended to 64 bits as a varint, so it takes 10 bytes. For
        // example, -1 adds 11 bytes in total with its tag.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Int32Value);
      }
      if (Int64Value != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Int64Value);
      }
      if (Uint32Value != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Uint32Value);
      }
      if (Uint64Value != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Uint64Value);
      }
      if (BoolValue != false) {
        // The sizes here are fixed: bool takes one varint byte, float four bytes and double eight,
        // each plus its one-byte tag. They must stay in step with the writes in WriteTo.
        size += 1 + 1;
      }
      if (FloatValue != 0F) {
        size += 1 + 4;
      }
      if (DoubleValue != 0D) {
        size += 1 + 8;
      }
      size += valueList_.CalculateSize(_repeated_valueList_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(TestMessage other) {
      // A null source is ignored and leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can never reset a field to zero or empty.
      // For example, an other.Int32Value of 0 leaves this Int32Value as it is.
      if (other.TestValue.Length != 0) {
        TestValue = other.TestValue;
      }
      if (other.NullValue != global::Google.Protobuf.WellKnownTypes.NullValue.NullValue) {
        NullValue = other.NullValue;
      }
      if (other.StringValue.Length != 0) {
        StringValue = other.StringValue;
      }
      if (other.Int32Value != 0) {
        Int32Value = other.Int32Value;
      }
      if (other.Int64Value != 0L) {
        Int64Value = other.Int64Value;
      }
      if (other.Uint32Value != 0) {
        Uint32Value = other.Uint32Value;
      }
      if (other.Uint64Value != 0UL) {
        Uint64Value = other.Uint64Value;
      }
      if (other.BoolValue != false) {
        BoolValue = other.BoolValue;
      }
      if (other.FloatValue != 0F) {
        FloatValue = other.FloatValue;
      }
      if (other.DoubleValue != 0D) {
        DoubleValue = other.DoubleValue;
      }
      // The list is appended to, not replaced: merging ["b"] into ["a"] gives ["a", "b"].
      valueList_.Add(other.valueList_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If a scalar field appears
      // twice, the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags not listed below are stored in _unknownFields instead of being dropped, so
            // WriteTo emits them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            NullValue = (global::Google.Protobuf.WellKnownTypes.NullValue) input.ReadEnum();
            break;
          }
          case 18: {
            StringValue = input.ReadString();
            break;
          }
          case 24: {
            Int32Value = input.ReadInt32();
            break;
          }
          case 32: {
            Int64Value = input.ReadInt64();
            break;
          }
          case 40: {
            Uint32Value = input.ReadUInt32();
            break;
          }
          case 48: {
            Uint64Value = input.ReadUInt64();
            break;
          }
          case 56: {
            BoolValue = input.ReadBool();
            break;
          }
          case 69: {
            FloatValue = input.ReadFloat();
            break;
          }
          case 73: {
            DoubleValue = input.ReadDouble();
            break;
          }
          case 82: {
            // Each tag-82 entry adds one string to the existing list, so repeated entries and
            // earlier contents accumulate.
            valueList_.AddEntriesFrom(input, _repeated_valueList_codec);
            break;
          }
          case 90: {
            TestValue = input.ReadString();
            break;
          }
        }
      }
    }
  }

#endregion
}
#pragma warning restore 1591, 0612
#endregion Designer generated code
