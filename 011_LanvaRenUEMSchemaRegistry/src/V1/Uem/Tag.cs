namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using global::LanvaRen.UEM.SchemaRegistry;
    using global::LanvaRen.UEM.SchemaRegistry.Events;
    using global::System.Collections.Immutable;
    using global::System.Linq;
    using global::System.Reflection;

    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.tag", SchemaUri = @"avro://uem/tag")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemTag", Origin = "uem.tag.proto")]
    public sealed class Tag : ICreatable<Tag, TagCreate>, IEntityRef<Tag>, IDeletable<Tag, TagDelete>, IUpdatable<Tag, TagUpdate>, IFullStateCapturable<Tag, TagFullState>, IHasOrganizationGroupUuid, global::System.IComparable<Tag>, global::System.IEquatable<Tag>, IAuditable, IEntity, IHasDefinedUniqueKeys, ITagEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _UuidField;

        private global::System.Guid _TenantUuidField;

        private string _NameField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        private global::System.Guid _OrganizationGroupUuidField;

        private global::System.Collections.Generic.IList<global::System.Guid> _ParentOrganizationGroupUuidsField;

        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Guid Uuid
        {
            get
            {
                return this._UuidField;
            }
            set
            {
                this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
            }
        }

        [Alias("uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = "uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.Uuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [Alias("name", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = "name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return this._NameField;
            }
            set
            {
                this._NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: false);
            }
        }

        [Alias("audit", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(4, Name = "audit")]
        [global::Newtonsoft.Json.JsonProperty("audit")]
        [global::System.Text.Json.Serialization.JsonPropertyName("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get
            {
                return this._AuditField;
            }
            set
            {
                this._AuditField = Validator.ValidateAndReturn(this, "audit", value, isNullable: false);
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Guid OrganizationGroupUuid
        {
            get
            {
                return this._OrganizationGroupUuidField;
            }
            set
            {
                this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, isNullable: false);
            }
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(5, Name = "organization_group_uuid")]
        [global::Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.OrganizationGroupUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Collections.Generic.IList<global::System.Guid> ParentOrganizationGroupUuids
        {
            get
            {
                return this._ParentOrganizationGroupUuidsField;
            }
            set
            {
                this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, isNullable: false);
            }
        }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(6, Name = "parent_organization_group_uuids")]
        [global::Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [global::System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get
            {
                return global::System.Linq.Enumerable.Select(this.ParentOrganizationGroupUuids, val => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                this.ParentOrganizationGroupUuids = System.Linq.Enumerable.Select(value, val => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(7, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                this.CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        TagCreate global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Tag, TagCreate>.GetEventPayload(long sequenceNumber)
        {
            return new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TagCreate
            {
                Tag = this,
                SequenceNumber = sequenceNumber
            };
        }

        TagDelete global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Tag, TagDelete>.GetEventPayload(long sequenceNumber)
        {
            return new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TagDelete
            {
                TenantUuid = this.TenantUuid,
                TagUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }

        object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Tag>.UniqueKeys
        {
            get
            {
                return this.GetUniqueKeys();
            }
        }

        object global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Tag, TagUpdate>.UniqueKeys
        {
            get
            {
                return this.GetUniqueKeys();
            }
            set
            {
                this.SetUniqueKeys(value);
            }
        }

        TagUpdate global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Tag, TagUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TagUpdate
            {
                TenantUuid = this.TenantUuid,
                TagUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }

        TagFullState global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Tag, TagFullState>.GetEventPayload(long sequenceNumber)
        {
            return new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TagFullState
            {
                TenantUuid = this.TenantUuid,
                TagUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }

        public static bool operator ==(Tag left, Tag right) => object.Equals(left, right);

        public static bool operator !=(Tag left, Tag right) => !object.Equals(left, right);

        public int CompareTo(Tag other)
        {
            if (other == null)
            {
                return 1;
            }

            int compareValue = 0;

            compareValue = this.Uuid.CompareTo(other.Uuid);
            if (compareValue != 0)
            {
                return compareValue;
            }

            return 0;
        }

        public bool Equals(Tag other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Tag);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<Tag>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { this.Uuid };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.Uuid = value.Uuid;
        }
    }
}
