/*
 * Builds the protobuf descriptor for a message that wraps a list of drive details, and implements
 * that message's reading, writing, merging and comparison. The static constructor decodes the
 * embedded descriptor bytes once and links them to BitlockerDriveDetailReflection.Descriptor,
 * which is passed as a dependency and so is resolved first. DiskEncryptionSampleMessage.Descriptor
 * then takes the first message type of that file. The message's only state is the drives list plus
 * unknown fields, so each member delegates to RepeatedField with a codec keyed on tag 10.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.BitLocker {

  public static class DiskEncryptionSampleMessageReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, on first access to Descriptor. The GeneratedClrTypeInfo ties the CLR type and its
    /// parser to the single property name Drives, which is how reflection-based tools such as
    /// JsonFormatter locate the list.
    /// </summary>
    static DiskEncryptionSampleMessageReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiRkaXNrX2VuY3J5cHRpb25fc2FtcGxlX21lc3NhZ2UucHJvdG8aHGJpdGxv",
            "Y2tlcl9kcml2ZV9kZXRhaWwucHJvdG8iRAobRGlza0VuY3J5cHRpb25TYW1w",
            "bGVNZXNzYWdlEiUKBmRyaXZlcxgBIAMoCzIVLkJpdGxvY2tlckRyaXZlRGV0",
            "YWlsQiiqAiVWTXdhcmUuVUVNLlNhbXBsZXNEYXRhTW9kZWwuQml0TG9ja2Vy",
            "YgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetailReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleMessage), global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleMessage.Parser, new[]{ "Drives" }, null, null, null, null)
          }));
    }
    #endregion

  }

  /// <summary>
  /// Sample Message
  /// </summary>
  public sealed class DiskEncryptionSampleMessage : pb::IMessage<DiskEncryptionSampleMessage> {
    private pb::UnknownFieldSet _unknownFields;

    public const int DrivesFieldNumber = 1;
    private static readonly pb::MessageParser<DiskEncryptionSampleMessage> _parser = new pb::MessageParser<DiskEncryptionSampleMessage>(() => new DiskEncryptionSampleMessage());
    /// <summary>
    /// Tag 10 is field 1 shifted left three bits (8) plus wire type 2 for a length-delimited
    /// message. Each drive is written as its own tag-10 record, not as one combined block.
    /// </summary>
    private static readonly pb::FieldCodec<global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetail> _repeated_drives_codec = pb::FieldCodec.ForMessage(10,global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetail.Parser);
    private readonly pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetail> drives_ = new pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetail>();

    public static pb::MessageParser<DiskEncryptionSampleMessage> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleMessageReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public DiskEncryptionSampleMessage() {
    }

    /// <summary>
    /// The list is cloned, so adding or removing drives on the copy does not show in the source.
    /// </summary>
    public DiskEncryptionSampleMessage(DiskEncryptionSampleMessage other) : this() {
      drives_ = other.drives_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public DiskEncryptionSampleMessage Clone() {
      return new DiskEncryptionSampleMessage(this);
    }

    public pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerDriveDetail> Drives {
      get { return drives_; }
    }

    public override bool Equals(object other) {
      return Equals(other as DiskEncryptionSampleMessage);
    }

    public bool Equals(DiskEncryptionSampleMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!drives_.Equals(other.drives_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      // The list's hash is mixed in whether or not the list is empty; the unknown fields' hash is
      // mixed in only when any exist.
      hash ^= drives_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      drives_.WriteTo(output, _repeated_drives_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      size += drives_.CalculateSize(_repeated_drives_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null other does nothing. Otherwise other's drives are appended after the existing ones, so
    /// the order is this message's drives followed by other's.
    /// </summary>
    public void MergeFrom(DiskEncryptionSampleMessage other) {
      if (other == null) {
        return;
      }
      drives_.Add(other.drives_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Each tag-10 record adds one drive in stream order. Because a parsed message starts with an
    /// empty list, parsing yields exactly the drives in the stream. Every other tag is kept as an
    /// unknown field.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            drives_.AddEntriesFrom(input, _repeated_drives_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
