using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.DependencyInjection;
using NEL = System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IDictionary<string, object>>>;
using VEL = System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ProtoBuf;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Runtime;
using LanvaRen.UEM.SchemaRegistry.Events;
using BufferList = Microsoft.Extensions.ObjectPool.ObjectPool<System.Collections.Generic.List<byte>>;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System.CodeDom.Compiler;
    using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
    using JsonPropertyNameAttribute = System.Text.Json.Serialization.JsonPropertyNameAttribute;
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate", SchemaUri = "avro://uem/certificate")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificate", Origin = "uem.certificate.proto")]
    public sealed class Certificate :
        ICreatable<Certificate, CertificateCreate>,
        IEntityRef<Certificate>,
        IDeletable<Certificate, CertificateDelete>,
        IUpdatable<Certificate, CertificateUpdate>,
        IFullStateCapturable<Certificate, CertificateFullState>,
        IHasOrganizationGroupUuid,
        IComparable<Certificate>, IEquatable<Certificate>,
        IAuditable, ICertificateEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        #region Event handlers

        object IEntityRef<Certificate>.UniqueKeys => GetUniqueKeys();

        object IUpdatable<Certificate, CertificateUpdate>.UniqueKeys
        {
            get => GetUniqueKeys();
            set => SetUniqueKeys(value);
        }
        CertificateCreate ICreatable<Certificate, CertificateCreate>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateCreate
            {
                Certificate = this,
                SequenceNumber = sequenceNumber
            };
        }
        CertificateDelete IDeletable<Certificate, CertificateDelete>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateDelete
            {
                TenantUuid = TenantUuid,
                CertificateUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid
            };
        }
        CertificateUpdate IUpdatable<Certificate, CertificateUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateUpdate
            {
                TenantUuid = TenantUuid,
                CertificateUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid
            };
        }
        CertificateFullState IFullStateCapturable<Certificate, CertificateFullState>.GetEventPayload(long sequenceNumber)
        {
            return new CertificateFullState
            {
                TenantUuid = TenantUuid,
                CertificateUuid = Uuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = CustomerUuid
            };
        }
        #endregion
        private System.Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = converted.HasValue
                    ? converted.GetValueOrDefault()
                    : DefaultValue.For<System.Guid>();
            }
        }
        private System.Guid _UuidField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Guid Uuid
        {
            get => _UuidField;
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }

        [Alias("uuid", IsNullable = false)]
        [ProtoMember(2, Name = "uuid")]
        [JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedUuid(value);
                Uuid = converted.HasValue
                    ? converted.GetValueOrDefault()
                    : DefaultValue.For<System.Guid>();
            }
        }
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        [Alias("audit", IsNullable = false)]
        [ProtoMember(3, Name = "audit")]
        [JsonProperty("audit")]
        [JsonPropertyName("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get => _AuditField;
            set => _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
        }
        private string _SubjectNameField;

        [Alias("subject_name", IsNullable = false)]
        [ProtoMember(4, Name = "subject_name")]
        [JsonProperty("subject_name")]
        [JsonPropertyName("subject_name")]
        public string SubjectName
        {
            get => _SubjectNameField;
            set => _SubjectNameField = Validator.ValidateAndReturn(this, "subject_name", value, false);
        }
        private string _ThumbprintField;

        [Alias("thumbprint", IsNullable = false)]
        [ProtoMember(5, Name = "thumbprint")]
        [JsonProperty("thumbprint")]
        [JsonPropertyName("thumbprint")]
        public string Thumbprint
        {
            get => _ThumbprintField;
            set => _ThumbprintField = Validator.ValidateAndReturn(this, "thumbprint", value, false);
        }
        private string _AuthorityNameField;

        [Alias("authority_name", IsNullable = false)]
        [ProtoMember(6, Name = "authority_name")]
        [JsonProperty("authority_name")]
        [JsonPropertyName("authority_name")]
        public string AuthorityName
        {
            get => _AuthorityNameField;
            set => _AuthorityNameField = Validator.ValidateAndReturn(this, "authority_name", value, false);
        }
        private SupportedCertificateAuthorityType _AuthorityTypeField;

        [Alias("authority_type", IsNullable = false)]
        [ProtoMember(7, Name = "authority_type")]
        [JsonProperty("authority_type")]
        [JsonPropertyName("authority_type")]
        public SupportedCertificateAuthorityType AuthorityType
        {
            get => _AuthorityTypeField;
            set => _AuthorityTypeField = Validator.ValidateAndReturn(this, "authority_type", value, false);
        }
        private string _IssuerNameField;

        [Alias("issuer_name", IsNullable = false)]
        [ProtoMember(8, Name = "issuer_name")]
        [JsonProperty("issuer_name")]
        [JsonPropertyName("issuer_name")]
        public string IssuerName
        {
            get => _IssuerNameField;
            set => _IssuerNameField = Validator.ValidateAndReturn(this, "issuer_name", value, false);
        }
        private System.Guid _OrganizationGroupUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get => _OrganizationGroupUuidField;
            set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [ProtoMember(9, Name = "organization_group_uuid")]
        [JsonProperty("organization_group_uuid")]
        [JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedUuid(value);
                OrganizationGroupUuid = converted.HasValue
                    ? converted.GetValueOrDefault()
                    : DefaultValue.For<System.Guid>();
            }
        }
        private System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids
        {
            get => _ParentOrganizationGroupUuidsField;
            set => _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
        }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [ProtoMember(10, Name = "parent_organization_group_uuids")]
        [JsonProperty("parent_organization_group_uuids")]
        [JsonPropertyName("parent_organization_group_uuids")]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get => ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            set
            {
                ParentOrganizationGroupUuids = value.Select(val =>
                {
                    var converted = ConvertLogicalType.FromSerializedUuid(val);
                    return converted.HasValue
                        ? converted.GetValueOrDefault()
                        : DefaultValue.For<System.Guid>();
                }).ToList();
            }
        }
        private SupportedCertificateStatus _StatusField;

        [Alias("status", IsNullable = false)]
        [ProtoMember(11, Name = "status")]
        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public SupportedCertificateStatus Status
        {
            get => _StatusField;
            set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
        }
        private System.DateTimeOffset _ValidFromField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.DateTimeOffset ValidFrom
        {
            get => _ValidFromField;
            set => _ValidFromField = Validator.ValidateAndReturn(this, "valid_from", value, false);
        }

        [Alias("valid_from", IsNullable = false)]
        [ProtoMember(12, Name = "valid_from")]
        [JsonProperty("valid_from")]
        [JsonPropertyName("valid_from")]
        public string SerializedValidFrom
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(ValidFrom) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedIso8601Utc(value);
                ValidFrom = converted.HasValue
                    ? converted.GetValueOrDefault()
                    : DefaultValue.For<System.DateTimeOffset>();
            }
        }
        private System.DateTimeOffset _ValidUntilField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.DateTimeOffset ValidUntil
        {
            get => _ValidUntilField;
            set => _ValidUntilField = Validator.ValidateAndReturn(this, "valid_until", value, false);
        }

        [Alias("valid_until", IsNullable = false)]
        [ProtoMember(13, Name = "valid_until")]
        [JsonProperty("valid_until")]
        [JsonPropertyName("valid_until")]
        public string SerializedValidUntil
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(ValidUntil) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedIso8601Utc(value);
                ValidUntil = converted.HasValue
                    ? converted.GetValueOrDefault()
                    : DefaultValue.For<System.DateTimeOffset>();
            }
        }
        private System.Nullable<System.Guid> _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(14, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(Certificate left, Certificate right) => Equals(left, right);
        public static bool operator !=(Certificate left, Certificate right) => !Equals(left, right);
        public int CompareTo(Certificate other)
        {
            if (other == null) return 1;
            int comparison = 0;
            comparison = this.Uuid.CompareTo(other.Uuid);
            if (comparison != 0)
                return comparison;
            return 0;
        }
        public bool Equals(Certificate other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as Certificate);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        object GetUniqueKeys() => new
        {
            Uuid,
        };
        private void SetUniqueKeys(dynamic value)
        {
            Uuid = value.Uuid;
        }
    }
}
