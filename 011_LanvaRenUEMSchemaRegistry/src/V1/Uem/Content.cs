using LanvaRen.UEM.SchemaRegistry.V1;

using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;


using Avro;
using Avro.Specific;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using Newtonsoft.Json;
using System.Text.Json;

using ProtoBuf;


using LanvaRen.UEM.SchemaRegistry.Events;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem{
    [Alias(@"uem.content", SchemaUri=@"avro://uem/content")]
    
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name=@"UemContent", Origin=@"uem.content.proto")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class Content : 
            LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Content, ContentCreate>,
            LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Content>,
            LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Content, ContentDelete>,
            LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Content, ContentUpdate>,
            LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Content, ContentFullState>,
            LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid         , IEquatable<Content>, IComparable<Content>, IAuditable, IContentEntity, IEntity         , IHasDefinedUniqueKeys, IValidatable, IValidatableInternal{
        System.Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get {
                return _TenantUuidField;
            }
            set {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        [Alias(@"tenant_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }
        System.Guid _UuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid Uuid
        {
            get {
                return _UuidField;
            }
            set {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        [Alias(@"uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name=@"uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>(); }
            set { Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }
        LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        [Alias(@"audit", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name=@"audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get {
                return _AuditField;
            }
            set {
                _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }
        string _NameField;
        [Alias(@"name", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(4, Name=@"name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get {
                return _NameField;
            }
            set {
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }
        LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentDownloadType _DownloadTypeField;
        [Alias(@"download_type", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(5, Name=@"download_type")]
        [Newtonsoft.Json.JsonProperty("download_type")]
        [System.Text.Json.Serialization.JsonPropertyName("download_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentDownloadType DownloadType
        {
            get {
                return _DownloadTypeField;
            }
            set {
                _DownloadTypeField = Validator.ValidateAndReturn(this, "download_type", value, false);
            }
        }
        bool _IsActiveField;
        [Alias(@"is_active", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(6, Name=@"is_active")]
        [Newtonsoft.Json.JsonProperty("is_active")]
        [System.Text.Json.Serialization.JsonPropertyName("is_active")]
        public bool IsActive
        {
            get {
                return _IsActiveField;
            }
            set {
                _IsActiveField = Validator.ValidateAndReturn(this, "is_active", value, false);
            }
        }
        bool _IsManagedContentField;
        [Alias(@"is_managed_content", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(7, Name=@"is_managed_content")]
        [Newtonsoft.Json.JsonProperty("is_managed_content")]
        [System.Text.Json.Serialization.JsonPropertyName("is_managed_content")]
        public bool IsManagedContent
        {
            get {
                return _IsManagedContentField;
            }
            set {
                _IsManagedContentField = Validator.ValidateAndReturn(this, "is_managed_content", value, false);
            }
        }
        bool _IsRepositoryContentField;
        [Alias(@"is_repository_content", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(8, Name=@"is_repository_content")]
        [Newtonsoft.Json.JsonProperty("is_repository_content")]
        [System.Text.Json.Serialization.JsonPropertyName("is_repository_content")]
        public bool IsRepositoryContent
        {
            get {
                return _IsRepositoryContentField;
            }
            set {
                _IsRepositoryContentField = Validator.ValidateAndReturn(this, "is_repository_content", value, false);
            }
        }
        bool _IsRequiredField;
        [Alias(@"is_required", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(9, Name=@"is_required")]
        [Newtonsoft.Json.JsonProperty("is_required")]
        [System.Text.Json.Serialization.JsonPropertyName("is_required")]
        public bool IsRequired
        {
            get {
                return _IsRequiredField;
            }
            set {
                _IsRequiredField = Validator.ValidateAndReturn(this, "is_required", value, false);
            }
        }
        bool _DownloadWhileRoamingField;
        [Alias(@"download_while_roaming", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(10, Name=@"download_while_roaming")]
        [Newtonsoft.Json.JsonProperty("download_while_roaming")]
        [System.Text.Json.Serialization.JsonPropertyName("download_while_roaming")]
        public bool DownloadWhileRoaming
        {
            get {
                return _DownloadWhileRoamingField;
            }
            set {
                _DownloadWhileRoamingField = Validator.ValidateAndReturn(this, "download_while_roaming", value, false);
            }
        }
        LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentTransferMethod _TransferMethodField;
        [Alias(@"transfer_method", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(11, Name=@"transfer_method")]
        [Newtonsoft.Json.JsonProperty("transfer_method")]
        [System.Text.Json.Serialization.JsonPropertyName("transfer_method")]
        public LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentTransferMethod TransferMethod
        {
            get {
                return _TransferMethodField;
            }
            set {
                _TransferMethodField = Validator.ValidateAndReturn(this, "transfer_method", value, false);
            }
        }
        LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentType _ContentTypeField;
        [Alias(@"content_type", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(12, Name=@"content_type")]
        [Newtonsoft.Json.JsonProperty("content_type")]
        [System.Text.Json.Serialization.JsonPropertyName("content_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentType ContentType
        {
            get {
                return _ContentTypeField;
            }
            set {
                _ContentTypeField = Validator.ValidateAndReturn(this, "content_type", value, false);
            }
        }
        LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentPriority _PriorityField;
        [Alias(@"priority", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(13, Name=@"priority")]
        [Newtonsoft.Json.JsonProperty("priority")]
        [System.Text.Json.Serialization.JsonPropertyName("priority")]
        public LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentPriority Priority
        {
            get {
                return _PriorityField;
            }
            set {
                _PriorityField = Validator.ValidateAndReturn(this, "priority", value, false);
            }
        }
        LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentImportance _ImportanceField;
        [Alias(@"importance", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(14, Name=@"importance")]
        [Newtonsoft.Json.JsonProperty("importance")]
        [System.Text.Json.Serialization.JsonPropertyName("importance")]
        public LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedContentImportance Importance
        {
            get {
                return _ImportanceField;
            }
            set {
                _ImportanceField = Validator.ValidateAndReturn(this, "importance", value, false);
            }
        }
        bool _IsFeaturedField;
        [Alias(@"is_featured", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(15, Name=@"is_featured")]
        [Newtonsoft.Json.JsonProperty("is_featured")]
        [System.Text.Json.Serialization.JsonPropertyName("is_featured")]
        public bool IsFeatured
        {
            get {
                return _IsFeaturedField;
            }
            set {
                _IsFeaturedField = Validator.ValidateAndReturn(this, "is_featured", value, false);
            }
        }
        string _VersionField;
        [Alias(@"version", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(16, Name=@"version")]
        [Newtonsoft.Json.JsonProperty("version")]
        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public string Version
        {
            get {
                return _VersionField;
            }
            set {
                _VersionField = Validator.ValidateAndReturn(this, "version", value, false);
            }
        }
        long _SizeField;
        [Alias(@"size", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(17, Name=@"size")]
        [Newtonsoft.Json.JsonProperty("size")]
        [System.Text.Json.Serialization.JsonPropertyName("size")]
        public long Size
        {
            get {
                return _SizeField;
            }
            set {
                _SizeField = Validator.ValidateAndReturn(this, "size", value, false);
            }
        }
        System.Guid _VersionUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid VersionUuid
        {
            get {
                return _VersionUuidField;
            }
            set {
                _VersionUuidField = Validator.ValidateAndReturn(this, "version_uuid", value, false);
            }
        }
        [Alias(@"version_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(18, Name=@"version_uuid")]
        [Newtonsoft.Json.JsonProperty("version_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("version_uuid")]
        public string SerializedVersionUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(VersionUuid) ?? DefaultValue.For<string>(); }
            set { VersionUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }
        System.Guid _OrganizationGroupUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get {
                return _OrganizationGroupUuidField;
            }
            set {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }
        [Alias(@"organization_group_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(19, Name=@"organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>(); }
            set { OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }
        IList<System.Guid> _ParentOrganizationGroupUuidsField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<System.Guid> ParentOrganizationGroupUuids
        {
            get {
                return _ParentOrganizationGroupUuidsField;
            }
            set {
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }
        [Alias(@"parent_organization_group_uuids", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(20, Name=@"parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get { return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList(); }
            set { ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList(); }
        }
        [Alias(@"resource_match_hash", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(21, Name=@"resource_match_hash")]
        [Newtonsoft.Json.JsonProperty("resource_match_hash")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
        public byte[] ResourceMatchHash { get {
                return ComputedValue.Sha256Bytes(Uuid, VersionUuid);
            }
            private set {}
        }

        System.Nullable<System.DateTimeOffset> _EffectiveAtField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.DateTimeOffset> EffectiveAt
        {
            get {
                return _EffectiveAtField;
            }
            set {
                _EffectiveAtField = Validator.ValidateAndReturn(this, "effective_at", value, true);
            }
        }
        [Alias(@"effective_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMember(22, Name=@"effective_at"), global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("effective_at")]
        [System.Text.Json.Serialization.JsonPropertyName("effective_at")]
        public string SerializedEffectiveAt
        {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(EffectiveAt); }
            set { EffectiveAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }
        System.Nullable<System.DateTimeOffset> _ExpirationAtField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.DateTimeOffset> ExpirationAt
        {
            get {
                return _ExpirationAtField;
            }
            set {
                _ExpirationAtField = Validator.ValidateAndReturn(this, "expiration_at", value, true);
            }
        }
        [Alias(@"expiration_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMember(23, Name=@"expiration_at"), global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("expiration_at")]
        [System.Text.Json.Serialization.JsonPropertyName("expiration_at")]
        public string SerializedExpirationAt
        {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(ExpirationAt); }
            set { ExpirationAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }
        System.Nullable<System.Guid> _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get {
                return _CustomerUuidField;
            }
            set {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        [Alias(@"customer_uuid", IsNullable=true)]
        [global::ProtoBuf.ProtoMember(24, Name=@"customer_uuid"), global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        object IEntityRef<Content>.UniqueKeys
        {
            get { return GetUniqueKeys(); }
        }
        object IUpdatable<Content, ContentUpdate>.UniqueKeys
        {
            get { return GetUniqueKeys(); }
            set { SetUniqueKeys(value); }
        }
        public static bool operator == (Content left, Content right)
        {
            return Object.Equals(left, right);
        }
        public static bool operator != (Content left, Content right)
        {
            return !Object.Equals(left, right);
        }
        public int CompareTo(Content other)
        {
            if (ReferenceEquals(null, other)) return 1;
            int propertyCompare;
            propertyCompare = this.Uuid.CompareTo(other.Uuid);
            if (propertyCompare != default) return propertyCompare;
            return default;
        }
        public bool Equals(Content other)
        {
            return !ReferenceEquals(other, null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as Content);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        ContentCreate ICreatable<Content, ContentCreate>.GetEventPayload(long sequenceNumber)
        {
            return new ContentCreate { Content = this, SequenceNumber = sequenceNumber };
        }

        ContentDelete IDeletable<Content, ContentDelete>.GetEventPayload(long sequenceNumber)
        {
            return new ContentDelete { TenantUuid = TenantUuid, ContentUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid};
        }

        ContentUpdate IUpdatable<Content, ContentUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new ContentUpdate { TenantUuid = TenantUuid, ContentUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
        }

        ContentFullState IFullStateCapturable<Content, ContentFullState>.GetEventPayload(long sequenceNumber)
        {
            return new ContentFullState { TenantUuid = TenantUuid, ContentUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return new
            {
                Uuid
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            this.Uuid = value.Uuid;
        }
    }
    // This class is generated from Avro schema: Content
}
