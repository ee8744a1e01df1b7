using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using PbNull = ProtoBuf.NullWrappedValueAttribute;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.user_group_update",SchemaUri="avro://uem/user_group_update")]
	[global::ProtoBuf.ProtoContract(Name=@"UemUserGroupUpdate",UseProtoMembersOnly=true, Origin="uem.user_group_update.proto")]
	public sealed class UserGroupUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<UserGroupUpdate>, LanvaRen.UEM.SchemaRegistry.IValidatable, IValidatableInternal {

        #region Private backing fields
        private System.Guid _TenantUuidField;
        private System.Guid _UserGroupUuidField;
        private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private System.Guid? _CustomerUuidField;
        #endregion

        #region Properties

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn<UserGroupUpdate, System.Guid>(this, "tenant_uuid", value, false); }

        [Alias("tenant_uuid",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>(); set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }

		[Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid UserGroupUuid { get => _UserGroupUuidField; set => _UserGroupUuidField = Validator.ValidateAndReturn<UserGroupUpdate, System.Guid>(this, "user_group_uuid", value, false); }

        [Alias("user_group_uuid",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name=@"user_group_uuid")]
        [Newtonsoft.Json.JsonProperty("user_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("user_group_uuid")]
        public string SerializedUserGroupUuid { get => ConvertLogicalType.ToSerializedUuid(this.UserGroupUuid) ?? DefaultValue.For<string>(); set => this.UserGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }

        [Alias("changes",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name=@"changes")]
        [Newtonsoft.Json.JsonProperty("changes")]
        [System.Text.Json.Serialization.JsonPropertyName("changes")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes { get => _ChangesField; set => _ChangesField = Validator.ValidateAndReturn<UserGroupUpdate, System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>>(this, "changes", value, false); }

		[Alias("sequence_number",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(4, Name=@"sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber { get => _SequenceNumberField; set => _SequenceNumberField = Validator.ValidateAndReturn<UserGroupUpdate, long>(this, "sequence_number", value, false); }

		[Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn<UserGroupUpdate, System.Guid?>(this, "customer_uuid", value, true); }

        [Alias("customer_uuid",IsNullable=true)]
        [global::ProtoBuf.ProtoMember(5, Name=@"customer_uuid")]
		[PbNull()]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        #endregion



        #region Equality members

        public static bool operator ==(UserGroupUpdate left, UserGroupUpdate right) => Object.Equals(left, right);
        public static bool operator !=(UserGroupUpdate left, UserGroupUpdate right) => !Object.Equals(left, right);

        public bool Equals(UserGroupUpdate other) => other == null ? false : GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as UserGroupUpdate);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();



        IDictionary<string, Object> IValidatableInternal.ErrorMap { get; } = new ConcurrentDictionary<string, Object>();
        IImmutableDictionary<string, Object> IValidatable.Validate(String groupName) => Validator.ConvertErrorMap(this, groupName: groupName);

        private object GetUniqueKeys() => new {TenantUuid, UserGroupUuid, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid};
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.UserGroupUuid = value.UserGroupUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
        #endregion
	}
}
