namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using LanvaRen.UEM.SchemaRegistry;
    using LanvaRen.UEM.SchemaRegistry.Events;
    using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using global::Avro;
    using global::Avro.Specific;
    using Newtonsoft;
    using Newtonsoft.Json;
    using ProtoBuf;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_repository", SchemaUri="avro://uem/content_repository")]
    [ProtoContract(Name = "UemContentRepository", UseProtoMembersOnly=true, Origin = "uem.content_repository.proto")]
    public sealed class ContentRepository :
        ICreatable<ContentRepository, ContentRepositoryCreate>,
        IEntityRef<ContentRepository>,
        IDeletable<ContentRepository, ContentRepositoryDelete>,
        IUpdatable<ContentRepository, ContentRepositoryUpdate>,
        IFullStateCapturable<ContentRepository, ContentRepositoryFullState>,
        IHasOrganizationGroupUuid,
        IComparable<ContentRepository>,
        IEquatable<ContentRepository>,
        IAuditable,
        IContentEntity,
        IEntity,
        IHasDefinedUniqueKeys,
        IValidatable,
        IValidatableInternal
    {
        private Guid _TenantUuidField;
        private Guid _UuidField;
        private Audit _AuditField;
        private bool _AllowChildOrganizationGroupsField;
        private bool _MarkedForDeleteField;
        private string _NameField;
        private Guid _OrganizationGroupUuidField;
        private IList<Guid> _ParentOrganizationGroupUuidsField;
        private Guid? _CustomerUuidField;

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        ContentRepositoryCreate ICreatable<ContentRepository, ContentRepositoryCreate>.GetEventPayload(long sequenceNumber)
        {
            return new ContentRepositoryCreate
            {
                Content = this,
                SequenceNumber = sequenceNumber,
            };
        }

        ContentRepositoryDelete IDeletable<ContentRepository, ContentRepositoryDelete>.GetEventPayload(long sequenceNumber)
        {
            return new ContentRepositoryDelete
            {
                TenantUuid = this.TenantUuid,
                ContentRepositoryUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
        }

        ContentRepositoryUpdate IUpdatable<ContentRepository, ContentRepositoryUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new ContentRepositoryUpdate
            {
                TenantUuid = this.TenantUuid,
                ContentRepositoryUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
        }

        ContentRepositoryFullState IFullStateCapturable<ContentRepository, ContentRepositoryFullState>.GetEventPayload(long sequenceNumber)
        {
            return new ContentRepositoryFullState
            {
                TenantUuid = this.TenantUuid,
                ContentRepositoryUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set => this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [ProtoMember(1, Name="tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set =>
                this.TenantUuid =
                    ConvertLogicalType.FromSerializedUuid(value) is var val && val.HasValue
                        ? val.GetValueOrDefault()
                        : DefaultValue.For<Guid>();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid
        {
            get => this._UuidField;
            set => this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }

        [Alias("uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [ProtoMember(2, Name="uuid")]
        public string SerializedUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            set =>
                this.Uuid =
                    ConvertLogicalType.FromSerializedUuid(value) is var val && val.HasValue
                        ? val.GetValueOrDefault()
                        : DefaultValue.For<Guid>();
        }

        [Alias("audit", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        [ProtoMember(3, Name="audit")]
        public Audit Audit
        {
            get => this._AuditField;
            set => this._AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
        }

        [Alias("allow_child_organization_groups", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("allow_child_organization_groups")]
        [System.Text.Json.Serialization.JsonPropertyName("allow_child_organization_groups")]
        [ProtoMember(4, Name="allow_child_organization_groups")]
        public bool AllowChildOrganizationGroups
        {
            get => this._AllowChildOrganizationGroupsField;
            set =>
                this._AllowChildOrganizationGroupsField =
                    Validator.ValidateAndReturn(this, "allow_child_organization_groups", value, false);
        }

        [Alias("marked_for_delete", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("marked_for_delete")]
        [System.Text.Json.Serialization.JsonPropertyName("marked_for_delete")]
        [ProtoMember(5, Name="marked_for_delete")]
        public bool MarkedForDelete
        {
            get => this._MarkedForDeleteField;
            set => this._MarkedForDeleteField = Validator.ValidateAndReturn(this, "marked_for_delete", value, false);
        }

        [Alias("name", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [ProtoMember(6, Name="name")]
        public string Name
        {
            get => this._NameField;
            set => this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid OrganizationGroupUuid
        {
            get => this._OrganizationGroupUuidField;
            set => this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [ProtoMember(7, Name="organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set =>
                this.OrganizationGroupUuid =
                    ConvertLogicalType.FromSerializedUuid(value) is var val && val.HasValue
                        ? val.GetValueOrDefault()
                        : DefaultValue.For<Guid>();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<Guid> ParentOrganizationGroupUuids
        {
            get => this._ParentOrganizationGroupUuidsField;
            set => this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
        }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [ProtoMember(8, Name="parent_organization_group_uuids")]
        public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get => ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            set =>
                this.ParentOrganizationGroupUuids =
                    value
                        .Select(
                            val =>
                                ConvertLogicalType.FromSerializedUuid(val) is var val1 && val1.HasValue
                                    ? val1.GetValueOrDefault()
                                    : DefaultValue.For<Guid>())
                        .ToList();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get => this._CustomerUuidField;
            set => this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [ProtoMember(9, Name="customer_uuid")]
        [NullWrappedValue]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        public static bool operator == (ContentRepository left, ContentRepository right) =>
            object.Equals(left, right);

        public static bool operator != (ContentRepository left, ContentRepository right) =>
            !object.Equals(left, right);

        public int CompareTo(ContentRepository other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return 1;
            }

            var result = 0;
            result = this.Uuid.CompareTo(other.Uuid);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }

        public bool Equals(ContentRepository other)
        {
            return !(other is null) && GetUniqueKeys()
                .Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContentRepository);
        }

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
            Validator.ConvertErrorMap(this, null, groupName);

        object IEntityRef<ContentRepository>.UniqueKeys => GetUniqueKeys();

        object IUpdatable<ContentRepository, ContentRepositoryUpdate>.UniqueKeys
        {
            get => GetUniqueKeys();
            set => SetUniqueKeys(value);
        }

        private object GetUniqueKeys()
        {
            return new {Uuid};
        }

        private void SetUniqueKeys(object value)
        {
            this.Uuid = ((dynamic)value).Uuid;
        }
    }
}
