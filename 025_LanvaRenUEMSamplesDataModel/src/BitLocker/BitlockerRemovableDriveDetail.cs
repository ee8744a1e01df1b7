/*
 * Holds the state of one removable drive as a proto3 message and converts it between object form
 * and the protobuf wire format. Scalar fields live in private backing fields behind properties,
 * and the string setters reject null. Key protectors sit in a repeated field that is exposed but
 * never replaced. WriteTo and CalculateSize walk the fields in the same order and skip each field
 * still at its default, so the byte count CalculateSize reports is exactly what WriteTo emits.
 * MergeFrom(CodedInputStream) is the reverse path: it dispatches on each tag and keeps tags it
 * does not recognise in _unknownFields, so they are written back out unchanged.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.BitLocker {

  public sealed class BitlockerRemovableDriveDetail : pb::IMessage<BitlockerRemovableDriveDetail> {
    /// <summary>
    /// Stays null until a tag with no matching case is read or merged in. WriteTo, CalculateSize
    /// and GetHashCode test it for null first, so a message built only in code adds no extra bytes
    /// or hash input.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// The wire carries field numbers, not names. A reader sees a tag equal to the number shifted
    /// left three bits plus the wire type, so field 1 holding a length-delimited string becomes tag
    /// 10. Renumbering a field stops data already stored from reading back into it.
    /// </summary>
    public const int VolumeIdentifierFieldNumber = 1;
    private string volumeIdentifier_ = "";

    public const int FriendlyNameFieldNumber = 2;
    private string friendlyName_ = "";

    public const int SizeInBytesFieldNumber = 3;
    private long sizeInBytes_;

    public const int BitlockerVersionFieldNumber = 4;
    private string bitlockerVersion_ = "";

    public const int ConversionStatusFieldNumber = 5;
    /// <summary>
    /// Starts at EncryptionInProgress, whose value is 0 and so is the proto3 default. A freshly
    /// built message and one read from a stream that lacked field 5 therefore agree on this value.
    /// </summary>
    private ConversionStatusType conversionStatus_ = ConversionStatusType.EncryptionInProgress;

    public const int PercentageEncryptedFieldNumber = 6;
    private int percentageEncrypted_;

    public const int EncryptionMethodFieldNumber = 7;

    /// <summary>
    /// WriteTo, CalculateSize, GetHashCode and MergeFrom treat only the numeric value 0 as unset
    /// for this field, whatever value the initializer here has.
    /// </summary>
    private EncryptionMethodType encryptionMethod_ = EncryptionMethodType.Unknown;

    public const int ProtectionStatusFieldNumber = 8;
    private bool protectionStatus_;

    public const int LockStatusFieldNumber = 9;
    private bool lockStatus_;

    public const int IdentificationFieldFieldNumber = 10;
    private string identificationField_ = "";

    public const int KeyProtectorsFieldNumber = 11;

    /// <summary>
    /// The parser creates each message through the parameterless constructor, so every field starts
    /// from the defaults declared above before the stream is merged in.
    /// </summary>
    private static readonly pb::MessageParser<BitlockerRemovableDriveDetail> _parser = new pb::MessageParser<BitlockerRemovableDriveDetail>(() => new BitlockerRemovableDriveDetail());
    /// <summary>
    /// Tag 90 is field 11 shifted left three bits (88) plus wire type 2 for a length-delimited
    /// embedded message. The case 90 in MergeFrom(CodedInputStream) must use the same value, or key
    /// protectors would fall into the unknown fields.
    /// </summary>
    private static readonly pb::FieldCodec<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> _repeated_keyProtectors_codec = pb::FieldCodec.ForMessage(90,global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector.Parser);
    /// <summary>
    /// The field is readonly and KeyProtectors has no setter, so callers add and remove entries in
    /// place. Only the copy constructor assigns it, which is allowed because it runs during
    /// construction.
    /// </summary>
    private readonly pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> keyProtectors_ = new pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector>();

    public static pb::MessageParser<BitlockerRemovableDriveDetail> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::LanvaRen.UEM.SamplesDataModel.BitLocker.BitlockerRemovableDriveDetailReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public BitlockerRemovableDriveDetail() {
    }

    /// <summary>
    /// Strings and scalars are assigned directly because they are immutable values. The key
    /// protector list and the unknown fields are cloned, so adding to the copy's list leaves the
    /// source's list untouched.
    /// </summary>
    public BitlockerRemovableDriveDetail(BitlockerRemovableDriveDetail other) : this() {
      volumeIdentifier_ = other.volumeIdentifier_;
      friendlyName_ = other.friendlyName_;
      sizeInBytes_ = other.sizeInBytes_;
      bitlockerVersion_ = other.bitlockerVersion_;
      conversionStatus_ = other.conversionStatus_;
      percentageEncrypted_ = other.percentageEncrypted_;
      encryptionMethod_ = other.encryptionMethod_;
      protectionStatus_ = other.protectionStatus_;
      lockStatus_ = other.lockStatus_;
      identificationField_ = other.identificationField_;
      keyProtectors_ = other.keyProtectors_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public BitlockerRemovableDriveDetail Clone() {
      return new BitlockerRemovableDriveDetail(this);
    }

    public string VolumeIdentifier {
      get { return volumeIdentifier_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so the string properties are never
        // null. That is what lets GetHashCode, WriteTo, CalculateSize and MergeFrom read .Length
        // without a null test.
        volumeIdentifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public string FriendlyName {
      get { return friendlyName_; }
      set {
        friendlyName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public long SizeInBytes {
      get { return sizeInBytes_; }
      set {
        sizeInBytes_ = value;
      }
    }

    public string BitlockerVersion {
      get { return bitlockerVersion_; }
      set {
        bitlockerVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public ConversionStatusType ConversionStatus {
      get { return conversionStatus_; }
      set {
        conversionStatus_ = value;
      }
    }

    public int PercentageEncrypted {
      get { return percentageEncrypted_; }
      set {
        // No range check is made. Any int, including negatives or values above 100, is stored and
        // serialized as given.
        percentageEncrypted_ = value;
      }
    }

    public EncryptionMethodType EncryptionMethod {
      get { return encryptionMethod_; }
      set {
        encryptionMethod_ = value;
      }
    }

    public bool ProtectionStatus {
      get { return protectionStatus_; }
      set {
        protectionStatus_ = value;
      }
    }

    public bool LockStatus {
      get { return lockStatus_; }
      set {
        lockStatus_ = value;
      }
    }

    public string IdentificationField {
      get { return identificationField_; }
      set {
        identificationField_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public pbc::RepeatedField<global::LanvaRen.UEM.SamplesDataModel.BitLocker.KeyProtector> KeyProtectors {
      get { return keyProtectors_; }
    }

    public override bool Equals(object other) {
      return Equals(other as BitlockerRemovableDriveDetail);
    }

    /// <summary>
    /// Compares every scalar, then the key protector lists element by element through
    /// RepeatedField.Equals, then the unknown fields. Two messages that differ only in tags this
    /// type does not recognise are therefore unequal. object.Equals copes with either unknown set
    /// being null.
    /// </summary>
    public bool Equals(BitlockerRemovableDriveDetail other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (VolumeIdentifier != other.VolumeIdentifier) return false;
      if (FriendlyName != other.FriendlyName) return false;
      if (SizeInBytes != other.SizeInBytes) return false;
      if (BitlockerVersion != other.BitlockerVersion) return false;
      if (ConversionStatus != other.ConversionStatus) return false;
      if (PercentageEncrypted != other.PercentageEncrypted) return false;
      if (EncryptionMethod != other.EncryptionMethod) return false;
      if (ProtectionStatus != other.ProtectionStatus) return false;
      if (LockStatus != other.LockStatus) return false;
      if (IdentificationField != other.IdentificationField) return false;
      if(!keyProtectors_.Equals(other.keyProtectors_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default, which mirrors
      // WriteTo's skip rule, so messages that Equals calls equal also hash alike. For example,
      // with only SizeInBytes = 5 set, the result is 1 ^ 5 = 4, further XORed with the list's
      // hash.
      int hash = 1;
      if (VolumeIdentifier.Length != 0) hash ^= VolumeIdentifier.GetHashCode();
      if (FriendlyName.Length != 0) hash ^= FriendlyName.GetHashCode();
      if (SizeInBytes != 0L) hash ^= SizeInBytes.GetHashCode();
      if (BitlockerVersion.Length != 0) hash ^= BitlockerVersion.GetHashCode();
      if (ConversionStatus != 0) hash ^= ConversionStatus.GetHashCode();
      if (PercentageEncrypted != 0) hash ^= PercentageEncrypted.GetHashCode();
      if (EncryptionMethod != 0) hash ^= EncryptionMethod.GetHashCode();
      if (ProtectionStatus != false) hash ^= ProtectionStatus.GetHashCode();
      if (LockStatus != false) hash ^= LockStatus.GetHashCode();
      if (IdentificationField.Length != 0) hash ^= IdentificationField.GetHashCode();
      hash ^= keyProtectors_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order, each as a one-byte tag followed by its value,
    /// and omits any field at its default. For example, SizeInBytes = 300 writes tag 24 (field 3,
    /// varint) followed by the varint bytes 0xAC 0x02.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (VolumeIdentifier.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(VolumeIdentifier);
      }
      if (FriendlyName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(FriendlyName);
      }
      if (SizeInBytes != 0L) {
        output.WriteRawTag(24);
        output.WriteInt64(SizeInBytes);
      }
      if (BitlockerVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(BitlockerVersion);
      }
      if (ConversionStatus != 0) {
        output.WriteRawTag(40);
        output.WriteEnum((int) ConversionStatus);
      }
      if (PercentageEncrypted != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(PercentageEncrypted);
      }
      if (EncryptionMethod != 0) {
        output.WriteRawTag(56);
        output.WriteEnum((int) EncryptionMethod);
      }
      if (ProtectionStatus != false) {
        output.WriteRawTag(64);
        output.WriteBool(ProtectionStatus);
      }
      if (LockStatus != false) {
        output.WriteRawTag(72);
        output.WriteBool(LockStatus);
      }
      if (IdentificationField.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(IdentificationField);
      }
      // The list writes itself through its codec, each protector as tag 90, a length prefix and
      // its bytes. An empty list writes nothing. Unknown fields are written last so they survive a
      // read-then-write round trip.
      keyProtectors_.WriteTo(output, _repeated_keyProtectors_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      // Must count the same fields under the same conditions as WriteTo. Every tag here fits in
      // one byte because field numbers up to 15 need no more, which is the leading 1 in each sum.
      // A string "ABC" costs 1 tag byte plus 1 length byte plus 3 UTF-8 bytes, for 5 in total.
      int size = 0;
      if (VolumeIdentifier.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(VolumeIdentifier);
      }
      if (FriendlyName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FriendlyName);
      }
      if (SizeInBytes != 0L) {
        // A negative int64 is sign-extended on the wire, so it counts as ten varint bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(SizeInBytes);
      }
      if (BitlockerVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BitlockerVersion);
      }
      if (ConversionStatus != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ConversionStatus);
      }
      if (PercentageEncrypted != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PercentageEncrypted);
      }
      if (EncryptionMethod != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) EncryptionMethod);
      }
      if (ProtectionStatus != false) {
        // A set bool is always one tag byte plus one value byte, so no size call is needed.
        size += 1 + 1;
      }
      if (LockStatus != false) {
        size += 1 + 1;
      }
      if (IdentificationField.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IdentificationField);
      }
      size += keyProtectors_.CalculateSize(_repeated_keyProtectors_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null other does nothing. Only non-default scalars overwrite, so a merge can never reset a
    /// field to empty, zero or false; to clear one, set the property directly. Key protectors from
    /// other are appended rather than replacing the list, so merging the same message twice leaves
    /// its protectors listed twice.
    /// </summary>
    public void MergeFrom(BitlockerRemovableDriveDetail other) {
      if (other == null) {
        return;
      }
      if (other.VolumeIdentifier.Length != 0) {
        VolumeIdentifier = other.VolumeIdentifier;
      }
      if (other.FriendlyName.Length != 0) {
        FriendlyName = other.FriendlyName;
      }
      if (other.SizeInBytes != 0L) {
        SizeInBytes = other.SizeInBytes;
      }
      if (other.BitlockerVersion.Length != 0) {
        BitlockerVersion = other.BitlockerVersion;
      }
      if (other.ConversionStatus != 0) {
        ConversionStatus = other.ConversionStatus;
      }
      if (other.PercentageEncrypted != 0) {
        PercentageEncrypted = other.PercentageEncrypted;
      }
      if (other.EncryptionMethod != 0) {
        EncryptionMethod = other.EncryptionMethod;
      }
      if (other.ProtectionStatus != false) {
        ProtectionStatus = other.ProtectionStatus;
      }
      if (other.LockStatus != false) {
        LockStatus = other.LockStatus;
      }
      if (other.IdentificationField.Length != 0) {
        IdentificationField = other.IdentificationField;
      }
      keyProtectors_.Add(other.keyProtectors_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input. A scalar seen twice keeps its
    /// last value, and each tag-90 record adds another key protector. Any tag without a case,
    /// including a known field number arriving with a different wire type (field 1 as tag 8, say),
    /// is kept in _unknownFields.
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
            FriendlyName = input.ReadString();
            break;
          }
          case 24: {
            SizeInBytes = input.ReadInt64();
            break;
          }
          case 34: {
            BitlockerVersion = input.ReadString();
            break;
          }
          case 40: {
            // The raw int is cast without checking that it names a member, so a value such as 9 is
            // kept as (ConversionStatusType)9 and written back unchanged.
            ConversionStatus = (global::LanvaRen.UEM.SamplesDataModel.BitLocker.ConversionStatusType) input.ReadEnum();
            break;
          }
          case 48: {
            PercentageEncrypted = input.ReadInt32();
            break;
          }
          case 56: {
            EncryptionMethod = (global::LanvaRen.UEM.SamplesDataModel.BitLocker.EncryptionMethodType) input.ReadEnum();
            break;
          }
          case 64: {
            ProtectionStatus = input.ReadBool();
            break;
          }
          case 72: {
            LockStatus = input.ReadBool();
            break;
          }
          case 82: {
            IdentificationField = input.ReadString();
            break;
          }
          case 90: {
            keyProtectors_.AddEntriesFrom(input, _repeated_keyProtectors_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
