using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Represents a customer's organization group
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.organization_group", SchemaUri = "avro://uem/organization_group"), ProtoContract(Name = "UemOrganizationGroup", UseProtoMembersOnly = true, Origin = "uem.organization_group.proto")]
    public sealed class OrganizationGroup : global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<OrganizationGroup, OrganizationGroupCreate>, global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<OrganizationGroup>, global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<OrganizationGroup, OrganizationGroupDelete>, global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<OrganizationGroup, OrganizationGroupUpdate>, global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<OrganizationGroup, OrganizationGroupFullState>, global::LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid, IComparable<OrganizationGroup>, IEquatable<OrganizationGroup>, IAuditable, IEntity, IHasDefinedUniqueKeys, IOrganizationGroupEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;
        private global::System.Guid _UuidField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        private string _CountryNameField;
        private string _NameField;
        private global::System.Collections.Generic.IList<global::System.Guid> _ParentOrganizationGroupUuidsField;
        private V1.Uem.SupportedOrganizationGroupType _TypeField;
        private string _TenantCodeField;
        private global::System.Guid? _CustomerUuidField;

        /// <inheritdoc />
        object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<OrganizationGroup>.UniqueKeys
        {
            get
            {
                return GetUniqueKeys();
            }
        }

        /// <inheritdoc />
        object global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<OrganizationGroup, OrganizationGroupUpdate>.UniqueKeys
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

        /// <inheritdoc />
        public global::System.Guid OrganizationGroupUuid => Uuid;

        /// <inheritdoc />
        OrganizationGroupCreate global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<OrganizationGroup, OrganizationGroupCreate>.GetEventPayload(long sequenceNumber)
        {
            return new OrganizationGroupCreate
            {
                OrganizationGroup = this,
                SequenceNumber = sequenceNumber,
            };
        }

        /// <inheritdoc />
        OrganizationGroupDelete global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<OrganizationGroup, OrganizationGroupDelete>.GetEventPayload(long sequenceNumber)
        {
            return new OrganizationGroupDelete
            {
                TenantUuid = TenantUuid,
                OrganizationGroupUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        /// <inheritdoc />
        OrganizationGroupUpdate global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<OrganizationGroup, OrganizationGroupUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new OrganizationGroupUpdate
            {
                TenantUuid = TenantUuid,
                OrganizationGroupUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        /// <inheritdoc />
        OrganizationGroupFullState global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<OrganizationGroup, OrganizationGroupFullState>.GetEventPayload(long sequenceNumber)
        {
            return new OrganizationGroupFullState
            {
                TenantUuid = TenantUuid,
                OrganizationGroupUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        /// <summary>
        /// The associated customer UUID
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// The associated customer UUID
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false), ProtoMember(1, Name="tenant_uuid"), global::Newtonsoft.Json.JsonProperty("tenant_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// UUID of the organization group
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid
        {
            get
            {
                return _UuidField;
            }
            set
            {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }

        /// <summary>
        /// UUID of the organization group
        /// </summary>
        [Alias("uuid", IsNullable = false), ProtoMember(2, Name="uuid"), global::Newtonsoft.Json.JsonProperty("uuid"), global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// The audit entry of the organization group. This contains the original creation information
        /// </summary>
        [Alias("audit", IsNullable = false), ProtoMember(3, Name="audit"), global::Newtonsoft.Json.JsonProperty("audit"), global::System.Text.Json.Serialization.JsonPropertyName("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get
            {
                return _AuditField;
            }
            set
            {
                _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }

        /// <summary>
        /// Country where the group is located
        /// </summary>
        [Alias("country_name", IsNullable = false), ProtoMember(4, Name="country_name"), global::Newtonsoft.Json.JsonProperty("country_name"), global::System.Text.Json.Serialization.JsonPropertyName("country_name")]
        public string CountryName
        {
            get
            {
                return _CountryNameField;
            }
            set
            {
                _CountryNameField = Validator.ValidateAndReturn(this, "country_name", value, false);
            }
        }

        /// <summary>
        /// Name of the organization group
        /// </summary>
        [Alias("name", IsNullable = false), ProtoMember(5, Name="name"), global::Newtonsoft.Json.JsonProperty("name"), global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return _NameField;
            }
            set
            {
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        /// <summary>
        /// For MSP MCM, the parent org group(s) return multiple values.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Guid> ParentOrganizationGroupUuids
        {
            get
            {
                return _ParentOrganizationGroupUuidsField;
            }
            set
            {
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }

        /// <summary>
        /// For MSP MCM, the parent org group(s) return multiple values.
        /// </summary>
        [Alias("parent_organization_group_uuids", IsNullable = false), ProtoMember(6, Name="parent_organization_group_uuids"), global::Newtonsoft.Json.JsonProperty("parent_organization_group_uuids"), global::System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get
            {
                return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
            }
        }

        /// <summary>
        /// Customer, Partner etc
        /// </summary>
        [Alias("type", IsNullable = false), ProtoMember(7, Name="type"), global::Newtonsoft.Json.JsonProperty("type"), global::System.Text.Json.Serialization.JsonPropertyName("type")]
        public V1.Uem.SupportedOrganizationGroupType Type
        {
            get
            {
                return _TypeField;
            }
            set
            {
                _TypeField = Validator.ValidateAndReturn(this, "type", value, false);
            }
        }

        /// <summary>
        /// Code of the tenant
        /// </summary>
        [Alias("tenant_code", IsNullable = true), ProtoMember(8, Name="tenant_code"), global::Newtonsoft.Json.JsonProperty("tenant_code"), global::System.Text.Json.Serialization.JsonPropertyName("tenant_code"), NullWrappedValue]
        public string TenantCode
        {
            get
            {
                return _TenantCodeField;
            }
            set
            {
                _TenantCodeField = Validator.ValidateAndReturn(this, "tenant_code", value, true);
            }
        }

        /// <summary>
        /// UUID of the customer
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        /// <summary>
        /// UUID of the customer
        /// </summary>
        [Alias("customer_uuid", IsNullable = true), ProtoMember(9, Name="customer_uuid"), NullWrappedValue, global::Newtonsoft.Json.JsonProperty("customer_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(OrganizationGroup left, OrganizationGroup right)
        {
            return Object.Equals(left, right);
        }
        public static bool operator !=(OrganizationGroup left, OrganizationGroup right)
        {
            return !Object.Equals(left, right);
        }
        public int CompareTo(OrganizationGroup other)
        {
            if (other == null)
            {
                return 1;
            }
            
            int retval = 0;
            
            retval = Uuid.CompareTo(other.Uuid);
            
            if (retval != 0)
            {
                return retval;
            }
            
            return 0;
        }
        public bool Equals(OrganizationGroup other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as OrganizationGroup);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return new { Uuid };
        }
        private void SetUniqueKeys(object value)
        {
            Uuid = ((dynamic)value).Uuid;
        }
    }
}
