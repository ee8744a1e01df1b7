using System.CodeDom.Compiler;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.organization_group_update", SchemaUri="avro://uem/organization_group_update")]
    [ProtoContractAttribute(UseProtoMembersOnly = true, Name="UemOrganizationGroupUpdate", Origin = "uem.organization_group_update.proto")]
    public sealed class OrganizationGroupUpdate :  LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, IEquatable<OrganizationGroupUpdate>, IEvent, IOrganizationGroupEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;

        private System.Guid _OrganizationGroupUuidField;

        private IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;

        private long _SequenceNumberField;

        private System.Nullable<System.Guid> _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

       [Alias("tenant_uuid", IsNullable = false)]
       [ProtoMemberAttribute(1, Name = "tenant_uuid")]
       [JsonProperty("tenant_uuid")]
       [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
       public string SerializedTenantUuid
       {
        get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
        set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
       }

        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get => _OrganizationGroupUuidField;
            set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
        }

       [Alias("organization_group_uuid", IsNullable = false)]
       [ProtoMemberAttribute(2, Name = "organization_group_uuid")]
       [JsonProperty("organization_group_uuid")]
       [global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
       public string SerializedOrganizationGroupUuid
       {
        get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
        set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
       }

       [Alias("changes", IsNullable = false)]
        [ProtoMemberAttribute(3, Name = "changes")]
        [JsonProperty("changes")]
        [global::System.Text.Json.Serialization.JsonPropertyName("changes")]
        public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
        {
            get => _ChangesField;
            set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
        }

       [Alias("sequence_number", IsNullable = false)]
        [ProtoMemberAttribute(4, Name = "sequence_number")]
       [JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

       [Alias("customer_uuid", IsNullable = true)]
       [ProtoMemberAttribute(5, Name = "customer_uuid")]
       [NullWrappedValueAttribute]
       [JsonProperty("customer_uuid")]
       [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
       public string SerializedCustomerUuid
       {
        get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
        set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
       }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(OrganizationGroupUpdate? left, OrganizationGroupUpdate? right) => object.Equals(left, right);

        public static bool operator !=(OrganizationGroupUpdate? left, OrganizationGroupUpdate? right) => !object.Equals(left, right);

        public bool Equals(OrganizationGroupUpdate? other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object? obj) => Equals(obj as OrganizationGroupUpdate);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => (this.TenantUuid, this.OrganizationGroupUuid, CollectionKey.Of(this.Changes), this.SequenceNumber, this.CustomerUuid);

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;

            OrganizationGroupUuid = value.OrganizationGroupUuid;

            Changes = value.Changes;

            SequenceNumber = value.SequenceNumber;

            CustomerUuid = value.CustomerUuid;
        }
    }
}
