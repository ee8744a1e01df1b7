namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode ("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias ("uem.asset", SchemaUri = "avro://uem/asset")]
    [global::ProtoBuf.ProtoContract (Name = "UemAsset", Origin = "uem.asset.proto", UseProtoMembersOnly = true)]
    public sealed class Asset
        : global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetCreate>
        , global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<UEM.SchemaRegistry.V1.Uem.Asset>
        , global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetDelete>
        , global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetUpdate>
        , global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetFullState>
        , global::LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid
        , global::System.IComparable<Asset>
        , global::System.IEquatable<Asset>
        , IAssetEntity
        , global::LanvaRen.UEM.SchemaRegistry.IAuditable
        , global::LanvaRen.UEM.SchemaRegistry.IEntity
        , global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys
        , global::LanvaRen.UEM.SchemaRegistry.IValidatable
        , global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private readonly System.Collections.Generic.IDictionary<string, object> _ErrorMapField = new System.Collections.Generic.Dictionary<string, object>();

        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get { return _ErrorMapField; } }
        object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<UEM.SchemaRegistry.V1.Uem.Asset>.UniqueKeys { get { return GetUniqueKeys(); } }
        object global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetUpdate>.UniqueKeys { get { return GetUniqueKeys(); } set { SetUniqueKeys(value); } }

        UEM.SchemaRegistry.V1.Uem.AssetCreate global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetCreate>.GetEventPayload (long sequenceNumber)
        {
            return new UEM.SchemaRegistry.V1.Uem.AssetCreate { Asset = this, SequenceNumber = sequenceNumber };
        }

        UEM.SchemaRegistry.V1.Uem.AssetDelete global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetDelete>.GetEventPayload (long sequenceNumber)
        {
            return new UEM.SchemaRegistry.V1.Uem.AssetDelete { TenantUuid = TenantUuid, AssetUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
        }

        UEM.SchemaRegistry.V1.Uem.AssetUpdate global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetUpdate>.GetEventPayload (long sequenceNumber)
        {
            return new UEM.SchemaRegistry.V1.Uem.AssetUpdate { TenantUuid = TenantUuid, AssetUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
        }

        UEM.SchemaRegistry.V1.Uem.AssetFullState global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<UEM.SchemaRegistry.V1.Uem.Asset,UEM.SchemaRegistry.V1.Uem.AssetFullState>.GetEventPayload (long sequenceNumber)
        {
            return new UEM.SchemaRegistry.V1.Uem.AssetFullState { TenantUuid = TenantUuid, AssetUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
        }

        private global::System.Guid _TenantUuidField;

        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid TenantUuid { get { return _TenantUuidField; } set { _TenantUuidField = Validator.ValidateAndReturn (this, "tenant_uuid", value, false); } }

        [Alias ("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (1, Name = "tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty ("tenant_uuid")]
        public string SerializedTenantUuid { get { return ConvertLogicalType.ToSerializedUuid (TenantUuid) ?? DefaultValue.For<string>(); } set { TenantUuid = (ConvertLogicalType.FromSerializedUuid (value) ?? DefaultValue.For<global::System.Guid> ()); } }

        private global::System.Guid _UuidField;

        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid Uuid { get { return _UuidField; } set { _UuidField = Validator.ValidateAndReturn (this, "uuid", value, false); } }

        [Alias ("uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (2, Name = "uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("uuid")]
        [global::Newtonsoft.Json.JsonProperty ("uuid")]
        public string SerializedUuid { get { return ConvertLogicalType.ToSerializedUuid (Uuid) ?? DefaultValue.For<string>(); } set { Uuid = (ConvertLogicalType.FromSerializedUuid (value) ?? DefaultValue.For<global::System.Guid> ()); } }

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType _AssignmentTypeField;

        [Alias ("assignment_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (3, Name = "assignment_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("assignment_type")]
        [global::Newtonsoft.Json.JsonProperty ("assignment_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType AssignmentType { get { return _AssignmentTypeField; } set { _AssignmentTypeField = Validator.ValidateAndReturn (this, "assignment_type", value, false); } }

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        [Alias ("audit", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (4, Name = "audit")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("audit")]
        [global::Newtonsoft.Json.JsonProperty ("audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit { get { return _AuditField; } set { _AuditField = Validator.ValidateAndReturn (this, "audit", value, false); } }

        private string _DescriptionField;

        [Alias ("description", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (5, Name = "description")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("description")]
        [global::Newtonsoft.Json.JsonProperty ("description")]
        public string Description { get { return _DescriptionField; } set { _DescriptionField = Validator.ValidateAndReturn (this, "description", value, false); } }

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;

        [Alias ("device_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (6, Name = "device_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("device_type")]
        [global::Newtonsoft.Json.JsonProperty ("device_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType { get { return _DeviceTypeField; } set { _DeviceTypeField = Validator.ValidateAndReturn (this, "device_type", value, false); } }

        private bool _IsActiveField;

        [Alias ("is_active", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (7, Name = "is_active")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("is_active")]
        [global::Newtonsoft.Json.JsonProperty ("is_active")]
        public bool IsActive { get { return _IsActiveField; } set { _IsActiveField = Validator.ValidateAndReturn (this, "is_active", value, false); } }

        private string _NameField;

        [Alias ("name", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (8, Name = "name")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("name")]
        [global::Newtonsoft.Json.JsonProperty ("name")]
        public string Name { get { return _NameField; } set { _NameField = Validator.ValidateAndReturn (this, "name", value, false); } }

        private global::System.Guid _OrganizationGroupUuidField;

        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid OrganizationGroupUuid { get { return _OrganizationGroupUuidField; } set { _OrganizationGroupUuidField = Validator.ValidateAndReturn (this, "organization_group_uuid", value, false); } }

        [Alias ("organization_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember (9, Name = "organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("organization_group_uuid")]
        [global::Newtonsoft.Json.JsonProperty ("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid { get { return ConvertLogicalType.ToSerializedUuid (OrganizationGroupUuid) ?? DefaultValue.For<string>(); } set { OrganizationGroupUuid = (ConvertLogicalType.FromSerializedUuid (value) ?? DefaultValue.For<global::System.Guid> ()); } }

        private global::System.Collections.Generic.IList<string> _PayloadTypesField;

        [Alias ("payload_types", IsNullable = true)]
        [global::ProtoBuf.ProtoMember (10, Name = "payload_types")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("payload_types")]
        [global::Newtonsoft.Json.JsonProperty ("payload_types")]
        public global::System.Collections.Generic.IList<string> PayloadTypes { get { return _PayloadTypesField; } set { _PayloadTypesField = Validator.ValidateAndReturn (this,"payload_types",value,true); } }

        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Nullable<global::System.Guid>  CustomerUuid { get { return _CustomerUuidField; } set { _CustomerUuidField = Validator.ValidateAndReturn (this, "customer_uuid", value, true); } }

        [Alias ("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember (11, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::System.Text.Json.Serialization.JsonPropertyName ("customer_uuid")]
        [global::Newtonsoft.Json.JsonProperty ("customer_uuid")]
        public string SerializedCustomerUuid { get { return ConvertLogicalType.ToSerializedUuid (CustomerUuid); } set { CustomerUuid = ConvertLogicalType.FromSerializedUuid (value); } }

        public static bool operator == (Asset left, Asset right) { return object.Equals (left, right); }

        public static bool operator != (Asset left, Asset right) { return ! object.Equals (left, right); }

        public int CompareTo (Asset other)
        {
            if (other == null) return 1;

            var __order = 0;

            __order = Uuid.CompareTo (other.Uuid);
            if (__order != 0) return __order;

            return 0;
        }

        public bool Equals (Asset other) { return other != null && GetUniqueKeys ().Equals (other.GetUniqueKeys ()); }

        public override bool Equals (object obj) { return Equals (obj as Asset); }

        public override int GetHashCode () { return GetUniqueKeys ().GetHashCode (); }

        System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate (string groupName) { return Validator.ConvertErrorMap (this, default, groupName); }

        private object GetUniqueKeys ()
        {
            return new { Uuid };
        }

        private void SetUniqueKeys (object value)
        {
            Uuid = ((dynamic)value).Uuid;
        }
    }
}
