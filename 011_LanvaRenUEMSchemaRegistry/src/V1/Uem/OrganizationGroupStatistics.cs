namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.organization_group_statistics", SchemaUri = "avro://uem/organization_group_statistics")]
    [global::ProtoBuf.ProtoContractAttribute(Name = "UemOrganizationGroupStatistics", Origin = "uem.organization_group_statistics.proto", UseProtoMembersOnly = true)]
    public sealed class OrganizationGroupStatistics : IEquatable<OrganizationGroupStatistics>, IEvent, IOrganizationGroupEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;

        private Guid _CustomerUuidField;

        private int _CountField;

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn<OrganizationGroupStatistics, Guid>(this, "tenant_uuid", value, isNullable: false);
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
        public Guid CustomerUuid
        {
            get => this._CustomerUuidField;
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<OrganizationGroupStatistics, Guid>(this, "customer_uuid", value, isNullable: false);
            }
        }

        [Alias("customer_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "customer_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [Alias("count", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "count")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("count")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("count")]
        public int Count
        {
            get => this._CountField;
            set
            {
                this._CountField = Validator.ValidateAndReturn<OrganizationGroupStatistics, int>(this, "count", value, isNullable: false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        public static bool operator ==(OrganizationGroupStatistics left, OrganizationGroupStatistics right) => Equals(left, right);

        public static bool operator !=(OrganizationGroupStatistics left, OrganizationGroupStatistics right) => !Equals(left, right);

        public bool Equals(OrganizationGroupStatistics other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as OrganizationGroupStatistics);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid,
                CustomerUuid,
                Count
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            CustomerUuid = value.CustomerUuid;
            Count = value.Count;
        }
    }
}
