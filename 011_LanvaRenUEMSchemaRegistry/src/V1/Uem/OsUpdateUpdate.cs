namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	using global::Avro;
	using global::Avro.Specific;
	using Newtonsoft.Json;
	using ProtoBuf;
	using LanvaRen.UEM.Messaging;

	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), Alias("uem.os_update_update", SchemaUri = "avro://uem/os_update_update"), ProtoContract(Name = "UemOsUpdateUpdate", Origin = "uem.os_update_update.proto", UseProtoMembersOnly = true)]
    public sealed class OsUpdateUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<OsUpdateUpdate>, LanvaRen.UEM.SchemaRegistry.IEvent, LanvaRen.UEM.SchemaRegistry.V1.Uem.IOsUpdateEvent, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal
	{
		private System.Guid _TenantUuidField;
		private string _UpdateIdentifierField;
		private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
		private long _SequenceNumberField;
		private System.Guid? _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}

		[Alias("tenant_uuid", IsNullable = false), ProtoMember(1, Name = "tenant_uuid"), JsonProperty("tenant_uuid"), JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		[Alias("update_identifier", IsNullable = false), ProtoMember(2, Name = "update_identifier"), JsonProperty("update_identifier"), JsonPropertyName("update_identifier")]
		public string UpdateIdentifier
		{
			get => _UpdateIdentifierField;
			set => _UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value, false);
		}

		[Alias("changes", IsNullable = false), ProtoMember(3, Name = "changes"), JsonProperty("changes"), JsonPropertyName("changes")]
		public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
		{
			get => _ChangesField;
			set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
		}

		[Alias("sequence_number", IsNullable = false), ProtoMember(4, Name = "sequence_number"), JsonProperty("sequence_number"), JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}

		[Alias("customer_uuid", IsNullable = true), ProtoMember(5, Name = "customer_uuid"), ProtoBuf.NullWrappedValue, JsonProperty("customer_uuid"), JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(OsUpdateUpdate left, OsUpdateUpdate right) => Equals(left, right);

		public static bool operator !=(OsUpdateUpdate left, OsUpdateUpdate right) => !Equals(left, right);

		public bool Equals(OsUpdateUpdate other) => other != null && Equals(GetUniqueKeys(), other.GetUniqueKeys());

		public override bool Equals(System.Object obj) => Equals(obj as OsUpdateUpdate);

		public override System.Int32 GetHashCode() => GetUniqueKeys().GetHashCode();

		System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(System.String groupName) => Validator.ConvertErrorMap(this, null, groupName);

		private object GetUniqueKeys() => new { TenantUuid, UpdateIdentifier, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid };

		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			UpdateIdentifier = value.UpdateIdentifier;
			Changes = value.Changes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
