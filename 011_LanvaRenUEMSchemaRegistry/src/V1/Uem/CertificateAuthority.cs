using Avro;
using Avro.Generic;
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Avro definition for UemCertificateAuthority.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate_authority", SchemaUri = "avro://uem/certificate_authority")]
    [ProtoContract(Name="UemCertificateAuthority", Origin="uem.certificate_authority.proto", UseProtoMembersOnly=true)]
    public sealed partial class CertificateAuthority : ICreatable<CertificateAuthority, CertificateAuthorityCreate>,
        IEntityRef<CertificateAuthority>,
        IDeletable<CertificateAuthority, CertificateAuthorityDelete>,
        IUpdatable<CertificateAuthority, CertificateAuthorityUpdate>,
        IFullStateCapturable<CertificateAuthority, CertificateAuthorityFullState>,
        IHasOrganizationGroupUuid,
        IComparable<CertificateAuthority>,
        IEquatable<CertificateAuthority>,
        IAuditable,
        ICertificateAuthorityEntity,
        IEntity,
        IHasDefinedUniqueKeys,
        IValidatable,
        IValidatableInternal
    {
        // Begin IEntityRef<CertificateAuthority>
        object IEntityRef<CertificateAuthority>.UniqueKeys => GetUniqueKeys();
        // End IEntityRef<CertificateAuthority>

        // Begin default IUpdatable<CertificateAuthority, CertificateAuthorityUpdate> implementation
        object IUpdatable<CertificateAuthority, CertificateAuthorityUpdate>.UniqueKeys
        {
            get { return GetUniqueKeys(); } 
            set { SetUniqueKeys(value); }
        }
        // End default IUpdatable<CertificateAuthority, CertificateAuthorityUpdate> implementation

        // Begin default ICreatable<CertificateAuthority, CertificateAuthorityCreate> implementation
        CertificateAuthorityCreate ICreatable<CertificateAuthority, CertificateAuthorityCreate>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateAuthorityCreate()
            {
                CertificateAuthority = this,
                SequenceNumber = sequenceNumber
            };
        }
        // End default ICreatable<CertificateAuthority, CertificateAuthorityCreate> implementation
                
        // Begin default IDeletable<CertificateAuthority, CertificateAuthorityDelete> implementation
        CertificateAuthorityDelete IDeletable<CertificateAuthority, CertificateAuthorityDelete>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateAuthorityDelete()
            {
                TenantUuid = this.TenantUuid,
                CertificateAuthorityUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }
        // End default IDeletable<CertificateAuthority, CertificateAuthorityDelete> implementation

        // Begin default IUpdatable<CertificateAuthority, CertificateAuthorityUpdate> implementation
        CertificateAuthorityUpdate IUpdatable<CertificateAuthority, CertificateAuthorityUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateAuthorityUpdate()
            {
                TenantUuid = this.TenantUuid,
                CertificateAuthorityUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid
            };
        }
        // End default IUpdatable<CertificateAuthority, CertificateAuthorityUpdate> implementation

        // Begin default IFullStateCapturable<CertificateAuthority, CertificateAuthorityFullState> implementation
        CertificateAuthorityFullState IFullStateCapturable<CertificateAuthority, CertificateAuthorityFullState>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateAuthorityFullState()
            {
                TenantUuid = this.TenantUuid,
                CertificateAuthorityUuid = this.Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid
            };
        }
        // End default IFullStateCapturable<CertificateAuthority, CertificateAuthorityFullState> implementation
        private System.Guid _TenantUuidField;

        /// <summary>
        /// The Tenant this instance is owned by.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
        }

        [ProtoMember(1, Name = @"tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Alias("tenant_uuid", IsNullable = false)]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private System.Guid _UuidField;

        /// <summary>
        /// Globally unique identifier for certificate_authority.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Guid Uuid
        {
            get => _UuidField;
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
        }

        [ProtoMember(2, Name = @"uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [Alias("uuid", IsNullable = false)]
        public string SerializedUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        [Alias(@"audit", IsNullable = false)]
        [ProtoMember(3, Name = @"audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get => _AuditField;
            set => _AuditField = Validator.ValidateAndReturn(this, "audit", value, isNullable: false);
        }

        private string _NameField;

        [Alias(@"name", IsNullable = false)]
        [ProtoMember(4, Name = @"name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get => _NameField;
            set => _NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: false);
        }

        private string _AuthorityNameField;

        [Alias(@"authority_name", IsNullable = false)]
        [ProtoMember(5, Name = @"authority_name")]
        [Newtonsoft.Json.JsonProperty("authority_name")]
        [System.Text.Json.Serialization.JsonPropertyName("authority_name")]
        public string AuthorityName
        {
            get => _AuthorityNameField;
            set => _AuthorityNameField = Validator.ValidateAndReturn(this, "authority_name", value, isNullable: false);
        }

        private string _ServerField;

        [Alias(@"server", IsNullable = false)]
        [ProtoMember(6, Name = @"server")]
        [Newtonsoft.Json.JsonProperty("server")]
        [System.Text.Json.Serialization.JsonPropertyName("server")]
        public string Server
        {
            get => _ServerField;
            set => _ServerField = Validator.ValidateAndReturn(this, "server", value, isNullable: false);
        }

        private SupportedCertificateAuthorityType _TypeField;

        [Alias(@"type", IsNullable = false)]
        [ProtoMember(7, Name = @"type")]
        [Newtonsoft.Json.JsonProperty("type")]
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public SupportedCertificateAuthorityType Type
        {
            get => _TypeField;
            set => _TypeField = Validator.ValidateAndReturn(this, "type", value, isNullable: false);
        }

        private System.Guid _OrganizationGroupUuidField;

        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Guid OrganizationGroupUuid
        {
            get => _OrganizationGroupUuidField;
            set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, isNullable: false);
        }

        [ProtoMember(8, Name = @"organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [Alias("organization_group_uuid", IsNullable = false)]
        public string SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;

        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids
        {
            get => _ParentOrganizationGroupUuidsField;
            set => _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, isNullable: false);
        }

        [ProtoMember(9, Name = @"parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [Alias("parent_organization_group_uuids", IsNullable = false)]
        public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get => this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            set => this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
        }

        private System.Nullable<System.Guid> _CustomerUuidField;

        /// <summary>
        /// The Customer this instance is owned by.
        /// </summary>

        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
        }

        [ProtoMember(10, Name = @"customer_uuid")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Alias("customer_uuid", IsNullable = true)]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        private string _DescriptionField;

        [Alias(@"description", IsNullable = true)]
        [ProtoMember(11, Name = @"description")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("description")]
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description
        {
            get => _DescriptionField;
            set => _DescriptionField = Validator.ValidateAndReturn(this, "description", value, isNullable: true);
        }

        private readonly IDictionary<String, Object> _ErrError = new Dictionary<String, Object>();
        IDictionary<String, Object> IValidatableInternal.ErrorMap => _ErrError;

        IImmutableDictionary<String, Object> IValidatable.Validate(String groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        #region Object equality maintainance


        /// <inheritdoc />
        public int CompareTo(CertificateAuthority other)
        {
            if (other == null)
            { 
                return 1;
            }

            int value = 0;
            value = this.Uuid.CompareTo(other.Uuid);
            if (value != 0)
            {
                return value;
            }


            return 0;
        }

        /// <inheritdoc />
        public bool Equals(CertificateAuthority other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return this.Equals(obj as CertificateAuthority);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <inheritdoc />
        public static bool operator ==(CertificateAuthority left, CertificateAuthority right) => object.Equals(left, right);
        /// <inheritdoc />
        public static bool operator !=(CertificateAuthority left, CertificateAuthority right) => !object.Equals(left, right);

        private object GetUniqueKeys()
        {
            return new
            {
                Uuid = Uuid
            };
        }

        private void SetUniqueKeys(object value)
        {
            dynamic keyModel = value;
            Uuid = keyModel.Uuid;
        }
        #endregion Object equality maintainance
    }
}
