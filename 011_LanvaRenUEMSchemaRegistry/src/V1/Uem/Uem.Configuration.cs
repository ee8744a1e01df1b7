namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.CompilerServices;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using global::Avro;
    using global::Avro.Generic;
    using global::Avro.IO;
    using ProtoBuf;
    using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

    /// <summary>
    ///     Configuration record.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.configuration", SchemaUri = "avro://uem/configuration")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemConfiguration", Origin = "uem.configuration.proto")]
    public sealed class Configuration : LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Configuration, ConfigurationCreate>, LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Configuration>, LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Configuration, ConfigurationDelete>, LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Configuration, ConfigurationUpdate>, LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Configuration, ConfigurationFullState>, LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid, IComparable<Configuration>, IEquatable<Configuration>, IConfigurationEntity, IValidatable, IValidatableInternal {

        private Guid _TenantUuidField;

        private Guid _OrganizationGroupUuidField;

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        private LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.EnrollmentAuthentication? _EnrollmentAuthenticationField;

        private LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.AndroidWorkSettings? _AndroidWorkSettingsField;

        private LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.ServiceUrls? _ServiceUrlsField;

        private Guid? _CustomerUuidField;

        object LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Configuration>.UniqueKeys { get { return this.GetUniqueKeys(); } }

        ConfigurationCreate LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Configuration, ConfigurationCreate>.GetEventPayload(long sequenceNumber) => new ConfigurationCreate
        {
            Configuration = this,
            SequenceNumber = sequenceNumber
        };

        ConfigurationDelete LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Configuration, ConfigurationDelete>.GetEventPayload(long sequenceNumber) => new ConfigurationDelete() {
            SequenceNumber = sequenceNumber,
            OrganizationGroupUuid = OrganizationGroupUuid,
            TenantUuid = TenantUuid,
            CustomerUuid = CustomerUuid,
        };

        ConfigurationUpdate LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Configuration, ConfigurationUpdate>.GetEventPayload(long sequenceNumber) => new ConfigurationUpdate() {
            SequenceNumber = sequenceNumber,
            OrganizationGroupUuid = OrganizationGroupUuid,
            TenantUuid = TenantUuid,
            CustomerUuid = CustomerUuid,
        };

        ConfigurationFullState LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Configuration, ConfigurationFullState>.GetEventPayload(long sequenceNumber) => new ConfigurationFullState() {
            SequenceNumber = sequenceNumber,
            OrganizationGroupUuid = OrganizationGroupUuid,
            TenantUuid = TenantUuid,
            CustomerUuid = CustomerUuid,
        };

        object LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Configuration, ConfigurationUpdate>.UniqueKeys { get { return this.GetUniqueKeys(); } set { this.SetUniqueKeys(value); } }
        /// <summary>
        /// UUID for configuration tenant.
        /// <para>Required property</para>
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid {
            get {
                return _TenantUuidField;
            }
            set {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
#pragma warning disable CS8776
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set {
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }
#pragma warning restore CS8776

        /// <summary>
        /// UUID of organization group.
        /// <para>Required property</para>
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid OrganizationGroupUuid {
            get {
                return _OrganizationGroupUuidField;
            }
            set {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }
#pragma warning disable CS8776
        [Alias("organization_group_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "organization_group_uuid")]
        [JsonProperty("organization_group_uuid")]
        [JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set {
                OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }
#pragma warning restore CS8776

        /// <summary>
        /// Audit details for auditing create, update and delete operations.
        /// <para>Required property</para>
        /// </summary>
        [Alias("audit", IsNullable = false)]
        [ProtoMember(3, Name = "audit")]
        [JsonProperty("audit")]
        [JsonPropertyName("audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit {
            get {
                return _AuditField;
            }
            set {
                _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }

        /// <summary>
        /// Enrollment authentication settings.
        /// <para>Optional property</para>
        /// </summary>
        [Alias("enrollment_authentication", IsNullable = true)]
        [ProtoMember(4, Name = "enrollment_authentication")]
        [JsonProperty("enrollment_authentication")]
        [JsonPropertyName("enrollment_authentication")]
        public LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.EnrollmentAuthentication? EnrollmentAuthentication {
            get {
                return _EnrollmentAuthenticationField;
            }
            set {
                _EnrollmentAuthenticationField = Validator.ValidateAndReturn(this, "enrollment_authentication", value, true);
            }
        }

        /// <summary>
        /// Android Work settings.
        /// <para>Optional property</para>
        /// </summary>
        [Alias("android_work_settings", IsNullable = true)]
        [ProtoMember(5, Name = "android_work_settings")]
        [JsonProperty("android_work_settings")]
        [JsonPropertyName("android_work_settings")]
        public LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.AndroidWorkSettings? AndroidWorkSettings {
            get {
                return _AndroidWorkSettingsField;
            }
            set {
                _AndroidWorkSettingsField = Validator.ValidateAndReturn(this, "android_work_settings", value, true);
            }
        }

        /// <summary>
        /// URLs for services that require them.
        /// <para>Optional property</para>
        /// </summary>
        [Alias("service_urls", IsNullable = true)]
        [ProtoMember(6, Name = "service_urls")]
        [JsonProperty("service_urls")]
        [JsonPropertyName("service_urls")]
        public LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs.ServiceUrls? ServiceUrls {
            get {
                return _ServiceUrlsField;
            }
            set {
                _ServiceUrlsField = Validator.ValidateAndReturn(this, "service_urls", value, true);
            }
        }

        /// <summary>
        /// UUID for configuration customer.
        /// <para>Optional property</para>
        /// </summary>
        /// <para><b>NOTE:</b> This property must be manually serialized. See <see cref="SerializedCustomerUuid"/></para>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid {
            get {
                return _CustomerUuidField;
            }
            set {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
#pragma warning disable CS8776
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(7, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
#pragma warning restore CS8776

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator==(Configuration left, Configuration right)
        {
            return Equals(left, right);
        }

        public static bool operator!=(Configuration left, Configuration right)
        {
            return !Equals(left, right);
        }

        public int CompareTo(Configuration other)
        {
            if (other == null)
            {
                return +1;
            }

            var result = 0;
            result = OrganizationGroupUuid.CompareTo(other.OrganizationGroupUuid);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }

        public bool Equals(Configuration other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Configuration);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        ///     Validate the properties for this instance.
        /// </summary>
        /// <param name="groupName"> Optional name of the property group to be validated. E.g. "REST". </param>
        /// <returns>Returns an empty collection when valid, otherwise returns collection of errors keyed by property names.</returns>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            OrganizationGroupUuid = this.OrganizationGroupUuid
        };

        private void SetUniqueKeys(dynamic value)
        {
            this.OrganizationGroupUuid = value.OrganizationGroupUuid
            ;
        }
#pragma warning restore CS1591
    }
}
