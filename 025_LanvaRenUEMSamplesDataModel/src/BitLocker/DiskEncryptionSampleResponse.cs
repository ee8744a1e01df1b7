/*
 * Defines a response message that holds a list of per-volume entries, where each nested entry
 * pairs a volume identifier with its key protectors, along with the descriptor describing both
 * types. The reflection class decodes the embedded descriptor once and registers the outer type
 * together with its nested type, which is how BitLockerDriveDetail.Descriptor reaches
 * NestedTypes[0]. The outer message manages only its list, through a codec on tag 10. Each nested
 * entry writes its identifier as tag 10 and each key protector as tag 18 inside its own
 * length-delimited body. Reads, writes and merges recurse from the outer type to the nested type
 * to KeyProtector through those codecs.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.BitLocker {

  public static class DiskEncryptionSampleResponseReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Passes KeyProtectorReflection.Descriptor as a dependency because the nested entries hold
    /// KeyProtector messages. The nested GeneratedClrTypeInfo gives one property name per field,
    /// VolumeIdentifier then KeyProtectors, in field order.
    /// </summary>
    static DiskEncryptionSampleResponseReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiVkaXNrX2VuY3J5cHRpb25fc2FtcGxlX3Jlc3BvbnNlLnByb3RvGhNrZXlf",
            "cHJvdGVjdG9yLnByb3RvIs0BChxEaXNrRW5jcnlwdGlvblNhbXBsZVJlc3Bv",
            "bnNlElMKF2JpdGxvY2tlcl9kcml2ZV9kZXRhaWxzGAEgAygLMjIuRGlza0Vu",
            "Y3J5cHRpb25TYW1wbGVSZXNwb25zZS5CaXRMb2NrZXJEcml2ZURldGFpbBpY",
            "ChRCaXRMb2NrZXJEcml2ZURldGFpbBIZChF2b2x1bWVfaWRlbnRpZmllchgB",
            "IAEoCRIlCg5rZXlfcHJvdGVjdG9ycxgCIAMoCzINLktleVByb3RlY3RvckIo",
            "qgIlVk13YXJlLlVFTS5TYW1wbGVzRGF0YU1vZGVsLkJpdExvY2tlcmIGcHJv",
            "dG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtectorReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse), global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Parser, new[]{ "BitlockerDriveDetails" }, null, null, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail), global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail.Parser, new[]{ "VolumeIdentifier", "KeyProtectors" }, null, null, null, null)
            })
          }));
    }
    #endregion

  }

  public sealed class DiskEncryptionSampleResponse : pb::IMessage<DiskEncryptionSampleResponse> {
    private pb::UnknownFieldSet _unknownFields;

    public const int BitlockerDriveDetailsFieldNumber = 1;
    private static readonly pb::MessageParser<DiskEncryptionSampleResponse> _parser = new pb::MessageParser<DiskEncryptionSampleResponse>(() => new DiskEncryptionSampleResponse());
    /// <summary>
    /// Tag 10 is field 1 of the outer message with wire type 2. Each nested entry is encoded inside
    /// that record's length prefix, so the nested type's own tag 10 does not collide with it.
    /// </summary>
    private static readonly pb::FieldCodec<global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail> _repeated_bitlockerDriveDetails_codec = pb::FieldCodec.ForMessage(10,global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail.Parser);
    private readonly pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail> bitlockerDriveDetails_ = new pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail>();

    public static pb::MessageParser<DiskEncryptionSampleResponse> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponseReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public DiskEncryptionSampleResponse() {
    }

    public DiskEncryptionSampleResponse(DiskEncryptionSampleResponse other) : this() {
      // Cloning the list keeps edits to the copy's entries list away from the source.
      bitlockerDriveDetails_ = other.bitlockerDriveDetails_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public DiskEncryptionSampleResponse Clone() {
      return new DiskEncryptionSampleResponse(this);
    }

    /// <summary>
    /// Represents the list of BitLocker partition on Disk
    /// </summary>
    public pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Types.BitLockerDriveDetail> BitlockerDriveDetails {
      get { return bitlockerDriveDetails_; }
    }

    public override bool Equals(object other) {
      return Equals(other as DiskEncryptionSampleResponse);
    }

    /// <summary>
    /// Compares the entry lists element by element, including order, then the unknown fields. The
    /// same entries in a different order therefore make the messages unequal.
    /// </summary>
    public bool Equals(DiskEncryptionSampleResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!bitlockerDriveDetails_.Equals(other.bitlockerDriveDetails_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      // The list hash is always mixed in, and unknown fields only when present, so equal messages
      // hash alike.
      hash ^= bitlockerDriveDetails_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      // Each entry becomes tag 10, a varint length taken from the entry's CalculateSize, and then
      // the entry's bytes. An empty list writes nothing, so an empty response serializes to zero
      // bytes unless unknown fields are present.
      bitlockerDriveDetails_.WriteTo(output, _repeated_bitlockerDriveDetails_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      size += bitlockerDriveDetails_.CalculateSize(_repeated_bitlockerDriveDetails_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(DiskEncryptionSampleResponse other) {
      if (other == null) {
        return;
      }
      // A null other does nothing. Otherwise other's entries are appended after the existing ones,
      // and entries with the same VolumeIdentifier are not combined.
      bitlockerDriveDetails_.Add(other.bitlockerDriveDetails_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Each tag-10 record is parsed into a new BitLockerDriveDetail and appended. Unrecognised tags
    /// go to _unknownFields so they are written back out.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            bitlockerDriveDetails_.AddEntriesFrom(input, _repeated_bitlockerDriveDetails_codec);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the DiskEncryptionSampleResponse message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// One volume's entry: a volume identifier string as field 1 and a list of key protectors as
      /// field 2. Its descriptor is nested under the response rather than being a top-level message
      /// type.
      /// </summary>
      public sealed class BitLockerDriveDetail : pb::IMessage<BitLockerDriveDetail> {
        private pb::UnknownFieldSet _unknownFields;

        public const int VolumeIdentifierFieldNumber = 1;
        private string volumeIdentifier_ = "";

        public const int KeyProtectorsFieldNumber = 2;
        private static readonly pb::MessageParser<BitLockerDriveDetail> _parser = new pb::MessageParser<BitLockerDriveDetail>(() => new BitLockerDriveDetail());
        /// <summary>
        /// Tag 18 is field 2 shifted left three bits (16) plus wire type 2. Each key protector is
        /// its own tag-18 record inside this entry's body.
        /// </summary>
        private static readonly pb::FieldCodec<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> _repeated_keyProtectors_codec = pb::FieldCodec.ForMessage(18,global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector.Parser);
        private readonly pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> keyProtectors_ = new pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector>();

        public static pb::MessageParser<BitLockerDriveDetail> Parser { get { return _parser; } }

        public static pbr::MessageDescriptor Descriptor {
          // Found through the parent's descriptor, so it relies on
          // DiskEncryptionSampleResponseReflection having built the file, with this type
          // registered as the first nested type.
          get { return global::LanvaRen.UEM.SamplesDataModel.BitLocker.DiskEncryptionSampleResponse.Descriptor.NestedTypes[0]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        public BitLockerDriveDetail() {
        }

        /// <summary>
        /// Strings are immutable and shared, while the key protector list is cloned so the copy's
        /// list can change independently.
        /// </summary>
        public BitLockerDriveDetail(BitLockerDriveDetail other) : this() {
          volumeIdentifier_ = other.volumeIdentifier_;
          keyProtectors_ = other.keyProtectors_.Clone();
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        public BitLockerDriveDetail Clone() {
          return new BitLockerDriveDetail(this);
        }

        public string VolumeIdentifier {
          get { return volumeIdentifier_; }
          set {
            // CheckNotNull throws on null, so VolumeIdentifier is never null and the .Length tests
            // below are safe to make.
            volumeIdentifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        public pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> KeyProtectors {
          get { return keyProtectors_; }
        }

        public override bool Equals(object other) {
          return Equals(other as BitLockerDriveDetail);
        }

        public bool Equals(BitLockerDriveDetail other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (VolumeIdentifier != other.VolumeIdentifier) return false;
          if(!keyProtectors_.Equals(other.keyProtectors_)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Starts at 1 and skips an empty identifier, as WriteTo does, so an entry with no
        /// identifier and no protectors hashes to 1 XOR the empty list's hash.
        /// </summary>
        public override int GetHashCode() {
          int hash = 1;
          if (VolumeIdentifier.Length != 0) hash ^= VolumeIdentifier.GetHashCode();
          hash ^= keyProtectors_.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(pb::CodedOutputStream output) {
          // An empty identifier is omitted, so a reader sees "" either way. The protectors follow
          // as tag-18 records, then any unknown fields.
          if (VolumeIdentifier.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(VolumeIdentifier);
          }
          keyProtectors_.WriteTo(output, _repeated_keyProtectors_codec);
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        public int CalculateSize() {
          int size = 0;
          // An identifier "VOL1" costs 1 tag byte plus 1 length byte plus 4 bytes, for 6. This
          // must match WriteTo exactly, because the outer codec writes this size as the entry's
          // length prefix.
          if (VolumeIdentifier.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(VolumeIdentifier);
          }
          size += keyProtectors_.CalculateSize(_repeated_keyProtectors_codec);
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Only a non-empty identifier overwrites, so merging cannot clear it. Protectors are
        /// appended, so merging twice leaves them listed twice.
        /// </summary>
        public void MergeFrom(BitLockerDriveDetail other) {
          if (other == null) {
            return;
          }
          if (other.VolumeIdentifier.Length != 0) {
            VolumeIdentifier = other.VolumeIdentifier;
          }
          keyProtectors_.Add(other.keyProtectors_);
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// A repeated tag 10 keeps the last identifier read, and each tag 18 adds one protector.
        /// The loop ends when ReadTag returns 0, which the library does at the end of this entry's
        /// length-limited body.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                VolumeIdentifier = input.ReadString();
                break;
              }
              case 18: {
                keyProtectors_.AddEntriesFrom(input, _repeated_keyProtectors_codec);
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

}

#endregion Designer generated code
