#pragma warning disable CA1050 // Declare types in namespaces
#nullable enable

using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;

#pragma warning restore CA1050 // Declare types in namespaces

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.configuration_full_state", SchemaUri = "avro://uem/configuration_full_state")]
[ProtoBuf.ProtoContract(Name = "UemConfigurationFullState", UseProtoMembersOnly=true, Origin="uem.configuration_full_state.proto")]
public sealed class ConfigurationFullState : IFullStateEvent, System.IEquatable<ConfigurationFullState>, IConfigurationEvent, IEvent, IValidatable, IValidatableInternal
{
	private System.Guid _TenantUuidField;
	private System.Guid _OrganizationGroupUuidField;
	private IList<AttributeChange> _AttributesField;
	private long _SequenceNumberField;
	private System.Guid? _CustomerUuidField;

	[Newtonsoft.Json.JsonIgnore]
	[System.Text.Json.Serialization.JsonIgnore]
	public System.Guid TenantUuid
	{
		get => _TenantUuidField;
		set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
	}

	[Alias("tenant_uuid", IsNullable = false)]
	[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
	[Newtonsoft.Json.JsonProperty("tenant_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
	public string SerializedTenantUuid
	{
		get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
		set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
	}

	[Newtonsoft.Json.JsonIgnore]
	[System.Text.Json.Serialization.JsonIgnore]
	public System.Guid OrganizationGroupUuid
	{
		get => _OrganizationGroupUuidField;
		set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
	}

	[Alias("organization_group_uuid", IsNullable = false)]
	[ProtoBuf.ProtoMember(2, Name = "organization_group_uuid")]
	[Newtonsoft.Json.JsonProperty("organization_group_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
	public string SerializedOrganizationGroupUuid
	{
		get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
		set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
	}

	[Alias("attributes", IsNullable = false)]
	[ProtoBuf.ProtoMember(3, Name = "attributes")]
	[Newtonsoft.Json.JsonProperty("attributes")]
	[System.Text.Json.Serialization.JsonPropertyName("attributes")]
	public IList<AttributeChange> Attributes
	{
		get => _AttributesField;
		set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
	}

	[Alias("sequence_number", IsNullable = false)]
	[ProtoBuf.ProtoMember(4, Name = "sequence_number")]
	[Newtonsoft.Json.JsonProperty("sequence_number")]
	[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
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

	[Alias("customer_uuid", IsNullable = true)]
	[ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
	[ProtoBuf.NullWrappedValue]
	[Newtonsoft.Json.JsonProperty("customer_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
	public string? SerializedCustomerUuid
	{
		get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
		set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
	}

	IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

	public static bool operator ==(ConfigurationFullState? left, ConfigurationFullState? right) => Equals(left, right);

	public static bool operator !=(ConfigurationFullState? left, ConfigurationFullState? right) => !Equals(left, right);

	public bool Equals(ConfigurationFullState? other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

	public override bool Equals(object? obj) => Equals(obj as ConfigurationFullState);

	public override int GetHashCode() => GetUniqueKeys().GetHashCode();

	IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) =>
		Validator.ConvertErrorMap(this, null, groupName);

	object GetUniqueKeys() => new { TenantUuid, OrganizationGroupUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };

	void SetUniqueKeys(dynamic value)
	{
		TenantUuid = value.TenantUuid;
		OrganizationGroupUuid = value.OrganizationGroupUuid;
		Attributes = value.Attributes;
		SequenceNumber = value.SequenceNumber;
		CustomerUuid = value.CustomerUuid;
	}
}
