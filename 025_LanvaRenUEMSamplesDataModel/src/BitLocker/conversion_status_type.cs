/*
 * Builds the descriptor for a standalone enum of conversion states and declares the matching C#
 * enum. The static constructor decodes the embedded descriptor bytes and registers
 * ConversionStatusType as the file's enum, with an empty dependency list. Message fields of this
 * type, such as BitlockerRemovableDriveDetail.ConversionStatus, go on the wire as a varint of the
 * member's integer value.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.BitLocker {

  public static class ConversionStatusTypeReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static ConversionStatusTypeReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chxjb252ZXJzaW9uX3N0YXR1c190eXBlLnByb3RvKooCChRDb252ZXJzaW9u",
            "U3RhdHVzVHlwZRIxCi1DT05WRVJTSU9OX1NUQVRVU19UWVBFX0VOQ1JZUFRJ",
            "T05fSU5fUFJPR1JFU1MQABI0CjBDT05WRVJTSU9OX1NUQVRVU19UWVBFX1VT",
            "RURfU1BBQ0VfT05MWV9FTkNSWVBURUQQARIqCiZDT05WRVJTSU9OX1NUQVRV",
            "U19UWVBFX0ZVTExZX0VOQ1JZUFRFRBACEioKJkNPTlZFUlNJT05fU1RBVFVT",
            "X1RZUEVfRlVMTFlfREVDUllQVEVEEAMSMQotQ09OVkVSU0lPTl9TVEFUVVNf",
            "VFlQRV9ERUNSWVBUSU9OX0lOX1BST0dSRVNTEARCKKoCJVZNd2FyZS5VRU0u",
            "U2FtcGxlc0RhdGFNb2RlbC5CaXRMb2NrZXJiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::LanvaRen.UEM.SamplesDataModel.BitLocker.ConversionStatusType), }, null, null));
    }
    #endregion

  }

  #region Enums
  /// <summary>
  /// Represents various BitLocker conversion states.
  /// </summary>
  public enum ConversionStatusType {
    /// <summary>
    /// Value 0 is the proto3 default. A field holding EncryptionInProgress is omitted when written,
    /// and a message read without that field reports EncryptionInProgress, so the two cases cannot
    /// be told apart.
    /// </summary>
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_ENCRYPTION_IN_PROGRESS")] EncryptionInProgress = 0,
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_USED_SPACE_ONLY_ENCRYPTED")] UsedSpaceOnlyEncrypted = 1,
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_FULLY_ENCRYPTED")] FullyEncrypted = 2,
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_FULLY_DECRYPTED")] FullyDecrypted = 3,
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_DECRYPTION_IN_PROGRESS")] DecryptionInProgress = 4,
    // Named by the BitLocker interrogator (031); numbered after the highest value.
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_PAUSED")] Paused = 5,
    /// <summary>
    /// Stored data keeps only these integers, so renumbering a member would make existing data
    /// decode as a different state.
    /// </summary>
    [pbr::OriginalName("CONVERSION_STATUS_TYPE_IN_RECOVERY")] InRecovery = 6,
  }

  #endregion

}

#endregion Designer generated code
