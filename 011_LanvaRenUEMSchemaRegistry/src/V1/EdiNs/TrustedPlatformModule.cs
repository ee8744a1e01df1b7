using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
	[ProtoContract(UseProtoMembersOnly = true, Name = @"EdiTrustedPlatformModule", Origin = "edi_ns.trusted_platform_module.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias(@"edi_ns.trusted_platform_module", SchemaUri = @"avro://edi_ns/trusted_platform_module")]
	public sealed class TrustedPlatformModule : IEquatable<TrustedPlatformModule>, IEDIEntity, IValidatable, IValidatableInternal
	{
		public static bool operator ==(TrustedPlatformModule left, TrustedPlatformModule right) => Object.Equals(left, right);
		public static bool operator !=(TrustedPlatformModule left, TrustedPlatformModule right) => !Object.Equals(left, right);
		public bool Equals(TrustedPlatformModule other) => ((object) other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as TrustedPlatformModule);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<global::System.String, object> IValidatable.Validate(global::System.String groupName) => Validator.ConvertErrorMap(this, default, groupName);
		private object GetUniqueKeys() => new { DeviceUuid, ManufacturerId, ManufacturerVersion, ManufacturerVersionInfo, PhysicalPresenceVersion, SpecVersion, IsActivatedInitialValue, IsEnabledInitialValue, IsOwnedInitialValue };
		private void SetUniqueKeys(dynamic value)
		{
			DeviceUuid                = value.DeviceUuid;
			ManufacturerId            = value.ManufacturerId;
			ManufacturerVersion       = value.ManufacturerVersion;
			ManufacturerVersionInfo   = value.ManufacturerVersionInfo;
			PhysicalPresenceVersion   = value.PhysicalPresenceVersion;
			SpecVersion               = value.SpecVersion;
			IsActivatedInitialValue   = value.IsActivatedInitialValue;
			IsEnabledInitialValue     = value.IsEnabledInitialValue;
			IsOwnedInitialValue       = value.IsOwnedInitialValue;
		}
		private global::System.Guid _DeviceUuidField;
		private global::System.String _ManufacturerIdField;
		private global::System.Version _ManufacturerVersionField;
		private global::System.String _ManufacturerVersionInfoField;
		private global::System.Version _PhysicalPresenceVersionField;
		private global::System.String _SpecVersionField;
		private Boolean _IsActivatedInitialValueField;
		private Boolean _IsEnabledInitialValueField;
		private Boolean _IsOwnedInitialValueField;

		[Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
		public Guid DeviceUuid
		{
			get =>  _DeviceUuidField;
			set =>  _DeviceUuidField = Validator.ValidateAndReturn(this, @"device_uuid",
				value, false);
		}
		[Alias(@"device_uuid", IsNullable = false), ProtoMember(1, Name = @"device_uuid"), JsonProperty("device_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public global::System.String SerializedDeviceUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<global::System.String>();
			set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		[Alias(@"manufacturer_id", IsNullable = false), ProtoMember(2, Name = @"manufacturer_id"), JsonProperty("manufacturer_id"), global::System.Text.Json.Serialization.JsonPropertyName("manufacturer_id")]
		public global::System.String ManufacturerId
		{
			get =>  _ManufacturerIdField;
			set =>  _ManufacturerIdField = Validator.ValidateAndReturn(this, @"manufacturer_id",
				value, false);
		}
		[Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Version ManufacturerVersion
		{
			get =>  _ManufacturerVersionField;
			set =>  _ManufacturerVersionField = Validator.ValidateAndReturn(this, @"manufacturer_version",
				value, false);
		}
		[Alias(@"manufacturer_version", IsNullable = false), ProtoMember(3, Name = @"manufacturer_version"), JsonProperty("manufacturer_version"), global::System.Text.Json.Serialization.JsonPropertyName("manufacturer_version")]
		public global::System.String SerializedManufacturerVersion
		{
			get => ConvertLogicalType.ToSerializedVersion(ManufacturerVersion) ?? DefaultValue.For<global::System.String>();
			set => ManufacturerVersion = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>();
		}
		[Alias(@"manufacturer_version_info", IsNullable = false), ProtoMember(4, Name = @"manufacturer_version_info"), JsonProperty("manufacturer_version_info"), global::System.Text.Json.Serialization.JsonPropertyName("manufacturer_version_info")]
		public global::System.String ManufacturerVersionInfo
		{
			get =>  _ManufacturerVersionInfoField;
			set =>  _ManufacturerVersionInfoField = Validator.ValidateAndReturn(this, @"manufacturer_version_info",
				value, false);
		}
		[Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Version PhysicalPresenceVersion
		{
			get =>  _PhysicalPresenceVersionField;
			set =>  _PhysicalPresenceVersionField = Validator.ValidateAndReturn(this, @"physical_presence_version",
				value, false);
		}
		[Alias(@"physical_presence_version", IsNullable = false), ProtoMember(5, Name = @"physical_presence_version"), JsonProperty("physical_presence_version"), global::System.Text.Json.Serialization.JsonPropertyName("physical_presence_version")]
		public global::System.String SerializedPhysicalPresenceVersion
		{
			get => ConvertLogicalType.ToSerializedVersion(PhysicalPresenceVersion) ?? DefaultValue.For<global::System.String>();
			set => PhysicalPresenceVersion = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>();
		}
		[Alias(@"spec_version", IsNullable = false), ProtoMember(6, Name = @"spec_version"), JsonProperty("spec_version"), global::System.Text.Json.Serialization.JsonPropertyName("spec_version")]
		public global::System.String SpecVersion
		{
			get =>  _SpecVersionField;
			set =>  _SpecVersionField = Validator.ValidateAndReturn(this, @"spec_version",
				value, false);
		}
		[Alias(@"is_activated_initial_value", IsNullable = false), ProtoMember(7, Name = @"is_activated_initial_value"), JsonProperty("is_activated_initial_value"), global::System.Text.Json.Serialization.JsonPropertyName("is_activated_initial_value")]
		public Boolean IsActivatedInitialValue
		{
			get =>  _IsActivatedInitialValueField;
			set =>  _IsActivatedInitialValueField = Validator.ValidateAndReturn(this, @"is_activated_initial_value",
				value, false);
		}
		[Alias(@"is_enabled_initial_value", IsNullable = false), ProtoMember(8, Name = @"is_enabled_initial_value"), JsonProperty("is_enabled_initial_value"), global::System.Text.Json.Serialization.JsonPropertyName("is_enabled_initial_value")]
		public Boolean IsEnabledInitialValue
		{
			get =>  _IsEnabledInitialValueField;
			set =>  _IsEnabledInitialValueField = Validator.ValidateAndReturn(this, @"is_enabled_initial_value",
				value, false);
		}
		[Alias(@"is_owned_initial_value", IsNullable = false), ProtoMember(9, Name = @"is_owned_initial_value"), JsonProperty("is_owned_initial_value"), global::System.Text.Json.Serialization.JsonPropertyName("is_owned_initial_value")]
		public Boolean IsOwnedInitialValue
		{
			get =>  _IsOwnedInitialValueField;
			set =>  _IsOwnedInitialValueField = Validator.ValidateAndReturn(this, @"is_owned_initial_value",
				value, false);
		}
		IDictionary<global::System.String, object> IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();
	}
}
