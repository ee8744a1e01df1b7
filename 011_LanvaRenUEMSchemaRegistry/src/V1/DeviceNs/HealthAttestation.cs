using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.health_attestation", SchemaUri="avro://device_ns/health_attestation")]
	[ProtoContract(Name="DeviceHealthAttestation", Origin="device_ns.health_attestation.proto", UseProtoMembersOnly=true)]
	public sealed class HealthAttestation : IDeviceEntity, IEntity, IValidatable, IValidatableInternal, IEquatable<HealthAttestation>
	{
		private long? _BootAppSvnField;
		[Alias("boot_app_svn", IsNullable=true)]
		[ProtoMember(1, Name="boot_app_svn")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="boot_app_svn")]
		[JsonPropertyName("boot_app_svn")]
		public long? BootAppSvn {
			get {
				return this._BootAppSvnField;
			}
			set {
				this._BootAppSvnField = Validator.ValidateAndReturn(this, "boot_app_svn", value, true);
			}
		}

		private long? _BootManagerRevListVersionField;
		[Alias("boot_manager_rev_list_version", IsNullable=true)]
		[ProtoMember(2, Name="boot_manager_rev_list_version")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="boot_manager_rev_list_version")]
		[JsonPropertyName("boot_manager_rev_list_version")]
		public long? BootManagerRevListVersion {
			get {
				return this._BootManagerRevListVersionField;
			}
			set {
				this._BootManagerRevListVersionField = Validator.ValidateAndReturn(this, "boot_manager_rev_list_version", value, true);
			}
		}

		private bool? _IsBootDebuggingEnabledField;
		[Alias("is_boot_debugging_enabled", IsNullable=true)]
		[ProtoMember(3, Name="is_boot_debugging_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_boot_debugging_enabled")]
		[JsonPropertyName("is_boot_debugging_enabled")]
		public bool? IsBootDebuggingEnabled {
			get {
				return this._IsBootDebuggingEnabledField;
			}
			set {
				this._IsBootDebuggingEnabledField = Validator.ValidateAndReturn(this, "is_boot_debugging_enabled", value, true);
			}
		}

		private bool? _IsCodeIntegrityEnabledField;
		[Alias("is_code_integrity_enabled", IsNullable=true)]
		[ProtoMember(4, Name="is_code_integrity_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_code_integrity_enabled")]
		[JsonPropertyName("is_code_integrity_enabled")]
		public bool? IsCodeIntegrityEnabled {
			get {
				return this._IsCodeIntegrityEnabledField;
			}
			set {
				this._IsCodeIntegrityEnabledField = Validator.ValidateAndReturn(this, "is_code_integrity_enabled", value, true);
			}
		}

		private bool? _IsSafeModeEnabledField;
		[Alias("is_safe_mode_enabled", IsNullable=true)]
		[ProtoMember(5, Name="is_safe_mode_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_safe_mode_enabled")]
		[JsonPropertyName("is_safe_mode_enabled")]
		public bool? IsSafeModeEnabled {
			get {
				return this._IsSafeModeEnabledField;
			}
			set {
				this._IsSafeModeEnabledField = Validator.ValidateAndReturn(this, "is_safe_mode_enabled", value, true);
			}
		}

		private bool? _IsVsmEnabledField;
		[Alias("is_vsm_enabled", IsNullable=true)]
		[ProtoMember(6, Name="is_vsm_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_vsm_enabled")]
		[JsonPropertyName("is_vsm_enabled")]
		public bool? IsVsmEnabled {
			get {
				return this._IsVsmEnabledField;
			}
			set {
				this._IsVsmEnabledField = Validator.ValidateAndReturn(this, "is_vsm_enabled", value, true);
			}
		}

		private long? _ResetCountField;
		[Alias("reset_count", IsNullable=true)]
		[ProtoMember(7, Name="reset_count")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="reset_count")]
		[JsonPropertyName("reset_count")]
		public long? ResetCount {
			get {
				return this._ResetCountField;
			}
			set {
				this._ResetCountField = Validator.ValidateAndReturn(this, "reset_count", value, true);
			}
		}

		private long? _RestartCountField;
		[Alias("restart_count", IsNullable=true)]
		[ProtoMember(8, Name="restart_count")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="restart_count")]
		[JsonPropertyName("restart_count")]
		public long? RestartCount {
			get {
				return this._RestartCountField;
			}
			set {
				this._RestartCountField = Validator.ValidateAndReturn(this, "restart_count", value, true);
			}
		}

		private bool? _IsOsKernelDebuggingEnabledField;
		[Alias("is_os_kernel_debugging_enabled", IsNullable=true)]
		[ProtoMember(9, Name="is_os_kernel_debugging_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_os_kernel_debugging_enabled")]
		[JsonPropertyName("is_os_kernel_debugging_enabled")]
		public bool? IsOsKernelDebuggingEnabled {
			get {
				return this._IsOsKernelDebuggingEnabledField;
			}
			set {
				this._IsOsKernelDebuggingEnabledField = Validator.ValidateAndReturn(this, "is_os_kernel_debugging_enabled", value, true);
			}
		}

		private bool? _IsTestSigningEnabledField;
		[Alias("is_test_signing_enabled", IsNullable=true)]
		[ProtoMember(10, Name="is_test_signing_enabled")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_test_signing_enabled")]
		[JsonPropertyName("is_test_signing_enabled")]
		public bool? IsTestSigningEnabled {
			get {
				return this._IsTestSigningEnabledField;
			}
			set {
				this._IsTestSigningEnabledField = Validator.ValidateAndReturn(this, "is_test_signing_enabled", value, true);
			}
		}

		private bool? _IsWinPeField;
		[Alias("is_win_pe", IsNullable=true)]
		[ProtoMember(11, Name="is_win_pe")]
		[NullWrappedValue]
		[JsonProperty(PropertyName="is_win_pe")]
		[JsonPropertyName("is_win_pe")]
		public bool? IsWinPe {
			get {
				return this._IsWinPeField;
			}
			set {
				this._IsWinPeField = Validator.ValidateAndReturn(this, "is_win_pe", value, true);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap {
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator == (HealthAttestation left, HealthAttestation right)
		{
			return Equals(left, right);
		}

		public static bool operator != (HealthAttestation left, HealthAttestation right)
		{
			return !Equals(left, right);
		}

		public bool Equals(HealthAttestation other)
		{
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
        
		public override bool Equals(object obj)
		{
			return Equals(obj as HealthAttestation);
		}
        
		public override int GetHashCode()
		{
            return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { 
				BootAppSvn
				,BootManagerRevListVersion
				,IsBootDebuggingEnabled
				,IsCodeIntegrityEnabled
				,IsSafeModeEnabled
				,IsVsmEnabled
				,ResetCount
				,RestartCount
				,IsOsKernelDebuggingEnabled
				,IsTestSigningEnabled
				,IsWinPe
			};
		}

		private void SetUniqueKeys(object value)
		{
			BootAppSvn = ((dynamic)value).BootAppSvn;
			BootManagerRevListVersion = ((dynamic)value).BootManagerRevListVersion;
			IsBootDebuggingEnabled = ((dynamic)value).IsBootDebuggingEnabled;
			IsCodeIntegrityEnabled = ((dynamic)value).IsCodeIntegrityEnabled;
			IsSafeModeEnabled = ((dynamic)value).IsSafeModeEnabled;
			IsVsmEnabled = ((dynamic)value).IsVsmEnabled;
			ResetCount = ((dynamic)value).ResetCount;
			RestartCount = ((dynamic)value).RestartCount;
			IsOsKernelDebuggingEnabled = ((dynamic)value).IsOsKernelDebuggingEnabled;
			IsTestSigningEnabled = ((dynamic)value).IsTestSigningEnabled;
			IsWinPe = ((dynamic)value).IsWinPe;
		}
	}
}
