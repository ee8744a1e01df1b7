/*
 * Defines a product entity whose public setters each pass the incoming value through
 * Validator.ValidateAndReturn, together with the snake_case schema name and a nullability flag,
 * before storing it. The GUID, GUID-list and date properties are hidden from both JSON serializers
 * and from protobuf. String twin properties are exposed in their place and convert through
 * ConvertLogicalType, so deserializing a string still ends in the typed setter and its validation.
 * Identity rests on Uuid alone: equality, hashing, ordering and the UniqueKeys members all read or
 * write only that one value. Explicit interface members build create, delete, update and
 * full-state event payloads stamped with a caller-supplied sequence number. The create payload
 * carries the whole instance, while the other three carry only tenant, product and customer
 * identifiers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using ProtoBuf;
#pragma warning disable CS1591
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// The Alias attributes tie this class and its members to the schema names, and ProtoContract
    /// with UseProtoMembersOnly makes protobuf serialize only the members tagged ProtoMember,
    /// numbered 1 through 22 below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.product", SchemaUri = "avro://uem/product")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemProduct", Origin = "uem.product.proto")]
    public sealed class Product : ICreatable<Product, ProductCreate>, IEntityRef<Product>, IDeletable<Product, ProductDelete>, IUpdatable<Product, ProductUpdate>, IFullStateCapturable<Product, ProductFullState>, IHasOrganizationGroupUuid, IComparable<Product>, IEquatable<Product>, IAuditable, IEntity, IHasDefinedUniqueKeys, IProductEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Nothing in this class assigns these backing fields except the matching property setters,
        /// so every stored value has already gone through Validator.ValidateAndReturn.
        /// </summary>
        private System.Guid _TenantUuidField;
        private System.Guid _UuidField;
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        private SupportedProductActivationType _ActivationTypeField;
        private bool _IsActiveField;
        private string _NameField;
        private System.Guid _OrganizationGroupUuidField;
        /// <summary>
        /// This starts out null until something assigns ParentOrganizationGroupUuids, and
        /// SerializedParentOrganizationGroupUuids calls Select on it, so it must be set before that
        /// getter is read.
        /// </summary>
        private IList<System.Guid> _ParentOrganizationGroupUuidsField;
        private SupportedProductType _TypeField;
        private int _VersionField;
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
        private bool _IsAutoRetryEnabledField;
        private bool _IsExpeditedField;
        private bool _IsDeviceReprocessEnabledField;
        private string _DescriptionField;
        private SupportedProductDeploymentMode _DeploymentModeField;
        private string _ApplicabilityRuleField;
        private bool _IsPauseResumeEnabledField;
        private System.Nullable<DateTimeOffset> _ActivationDateField;
        private System.Nullable<DateTimeOffset> _DeactivationDateField;
        /// <summary>
        /// Steps and the two dates and the customer UUID are the members declared nullable in their
        /// Alias attributes, and their setters pass true as the last validator argument to match.
        /// </summary>
        private IList<ProductStep> _StepsField;
        private System.Nullable<System.Guid> _CustomerUuidField;
        /// <summary>
        /// This is the UUID of the tenant. Tenant in this context refers to the logical tenant that owns an environment, which is used to segregate entities.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                // The last argument mirrors IsNullable = false on the serialized twin's Alias, and
                // the value stored is whatever the validator returns rather than the raw input.
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid",value, false);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // If ToSerializedUuid yields null, the getter substitutes
                // DefaultValue.For<string>() so the serialized form takes that default instead of
                // null, unlike SerializedCustomerUuid, which has no fallback.
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // FromSerializedUuid returns a nullable Guid; a string it cannot turn into a Guid
                // yields null here.
                var toSet = ConvertLogicalType.FromSerializedUuid(value);
                // A null parse result becomes DefaultValue.For<System.Guid>(), and the assignment
                // goes through the TenantUuid setter, so deserialized input is validated exactly
                // like a direct assignment.
                TenantUuid = toSet ?? DefaultValue.For<System.Guid>();
            }
        }
        /// <summary>
        /// This is the unique identifier of the product.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid Uuid
        {
            get
            {
                return _UuidField;
            }
            set
            {
                _UuidField = Validator.ValidateAndReturn(this, "uuid",value, false);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("uuid", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [ProtoMember(2, Name = "uuid")]
        public string SerializedUuid
        {
            get
            {
                // This follows the same default-on-null conversion as SerializedTenantUuid, so the
                // required uuid field is never written out as null by this getter.
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var toSet = ConvertLogicalType.FromSerializedUuid(value);
                // Assigning through Uuid also changes what GetUniqueKeys returns, and with it the
                // result of Equals, GetHashCode and CompareTo for this instance.
                Uuid = toSet ?? DefaultValue.For<System.Guid>();
            }
        }
        /// <summary>
        /// Provide details about who and when created/updated  the entity
        /// </summary>
        [Alias("audit", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [ProtoMember(3, Name = "audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get
            {
                return _AuditField;
            }
            set
            {
                // Audit is a reference type stored as returned by the validator, so later changes
                // to that Audit object show through this product.
                _AuditField = Validator.ValidateAndReturn(this, "audit",value, false);
            }
        }
        /// <summary>
        /// Indicates what kind of action will trigger the execution of this product. Accepted values: MANUAL, SCHEDULED, DATA_ACQUISTION_REQUEST.
        /// </summary>
        [Alias("activation_type", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("activation_type")]
        [Newtonsoft.Json.JsonProperty("activation_type")]
        [ProtoMember(4, Name = "activation_type")]
        
        public SupportedProductActivationType ActivationType
        {
            get
            {
                return _ActivationTypeField;
            }
            set
            {
                _ActivationTypeField = Validator.ValidateAndReturn(this, "activation_type",value, false);
            }
        }
        /// <summary>
        /// Indicates if the product is currently active or not, and if it can be executed.
        /// </summary>
        [Alias("is_active", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_active")]
        [Newtonsoft.Json.JsonProperty("is_active")]
        [ProtoMember(5, Name = "is_active")]
        public bool IsActive
        {
            get
            {
                return _IsActiveField;
            }
            set
            {
                _IsActiveField = Validator.ValidateAndReturn(this, "is_active",value, false);
            }
        }
        /// <summary>
        /// This is a user-defined name of the product.
        /// </summary>
        [Alias("name", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [ProtoMember(6, Name = "name")]
        
        public string Name
        {
            get
            {
                return _NameField;
            }
            set
            {
                _NameField = Validator.ValidateAndReturn(this, "name",value, false);
            }
        }
        /// <summary>
        /// This is the owning bounding organization group for an entity.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get
            {
                return _OrganizationGroupUuidField;
            }
            set
            {
                // This value is also exposed through IHasOrganizationGroupUuid, and its serialized
                // twin below converts it the same default-on-null way as the other required UUIDs.
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid",value, false);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("organization_group_uuid", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [ProtoMember(7, Name = "organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var toSet = ConvertLogicalType.FromSerializedUuid(value);
                OrganizationGroupUuid = toSet ?? DefaultValue.For<System.Guid>();
            }
        }
        /// <summary>
        /// One ore more parent organization group id that the entity belongs to.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public IList<System.Guid> ParentOrganizationGroupUuids
        {
            get
            {
                return _ParentOrganizationGroupUuidsField;
            }
            set
            {
                // The list is stored by reference as returned by the validator, so callers that
                // keep the list they passed in can still change its contents.
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids",value, false);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [ProtoMember(8, Name = "parent_organization_group_uuids")]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get
            {
                // Each read builds a new immutable list, converting GUIDs one by one in order with
                // the same default-on-null rule; for example, two stored GUIDs give a two-element
                // string list in the same order.
                return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                // The setter always builds a fresh List<System.Guid> of the same length as the
                // input, so three strings in give three GUIDs out, and then assigns it through the
                // validating ParentOrganizationGroupUuids setter.
                ParentOrganizationGroupUuids = value.Select(val =>
                {
                var newValue = ConvertLogicalType.FromSerializedUuid(val);
                // An entry that does not parse is kept as DefaultValue.For<System.Guid>() rather
                // than dropped, which keeps positions aligned with the input list.
                return newValue ?? DefaultValue.For<System.Guid>();
                }).ToList();
            }
        }
        /// <summary>
        /// Supported values are INCREMENTAL, DELTA or FULL_STATE
        /// </summary>
        [Alias("type", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("type")]
        [Newtonsoft.Json.JsonProperty("type")]
        [ProtoMember(9, Name = "type")]
        public SupportedProductType Type
        {
            get
            {
                return _TypeField;
            }
            set
            {
                _TypeField = Validator.ValidateAndReturn(this, "type",value, false);
            }
        }
        /// <summary>
        /// This is the version number of the product. It always starts at 1.
        /// </summary>
        [Alias("version", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        [Newtonsoft.Json.JsonProperty("version")]
        [ProtoMember(10, Name = "version")]
        public int Version
        {
            get
            {
                return _VersionField;
            }
            set
            {
                // The setter applies no range rule of its own, so any int the validator returns is
                // stored, and whatever the summary says about the starting value rests on other
                // code.
                _VersionField = Validator.ValidateAndReturn(this, "version",value, false);
            }
        }
        /// <summary>
        /// This is the device type that the product applies to.
        /// </summary>
        [Alias("device_type", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_type")]
        [Newtonsoft.Json.JsonProperty("device_type")]
        [ProtoMember(11, Name = "device_type")]
        
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
        {
            get
            {
                return _DeviceTypeField;
            }
            set
            {
                _DeviceTypeField = Validator.ValidateAndReturn(this, "device_type",value, false);
            }
        }
        /// <summary>
        /// Indicates if the product is automatically retried in case of execution failure
        /// </summary>
        [Alias("is_auto_retry_enabled", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_auto_retry_enabled")]
        [Newtonsoft.Json.JsonProperty("is_auto_retry_enabled")]
        [ProtoMember(12, Name = "is_auto_retry_enabled")]
        public bool IsAutoRetryEnabled
        {
            get
            {
                return _IsAutoRetryEnabledField;
            }
            set
            {
                _IsAutoRetryEnabledField = Validator.ValidateAndReturn(this, "is_auto_retry_enabled",value, false);
            }
        }
        /// <summary>
        /// Indicates if the product should be processed after product creation/The product was created and we want to execute it immediately, so execution queue can pickup our product as a high-priority execution, and those products should be executed earlier.The values can be set to true/false.
        /// </summary>
        [Alias("is_expedited", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_expedited")]
        [Newtonsoft.Json.JsonProperty("is_expedited")]
        [ProtoMember(13, Name = "is_expedited")]
        public bool IsExpedited
        {
            get
            {
                return _IsExpeditedField;
            }
            set
            {
                _IsExpeditedField = Validator.ValidateAndReturn(this, "is_expedited",value, false);
            }
        }
        /// <summary>
        /// Indicates if the failed executions of the product should be reprocessed by many actions on the product executions. For example reprocess of an device when the product is changed.
        /// </summary>
        [Alias("is_device_reprocess_enabled", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_device_reprocess_enabled")]
        [Newtonsoft.Json.JsonProperty("is_device_reprocess_enabled")]
        [ProtoMember(14, Name = "is_device_reprocess_enabled")]
        public bool IsDeviceReprocessEnabled
        {
            get
            {
                return _IsDeviceReprocessEnabledField;
            }
            set
            {
                _IsDeviceReprocessEnabledField = Validator.ValidateAndReturn(this, "is_device_reprocess_enabled",value, false);
            }
        }
        /// <summary>
        /// This is an optional user-defined description of the product.
        /// </summary>
        [Alias("description", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("description")]
        [Newtonsoft.Json.JsonProperty("description")]
        [ProtoMember(15, Name = "description")]
        public string Description
        {
            get
            {
                return _DescriptionField;
            }
            set
            {
                _DescriptionField = Validator.ValidateAndReturn(this, "description",value, false);
            }
        }
        /// <summary>
        /// Indicates whether the product is run on a cloud environment on on premises environment.
        /// </summary>
        [Alias("deployment_mode", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("deployment_mode")]
        [Newtonsoft.Json.JsonProperty("deployment_mode")]
        [ProtoMember(16, Name = "deployment_mode")]
        
        public SupportedProductDeploymentMode DeploymentMode
        {
            get
            {
                return _DeploymentModeField;
            }
            set
            {
                _DeploymentModeField = Validator.ValidateAndReturn(this, "deployment_mode",value, false);
            }
        }
        /// <summary>
        /// Contains the rule that determines the set of devices that a product must be applied to.
        /// </summary>
        [Alias("applicability_rule", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("applicability_rule")]
        [Newtonsoft.Json.JsonProperty("applicability_rule")]
        [ProtoMember(17, Name = "applicability_rule")]
        public string ApplicabilityRule
        {
            get
            {
                return _ApplicabilityRuleField;
            }
            set
            {
                _ApplicabilityRuleField = Validator.ValidateAndReturn(this, "applicability_rule",value, false);
            }
        }
        /// <summary>
        /// Indicates if the product can be paused and resumed.
        /// </summary>
        [Alias("is_pause_resume_enabled", IsNullable = false)]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_pause_resume_enabled")]
        [Newtonsoft.Json.JsonProperty("is_pause_resume_enabled")]
        [ProtoMember(18, Name = "is_pause_resume_enabled")]
        public bool IsPauseResumeEnabled
        {
            get
            {
                return _IsPauseResumeEnabledField;
            }
            set
            {
                _IsPauseResumeEnabledField = Validator.ValidateAndReturn(this, "is_pause_resume_enabled",value, false);
            }
        }
        /// <summary>
        /// This is the date the entity is marked as active
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Nullable<System.DateTimeOffset> ActivationDate
        {
            get
            {
                return _ActivationDateField;
            }
            set
            {
                // True here matches IsNullable = true on SerializedActivationDate, so null is an
                // accepted value for this property.
                _ActivationDateField = Validator.ValidateAndReturn(this, "activation_date",value, true);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("activation_date", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyName("activation_date")]
        [Newtonsoft.Json.JsonProperty("activation_date")]
        [ProtoMember(19, Name = "activation_date")]
        [ProtoBuf.NullWrappedValue]
        public string SerializedActivationDate
        {
            get
            {
                // The nullable date goes straight to ToSerializedIso8601Utc with no default
                // substitution, so the serialized value can be null, and NullWrappedValue lets
                // protobuf carry that null.
                return ConvertLogicalType.ToSerializedIso8601Utc(ActivationDate);
            }
            set
            {
                // The parsed result is assigned as is, without the default fallback the UUID twins
                // use, then passes through the validating ActivationDate setter.
                ActivationDate = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// This is the date the entity is marked as inactive
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Nullable<System.DateTimeOffset> DeactivationDate
        {
            get
            {
                return _DeactivationDateField;
            }
            set
            {
                _DeactivationDateField = Validator.ValidateAndReturn(this, "deactivation_date",value, true);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("deactivation_date", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyName("deactivation_date")]
        [Newtonsoft.Json.JsonProperty("deactivation_date")]
        [ProtoMember(20, Name = "deactivation_date")]
        [ProtoBuf.NullWrappedValue]
        public string SerializedDeactivationDate
        {
            get
            {
                // Like SerializedActivationDate, this keeps null, so a product without a
                // deactivation date round-trips without gaining one.
                return ConvertLogicalType.ToSerializedIso8601Utc(DeactivationDate);
            }
            set
            {
                DeactivationDate = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// This is a list of step for a product. Each step represents a set of tasks executed for a device. It cannot be changed once these devices are defined.
        /// </summary>
        [Alias("steps", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyName("steps")]
        [Newtonsoft.Json.JsonProperty("steps")]
        [ProtoMember(21, Name = "steps")]
        
        public IList<ProductStep> Steps
        {
            get
            {
                return _StepsField;
            }
            set
            {
                // Null is accepted here, and the list is stored by reference, so ProductStep items
                // added to the caller's list later also appear on this product.
                _StepsField = Validator.ValidateAndReturn(this, "steps",value, true);
            }
        }
        /// <summary>
        /// Identifier of a Customer. Customer is a group all the devices are assigned to, it is generally used to identify solution/ISV owner.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid",value, true);
            }
        }
        /// <summary>
        ///  Deserialize/Serialize Support
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [ProtoMember(22, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        public string SerializedCustomerUuid
        {
            get
            {
                // There is no default fallback here, so a null CustomerUuid stays null in the
                // serialized form, and the NullWrappedValue on the protobuf member keeps that
                // distinction.
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                // The nullable result of FromSerializedUuid is assigned unchanged, so unparseable
                // input leaves CustomerUuid null rather than defaulted.
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <inheritdoc/>
        object IEntityRef<Product>.UniqueKeys => GetUniqueKeys();
        /// <inheritdoc/>
        object IUpdatable<Product, ProductUpdate>.UniqueKeys
        {
            // Both UniqueKeys members return a new anonymous object holding only Uuid, the same
            // value Equals and GetHashCode compare.
            get => GetUniqueKeys();
            // Setting the keys through IUpdatable copies only a Uuid member from the given object
            // into this product, with the checks SetUniqueKeys imposes.
            set => SetUniqueKeys(value);
        }
        /// <inheritdoc/>
        ProductCreate ICreatable<Product, ProductCreate>.GetEventPayload(long sequenceNumber) => new()
        {
            Product = this,
            SequenceNumber = sequenceNumber,
        };
        /// <inheritdoc/>
        ProductDelete IDeletable<Product, ProductDelete>.GetEventPayload(long sequenceNumber) => new()
        {
            TenantUuid = TenantUuid,
            ProductUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
        };
        /// <inheritdoc/>
        ProductUpdate IUpdatable<Product, ProductUpdate>.GetEventPayload(long sequenceNumber) => new()
        {
            TenantUuid = TenantUuid,
            ProductUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
        };
        /// <inheritdoc/>
        ProductFullState IFullStateCapturable<Product, ProductFullState>.GetEventPayload(long sequenceNumber) => new()
        {
            TenantUuid = TenantUuid,
            ProductUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
        };
        /// <summary>
        /// Each instance gets its own empty dictionary at construction, reachable only through
        /// IValidatableInternal; Validate hands this instance to Validator.ConvertErrorMap to
        /// produce its immutable result.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// The static object.Equals returns true for the same reference or two nulls and false when
        /// only one side is null; otherwise it calls Equals(object), which reaches Equals(Product)
        /// and compares unique keys.
        /// </summary>
        public static bool operator ==(Product left, Product right)
            => Equals(left, right);
        /// <summary>
        /// Equals(Product) itself tests other != null through this operator, which is handled by
        /// the null checks in object.Equals before any virtual call, so the two do not call each
        /// other endlessly.
        /// </summary>
        public static bool operator !=(Product left, Product right)
            => !Equals(left, right);
        /// <inheritdoc/>
        public int CompareTo(Product other)
        {
            // A null other sorts before any product, so sorting a list that holds nulls puts them
            // first.
            if (other == null)
            {
                return 1;
            }
            var result = 0;
            // Ordering uses only Guid.CompareTo on Uuid, so two products with the same Uuid but
            // different names or versions compare as 0, which agrees with Equals.
            result = this.Uuid.CompareTo(other.Uuid);
            if (result != 0)
            {
                return result;
            }
            return 0;
        }
        /// <inheritdoc/>
        public bool Equals(Product other)
            => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        /// <inheritdoc/>
        public override bool Equals(object obj)
            => this.Equals(obj as Product);
        /// <inheritdoc/>
        public override int GetHashCode()
            => this.GetUniqueKeys().GetHashCode();
        /// <inheritdoc/>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(
            this,
            null,
            groupName);
        /// <summary>
        /// Anonymous types compare and hash by their property values, so two products with equal
        /// Uuid values have equal keys; changing Uuid while a product sits in a hash set or
        /// dictionary key changes its hash.
        /// </summary>
        private object GetUniqueKeys()
            => new
            {
                Uuid = this.Uuid,
            };
        /// <summary>
        /// The value is bound dynamically at runtime, so it must expose a Uuid member convertible
        /// to System.Guid or the runtime binder throws.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            // The assignment goes through the Uuid setter, so keys set this way are validated like
            // any other Uuid assignment.
            this.Uuid = ((dynamic)value).Uuid;
        }
    }
}
#pragma warning restore CS1591
