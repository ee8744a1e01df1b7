/*
 * Holds one device event made of a tenant, a device, a sequence number, an optional customer and
 * an evaluated resource type, and exposes it to Avro, protobuf and both JSON libraries through
 * attributed properties. Each value lives in a private field, and each property setter passes the
 * incoming value to Validator.ValidateAndReturn with its schema field name and a nullability flag
 * before storing the result. Guid values are hidden from the serializers and paired with string
 * properties that convert to and from the serialized form. Equality and hashing compare all five
 * values at once through an anonymous key object.
 */
#pragma warning disable CS1591
#pragma warning disable CS1587
#pragma warning disable 105
#pragma warning disable 612
#pragma warning disable CS8019
#pragma warning disable CS9224
#pragma warning disable CS9227
#pragma warning disable IDE0059
#pragma warning disable IDE0073
#pragma warning disable IDE1006
#pragma warning disable SA1028
#pragma warning disable SA1121
#pragma warning disable SA1125
#pragma warning disable SA1134
#pragma warning disable SA1202
#pragma warning disable SA1204
#pragma warning disable SA1306
#pragma warning disable SA1307
#pragma warning disable SA1313
#pragma warning disable SA1507
#pragma warning disable SA1509

#region Usings
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using global::System.Collections.Immutable;
using global::Avro.IO;
using global::System.Text.Json.Serialization;
using global::Newtonsoft.Json;
using global::ProtoBuf;
using global::Avro.Specific;
#endregion
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Resource desired state changed events
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode(@"LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", @"8.2.9692.199")]
	[Alias(@"uem.device_desired_resources_touch", SchemaUri=@"avro://uem/device_desired_resources_touch")]
	[global::ProtoBuf.ProtoContract(Name = @"UemDeviceDesiredResourcesTouch", Origin = @"uem.device_desired_resources_touch.proto", UseProtoMembersOnly = true)]
	public sealed partial class DeviceDesiredResourcesTouch : global::System.IEquatable<DeviceDesiredResourcesTouch>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IDeviceEvent, global::LanvaRen.UEM.SchemaRegistry.IEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
	{
		/// <summary>
		/// The backing fields are assigned only inside the property setters below, so anything
		/// stored here has gone through Validator.ValidateAndReturn.
		/// </summary>
		private global::System.Guid _TenantUuidField;
		private global::System.Guid _DeviceUuidField;
		private long _SequenceNumberField;
		/// <summary>
		/// Nullable so that an absent customer can be held; its setter is the only one that passes
		/// true as the nullability flag.
		/// </summary>
		private global::System.Nullable<global::System.Guid> _CustomerUuidField;
		private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _EvaluatedResourceTypeField;
		/// <summary>
		/// Ignored by both JSON serializers, and it has no ProtoMember while the contract sets
		/// UseProtoMembersOnly, so the tenant reaches the wire only through SerializedTenantUuid.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnore]
		[global::Newtonsoft.Json.JsonIgnore]
		#pragma warning disable 169 // suppress warning for unused properties
		public global::System.Guid TenantUuid
		{
			get
			{
			    return this._TenantUuidField;
			}
			set
			{
				// The validator gets this instance, the schema name and false for not nullable;
				// the value it returns is what gets stored, not the raw argument.
				this._TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch, global::System.Guid>(this, "tenant_uuid", value, false);
			}
		}
		
		/// <summary>
		/// Used by Avro Binary Encoding of SpecificRecords
		/// </summary>
		[Alias(@"tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName(@"tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty(@"tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				// When the conversion yields null, DefaultValue.For<string>() is returned in its
				// place, so this non-nullable field is not handed to a serializer as null.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
			}
			set
			{
				// A null from the parse falls back to the default Guid, and the assignment goes
				// through TenantUuid so validation still runs on deserialized input.
				global::System.Nullable<global::System.Guid> nullableTenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				this.TenantUuid = nullableTenantUuid ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
			}
		}
		#pragma warning restore 169
		
		[global::System.Text.Json.Serialization.JsonIgnore]
		[global::Newtonsoft.Json.JsonIgnore]
		#pragma warning disable 169 // suppress warning for unused properties
		public global::System.Guid DeviceUuid
		{
			get
			{
			    return this._DeviceUuidField;
			}
			set
			{
				this._DeviceUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch, global::System.Guid>(this, "device_uuid", value, false);
			}
		}
		
		/// <summary>
		/// Used by Avro Binary Encoding of SpecificRecords
		/// </summary>
		[Alias(@"device_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = @"device_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName(@"device_uuid")]
		[global::Newtonsoft.Json.JsonProperty(@"device_uuid")]
		public string SerializedDeviceUuid
		{
			get
			{
				// Same conversion and null fallback as SerializedTenantUuid, applied to the
				// device.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
			}
			set
			{
				global::System.Nullable<global::System.Guid> nullableDeviceUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				this.DeviceUuid = nullableDeviceUuid ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
			}
		}
		#pragma warning restore 169
		
		/// <summary>
		/// A plain long has no string form, so this property is itself the serialized member,
		/// protobuf field 3.
		/// </summary>
		[Alias(@"sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = @"sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName(@"sequence_number")]
		[global::Newtonsoft.Json.JsonProperty(@"sequence_number")]
		public long SequenceNumber
		{
			get
			{
			    return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch, long>(this, "sequence_number", value, false);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonIgnore]
		[global::Newtonsoft.Json.JsonIgnore]
		#pragma warning disable 169 // suppress warning for unused properties
		public global::System.Nullable<global::System.Guid> CustomerUuid
		{
			get
			{
			    return this._CustomerUuidField;
			}
			set
			{
				// True is passed here because the schema marks customer_uuid as nullable, unlike
				// the other fields.
				this._CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch, global::System.Nullable<global::System.Guid>>(this, "customer_uuid", value, true);
			}
		}
		
		/// <summary>
		/// Used by Avro Binary Encoding of SpecificRecords
		/// </summary>
		[Alias(@"customer_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(4, Name = @"customer_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
		[global::Newtonsoft.Json.JsonProperty(@"customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				// No fallback on either side: a null CustomerUuid goes straight to the converter,
				// a null parse result is stored as null, and NullWrappedValue lets protobuf encode
				// that nullable value in a wrapper.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}
			set
			{
				this.CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		#pragma warning restore 169
		
		/// <summary>
		/// The enum is serialized directly as protobuf field 5, with no string counterpart.
		/// </summary>
		[Alias(@"evaluated_resource_type", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(5, Name = @"evaluated_resource_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName(@"evaluated_resource_type")]
		[global::Newtonsoft.Json.JsonProperty(@"evaluated_resource_type")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType EvaluatedResourceType
		{
			get
			{
			    return this._EvaluatedResourceTypeField;
			}
			set
			{
				this._EvaluatedResourceTypeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType>(this, "evaluated_resource_type", value, false);
			}
		}
		
		/// <summary>
		/// Each instance gets its own dictionary, reachable only through IValidatableInternal.
		/// </summary>
		global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();
		/// <summary>
		/// Object.Equals returns true for two nulls or the same reference, false when exactly one
		/// side is null, and otherwise calls the virtual Equals.
		/// </summary>
		public static bool operator ==(DeviceDesiredResourcesTouch? left, DeviceDesiredResourcesTouch? right)
		{
			return global::System.Object.Equals(left, right);
		}
		
		public static bool operator !=(DeviceDesiredResourcesTouch? left, DeviceDesiredResourcesTouch? right)
		{
			return !global::System.Object.Equals(left, right);
		}
		
		public bool Equals(DeviceDesiredResourcesTouch? other)
		{
			// The != here uses the operator above, which returns false for null through
			// Object.Equals without re-entering this method. For example, two events that agree on
			// tenant, device, customer and resource type but carry sequence numbers 7 and 8 are
			// not equal.
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		
		public override bool Equals(object? obj)
		{
			// The as cast yields null for any other type, which the typed overload turns into
			// false.
			return this.Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch);
		}
		
		public override int GetHashCode()
		{
			// All five values are settable and feed this hash, so an instance must not be changed
			// while it is a dictionary key or set member.
			return this.GetUniqueKeys().GetHashCode();
		}
		
		global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string? groupName)
		{
			// The null second argument and the caller's group name are handed on unchanged; the
			// result comes from Validator.ConvertErrorMap for this instance.
			return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesTouch>(this, null, groupName);
		}
		
		/// <summary>
		/// The anonymous type's Equals and GetHashCode combine all five members, which makes
		/// equality value-based over the whole event rather than by reference.
		/// </summary>
		private object GetUniqueKeys()
		{
			return new
			{
				this.TenantUuid,
				this.DeviceUuid,
				this.SequenceNumber,
				this.CustomerUuid,
				this.EvaluatedResourceType
			};
		}
		
		/// <summary>
		/// Members are bound by name at run time, so any object exposing these five names is
		/// accepted, and a missing one throws a RuntimeBinderException. Each assignment goes
		/// through its property setter, so every value is validated, in the order listed.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.DeviceUuid = value.DeviceUuid;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
			this.EvaluatedResourceType = value.EvaluatedResourceType;
		}
	}
}
#pragma warning restore CS8019
#pragma warning restore CS9224
#pragma warning restore CS9227
#pragma warning restore IDE0059
#pragma warning restore IDE0073
#pragma warning restore IDE1006
#pragma warning restore SA1028
#pragma warning restore SA1121
#pragma warning restore SA1125
#pragma warning restore SA1134
#pragma warning restore SA1202
#pragma warning restore SA1204
#pragma warning restore SA1306
#pragma warning restore SA1307
#pragma warning restore SA1313
#pragma warning restore SA1507
#pragma warning restore SA1509
