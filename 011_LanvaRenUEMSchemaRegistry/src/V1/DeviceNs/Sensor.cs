/*
 * Describes one sensor result from a device: its name, script version, textual value, execution
 * time and result data type, mapped to protobuf fields 1 to 5 and to both JSON libraries. The Guid
 * and DateTimeOffset values are hidden from JSON and travel as strings through
 * SerializedVersionUuid and SerializedExecutedAt. The setters of those string properties convert
 * the text and then call the typed setters, so validation still runs. Every setter stores what
 * Validator.ValidateAndReturn returns. Identity is the name alone: Equals, GetHashCode, the
 * operators and CompareTo look only at Name, so two readings of one sensor with different values
 * count as equal.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	///<summary>
	/// Generated from device_ns.sensor.proto (Avro: Sensor)
	///</summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true,Name="DeviceSensor",Origin="device_ns.sensor.proto")]
	[Alias("device_ns.sensor",SchemaUri="avro://device_ns/sensor")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper","PartialMethodWithSinglePart")]
	public sealed class Sensor:
		global::System.IComparable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor>
		,global::System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor>
		,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity
		,IHasDefinedUniqueKeys
		,IValidatableInternal
	{
		#region Fields
		/// <summary>
		/// Sole key field; the other four fields take no part in equality, hashing or ordering.
		/// </summary>
		private string _NameField;
		private global::System.Guid _VersionUuidField;
		private string _ValueField;
		private global::System.DateTimeOffset _ExecutedAtField;
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedSensorResponseType _DataTypeField;
		#endregion
		#region Properties
		///<summary>
		/// The sensor's name.
		///</summary>
		[Alias("name",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(1,Name="name")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("name")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
		public string Name
		{
			get
			{
				return this._NameField;
			}
			set
			{
				this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
			}
		}
		///<summary>
		/// Sensor script versioning as UUID.
		///</summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid VersionUuid
		{
			get
			{
				return this._VersionUuidField;
			}
			set
			{
				// Validated under the schema name version_uuid even though this property carries
				// no serializer attributes; the string property below carries the value on the
				// wire, and its setter ends up here.
				this._VersionUuidField = Validator.ValidateAndReturn(this, "version_uuid", value, false);
			}
		}
		///<summary>
		/// The serialized VersionUuid property.
		///</summary>
		///<summary>
		/// Sensor script versioning as UUID.
		///</summary>
		[Alias("version_uuid",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(2,Name="version_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("version_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("version_uuid")]
		public string SerializedVersionUuid
		{
			get
			{
				// A null from the converter is replaced by DefaultValue.For<string>() before the
				// value reaches the serializer.
				return (LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.VersionUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>());
			}
			set
			{
				// When the converter returns no value, DefaultValue.For<Guid>() is assigned
				// instead, and either way the assignment goes through VersionUuid so its
				// validation applies.
				global::System.Guid? @__value_ = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				this.VersionUuid = (@__value_.HasValue ? @__value_.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>());
			}
		}
		///<summary>
		/// Sensor's result.
		///</summary>
		[Alias("value",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(3,Name="value")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("value")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("value")]
		public string Value
		{
			get
			{
				return this._ValueField;
			}
			set
			{
				this._ValueField = Validator.ValidateAndReturn(this, "value", value, false);
			}
		}
		///<summary>
		/// Timestamp indicating when was the sensor's script executed.
		///</summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.DateTimeOffset ExecutedAt
		{
			get
			{
				return this._ExecutedAtField;
			}
			set
			{
				this._ExecutedAtField = Validator.ValidateAndReturn(this, "executed_at", value, false);
			}
		}
		///<summary>
		/// The serialized ExecutedAt property.
		///</summary>
		///<summary>
		/// Timestamp indicating when was the sensor's script executed.
		///</summary>
		[Alias("executed_at",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(4,Name="executed_at")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("executed_at")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("executed_at")]
		public string SerializedExecutedAt
		{
			get
			{
				// Same pattern as SerializedVersionUuid, using the ISO 8601 UTC helpers for
				// formatting and the string default as fallback.
				return (LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.ExecutedAt) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>());
			}
			set
			{
				global::System.DateTimeOffset? @__value_ = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
				// When the conversion has no value, the DateTimeOffset default from DefaultValue
				// is assigned, again through the ExecutedAt setter.
				this.ExecutedAt = (@__value_.HasValue ? @__value_.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.DateTimeOffset>());
			}
		}
		///<summary>
		/// Sensor execution result data type.
		///</summary>
		[Alias("data_type",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(5,Name="data_type")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("data_type")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("data_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedSensorResponseType DataType
		{
			get
			{
				return this._DataTypeField;
			}
			set
			{
				// Until first set, the field holds the enum's zero value, as any unset enum field
				// does.
				this._DataTypeField = Validator.ValidateAndReturn(this, "data_type", value, false);
			}
		}
		#endregion
		#region IValidatableInternal
		/// <inheritdoc />
		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
		#region operators
		///<summary>
		/// operator == - compare by entity keys
		///</summary>
		public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor right)
		{
			return object.Equals(left,right);
		}
		///<summary>
		/// operator != - compare by entity keys
		///</summary>
		public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor right)
		{
			return !object.Equals(left,right);
		}
		///<summary>
		/// Compares by entity keys
		///</summary>
		public int CompareTo(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor other)
		{
			if (other == null)
			{
				return 1;
			}
			var __result = 0;
			// String.CompareTo is culture-sensitive and needs this.Name to be non-null; a null
			// other.Name sorts first, so a Name of "cpu" compared with a null name gives 1.
			__result = this.Name.CompareTo(other.Name);
			if (__result != 0)
			{
				return __result;
			}
			// Only Name is compared, so sensors with the same name sort as equal whatever their
			// other fields hold.
			return 0;
		}
		///<summary>
		/// Equality based on defined Avro keys
		///</summary>
		public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor other)
		{
			// Anonymous-type equality compares Name with the default string comparer, which is
			// ordinal and case-sensitive, so "CPU" and "cpu" are different sensors here.
			return ReferenceEquals(other,null) == false && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor);
		}
		/// <inheritdoc />
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		#endregion
		#region IValidatableInternal Members
		/// <inheritdoc />
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this,null, groupName);
		}
		#endregion

		#region private unique key helpers

		private object GetUniqueKeys() { return new { this.Name }; }
		/// <summary>
		/// Assigns through the Name setter, so validation runs for the new key; the argument needs
		/// a Name member readable at run time.
		/// </summary>
		private void SetUniqueKeys(object value) { Name = (string) ((dynamic)value).Name; }
		#endregion
	}
}
#pragma warning restore CS0612
#pragma warning restore 1591
#nullable restore
