using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using Avro;
using LanvaRen.UEM.Messaging;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.enrollment_user_touch", SchemaUri = "avro://uem/enrollment_user_touch")]
    [ProtoContract(Name = "UemEnrollmentUserTouch", UseProtoMembersOnly=true, Origin="uem.enrollment_user_touch.proto")]
    public sealed class EnrollmentUserTouch: IEquatable<EnrollmentUserTouch>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        private Guid _EnrollmentUserUuidField;
        private Int64 _SequenceNumberField;
        private System.Nullable<Guid> _CustomerUuidField;

        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public Guid TenantUuid
        {
            get { return _TenantUuidField; }
            set { _TenantUuidField = Validator.ValidateAndReturn<EnrollmentUserTouch, Guid>(this, "tenant_uuid", value, false); }
        }

        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        public String SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set
            {
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public Guid EnrollmentUserUuid
        {
            get { return _EnrollmentUserUuidField; }
            set { _EnrollmentUserUuidField = Validator.ValidateAndReturn<EnrollmentUserTouch, Guid>(this, "enrollment_user_uuid", value, false); }
        }

        [Alias("enrollment_user_uuid", IsNullable=false)]
        [ProtoMember(2, Name = "enrollment_user_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("enrollment_user_uuid")]
        [Newtonsoft.Json.JsonProperty("enrollment_user_uuid")]
        public String SerializedEnrollmentUserUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(EnrollmentUserUuid) ?? DefaultValue.For<string>(); }
            set
            {
                EnrollmentUserUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(3, Name = "sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        public Int64 SequenceNumber
        {
            get { return _SequenceNumberField; }
            set { _SequenceNumberField = Validator.ValidateAndReturn<EnrollmentUserTouch, Int64>(this, "sequence_number", value, false); }
        }

        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Nullable<Guid> CustomerUuid
        {
            get { return _CustomerUuidField; }
            set { _CustomerUuidField = Validator.ValidateAndReturn<EnrollmentUserTouch, System.Nullable<Guid>>(this, "customer_uuid", value, true); }
        }

        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(4, Name = "customer_uuid")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        public String? SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid)!; }
            set
            {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value)!;
            }
        }
        IDictionary<String, Object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
        public static bool operator == (EnrollmentUserTouch left, EnrollmentUserTouch right) => object.Equals(left, right);
        public static bool operator != (EnrollmentUserTouch left, EnrollmentUserTouch right) => !object.Equals(left, right);
        public bool Equals(EnrollmentUserTouch? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object? obj) => Equals(obj as EnrollmentUserTouch);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap<EnrollmentUserTouch>(this, null, groupName);
        private object GetUniqueKeys() => new { TenantUuid, EnrollmentUserUuid, SequenceNumber, CustomerUuid };
        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            EnrollmentUserUuid = value.EnrollmentUserUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
