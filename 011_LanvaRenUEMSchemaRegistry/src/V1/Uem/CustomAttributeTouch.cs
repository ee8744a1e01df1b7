/*
 * Models one custom-attribute touch event with five fields, mapped to Protobuf and both JSON
 * libraries under snake_case names. Each property setter passes its value through
 * Validator.ValidateAndReturn with the wire field name and a nullability flag, then stores the
 * returned value. The two Guid fields reach serializers only as strings converted by
 * ConvertLogicalType, while the Guid properties themselves are hidden from JSON. Equality and
 * hashing compare all five field values at once through an anonymous object.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.custom_attribute_touch", SchemaUri = "avro://uem/custom_attribute_touch")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemCustomAttributeTouch", Origin="uem.custom_attribute_touch.proto")]
	public sealed class CustomAttributeTouch : global::System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ICustomAttributeEvent, IEvent, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// Backing fields hold whatever ValidateAndReturn returned, which is not necessarily the
		/// raw value assigned.
		/// </summary>
		private global::System.Guid _TenantUuidField;
		private string _ApplicationGroupNameField;
		private string _NameField;
		private long _SequenceNumberField;
		private global::System.Nullable<global::System.Guid> _CustomerUuidField;

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			// The false flag tells the validator that tenant_uuid is not nullable.
			set => _TenantUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch, global::System.Guid>(this, "tenant_uuid", value, false);
		}

		[Alias("tenant_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute((int)1, Name="tenant_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		public string SerializedTenantUuid
		{
			// When conversion yields null, the getter falls back to DefaultValue.For<string>()
			// instead of returning null.
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			// A null conversion result becomes the Guid default and is then assigned through
			// TenantUuid, so it is still validated.
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[Alias("application_group_name", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute((int)2, Name="application_group_name")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("application_group_name")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("application_group_name")]
		public string ApplicationGroupName
		{
			get => _ApplicationGroupNameField;
			set => _ApplicationGroupNameField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch, string>(this, "application_group_name", value, false);
		}

		[Alias("name", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute((int)3, Name="name")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("name")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
		public string Name
		{
			get => _NameField;
			set => _NameField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch, string>(this, "name", value, false);
		}

		[Alias("sequence_number", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute((int)4, Name="sequence_number")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch, long>(this, "sequence_number", value, false);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Nullable<global::System.Guid> CustomerUuid
		{
			get => _CustomerUuidField;
			// The true flag matches IsNullable=true on the customer_uuid alias, so null is passed
			// to the validator as a permitted value.
			set => _CustomerUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch, global::System.Nullable<global::System.Guid>>(this, "customer_uuid", value, true);
		}

		[Alias("customer_uuid", IsNullable=true)]
		[global::ProtoBuf.ProtoMember((int)5, Name="customer_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
		public string SerializedCustomerUuid
		{
			// Unlike SerializedTenantUuid, there is no default fallback here, so a null
			// CustomerUuid stays null.
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		/// <summary>
		/// Each instance gets its own dictionary, created at construction and reachable only
		/// through the IValidatableInternal interface.
		/// </summary>
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		/// <summary>
		/// object.Equals handles null on either side before calling the virtual Equals, so two null
		/// references compare equal.
		/// </summary>
		public static bool operator ==(CustomAttributeTouch left, CustomAttributeTouch right) => object.Equals(left, right);
		public static bool operator !=(CustomAttributeTouch left, CustomAttributeTouch right) => !object.Equals(left, right);
		/// <summary>
		/// Anonymous types compare member by member, so two instances with the same tenant, group,
		/// name, sequence 7 and both null customers are equal.
		/// </summary>
		public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CustomAttributeTouch);
		/// <summary>
		/// This hashes the same anonymous object that Equals compares, so it stays consistent with
		/// Equals; changing any field changes the hash.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, key: null, groupName);
		private object GetUniqueKeys() => new { TenantUuid, ApplicationGroupName, Name, SequenceNumber, CustomerUuid };

		private void SetUniqueKeys(dynamic value)
		{
			// Each value goes through its property setter, so it is validated again; dynamic
			// binding means a missing member fails only at runtime.
			TenantUuid = value.TenantUuid;
			ApplicationGroupName = value.ApplicationGroupName;
			Name = value.Name;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
