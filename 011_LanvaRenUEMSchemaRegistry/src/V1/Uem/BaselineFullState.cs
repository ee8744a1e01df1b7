/*
 * Holds one baseline full-state event: tenant, event and optional customer identifiers, a list of
 * attribute changes and a sequence number, each exposed under a snake_case name for Avro, protobuf
 * and both JSON libraries. Every setter runs the value through Validator.ValidateAndReturn before
 * storing it. Each Guid property is hidden from JSON and paired with a string property that
 * converts it both ways, so serializers see only the string form. Equality and hashing both read
 * one tuple of all five values, so equal events always hash alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Avro;
using Avro.Util;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.Messaging;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Because UseProtoMembersOnly is set, protobuf-net writes only members marked ProtoMember, so
	/// the string wrappers carry the identifiers at tags 1, 2 and 5 and the Guid properties are
	/// skipped.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.baseline_full_state", SchemaUri = "avro://uem/baseline_full_state")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemBaselineFullState", Origin = "uem.baseline_full_state.proto")]
	public sealed class BaselineFullState : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, IEquatable<BaselineFullState>, IBaselineEvent, IEvent, IValidatable, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;
		private global::System.Guid _UuidField;
		private global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		private global::System.Int64 _SequenceNumberField;
		private global::System.Guid? _CustomerUuidField;

		[System.Text.Json.Serialization.JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public global::System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value); }

		/// <summary>
		/// When a conversion returns null, the getter and setter fall back to the type's default,
		/// so the non-nullable identifier is never assigned null.
		/// </summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public global::System.String SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<global::System.String>(); set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }

		[System.Text.Json.Serialization.JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public global::System.Guid Uuid { get => _UuidField; set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value); }

		[Alias("uuid", IsNullable = false)]
		[ProtoMember(2, Name = "uuid")]
		[JsonProperty("uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public global::System.String SerializedUuid { get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<global::System.String>(); set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }

		/// <summary>
		/// Attributes has no string wrapper, so serializers read and write this list directly.
		/// </summary>
		[Alias("attributes", IsNullable = false)]
		[ProtoMember(3, Name = "attributes")]
		[JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes { get => _AttributesField; set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value); }

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(4, Name = "sequence_number")]
		[JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public global::System.Int64 SequenceNumber { get => _SequenceNumberField; set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value); }

		[System.Text.Json.Serialization.JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public global::System.Guid? CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }

		/// <summary>
		/// Unlike the required identifiers, there is no default fallback here, so a null customer
		/// id stays null in both directions, matching IsNullable = true.
		/// </summary>
		[Alias("customer_uuid", IsNullable = true)]
		[NullWrappedValue]
		[ProtoMember(5, Name = "customer_uuid")]
		[JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public global::System.String SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(CustomerUuid); set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }

		/// <summary>
		/// Each instance keeps its own error dictionary, and the explicit interface implementation
		/// keeps it off the public surface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// object.Equals settles null operands itself: two nulls are equal, and one null is
		/// unequal. Only when both are non-null does it call the Equals(object) override.
		/// </summary>
		public static bool operator ==(BaselineFullState left, BaselineFullState right) => object.Equals(left, right);
		public static bool operator !=(BaselineFullState left, BaselineFullState right) => !object.Equals(left, right);
		/// <summary>
		/// Two events are equal only if all five fields match. The tuple compares Attributes by
		/// contents, so two lists with the same changes make the events equal.
		/// </summary>
		public bool Equals(BaselineFullState other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		/// <summary>
		/// The as cast turns any other type into null, which the typed Equals rejects.
		/// </summary>
		public override bool Equals(object obj) => Equals(obj as BaselineFullState);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		/// <summary>
		/// ValueTuple compares element by element in this order, with each element's default
		/// equality.
		/// </summary>
		private object GetUniqueKeys() => (TenantUuid, Uuid, CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid);

		/// <summary>
		/// Each member is read by name through dynamic binding, so any object with these property
		/// names works. A missing member throws at run time, and each assignment still passes
		/// through the validating setters.
		/// </summary>
		private void SetUniqueKeys(object value)
		{
			TenantUuid = ((dynamic)value).TenantUuid;
			Uuid = ((dynamic)value).Uuid;
			Attributes = ((dynamic)value).Attributes;
			SequenceNumber = ((dynamic)value).SequenceNumber;
			CustomerUuid = ((dynamic)value).CustomerUuid;
		}
	}
}
