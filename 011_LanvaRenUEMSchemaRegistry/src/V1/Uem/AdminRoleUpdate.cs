using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.admin_role_update", SchemaUri = "avro://uem/admin_role_update")]
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    /// <summary>
    /// A user updating an admin role
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemAdminRoleUpdate", Origin = "uem.admin_role_update.proto")]
    public sealed class AdminRoleUpdate : IEquatable<AdminRoleUpdate>, IValidatable, IValidatableInternal, IUpdateEvent, IEvent, IUserEvent
    {
        #region Fields
        System.Guid _TenantUuidField;
        System.Guid _AdminRoleUuidField;
        System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
        long _SequenceNumberField;
        System.Guid? _CustomerUuidField;
        #endregion
        #region Serialization properties
        /// <summary>
        /// Identifies the tenant that owns the admin role.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) is { } val_SerializedTenantUuid ? val_SerializedTenantUuid : DefaultValue.For<System.Guid>();
        }
        /// <summary>
        /// Identifies the admin role being updated
        /// </summary>
        [Alias("admin_role_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "admin_role_uuid")]
        [Newtonsoft.Json.JsonProperty("admin_role_uuid"), System.Text.Json.Serialization.JsonPropertyName("admin_role_uuid")]
        public string SerializedAdminRoleUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(AdminRoleUuid) ?? DefaultValue.For<string>();
            set => AdminRoleUuid = ConvertLogicalType.FromSerializedUuid(value) is { } val_SerializedAdminRoleUuid ? val_SerializedAdminRoleUuid : DefaultValue.For<System.Guid>();
        }
        /// <summary>
        /// Changes applied to the admin role.
        /// </summary>
        [Alias("changes", IsNullable = false)]
        [ProtoMember(3, Name = "changes")]
        [Newtonsoft.Json.JsonProperty("changes"), System.Text.Json.Serialization.JsonPropertyName("changes")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
            get => _ChangesField;
            set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, isNullable: false);
        }
        /// <summary>
        /// An identifier designating ordering for events which share the same timestamp and event label combination. Defaults to 0.
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
        }
        /// <summary>
        /// Identifies the customer that the tenant specified in tenant_uuid belongs to, if any.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid"), NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        #endregion
        // Regular field properties
        /// <summary>
        /// Identifies the tenant that owns the admin role.
        /// </summary>
        /// <returns>Identifies the tenant that owns the admin role.</returns>
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
        }
        /// <summary>
        /// Identifies the admin role being updated
        /// </summary>
        /// <returns>Identifies the admin role being updated</returns>
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid AdminRoleUuid {
            get => _AdminRoleUuidField;
            set => _AdminRoleUuidField = Validator.ValidateAndReturn(this, "admin_role_uuid", value, isNullable: false);
        }
        /// <summary>
        /// Identifies the customer that the tenant specified in tenant_uuid belongs to, if any.
        /// </summary>
        /// <returns>Identifies the customer that the tenant specified in tenant_uuid belongs to, if any.</returns>
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
        }

        #region Equality and validation
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        /// <inheritdoc cref="AdminRoleUpdate.Equals(AdminRoleUpdate)" />
        public static bool operator==(AdminRoleUpdate left, AdminRoleUpdate right) => object.Equals(left, right);

        /// <inheritdoc cref="AdminRoleUpdate.Equals(AdminRoleUpdate)" />
        public static bool operator!=(AdminRoleUpdate left, AdminRoleUpdate right) => !object.Equals(left, right);

        /// <inheritdoc />
        public bool Equals(AdminRoleUpdate other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as AdminRoleUpdate);

        /// <inheritdoc />
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <param name="groupName">The validation group to run. Only attributes with no validation group will be run if this property is <c>null</c>.</param>
        /// <returns>A map of errors, if any properties failed validation. The map is empty if all validation succeeds.</returns>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        #endregion
        #region Private methods
        /// <summary> 
        /// Returns a ValueTuple containing the unique keys of this instance. 
        /// </summary>
        private object GetUniqueKeys() => (TenantUuid, AdminRoleUuid, CollectionKey.Of(Changes), SequenceNumber, CustomerUuid);

        void SetUniqueKeys(object value)
        {
            dynamic fields = value;
            TenantUuid = (System.Guid)fields.TenantUuid;
            AdminRoleUuid = (System.Guid)fields.AdminRoleUuid;
            Changes = (System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>)fields.Changes;
            SequenceNumber = (long)fields.SequenceNumber;
            CustomerUuid = (System.Guid?)fields.CustomerUuid;
        }
        #endregion
    }
}
