namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using System.Text.Json;
    using System.Linq;
    using System.Collections.Immutable;
    using System.ComponentModel;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    
    /// <summary>
    /// A record describing the enrollment user
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [AliasAttribute("uem.enrollment_user", SchemaUri="avro://uem/enrollment_user")]
    [global::ProtoBuf.ProtoContractAttribute(Name="UemEnrollmentUser", Origin = "uem.enrollment_user.proto", UseProtoMembersOnly=true)]
    public sealed class EnrollmentUser : global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<EnrollmentUser, EnrollmentUserCreate>, global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<EnrollmentUser>, global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<EnrollmentUser, EnrollmentUserDelete>, global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<EnrollmentUser, EnrollmentUserUpdate>, global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<EnrollmentUser, EnrollmentUserFullState>, global::LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid, System.IComparable<EnrollmentUser>, System.IEquatable<EnrollmentUser>, IAuditable, IEntity, IHasDefinedUniqueKeys, IUserEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;
        
        private global::System.Guid _UuidField;
        
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        
        private global::System.Collections.Generic.IList<UserCustomAttribute> _CustomAttributesField;
        
        private global::System.Collections.Generic.IList<global::System.Guid> _ManagedOrganizationGroupUuidsField;
        
        private global::System.Guid _OrganizationGroupUuidField;
        
        private global::System.Collections.Generic.IList<global::System.Guid> _ParentOrganizationGroupUuidsField;
        
        private SupportedEnrollmentUserSourceType _SourceTypeField;
        
        private string _UserNameField;
        
        private string _CostCenterField;
        
        private string _DepartmentField;
        
        private string _DisplayNameField;
        
        private string _DistinguishedNameField;
        
        private string _DomainField;
        
        private string _EmailAddressField;
        
        private string _EmailUserNameField;
        
        private string _EmployeeIdentifierField;
        
        private string _ExternalSourceIdentifierField;
        
        private string _FirstNameField;
        
        private string _MiddleNameField;
        
        private string _LastNameField;
        
        private System.Nullable<bool> _IsActiveField;
        
        private System.Nullable<global::System.DateTimeOffset> _LastMessageSentField;
        
        private System.Nullable<global::System.Guid> _ManagerUuidField;
        
        private string _MobileNumberField;
        
        private string _PhoneNumberField;
        
        private global::System.Collections.Generic.IList<global::System.Guid> _UserGroupUuidsField;
        
        private string _UserPrincipalNameField;
        
        private System.Nullable<global::System.Guid> _CustomerUuidField;
        
        object LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<EnrollmentUser>.UniqueKeys { get => GetUniqueKeys(); }
        
        EnrollmentUserCreate LanvaRen.UEM.SchemaRegistry.Events.ICreatable<EnrollmentUser, EnrollmentUserCreate>.GetEventPayload(long sequenceNumber)
        {
            return new EnrollmentUserCreate {EnrollmentUser = this, SequenceNumber = sequenceNumber};
        }
        
        EnrollmentUserDelete LanvaRen.UEM.SchemaRegistry.Events.IDeletable<EnrollmentUser, EnrollmentUserDelete>.GetEventPayload(long sequenceNumber)
        {
            return new EnrollmentUserDelete {TenantUuid = this.TenantUuid, EnrollmentUserUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid};
        }
        
        object LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<EnrollmentUser, EnrollmentUserUpdate>.UniqueKeys { get => GetUniqueKeys(); set => SetUniqueKeys(value); }
        
        EnrollmentUserUpdate LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<EnrollmentUser, EnrollmentUserUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new EnrollmentUserUpdate {TenantUuid = this.TenantUuid, EnrollmentUserUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid};
        }
        
        EnrollmentUserFullState LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<EnrollmentUser, EnrollmentUserFullState>.GetEventPayload(long sequenceNumber)
        {
            return new EnrollmentUserFullState {TenantUuid = this.TenantUuid, EnrollmentUserUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid};
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid TenantUuid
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
        
        [AliasAttribute("tenant_uuid", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                global::System.Guid? returnField = ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = returnField == null ? DefaultValue.For<global::System.Guid>() : returnField.Value;
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid Uuid
        {
            get
            {
                return this._UuidField;
            }
            set
            {
                this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        
        [AliasAttribute("uuid", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name="uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                global::System.Guid? returnField = ConvertLogicalType.FromSerializedUuid(value);
                this.Uuid = returnField == null ? DefaultValue.For<global::System.Guid>() : returnField.Value;
            }
        }

        [AliasAttribute("audit", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("audit")]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name="audit")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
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
        
        [AliasAttribute("custom_attributes", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("custom_attributes")]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name="custom_attributes")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("custom_attributes")]
        public global::System.Collections.Generic.IList<UserCustomAttribute> CustomAttributes
        {
            get
            {
                return this._CustomAttributesField;
            }
            set
            {
                this._CustomAttributesField = Validator.ValidateAndReturn(this, "custom_attributes", value, false);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Collections.Generic.IList<global::System.Guid> ManagedOrganizationGroupUuids
        {
            get
            {
                return this._ManagedOrganizationGroupUuidsField;
            }
            set
            {
                this._ManagedOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "managed_organization_group_uuids", value, false);
            }
        }
        
        [AliasAttribute("managed_organization_group_uuids", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("managed_organization_group_uuids")]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name="managed_organization_group_uuids")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("managed_organization_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedManagedOrganizationGroupUuids
        {
            get
            {
                return System.Collections.Immutable.ImmutableList.ToImmutableList<string>(System.Linq.Enumerable.Select(this.ManagedOrganizationGroupUuids, val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()));
            }
            set
            {
                this.ManagedOrganizationGroupUuids = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(value, val => ConvertLogicalType.FromSerializedUuid(val) == null ? DefaultValue.For<global::System.Guid>() : ConvertLogicalType.FromSerializedUuid(val).Value));
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid OrganizationGroupUuid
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
        
        [AliasAttribute("organization_group_uuid", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("organization_group_uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name="organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                global::System.Guid? returnField = ConvertLogicalType.FromSerializedUuid(value);
                this.OrganizationGroupUuid = returnField == null ? DefaultValue.For<global::System.Guid>() : returnField.Value;
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Collections.Generic.IList<global::System.Guid> ParentOrganizationGroupUuids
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
        
        [AliasAttribute("parent_organization_group_uuids", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("parent_organization_group_uuids")]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name="parent_organization_group_uuids")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("parent_organization_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get
            {
                return System.Collections.Immutable.ImmutableList.ToImmutableList<string>(System.Linq.Enumerable.Select(this.ParentOrganizationGroupUuids, val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()));
            }
            set
            {
                this.ParentOrganizationGroupUuids = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(value, val => ConvertLogicalType.FromSerializedUuid(val) == null ? DefaultValue.For<global::System.Guid>() : ConvertLogicalType.FromSerializedUuid(val).Value));
            }
        }
        
        [AliasAttribute("source_type", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("source_type")]
        [global::ProtoBuf.ProtoMemberAttribute(8, Name="source_type")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("source_type")]
        public SupportedEnrollmentUserSourceType SourceType
        {
            get
            {
                return this._SourceTypeField;
            }
            set
            {
                this._SourceTypeField = Validator.ValidateAndReturn(this, "source_type", value, false);
            }
        }
        
        [AliasAttribute("user_name", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("user_name")]
        [global::ProtoBuf.ProtoMemberAttribute(9, Name="user_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("user_name")]
        public string UserName
        {
            get
            {
                return this._UserNameField;
            }
            set
            {
                this._UserNameField = Validator.ValidateAndReturn(this, "user_name", value, false);
            }
        }
        
        [AliasAttribute("cost_center", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("cost_center")]
        [global::ProtoBuf.ProtoMemberAttribute(10, Name="cost_center")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("cost_center")]
        public string CostCenter
        {
            get
            {
                return this._CostCenterField;
            }
            set
            {
                this._CostCenterField = Validator.ValidateAndReturn(this, "cost_center", value, true);
            }
        }
        
        [AliasAttribute("department", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("department")]
        [global::ProtoBuf.ProtoMemberAttribute(11, Name="department")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("department")]
        public string Department
        {
            get
            {
                return this._DepartmentField;
            }
            set
            {
                this._DepartmentField = Validator.ValidateAndReturn(this, "department", value, true);
            }
        }
        
        [AliasAttribute("display_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("display_name")]
        [global::ProtoBuf.ProtoMemberAttribute(12, Name="display_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("display_name")]
        public string DisplayName
        {
            get
            {
                return this._DisplayNameField;
            }
            set
            {
                this._DisplayNameField = Validator.ValidateAndReturn(this, "display_name", value, true);
            }
        }
        
        [AliasAttribute("distinguished_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("distinguished_name")]
        [global::ProtoBuf.ProtoMemberAttribute(13, Name="distinguished_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("distinguished_name")]
        public string DistinguishedName
        {
            get
            {
                return this._DistinguishedNameField;
            }
            set
            {
                this._DistinguishedNameField = Validator.ValidateAndReturn(this, "distinguished_name", value, true);
            }
        }
        
        [AliasAttribute("domain", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("domain")]
        [global::ProtoBuf.ProtoMemberAttribute(14, Name="domain")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("domain")]
        public string Domain
        {
            get
            {
                return this._DomainField;
            }
            set
            {
                this._DomainField = Validator.ValidateAndReturn(this, "domain", value, true);
            }
        }
        
        [AliasAttribute("email_address", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("email_address")]
        [global::ProtoBuf.ProtoMemberAttribute(15, Name="email_address")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("email_address")]
        public string EmailAddress
        {
            get
            {
                return this._EmailAddressField;
            }
            set
            {
                this._EmailAddressField = Validator.ValidateAndReturn(this, "email_address", value, true);
            }
        }
        
        [AliasAttribute("email_user_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("email_user_name")]
        [global::ProtoBuf.ProtoMemberAttribute(16, Name="email_user_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("email_user_name")]
        public string EmailUserName
        {
            get
            {
                return this._EmailUserNameField;
            }
            set
            {
                this._EmailUserNameField = Validator.ValidateAndReturn(this, "email_user_name", value, true);
            }
        }
        
        [AliasAttribute("employee_identifier", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("employee_identifier")]
        [global::ProtoBuf.ProtoMemberAttribute(17, Name="employee_identifier")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("employee_identifier")]
        public string EmployeeIdentifier
        {
            get
            {
                return this._EmployeeIdentifierField;
            }
            set
            {
                this._EmployeeIdentifierField = Validator.ValidateAndReturn(this, "employee_identifier", value, true);
            }
        }
        
        [AliasAttribute("external_source_identifier", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("external_source_identifier")]
        [global::ProtoBuf.ProtoMemberAttribute(18, Name="external_source_identifier")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("external_source_identifier")]
        public string ExternalSourceIdentifier
        {
            get
            {
                return this._ExternalSourceIdentifierField;
            }
            set
            {
                this._ExternalSourceIdentifierField = Validator.ValidateAndReturn(this, "external_source_identifier", value, true);
            }
        }
        
        [AliasAttribute("first_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("first_name")]
        [global::ProtoBuf.ProtoMemberAttribute(19, Name="first_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("first_name")]
        public string FirstName
        {
            get
            {
                return this._FirstNameField;
            }
            set
            {
                this._FirstNameField = Validator.ValidateAndReturn(this, "first_name", value, true);
            }
        }
        
        [AliasAttribute("middle_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("middle_name")]
        [global::ProtoBuf.ProtoMemberAttribute(20, Name="middle_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("middle_name")]
        public string MiddleName
        {
            get
            {
                return this._MiddleNameField;
            }
            set
            {
                this._MiddleNameField = Validator.ValidateAndReturn(this, "middle_name", value, true);
            }
        }
        
        [AliasAttribute("last_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("last_name")]
        [global::ProtoBuf.ProtoMemberAttribute(21, Name="last_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_name")]
        public string LastName
        {
            get
            {
                return this._LastNameField;
            }
            set
            {
                this._LastNameField = Validator.ValidateAndReturn(this, "last_name", value, true);
            }
        }
        
        [AliasAttribute("is_active", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_active")]
        [global::ProtoBuf.ProtoMemberAttribute(22, Name="is_active")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_active")]
        public System.Nullable<bool> IsActive
        {
            get
            {
                return this._IsActiveField;
            }
            set
            {
                this._IsActiveField = Validator.ValidateAndReturn(this, "is_active", value, true);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Nullable<global::System.DateTimeOffset> LastMessageSent
        {
            get
            {
                return this._LastMessageSentField;
            }
            set
            {
                this._LastMessageSentField = Validator.ValidateAndReturn(this, "last_message_sent", value, true);
            }
        }
        
        [AliasAttribute("last_message_sent", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("last_message_sent")]
        [global::ProtoBuf.ProtoMemberAttribute(23, Name="last_message_sent")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_message_sent")]
        public string SerializedLastMessageSent
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.LastMessageSent);
            }
            set
            {
                this.LastMessageSent = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Nullable<global::System.Guid> ManagerUuid
        {
            get
            {
                return this._ManagerUuidField;
            }
            set
            {
                this._ManagerUuidField = Validator.ValidateAndReturn(this, "manager_uuid", value, true);
            }
        }
        
        [AliasAttribute("manager_uuid", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("manager_uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(24, Name="manager_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("manager_uuid")]
        public string SerializedManagerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.ManagerUuid);
            }
            set
            {
                this.ManagerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [AliasAttribute("mobile_number", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("mobile_number")]
        [global::ProtoBuf.ProtoMemberAttribute(25, Name="mobile_number")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("mobile_number")]
        public string MobileNumber
        {
            get
            {
                return this._MobileNumberField;
            }
            set
            {
                this._MobileNumberField = Validator.ValidateAndReturn(this, "mobile_number", value, true);
            }
        }
        
        [AliasAttribute("phone_number", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("phone_number")]
        [global::ProtoBuf.ProtoMemberAttribute(26, Name="phone_number")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("phone_number")]
        public string PhoneNumber
        {
            get
            {
                return this._PhoneNumberField;
            }
            set
            {
                this._PhoneNumberField = Validator.ValidateAndReturn(this, "phone_number", value, true);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Collections.Generic.IList<global::System.Guid> UserGroupUuids
        {
            get
            {
                return this._UserGroupUuidsField;
            }
            set
            {
                this._UserGroupUuidsField = Validator.ValidateAndReturn(this, "user_group_uuids", value, true);
            }
        }
        
        [AliasAttribute("user_group_uuids", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("user_group_uuids")]
        [global::ProtoBuf.ProtoMemberAttribute(27, Name="user_group_uuids")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("user_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedUserGroupUuids
        {
            get
            {
                IList<global::System.Guid> returnValue = this.UserGroupUuids;
                
                return returnValue == null ? null : returnValue.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                this.UserGroupUuids = value == null ? null : value.Select(val => ConvertLogicalType.FromSerializedUuid(val) == null ? DefaultValue.For<global::System.Guid>() : ConvertLogicalType.FromSerializedUuid(val).Value).ToList();
            }
        }
        
        [AliasAttribute("user_principal_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("user_principal_name")]
        [global::ProtoBuf.ProtoMemberAttribute(28, Name="user_principal_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("user_principal_name")]
        public string UserPrincipalName
        {
            get
            {
                return this._UserPrincipalNameField;
            }
            set
            {
                this._UserPrincipalNameField = Validator.ValidateAndReturn(this, "user_principal_name", value, true);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Nullable<global::System.Guid> CustomerUuid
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
        
        [AliasAttribute("customer_uuid", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(29, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [AliasAttribute("full_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("full_name")]
        [global::ProtoBuf.ProtoMemberAttribute(30, Name="full_name")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("full_name")]
        public string FullName
        {
            get
            {
                return ComputedValue.JoinWithSpace(this.FirstName, this.MiddleName, this.LastName);
            }
            private set
            {
            }
        }
        
        public int CompareTo(EnrollmentUser other)
        {
            if (other == null)
            {
                return 1;
            }
            int returnValue;
            returnValue = this.Uuid.CompareTo(other.Uuid);
            if ((returnValue != 0))
            {
                return returnValue;
            }
            return 0;
        }
        
        System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<EnrollmentUser>(this, null, groupName);
        }
        
        global::System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator==(EnrollmentUser left, EnrollmentUser right)
        {
            return object.Equals(left, right);
        }
        
        public static bool operator!=(EnrollmentUser left, EnrollmentUser right)
        {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(EnrollmentUser other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as EnrollmentUser);
        }
        
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        private object GetUniqueKeys()
        {
            return new { this.Uuid };
        }
        
        private void SetUniqueKeys(object value)
        {
            this.Uuid = ((dynamic)value).Uuid;
        }
    }
}
