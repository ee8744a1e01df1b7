/*
 * Holds the figures of one device health attestation: boot and debugging flags, counters,
 * revision-list versions, security version numbers and policy hashes. Most properties carry both a
 * Newtonsoft JsonProperty and a System.Text.Json JsonPropertyName with the same snake_case key, so
 * either serializer uses that key. GetSampleValueToComputeHash appends SampleType and then every
 * property into the caller's builder to form the sample's hash text.
 */
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;
using System.Text;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class HealthAttestationSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Issued has no name or converter attribute, so its key and format follow each
        /// serializer's defaults. In the hash text it is formatted with the current culture.
        /// </summary>
        public DateTime Issued { get; set; }

        /// <summary>
        /// Stored under the key is_aik_present, not the property name. BooleanConverter reads the
        /// value under System.Text.Json only.
        /// </summary>
        [JsonProperty("is_aik_present"), System.Text.Json.Serialization.JsonPropertyName("is_aik_present"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AIKPresent { get; set; }

        /// <summary>
        /// ResetCount and RestartCount have no name attribute, so their keys are the serializers'
        /// defaults for the property names.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint>))]
        public uint ResetCount { get; set; }

        [JsonConverter(typeof(NumberConverter<uint>))]
        public uint RestartCount { get; set; }

        [JsonProperty("dep_policy"), System.Text.Json.Serialization.JsonPropertyName("dep_policy"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint DEPPolicy { get; set; }

        [JsonProperty("bit_locker_status"), System.Text.Json.Serialization.JsonPropertyName("bit_locker_status"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint BitlockerStatus { get; set; }

        [JsonProperty("boot_manager_rev_list_version"), System.Text.Json.Serialization.JsonPropertyName("boot_manager_rev_list_version"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint BootManagerRevListVersion { get; set; }

        [JsonProperty("code_integrity_rev_list_version"), System.Text.Json.Serialization.JsonPropertyName("code_integrity_rev_list_version"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint CodeIntegrityRevListVersion { get; set; }

        [JsonProperty("is_secure_boot_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_secure_boot_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool SecureBootEnabled { get; set; }

        [JsonProperty("is_boot_debugging_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_boot_debugging_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool BootDebuggingEnabled { get; set; }

        [JsonProperty("is_os_kernel_debugging_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_os_kernel_debugging_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool OSKernelDebuggingEnabled { get; set; }

        [JsonProperty("is_code_integrity_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_code_integrity_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool CodeIntegrityEnabled { get; set; }

        [JsonProperty("is_test_signing_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_test_signing_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool TestSigningEnabled { get; set; }

        [JsonProperty("is_safe_mode_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_safe_mode_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool SafeMode { get; set; }

        [JsonProperty("is_win_pe"), System.Text.Json.Serialization.JsonPropertyName("is_win_pe"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool WinPE { get; set; }

        [JsonProperty("is_elam_driver_loaded"), System.Text.Json.Serialization.JsonPropertyName("is_elam_driver_loaded"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool ELAMDriverLoaded { get; set; }

        [JsonProperty("is_vsm_enabled"), System.Text.Json.Serialization.JsonPropertyName("is_vsm_enabled"), JsonConverter(typeof(BooleanConverter<bool>))]
        public bool VSMEnabled { get; set; }

        /// <summary>
        /// PCR0 and the other string values carry no converter. A null string adds nothing to the
        /// hash text.
        /// </summary>
        [JsonProperty("pcr0"), System.Text.Json.Serialization.JsonPropertyName("pcr0")]
        public string PCR0 { get; set; }

        /// <summary>
        /// BootRevListInfo has no name attribute, so unlike its neighbours its key is the
        /// serializer's default for the property name.
        /// </summary>
        public string BootRevListInfo { get; set; }

        [JsonProperty("os_rev_list_info"), System.Text.Json.Serialization.JsonPropertyName("os_rev_list_info")]
        public string OSRevListInfo { get; set; }

        [JsonProperty("ci_policy_hash"), System.Text.Json.Serialization.JsonPropertyName("ci_policy_hash")]
        public string CIPolicyHash { get; set; }

        [JsonProperty("sbc_policy_hash"), System.Text.Json.Serialization.JsonPropertyName("sbc_policy_hash")]
        public string SBCPolicyHash { get; set; }

        [JsonProperty("boot_app_svn"), System.Text.Json.Serialization.JsonPropertyName("boot_app_svn"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint BootAppSvn { get; set; }

        [JsonProperty("boot_manager_svn"), System.Text.Json.Serialization.JsonPropertyName("boot_manager_svn"), JsonConverter(typeof(NumberConverter<uint>))]
        public uint BootManagerSvn { get; set; }

        /// <summary>
        /// Reported through the base type, so callers can tell this sample apart from other
        /// interrogator samples without a type check.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.HealthAttestationSample;

        /// <summary>
        /// Appends in declaration order with no separators. Value-type properties always add text,
        /// such as False or 0, even when unset, while null strings add nothing. A property added to
        /// the class only affects the hash once it is appended here, and its position then fixes
        /// the text.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            _ = stringBuilder.Append(SampleType);
            // The DateTime text depends on the current culture, so the same sample can give
            // different text under different cultures.
            _ = stringBuilder.Append(Issued);
            // Booleans are appended as True or False.
            _ = stringBuilder.Append(AIKPresent);
            _ = stringBuilder.Append(ResetCount);
            _ = stringBuilder.Append(RestartCount);
            _ = stringBuilder.Append(DEPPolicy);
            _ = stringBuilder.Append(BitlockerStatus);
            _ = stringBuilder.Append(BootManagerRevListVersion);
            _ = stringBuilder.Append(CodeIntegrityRevListVersion);
            _ = stringBuilder.Append(SecureBootEnabled);
            _ = stringBuilder.Append(BootDebuggingEnabled);
            _ = stringBuilder.Append(OSKernelDebuggingEnabled);
            _ = stringBuilder.Append(CodeIntegrityEnabled);
            _ = stringBuilder.Append(TestSigningEnabled);
            _ = stringBuilder.Append(SafeMode);
            _ = stringBuilder.Append(WinPE);
            _ = stringBuilder.Append(ELAMDriverLoaded);
            _ = stringBuilder.Append(VSMEnabled);
            _ = stringBuilder.Append(PCR0);
            _ = stringBuilder.Append(BootRevListInfo);
            _ = stringBuilder.Append(OSRevListInfo);
            _ = stringBuilder.Append(CIPolicyHash);
            _ = stringBuilder.Append(SBCPolicyHash);
            _ = stringBuilder.Append(BootAppSvn);
            _ = stringBuilder.Append(BootManagerSvn);
            return stringBuilder.ToString();
        }
    }
}
