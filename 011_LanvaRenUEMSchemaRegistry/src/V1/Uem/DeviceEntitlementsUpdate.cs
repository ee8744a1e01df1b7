/*
 * Holds one device entitlements update event: tenant, device and channel identifiers, a list of
 * attribute changes, a sequence number, and an optional customer identifier and evaluated resource
 * type. Each property setter passes the incoming value to Validator.ValidateAndReturn with its
 * schema field name and a flag saying whether null is allowed, then stores what comes back. The
 * Guid properties are hidden from JSON. Their string twins carry the Avro, protobuf and JSON names
 * and convert to and from text through ConvertLogicalType. Equality and hashing are both built
 * from one anonymous object that holds all seven members.
 */
using System;
using System.CodeDom.Compiler;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Avro;
using Avro.Specific;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;
using ProtoBuf;

#nullable enable
#pragma warning disable CS0660,CS0661
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
	using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
	
	/// <summary>
	/// The protobuf tags 1 to 7 on the members below identify fields on the wire, so renumbering or
	/// reusing a tag breaks reading of data written with the old numbering.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "UemDeviceEntitlementsUpdate", Origin = "uem.device_entitlements_update.proto", UseProtoMembersOnly = true)]
	[Alias("uem.device_entitlements_update", SchemaUri="avro://uem/device_entitlements_update")]
	public sealed class DeviceEntitlementsUpdate : global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, global::System.IEquatable<DeviceEntitlementsUpdate>, IValidatable, IValidatableInternal {
		private global::System.Guid _TenantUuidField;
		private global::System.Guid _DeviceUuidField;
		private global::System.Guid _ChannelUuidField;
		private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
		private long _SequenceNumberField;
		private global::System.Guid? _CustomerUuidField;
		private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? _EvaluatedResourceTypeField;

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		// SOURCE logicalType="uuid"
		public global::System.Guid TenantUuid {
			get => _TenantUuidField;
			// The final argument false marks tenant_uuid as non-nullable for the validator. Only
			// customer_uuid and evaluated_resource_type pass true instead.
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid {
			// If the conversion yields null, the getter returns DefaultValue.For<string>() in its
			// place rather than passing the null on to the serializer.
			get => ConvertLogicalType.ToSerializedUuid( TenantUuid ) ?? DefaultValue.For<string>();
			// If FromSerializedUuid gives null, DefaultValue.For<Guid>() is used instead, so this
			// required UUID is not left null. The result still goes through the TenantUuid setter
			// and its validation.
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		// SOURCE logicalType="uuid"
		public global::System.Guid DeviceUuid {
			get => _DeviceUuidField;
			set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
		}
		
		[Alias("device_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "device_uuid")]
		[global::Newtonsoft.Json.JsonProperty("device_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public string SerializedDeviceUuid {
			get => ConvertLogicalType.ToSerializedUuid( DeviceUuid ) ?? DefaultValue.For<string>();
			set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		// SOURCE logicalType="uuid"
		public global::System.Guid ChannelUuid {
			get => _ChannelUuidField;
			set => _ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
		}
		
		[Alias("channel_uuid", IsNullable = false)]
		[ProtoMember(3, Name = "channel_uuid")]
		[global::Newtonsoft.Json.JsonProperty("channel_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
		public string SerializedChannelUuid {
			get => ConvertLogicalType.ToSerializedUuid( ChannelUuid ) ?? DefaultValue.For<string>();
			set => ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[Alias("changes", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(4, Name = "changes")]
		[global::Newtonsoft.Json.JsonProperty("changes")]
		[System.Text.Json.Serialization.JsonPropertyName("changes")]
		// SOURCE logicalType="null"
		public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
			get => _ChangesField;
			set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
		}

		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(5, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		// SOURCE logicalType="null"
		public long SequenceNumber {
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		// SOURCE logicalType="uuid"
		public global::System.Guid? CustomerUuid {
			get => _CustomerUuidField;
			// Passing true lets null through as an accepted value, which matches IsNullable = true
			// on the serialized twin.
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(6, Name = "customer_uuid")]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		[NullWrappedValue]
		public string SerializedCustomerUuid {
			// Unlike the required UUIDs there is no default fallback here. A null CustomerUuid is
			// returned as null, and whatever FromSerializedUuid returns on set, null included, is
			// stored as is.
			get => ConvertLogicalType.ToSerializedUuid( CustomerUuid );
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[Alias("evaluated_resource_type", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(7, Name = "evaluated_resource_type")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_resource_type")]
		[System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
		// SOURCE logicalType="null"
		public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? EvaluatedResourceType {
			get => _EvaluatedResourceTypeField;
			set => _EvaluatedResourceTypeField = Validator.ValidateAndReturn(this, "evaluated_resource_type", value, true);
		}
        /// <summary>
        /// Each instance gets its own error dictionary, created with the object. It is reachable
        /// only through the IValidatableInternal interface, not through the public members.
        /// </summary>
        IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// object.Equals returns true for two nulls or the same reference and false when just one
        /// side is null. Otherwise it calls the overridden Equals(object).
        /// </summary>
        public static bool operator ==(DeviceEntitlementsUpdate? left, DeviceEntitlementsUpdate? right) => object.Equals(left, right);
        public static bool operator !=(DeviceEntitlementsUpdate? left, DeviceEntitlementsUpdate? right) => !object.Equals(left, right);
        /// <summary>
        /// other != null goes through the != operator above, which reaches object.Equals(other,
        /// null) and returns without calling back into this method, so the check does not recurse.
        /// </summary>
        public bool Equals(DeviceEntitlementsUpdate? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object? obj) => Equals(obj as DeviceEntitlementsUpdate);
		/// <summary>
		/// The hash code depends on every member. Changing any property after the instance is put
		/// in a hash set or used as a dictionary key leaves it stored under a stale hash.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		/// <summary>
		/// groupName is handed straight to Validator.ConvertErrorMap together with this instance.
		/// </summary>
		IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, groupName: groupName);

		/// <summary>
		/// Anonymous types compare each member with its default equality comparer. Changes is
		/// wrapped so that it is compared item by item: two events whose lists are separate
		/// instances with equal items are equal.
		/// </summary>
		private object GetUniqueKeys() => new {
			TenantUuid = this.TenantUuid,
			DeviceUuid = this.DeviceUuid,
			ChannelUuid = this.ChannelUuid,
			Changes = CollectionKey.Of(this.Changes),
			SequenceNumber = this.SequenceNumber,
			CustomerUuid = this.CustomerUuid,
			EvaluatedResourceType = this.EvaluatedResourceType
		};

		/// <summary>
		/// Copies members by name from any object through dynamic binding, so a missing member
		/// throws at run time. Each assignment runs through the validating setters above, and
		/// Changes takes value.Changes as given.
		/// </summary>
		private void SetUniqueKeys(object value) {
			TenantUuid = ((dynamic) value).TenantUuid;
			DeviceUuid = ((dynamic) value).DeviceUuid;
			ChannelUuid = ((dynamic) value).ChannelUuid;
			Changes = ((dynamic) value).Changes;
			SequenceNumber = ((dynamic) value).SequenceNumber;
			CustomerUuid = ((dynamic) value).CustomerUuid;
			EvaluatedResourceType = ((dynamic) value).EvaluatedResourceType;
		}
	}
}
#pragma warning restore CS0660,CS0661
#pragma warning restore
#nullable restore
