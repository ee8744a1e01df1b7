/*
 * Holds one smart group's full state: tenant and group UUIDs, a list of attribute changes, a
 * sequence number and an optional customer UUID, each mapped to a snake_case name for protobuf and
 * both JSON libraries. The Guid properties are hidden from serializers, and string companions
 * convert to and from them, so both views share one backing field. Every setter passes its value
 * through Validator.ValidateAndReturn, with the field name and a nullability flag, before storing
 * it. Equality and hashing both use one key object built from all five values.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.smart_group_full_state", SchemaUri = "avro://uem/smart_group_full_state")]
	[global::ProtoBuf.ProtoContractAttribute(Name=@"UemSmartGroupFullState", Origin=@"uem.smart_group_full_state.proto", UseProtoMembersOnly = true)]
	public sealed class SmartGroupFullState : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, global::System.IEquatable<SmartGroupFullState>, IEvent, ISmartGroupEvent, IValidatable, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			// The false flag matches IsNullable = false on the serialized alias, and whatever the
			// validator returns is what gets stored.
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		
		[global::ProtoBuf.ProtoMemberAttribute(1, Name = @"tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			// When the conversion yields null, the getter falls back to DefaultValue.For<string>()
			// rather than passing the null on.
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			// Writing the string goes through TenantUuid, so deserialized input also meets the
			// Guid setter's validation. A null conversion becomes DefaultValue.For<Guid>().
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		
		private global::System.Guid _SmartGroupUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid SmartGroupUuid
		{
			get => _SmartGroupUuidField;
			set => _SmartGroupUuidField = Validator.ValidateAndReturn(this, "smart_group_uuid", value, false);
		}
		
		[global::ProtoBuf.ProtoMemberAttribute(2, Name = @"smart_group_uuid")]
		[Alias("smart_group_uuid", IsNullable = false)]
		[global::Newtonsoft.Json.JsonProperty("smart_group_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("smart_group_uuid")]
		public string SerializedSmartGroupUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(SmartGroupUuid) ?? DefaultValue.For<string>();
			// Same pattern as the tenant UUID: it routes through the validating SmartGroupUuid
			// setter and falls back to the default Guid on null.
			set => SmartGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		
		private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		[global::ProtoBuf.ProtoMemberAttribute(3, Name = @"attributes")]
		[Alias("attributes", IsNullable = false)]
		[global::Newtonsoft.Json.JsonProperty("attributes")]
		[global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get => _AttributesField;
			// The list reference is stored as returned by the validator. This code makes no copy.
			set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
		}

		private long _SequenceNumberField;
		[global::ProtoBuf.ProtoMemberAttribute(4, Name = @"sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		
		private global::System.Guid? _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			// True marks this as the one nullable field, matching IsNullable = true below.
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		
		[global::ProtoBuf.ProtoMemberAttribute(5, Name = @"customer_uuid")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[Alias("customer_uuid", IsNullable = true)]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			// Unlike the other UUIDs, neither accessor has a default fallback, so a null Guid maps
			// to whatever the conversion returns for null.
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		
		/// <summary>
		/// The static object.Equals checks reference and null on both sides first, then calls the
		/// override below.
		/// </summary>
		public static bool operator ==(SmartGroupFullState left, SmartGroupFullState right) => Equals(left, right);
		public static bool operator !=(SmartGroupFullState left, SmartGroupFullState right) => !Equals(left, right);
		
		/// <summary>
		/// Equality compares an anonymous object built from all five properties, and anonymous
		/// types compare each member with its default Equals. Attributes is wrapped, so two states
		/// holding equal contents in separate lists are equal.
		/// </summary>
		public bool Equals(SmartGroupFullState other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		
		/// <summary>
		/// The as-cast gives null for any other type, and Equals(SmartGroupFullState) then returns
		/// false.
		/// </summary>
		public override bool Equals(object obj) => Equals(obj as SmartGroupFullState);
		
		/// <summary>
		/// This uses the same key as Equals, so the hash changes whenever a property changes. Do
		/// not mutate an instance while it sits in a hash set or dictionary key.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		/// <summary>
		/// Each instance has its own error map, reachable only through the explicit interface.
		/// </summary>
		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		private object GetUniqueKeys() => new
		{
			TenantUuid,
			SmartGroupUuid,
			Attributes = CollectionKey.Of(Attributes),
			SequenceNumber,
			CustomerUuid
		};
		
		/// <summary>
		/// Members are read by name at run time, so input lacking one fails only when that line
		/// runs. Each assignment goes through its validating setter.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			SmartGroupUuid = value.SmartGroupUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
