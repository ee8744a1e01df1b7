/*
 * Holds one member of a device local group as a name and SID pair, mapped to protobuf fields 1 and
 * 2 and to the JSON keys "name" and "sid". Each setter passes the incoming value through Validator
 * before storing it. The explicit ErrorMap gives each instance its own dictionary, and Validate
 * passes the instance itself to Validator.ConvertErrorMap. Equality and hashing both work on an
 * anonymous object built from Name and Sid, so instances compare by value.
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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceLocalGroupUser", Origin = "device_ns.local_group.proto")]
	public sealed class LocalGroupUser
		: global::System.IEquatable<LocalGroupUser>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	#pragma warning restore CS0169
	{
		private global::System.String _NameField;
		private global::System.String _SidField;
		[Alias("name", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "name")]
		[global::Newtonsoft.Json.JsonProperty("name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("name")]
		public global::System.String Name
		{
			get
			{
				return _NameField;
			}
			set
			{
				// The false argument matches IsNullable = false on the Alias attribute, and the
				// field receives whatever ValidateAndReturn returns rather than value directly.
				_NameField = Validator.ValidateAndReturn(this, "name", value, false);
			}
		}
		[Alias("sid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "sid")]
		[global::Newtonsoft.Json.JsonProperty("sid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sid")]
		public global::System.String Sid
		{
			get
			{
				return _SidField;
			}
			set
			{
				_SidField = Validator.ValidateAndReturn(this, "sid", value, false);
			}
		}
		IDictionary<string, Object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		/// <summary>
		/// object.Equals returns true for two nulls and false when only one side is null, and
		/// otherwise calls the virtual Equals, so neither operator needs its own null check.
		/// </summary>
		public static bool operator ==(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser left, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser right) { return object.Equals(left, right); }
		public static bool operator !=(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser left, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser right) { return !object.Equals(left, right); }
		public override bool Equals(object obj) { return Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser); }
		public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.LocalGroupUser other)
		{
			// This != is the overloaded operator, which reaches object.Equals(other, null); that
			// returns without calling back into this method, so there is no recursion.
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override int GetHashCode() { return GetUniqueKeys().GetHashCode(); }
		private object GetUniqueKeys()
		{
			// Anonymous types compare and hash by their property values, so equality is ordinal
			// and case-sensitive on both strings, and two instances whose fields are both null are
			// equal.
			return new { Name, Sid };
		}
		private void SetUniqueKeys(object value)
		{
			// Assigning through the setters runs the same validation, and the dynamic binding
			// throws at run time if value has no Name or Sid member.
			Name = ((dynamic)value).Name;
			Sid = ((dynamic)value).Sid;
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{ return Validator.ConvertErrorMap(this, null, groupName); }
	}
}
#pragma warning restore 1591
