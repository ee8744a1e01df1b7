#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling {

  /// <summary>Holder for reflection information generated from ApplicationSampleRequstV1Model.proto</summary>
  public static class ApplicationSampleRequstV1ModelReflection {
    #region Descriptor
    /// <summary>File descriptor for ApplicationSampleRequstV1Model.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The C# runtime runs the static constructor before this getter's first use, so the getter
      // never returns an unassigned field. If that constructor threw, every call here throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor, exactly once. Nothing else in the class assigns it,
    /// so all callers share one descriptor instance for the life of the process.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once per application domain, and other threads touching the type
    /// wait until it finishes. A failure here is not retried, so the class cannot be used for the
    /// rest of the process.
    /// </summary>
    static ApplicationSampleRequstV1ModelReflection() {
      // The fragments are joined in order into one Base64 text and decoded as a whole. Changing,
      // reordering or dropping any fragment changes the bytes and breaks the descriptor. A
      // character outside the Base64 alphabet, or a bad total length, makes FromBase64String throw
      // FormatException, which fails the whole type initializer. The resulting bytes are the
      // serialized descriptor that FromGeneratedCode parses below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiRBcHBsaWNhdGlvblNhbXBsZVJlcXVzdFYxTW9kZWwucHJvdG8SMEFpcldh",
            "dGNoLlVFTS5TYW1wbGVzRGF0YU1vZGVsLlVuaWZpZWRBcHBTYW1wbGluZyKZ",
            "BAofQXBwbGljYXRpb25EZXBsb3ltZW50UGFyYW1ldGVycxIYChBBZndWcG5D",
            "b25maWdVdWlkGAEgASgMEhoKEkFtYXBpVnBuQ29uZmlnVXVpZBgCIAEoDBIa",
            "ChJBdHRyaWJ1dGVzQmxvYlV1aWQYAyABKAwSYAoSQXV0b1VwZGF0ZVByaW9y",
            "aXR5GAUgASgOMkQuQWlyV2F0Y2guVUVNLlNhbXBsZXNEYXRhTW9kZWwuVW5p",
            "ZmllZEFwcFNhbXBsaW5nLkF1dG9VcGRhdGVQcmlvcml0eRIdChVDb25maWd1",
            "cmF0aW9uQmxvYlV1aWQYBiABKAwSGQoRSXNCYWNrdXBQcmV2ZW50ZWQYByAB",
            "KAgSGwoTSXNNYW5hZ2VtZW50QWxsb3dlZBgIIAEoCBIaChJJc1JlbW92YWxQ",
            "cmV2ZW50ZWQYCSABKAgSGwoTSXNSZW1vdmVkT25VbmVucm9sbBgKIAEoCBIW",
            "Cg5Qb2xpY3lCbG9iVXVpZBgLIAEoDBIZChFQcmVSZWxlYXNlVmVyc2lvbhgM",
            "IAEoAxIfChdQcm92aXNpb25pbmdQcm9maWxlVXVpZBgNIAEoDBIdChVTZGtT",
            "ZXR0aW5nc0NvbmZpZ1V1aWQYDiABKAwSGgoSU2V0dGluZ3NDb25maWdVdWlk",
            "GA8gASgMEgwKBFV1aWQYECABKAwSFQoNVnBuQ29uZmlnVXVpZBgRIAEoDCKw",
            "CAoYQXBwbGljYXRpb25TYW1wbGVWMU1vZGVsEhkKEVZlcnNpb25JZGVudGlm",
            "aWVyGAEgASgJEmoKF0FwcGxpY2F0aW9uQXJjaGl0ZWN0dXJlGAIgASgOMkku",
            "QWlyV2F0Y2guVUVNLlNhbXBsZXNEYXRhTW9kZWwuVW5pZmllZEFwcFNhbXBs",
            "aW5nLkFwcGxpY2F0aW9uQXJjaGl0ZWN0dXJlEhcKD0FwcGxpY2F0aW9uVXVp",
            "ZBgDIAEoDBIYChBCdW5kbGVJZGVudGlmaWVyGAQgASgJEh0KFURpc3RyaWJ1",
            "dG9ySWRlbnRpZmllchgFIAEoCRITCgtEeW5hbWljU2l6ZRgGIAEoAxIVCg1J",
            "bnN0YWxsZWREYXRlGAcgASgJEhkKEUluc3RhbGxlZExhbmd1YWdlGAggASgJ",
            "EhkKEUluc3RhbGxlZExvY2F0aW9uGAkgASgJEg8KB1ZlcnNpb24YCiABKAkS",
            "EwoLSXNJbnN0YWxsZWQYCyABKAgSKQohSXNJbnN0YWxsZWRWaWFQcm92aXNp",
            "b25pbmdQcm9kdWN0GAwgASgIEhMKC0lzU3lzdGVtQXBwGA0gASgIEmEKCk1h",
            "bmFnZW1lbnQYDiABKAsyTS5BaXJXYXRjaC5VRU0uU2FtcGxlc0RhdGFNb2Rl",
            "bC5VbmlmaWVkQXBwU2FtcGxpbmcuRGV2aWNlQXBwbGljYXRpb25NYW5hZ2Vt",
            "ZW50EhwKFFF1aWV0VW5pbnN0YWxsU3RyaW5nGA8gASgJEhQKDFJlcG9ydGVk",
            "TmFtZRgQIAEoCRIZChFSZXBvcnRlZFB1Ymxpc2hlchgRIAEoCRJfCgxSZXBv",
            "cnRlZFR5cGUYEiABKA4ySS5BaXJXYXRjaC5VRU0uU2FtcGxlc0RhdGFNb2Rl",
            "bC5VbmlmaWVkQXBwU2FtcGxpbmcuQXBwbGljYXRpb25SZXBvcnRlZFR5cGUS",
            "FwoPUmVwb3J0ZWRWZXJzaW9uGBMgASgJEhkKEVJlc291cmNlTWF0Y2hIYXNo",
            "GBQgASgJElQKDFNhbXBsZVNvdXJjZRgVIAEoDjI+LkFpcldhdGNoLlVFTS5T",
            "YW1wbGVzRGF0YU1vZGVsLlVuaWZpZWRBcHBTYW1wbGluZy5TYW1wbGVTb3Vy",
            "Y2USTwoEVHlwZRgWIAEoDjJBLkFpcldhdGNoLlVFTS5TYW1wbGVzRGF0YU1v",
            "ZGVsLlVuaWZpZWRBcHBTYW1wbGluZy5BcHBsaWNhdGlvblR5cGUSFwoPVW5p",
            "bnN0YWxsU3RyaW5nGBcgASgJEiEKGUlzQXBwbGljYXRpb25EZXZpY2VTY29w",
            "ZWQYGCABKAgSIQoZSXNTYW1wbGVGb3JVbmluc3RhbGxlZEFwcBgZIAEoCBIQ",
            "CghXaW5nZXRJZBgaIAEoCRIUCgxXaW5nZXRTb3VyY2UYGyABKAkitAEKH0Fw",
            "cGxpY2F0aW9uU2FtcGxlUmVxdWVzdFYxTW9kZWwSFwoPSXNQYXJ0aWFsU2Ft",
            "cGxlGAEgASgIEhAKCFVzZXJVdWlkGAIgASgMEmYKEkFwcGxpY2F0aW9uU2Ft",
            "cGxlcxgDIAMoCzJKLkFpcldhdGNoLlVFTS5TYW1wbGVzRGF0YU1vZGVsLlVu",
            "aWZpZWRBcHBTYW1wbGluZy5BcHBsaWNhdGlvblNhbXBsZVYxTW9kZWwi9QIK",
            "G0RldmljZUFwcGxpY2F0aW9uTWFuYWdlbWVudBJ6Ch9BcHBsaWNhdGlvbkRl",
            "cGxveW1lbnRQYXJhbWV0ZXJzGAEgASgLMlEuQWlyV2F0Y2guVUVNLlNhbXBs",
            "ZXNEYXRhTW9kZWwuVW5pZmllZEFwcFNhbXBsaW5nLkFwcGxpY2F0aW9uRGVw",
            "bG95bWVudFBhcmFtZXRlcnMSHQoVRGVwbG95bWVudFZlcnNpb25VdWlkGAIg",
            "ASgMEhEKCUlzTWFuYWdlZBgDIAEoCBJTCg5QMnBCcmFuY2hDYWNoZRgEIAEo",
            "CzI7LkFpcldhdGNoLlVFTS5TYW1wbGVzRGF0YU1vZGVsLlVuaWZpZWRBcHBT",
            "YW1wbGluZy5QMlBTdGF0dXMSUwoGU3RhdHVzGAUgASgOMkMuQWlyV2F0Y2gu",
            "VUVNLlNhbXBsZXNEYXRhTW9kZWwuVW5pZmllZEFwcFNhbXBsaW5nLkFwcGxp",
            "Y2F0aW9uU3RhdHVzIqACCglQMlBTdGF0dXMScgobQnJhbmNoQ2FjaGVFbmFi",
            "bGVtZW50U3RhdHVzGAEgASgOMk0uQWlyV2F0Y2guVUVNLlNhbXBsZXNEYXRh",
            "TW9kZWwuVW5pZmllZEFwcFNhbXBsaW5nLkJyYW5jaENhY2hlRW5hYmxlbWVu",
            "dFN0YXR1cxIWCg5CeXRlc0Zyb21DYWNoZRgCIAEoAxIXCg9CeXRlc0Zyb21T",
            "ZXJ2ZXIYAyABKAMSXAoQT3JpZ2luU291cmNlVHlwZRgEIAEoDjJCLkFpcldh",
            "dGNoLlVFTS5TYW1wbGVzRGF0YU1vZGVsLlVuaWZpZWRBcHBTYW1wbGluZy5P",
            "cmlnaW5Tb3VyY2VUeXBlEhAKCEJsb2JVdWlkGAUgASgMKnsKF0FwcGxpY2F0",
            "aW9uQXJjaGl0ZWN0dXJlEiQKIEFQUExJQ0FUSU9OX0FSQ0hJVEVDVFVSRV9V",
            "TktOT1dOEAASDQoJWDg2XzMyQml0EAESDQoJWDg2XzY0Qml0EAISDQoJQVJN",
            "XzMyQml0EAMSDQoJQVJNXzY0Qml0EAQqXwoXQXBwbGljYXRpb25SZXBvcnRl",
            "ZFR5cGUSJQohQVBQTElDQVRJT05fUkVQT1JURURfVFlQRV9VTktOT1dOEAAS",
            "CQoFV0lOMzIQARISCg5XSU5ET1dTX01PREVSThACKqAIChFBcHBsaWNhdGlv",
            "blN0YXR1cxIeChpBUFBMSUNBVElPTl9TVEFUVVNfVU5LTk9XThAAEhQKEE5F",
            "RURTX1JFREVNUFRJT04QARINCglSRURFRU1JTkcQAhINCglQUk9NUFRJTkcQ",
            "AxIOCgpJTlNUQUxMSU5HEAQSCwoHTUFOQUdFRBAFEg8KC01ETV9SRU1PVkFM",
            "EAYSDwoLTURNX1JFTU9WRUQQBxIbChdNQU5BR0VEX0JVVF9VTklOU1RBTExF",
            "RBAIEhEKDVVTRVJfUkVKRUNURUQQCRIKCgZGQUlMRUQQChIWChJVU0VSX0lO",
            "U1RBTExFRF9BUFAQCxIkCiBJTlNUQUxMX0NPTU1BTkRfUkVBRFlfRk9SX0RF",
            "VklDRRAMEhMKD1BFTkRJTkdfUkVNT1ZBTBANEhkKFUxJQ0VOU0VfTk9UX0FW",
            "QUlMQUJMRRAOEgoKBlFVRVVFRBAPEhcKE1BST01QVElOR19GT1JfTE9HSU4Q",
            "EBIMCghVUERBVElORxAREhIKDlVTRVJfSU5TVEFMTEVEEBISDAoIUkVKRUNU",
            "RUQQExITCg9QRU5ESU5HX1JFTEVBU0UQFBIXChNNQU5BR0VNRU5UX1JFSkVD",
            "VEVEEBUSHAoYUFJPTVBUSU5HX0ZPUl9NQU5BR0VNRU5UEBYSHgoaSU5TVEFM",
            "TF9DT01NQU5EX0RJU1BBVENIRUQQFxIYChRET1dOTE9BRF9JTl9QUk9HUkVT",
            "UxAYEhMKD0RPV05MT0FEX0ZBSUxFRBAZEhQKEENSSVRFUklBX01JU1NJTkcQ",
            "GhIkCiBSRU1PVkVfQVBQX0NPTU1BTkRfSU5fSEVMRF9TVEFURRAbEhgKFENP",
            "TU1BTkRfQUNLTk9XTEVER0VEEBwSEgoOQ09NTUFORF9GQUlMRUQQHRIdChlS",
            "RU1PVkVfQVBQTElDQVRJT05fRkFJTEVEEB4SFAoQUkVRVUVTVF9SRUpFQ1RF",
            "RBAfEhEKDVJFUVVFU1RfRVJST1IQIBIUChBQRU5ESU5HX0FQUFJPVkFMECES",
            "EwoPUkVRVUVTVF9FWFBJUkVEECISGgoWRklOQUxfREVURUNUSU9OX0ZBSUxF",
            "RBAjEiMKH0RFVklDRV9FTElHSUJJTElUWV9DSEVDS19GQUlMRUQQJBIUChBF",
            "WEVDVVRJT05fRkFJTEVEECUSIwofREVQRU5ERU5UX0FQUF9WQUxJREFUSU9O",
            "X0ZBSUxFRBAmEh8KG0NIRUNLSU5HX0RFVklDRV9FTElHSUJJTElUWRAnEh0K",
            "GVZBTElEQVRJTkdfREVQRU5ERU5UX0FQUFMQKBISCg5QRU5ESU5HX1JFQk9P",
            "VBApEhgKFEFQUF9JTlNUQUxMX0RFRkVSUkVEECoSFwoTUEFSVElBTExZX0lO",
            "U1RBTExFRBArKn0KD0FwcGxpY2F0aW9uVHlwZRIcChhBUFBMSUNBVElPTl9U",
            "WVBFX1VOS05PV04QABIMCghJTlRFUk5BTBABEgoKBlBVQkxJQxACEg0KCUNV",
            "U1RPTUIyQhADEgcKA1dFQhAEEgsKB1BST0RVQ1QQBRINCglVTk1BTkFHRUQQ",
            "BiplChJBdXRvVXBkYXRlUHJpb3JpdHkSIAocQVVUT19VUERBVEVfUFJJT1JJ",
            "VFlfVU5LTk9XThAAEgsKB0RFRkFVTFQQARIRCg1ISUdIX1BSSU9SSVRZEAIS",
            "DQoJUE9TVFBPTkVEEAMqhQEKG0JyYW5jaENhY2hlRW5hYmxlbWVudFN0YXR1",
            "cxIqCiZCUkFOQ0hfQ0FDSEVfRU5BQkxFTUVOVF9TVEFUVVNfVU5LTk9XThAA",
            "EgwKCERJU0FCTEVEEAESFAoQRU5BQkxFRF9OT19QRUVSUxACEhYKEkVOQUJM",
            "RURfV0lUSF9QRUVSUxADKl4KEE9yaWdpblNvdXJjZVR5cGUSCAoETk9ORRAA",
            "EgoKBlAyUF9CQxABEgcKA0NEThACEgYKAkFXEAMSBwoDUDJQEAQSCgoGQ0RO",
            "X0FXEAUSDgoKUDJQX0NETl9BVxAGKpMBCgxTYW1wbGVTb3VyY2USGQoVU0FN",
            "UExFX1NPVVJDRV9VTktOT1dOEAASBwoDTURNEAESJQohQUlSV0FUQ0hfV0lO",
            "RE9XU19QUk9URUNUSU9OX0FHRU5UEAISGgoWV0lORE9XU19BUFBfREVQTE9Z",
            "TUVOVBADEhAKDE1BQ19PU19NVU5LSRAEEgoKBkJFQUNPThAFQjOqAjBBaXJX",
            "YXRjaC5VRU0uU2FtcGxlc0RhdGFNb2RlbC5VbmlmaWVkQXBwU2FtcGxpbmdi",
            "BnByb3RvMw=="));
      // The empty array states that the descriptor depends on no other descriptor files. The first
      // list holds 8 enum types, and the library pairs them with the enums in the serialized bytes
      // by position. Moving one, for example swapping ApplicationStatus and ApplicationType, would
      // bind each CLR enum to the other's values. The null after that list means the file declares
      // no extensions. The last array has 5 message entries, also paired by position, and each
      // carries its type's Parser for reading messages from bytes. Each entry's name list must
      // follow that message's field order. For ApplicationSampleRequestV1Model, "IsPartialSample",
      // "UserUuid" and "ApplicationSamples" bind to its first, second and third fields. The other
      // lists have 16, 27, 5 and 5 names. The four trailing nulls in each entry mean no oneof
      // groups, no nested enums, no extensions and no nested message types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationArchitecture), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationReportedType), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationStatus), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationType), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.BranchCacheEnablementStatus), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.OriginSourceType), typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.SampleSource), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationDeploymentParameters), global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationDeploymentParameters.Parser, new[]{ "AfwVpnConfigUuid", "AmapiVpnConfigUuid", "AttributesBlobUuid", "AutoUpdatePriority", "ConfigurationBlobUuid", "IsBackupPrevented", "IsManagementAllowed", "IsRemovalPrevented", "IsRemovedOnUnenroll", "PolicyBlobUuid", "PreReleaseVersion", "ProvisioningProfileUuid", "SdkSettingsConfigUuid", "SettingsConfigUuid", "Uuid", "VpnConfigUuid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationSampleV1Model), global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationSampleV1Model.Parser, new[]{ "VersionIdentifier", "ApplicationArchitecture", "ApplicationUuid", "BundleIdentifier", "DistributorIdentifier", "DynamicSize", "InstalledDate", "InstalledLanguage", "InstalledLocation", "Version", "IsInstalled", "IsInstalledViaProvisioningProduct", "IsSystemApp", "Management", "QuietUninstallString", "ReportedName", "ReportedPublisher", "ReportedType", "ReportedVersion", "ResourceMatchHash", "SampleSource", "Type", "UninstallString", "IsApplicationDeviceScoped", "IsSampleForUninstalledApp", "WingetId", "WingetSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationSampleRequestV1Model), global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationSampleRequestV1Model.Parser, new[]{ "IsPartialSample", "UserUuid", "ApplicationSamples" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.DeviceApplicationManagement), global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.DeviceApplicationManagement.Parser, new[]{ "ApplicationDeploymentParameters", "DeploymentVersionUuid", "IsManaged", "P2PBranchCache", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.P2PStatus), global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.P2PStatus.Parser, new[]{ "BranchCacheEnablementStatus", "BytesFromCache", "BytesFromServer", "OriginSourceType", "BlobUuid" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
