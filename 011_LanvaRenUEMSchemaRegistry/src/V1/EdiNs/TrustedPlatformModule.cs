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
using LanvaRen.UEM.Messaging.Avro;
using LanvaRen.UEM.Messaging.Avro.Serializable;
using LanvaRen.UEM.Messaging.Avro.Serializable.Json;
using LanvaRen.UEM.Messaging.Avro.Serializable.SchemaInformation;
using LanvaRen.UEM.Messaging.Protobuf;
using LanvaRen.UEM.Messaging.Protobuf.Serializable;
using LanvaRen.UEM.Messaging.Shared;
using LanvaRen.UEM.Messaging.Shared.Serializable;
using LanvaRen.UEM.SchemaRegistry.Compatibility;
using LanvaRen.UEM.SchemaRegistry.V1.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
	[ProtoContract(UseProtoMembersOnly = true, Name = @"EdiTrustedPlatformModule", Origin = "edi_ns.trusted_platform_module.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias(@"edi_ns.trusted_platform_module", SchemaUri = @"avro://edi_ns/trusted_platform_module")]
	public sealed class TrustedPlatformModule : IEquatable<TrustedPlatformModule>, IEDIEntity
	{
		public static bool operator ==(TrustedPlatformModule left, TrustedPlatformModule right) => Object.Equals(left, right);
		public static bool operator !=(TrustedPlatformModule left, TrustedPlatformModule right) => !Object.Equals(left, right);
		public bool Equals(TrustedPlatformModule other) => ((object) other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as TrustedPlatformModule);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<System.String, object> IValidatable.Validate(System.String groupName) => Validator.ConvertErrorMap(this, default, groupName);
		private object GetUniqueKeys() => new CompositeKey<Guid, System.String, System.Version, System.String, System.Version, System.String, Boolean, Boolean, Boolean>(DeviceUuid, ManufacturerId, ManufacturerVersion, ManufacturerVersionInfo, PhysicalPresenceVersion, SpecVersion, IsActivatedInitialValue, IsEnabledInitialValue, IsOwnedInitialValue);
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
		private System.Guid _DeviceUuidField;
		private System.String _ManufacturerIdField;
		private System.Version _ManufacturerVersionField;
		private System.String _ManufacturerVersionInfoField;
		private System.Version _PhysicalPresenceVersionField;
		private System.String _SpecVersionField;
		private Boolean _IsActivatedInitialValueField;
		private Boolean _IsEnabledInitialValueField;
		private Boolean _IsOwnedInitialValueField;

		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid DeviceUuid
		{
			get =>  _DeviceUuidField;
			set =>  _DeviceUuidField = Validator.ValidateAndReturn(this, @"device_uuid",
				value, false);
		}
		[Alias(@"device_uuid", IsNullable = false), ProtoMember(1, Name = @"device_uuid"), JsonProperty("device_uuid"), System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public System.String SerializedDeviceUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<System.String>();
			set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}
		[Alias(@"manufacturer_id", IsNullable = false), ProtoMember(2, Name = @"manufacturer_id"), JsonProperty("manufacturer_id"), System.Text.Json.Serialization.JsonPropertyName("manufacturer_id")]
		public System.String ManufacturerId
		{
			get =>  _ManufacturerIdField;
			set =>  _ManufacturerIdField = Validator.ValidateAndReturn(this, @"manufacturer_id",
				value, false);
		}
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public System.Version ManufacturerVersion
		{
			get =>  _ManufacturerVersionField;
			set =>  _ManufacturerVersionField = Validator.ValidateAndReturn(this, @"manufacturer_version",
				value, false);
		}
		[Alias(@"manufacturer_version", IsNullable = false), ProtoMember(3, Name = @"manufacturer_version"), JsonProperty("manufacturer_version"), System.Text.Json.Serialization.JsonPropertyName("manufacturer_version")]
		public System.String SerializedManufacturerVersion
		{
			get => ConvertLogicalType.ToSerializedVersion(ManufacturerVersion) ?? DefaultValue.For<System.String>();
			set => ManufacturerVersion = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<System.Version>();
		}
		[Alias(@"manufacturer_version_info", IsNullable = false), ProtoMember(4, Name = @"manufacturer_version_info"), JsonProperty("manufacturer_version_info"), System.Text.Json.Serialization.JsonPropertyName("manufacturer_version_info")]
		public System.String ManufacturerVersionInfo
		{
			get =>  _ManufacturerVersionInfoField;
			set =>  _ManufacturerVersionInfoField = Validator.ValidateAndReturn(this, @"manufacturer_version_info",
				value, false);
		}
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public System.Version PhysicalPresenceVersion
		{
			get =>  _PhysicalPresenceVersionField;
			set =>  _PhysicalPresenceVersionField = Validator.ValidateAndReturn(this, @"physical_presence_version",
				value, false);
		}
		[Alias(@"physical_presence_version", IsNullable = false), ProtoMember(5, Name = @"physical_presence_version"), JsonProperty("physical_presence_version"), System.Text.Json.Serialization.JsonPropertyName("physical_presence_version")]
		public System.String SerializedPhysicalPresenceVersion
		{
			get => ConvertLogicalType.ToSerializedVersion(PhysicalPresenceVersion) ?? DefaultValue.For<System.String>();
			set => PhysicalPresenceVersion = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<System.Version>();
		}
		[Alias(@"spec_version", IsNullable = false), ProtoMember(6, Name = @"spec_version"), JsonProperty("spec_version"), System.Text.Json.Serialization.JsonPropertyName("spec_version")]
		public System.String SpecVersion
		{
			get =>  _SpecVersionField;
			set =>  _SpecVersionField = Validator.ValidateAndReturn(this, @"spec_version",
				value, false);
		}
		[Alias(@"is_activated_initial_value", IsNullable = false), ProtoMember(7, Name = @"is_activated_initial_value"), JsonProperty("is_activated_initial_value"), System.Text.Json.Serialization.JsonPropertyName("is_activated_initial_value")]
		public Boolean IsActivatedInitialValue
		{
			get =>  _IsActivatedInitialValueField;
			set =>  _IsActivatedInitialValueField = Validator.ValidateAndReturn(this, @"is_activated_initial_value",
				value, false);
		}
		[Alias(@"is_enabled_initial_value", IsNullable = false), ProtoMember(8, Name = @"is_enabled_initial_value"), JsonProperty("is_enabled_initial_value"), System.Text.Json.Serialization.JsonPropertyName("is_enabled_initial_value")]
		public Boolean IsEnabledInitialValue
		{
			get =>  _IsEnabledInitialValueField;
			set =>  _IsEnabledInitialValueField = Validator.ValidateAndReturn(this, @"is_enabled_initial_value",
				value, false);
		}
		[Alias(@"is_owned_initial_value", IsNullable = false), ProtoMember(9, Name = @"is_owned_initial_value"), JsonProperty("is_owned_initial_value"), System.Text.Json.Serialization.JsonPropertyName("is_owned_initial_value")]
		public Boolean IsOwnedInitialValue
		{
			get =>  _IsOwnedInitialValueField;
			set =>  _IsOwnedInitialValueField = Validator.ValidateAndReturn(this, @"is_owned_initial_value",
				value, false);
		}
		IDictionary<System.String, object> IValidatableInternal.ErrorMap {get;}
	}
}
