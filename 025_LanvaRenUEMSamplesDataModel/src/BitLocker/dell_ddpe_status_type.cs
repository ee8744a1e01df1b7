/*
 * Builds the descriptor for a standalone four-member status enum and declares the matching C#
 * enum. The static constructor decodes the embedded bytes once with an empty dependency list and
 * registers the enum type. That registration lets reflection and JSON formatting map each value to
 * the name in its OriginalName attribute.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.BitLocker {

  public static class DellDpdeStatusTypeReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static DellDpdeStatusTypeReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtkZWxsX2RwZGVfc3RhdHVzX3R5cGUucHJvdG8qowEKEkRlbGxEZHBlU3Rh",
            "dHVzVHlwZRIjCh9ERUxMX0REUEVfU1RBVFVTX1RZUEVfTk9UX0ZPVU5EEAAS",
            "IQodREVMTF9ERFBFX1NUQVRVU19UWVBFX0VOQUJMRUQQARIiCh5ERUxMX0RE",
            "UEVfU1RBVFVTX1RZUEVfRElTQUJMRUQQAhIhCh1ERUxMX0REUEVfU1RBVFVT",
            "X1RZUEVfSU5WQUxJRBADQiiqAiVWTXdhcmUuVUVNLlNhbXBsZXNEYXRhTW9k",
            "ZWwuQml0TG9ja2VyYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::LanvaRen.UEM.SamplesDataModel.BitLocker.DellDdpeStatusType), }, null, null));
    }
    #endregion

  }

  #region Enums
  /// <summary>
  /// Represents  Dell DDPE status types.
  /// </summary>
  public enum DellDdpeStatusType {
    /// <summary>
    /// NotFound is 0 and so is the proto3 default. A field of this type left at NotFound is not
    /// written, and reading a message without the field yields NotFound.
    /// </summary>
    [pbr::OriginalName("DELL_DDPE_STATUS_TYPE_NOT_FOUND")] NotFound = 0,
    [pbr::OriginalName("DELL_DDPE_STATUS_TYPE_ENABLED")] Enabled = 1,
    [pbr::OriginalName("DELL_DDPE_STATUS_TYPE_DISABLED")] Disabled = 2,
    /// <summary>
    /// Any int can be cast to this enum, and proto3 readers keep numbers they do not recognise, so
    /// a switch over this type can meet values past Invalid (3).
    /// </summary>
    [pbr::OriginalName("DELL_DDPE_STATUS_TYPE_INVALID")] Invalid = 3,
  }

  #endregion

}

#endregion Designer generated code
