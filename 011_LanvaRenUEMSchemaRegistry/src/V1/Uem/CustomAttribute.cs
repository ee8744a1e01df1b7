using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json;
using LanvaRen.UEM.SchemaRegistry.Avro;
using LanvaRen.UEM.SchemaRegistry.Events;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.custom_attribute", SchemaUri = "avro://uem/custom_attribute")]
    [global::ProtoBuf.ProtoContract(Origin = "uem.custom_attribute.proto", Name = "UemCustomAttribute", UseProtoMembersOnly = true)]
    public sealed class CustomAttribute
        : IAuditable, ICustomAttributeEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal, ICreatable<CustomAttribute, CustomAttributeCreate>, IEntityRef<CustomAttribute>, IDeletable<CustomAttribute, CustomAttributeDelete>, IUpdatable<CustomAttribute, CustomAttributeUpdate>, IFullStateCapturable<CustomAttribute, CustomAttributeFullState>, IHasOrganizationGroupUuid, IComparable<CustomAttribute>, IEquatable<CustomAttribute>
    {
        object IEntityRef<CustomAttribute>.UniqueKeys
        {
            get { return GetUniqueKeys(); }
        }


        object IUpdatable<CustomAttribute, CustomAttributeUpdate>.UniqueKeys
        {
            get
            {
                return GetUniqueKeys();
            }

            set
            {
                SetUniqueKeys(value);
            }
        }

        CustomAttributeCreate ICreatable<CustomAttribute, CustomAttributeCreate>.GetEventPayload(long sequenceNumber)
        {
            return new CustomAttributeCreate
            {
                CustomAttribute = this,
                SequenceNumber = sequenceNumber,
            };
        }

        CustomAttributeDelete IDeletable<CustomAttribute, CustomAttributeDelete>.GetEventPayload(long sequenceNumber)
        {
            return new CustomAttributeDelete
            {
                TenantUuid = TenantUuid,
                ApplicationGroupName = ApplicationGroupName,
                Name = Name,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        CustomAttributeUpdate IUpdatable<CustomAttribute, CustomAttributeUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new CustomAttributeUpdate
            {
                TenantUuid = TenantUuid,
                ApplicationGroupName = ApplicationGroupName,
                Name = Name,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        CustomAttributeFullState IFullStateCapturable<CustomAttribute, CustomAttributeFullState>.GetEventPayload(long sequenceNumber)
        {
            return new CustomAttributeFullState
            {
                TenantUuid = TenantUuid,
                ApplicationGroupName = ApplicationGroupName,
                Name = Name,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        private Guid _TenantUuidField;
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }

        private string _ApplicationGroupNameField;
        [Alias("application_group_name", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = "application_group_name")]
        [global::Newtonsoft.Json.JsonProperty("application_group_name")]
        [System.Text.Json.Serialization.JsonPropertyName("application_group_name")]
        public string ApplicationGroupName
        {
            get
            {
                return this._ApplicationGroupNameField;
            }
            set
            {
                this._ApplicationGroupNameField = Validator.ValidateAndReturn(this, "application_group_name", value, false);
            }
        }

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        [Alias("audit", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = "audit")]
        [global::Newtonsoft.Json.JsonProperty("audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get
            {
                return this._AuditField;
            }
            set
            {
                this._AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }

        private string _NameField;
        [Alias("name", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(4, Name = "name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return this._NameField;
            }
            set
            {
                this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        private Guid _OrganizationGroupUuidField;
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid OrganizationGroupUuid
        {
            get
            {
                return this._OrganizationGroupUuidField;
            }
            set
            {
                this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(5, Name = "organization_group_uuid")]
        [global::Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>(); }
            set { OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }

        private IList<Guid> _ParentOrganizationGroupUuidsField;
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<Guid> ParentOrganizationGroupUuids
        {
            get
            {
                return this._ParentOrganizationGroupUuidsField;
            }
            set
            {
                this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(6, Name = "parent_organization_group_uuids")]
        [global::Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public IImmutableList<String> SerializedParentOrganizationGroupUuids
        {
            get { return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList(); }
            set { ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList(); }
        }

        private Guid? _CustomerUuidField;
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(7, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(CustomAttribute left, CustomAttribute right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CustomAttribute left, CustomAttribute right)
        {
            return !Equals(left, right);
        }

        public int CompareTo(CustomAttribute other)
        {
            if (other == (CustomAttribute)null) return 1;
            var result = 0;
            result = this.ApplicationGroupName.CompareTo(other.ApplicationGroupName);
            if (result != 0) return result;
            result = this.Name.CompareTo(other.Name);
            if (result != 0) return result;
            return 0;
        }

        public bool Equals(CustomAttribute other)
        {
            return other != (CustomAttribute)null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as CustomAttribute);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return ValueTuple.Create(this.ApplicationGroupName, this.Name);
        }

        private void SetUniqueKeys(object value)
        {
            if (value is ValueTuple<string, string> keys)
            {
                this.ApplicationGroupName = keys.Item1;
                this.Name = keys.Item2;
                return;
            }

            this.ApplicationGroupName = ((dynamic)value).ApplicationGroupName;
            this.Name = ((dynamic)value).Name;
        }
    }
}
