namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.organization_group_delete", SchemaUri = "avro://uem/organization_group_delete")]
    [global::ProtoBuf.ProtoContractAttribute(Name = "UemOrganizationGroupDelete", Origin = "uem.organization_group_delete.proto", UseProtoMembersOnly = true)]
    public sealed class OrganizationGroupDelete : IEquatable<OrganizationGroupDelete>, IEvent, IOrganizationGroupEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;

        private Guid _OrganizationGroupUuidField;

        private long _SequenceNumberField;

        private Guid? _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn<OrganizationGroupDelete, Guid>(this, "tenant_uuid", value, isNullable: false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public Guid OrganizationGroupUuid
        {
            get => this._OrganizationGroupUuidField;
            set
            {
                this._OrganizationGroupUuidField = Validator.ValidateAndReturn<OrganizationGroupDelete, Guid>(this, "organization_group_uuid", value, isNullable: false);
            }
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "organization_group_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
        public long SequenceNumber
        {
            get => this._SequenceNumberField;
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn<OrganizationGroupDelete, long>(this, "sequence_number", value, isNullable: false);
            }
        }

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public Guid? CustomerUuid
        {
            get => this._CustomerUuidField;
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<OrganizationGroupDelete, Guid?>(this, "customer_uuid", value, isNullable: true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        public static bool operator ==(OrganizationGroupDelete left, OrganizationGroupDelete right) => Equals(left, right);

        public static bool operator !=(OrganizationGroupDelete left, OrganizationGroupDelete right) => !Equals(left, right);

        public bool Equals(OrganizationGroupDelete other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as OrganizationGroupDelete);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid,
                OrganizationGroupUuid,
                SequenceNumber,
                CustomerUuid
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            OrganizationGroupUuid = value.OrganizationGroupUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
