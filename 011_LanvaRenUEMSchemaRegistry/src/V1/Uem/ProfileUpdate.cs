using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.profile_update", SchemaUri = "avro://uem/profile_update")]
    [ProtoBuf.ProtoContract(Name = "UemProfileUpdate", Origin = "uem.profile_update.proto", UseProtoMembersOnly = true)]
    public sealed class ProfileUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, IEquatable<ProfileUpdate>, IEvent, IProfileEvent, IValidatable, IValidatableInternal
    {
        [global::Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }

            set
            {
                _TenantUuidField = Validator.ValidateAndReturn<ProfileUpdate, System.Guid>(this, "tenant_uuid", value, isNullable:false);
            }
        }

        private System.Guid _TenantUuidField;
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        [global::Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid ProfileUuid
        {
            get
            {
                return _ProfileUuidField;
            }

            set
            {
                _ProfileUuidField = Validator.ValidateAndReturn<ProfileUpdate, System.Guid>(this, "profile_uuid", value, isNullable:false);
            }
        }

        private System.Guid _ProfileUuidField;
        [Alias("profile_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "profile_uuid")]
        [global::Newtonsoft.Json.JsonProperty("profile_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("profile_uuid")]
        public string SerializedProfileUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.ProfileUuid) ?? DefaultValue.For<string>();
            set => this.ProfileUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        [Alias("changes", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "changes")]
        [global::Newtonsoft.Json.JsonProperty("changes")]
        [global::System.Text.Json.Serialization.JsonPropertyName("changes")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
        {
            get
            {
                return _ChangesField;
            }

            set
            {
                _ChangesField = Validator.ValidateAndReturn<ProfileUpdate, System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>>(this, "changes", value, isNullable:false);
            }
        }

        private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;

        [Alias("sequence_number", IsNullable = false)]
        [ProtoBuf.ProtoMember(4, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }

            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn<ProfileUpdate, long>(this, "sequence_number", value, isNullable:false);
            }
        }

        private long _SequenceNumberField;

        [global::Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }

            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn<ProfileUpdate, System.Guid?>(this, "customer_uuid", value, isNullable:true);
            }
        }

        private System.Guid? _CustomerUuidField;
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator == (ProfileUpdate left, ProfileUpdate right) => Object.Equals(left, right);

        public static bool operator != (ProfileUpdate left, ProfileUpdate right) => !Object.Equals(left, right);

        public bool Equals(ProfileUpdate other)
        {
            return !ReferenceEquals(other, null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) => this.Equals(obj as ProfileUpdate);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<ProfileUpdate>(this, null, groupName);

        private object GetUniqueKeys() => new { TenantUuid = this.TenantUuid, ProfileUuid = this.ProfileUuid, Changes = CollectionKey.Of(this.Changes), SequenceNumber = this.SequenceNumber, CustomerUuid = this.CustomerUuid };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ProfileUuid = value.ProfileUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
