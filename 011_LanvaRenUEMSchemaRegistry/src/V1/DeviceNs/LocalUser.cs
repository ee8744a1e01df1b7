/*
 * Represents a device local user whose identity comes entirely from the SID of its optional
 * Windows part. Uuid is recomputed from Windows.Sid by ComputedValue.Md5Guid on every read and is
 * kept out of JSON. SerializedUuid exposes that Guid as the "uuid" protobuf field 2 and JSON key.
 * Ordering uses Uuid, while equality and hashing use the SID directly through an anonymous object.
 * The Windows setter runs Validator.ValidateAndReturn, and Validate hands the instance to
 * Validator.ConvertErrorMap.
 */
#pragma warning disable 1591
using Avro;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceLocalUser", Origin = "device_ns.local_user.proto")]
	[Alias("device_ns.local_user", SchemaUri = "avro://device_ns/local_user")]
	public sealed class LocalUser
		: global::System.IComparable<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser>, global::System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IForceGenerateItemDiff, IValidatable, IValidatableInternal
	#pragma warning restore CS0169
	{
		private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUserWindows _WindowsField;
		[Alias("windows", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(1, Name = "windows")]
		[global::Newtonsoft.Json.JsonProperty("windows")]
		[global::System.Text.Json.Serialization.JsonPropertyName("windows")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUserWindows Windows
		{
			get
			{
				return _WindowsField;
			}
			set
			{
				// The true argument matches IsNullable = true on the Alias attribute.
				_WindowsField = Validator.ValidateAndReturn(this, "windows", value, true);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid Uuid
		{
			get
			{
				// Uuid has no backing field. When Windows is null, the ?. operator passes a null
				// SID to Md5Guid instead of throwing.
				return ComputedValue.Md5Guid(@Windows?.@Sid);
			}
		}
		[Alias("uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "uuid")]
		[global::Newtonsoft.Json.JsonProperty("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public string SerializedUuid
		{
		get
		{
			// The ?? operator falls back to DefaultValue.For<string>() only when ToSerializedUuid
			// returns null.
			return ConvertLogicalType.ToSerializedUuid(@Uuid) ?? DefaultValue.For<string>();
		}
		// The setter discards its input, so an incoming uuid is dropped and later reads still
		// reflect Windows.Sid.
		private set
		{ }
		}
		IDictionary<string, Object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser left, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser right) { return object.Equals(left, right); }
		public static bool operator !=(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser left, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser right) { return !object.Equals(left, right); }
		public int CompareTo(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser other)
		{ if (other == null) { return 1; }
			var value = 0;
			value = Uuid.CompareTo(other.Uuid); if (value != 0) { return value; }
			return 0;
		}
		public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj) { return Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalUser); }
		public override int GetHashCode() { return GetUniqueKeys().GetHashCode(); }
		private object GetUniqueKeys()
		{
			// Equality keys on the raw SID rather than on Uuid. Two users with no Windows part, or
			// whose SIDs are both null, compare equal.
			return new { WindowsSid = Windows?.Sid };
		}
		private void SetUniqueKeys(object value)
		{
			// With no Windows part, the incoming key is dropped and no LocalUserWindows is
			// created.
			if ((Windows != null))
			{
				Windows.Sid = ((dynamic)value).WindowsSid;
			}
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{ return Validator.ConvertErrorMap(this, null, groupName); }
	}
}
#pragma warning restore 1591
