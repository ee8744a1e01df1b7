#nullable enable

using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using LanvaRen.UEM.Messaging;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"UemSmartGroupDelete", Origin = @"uem.smart_group_delete.proto")]
    [Alias(@"uem.smart_group_delete", SchemaUri = @"avro://uem/smart_group_delete")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class SmartGroupDelete : global::System.IEquatable<SmartGroupDelete>, IEvent, ISmartGroupEvent, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;

        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, @"tenant_uuid", value, isNullable: false);
        }

        [Alias(@"tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty(@"tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private global::System.Guid _SmartGroupUuidField;

        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid SmartGroupUuid
        {
            get => _SmartGroupUuidField;
            set => _SmartGroupUuidField = Validator.ValidateAndReturn(this, @"smart_group_uuid", value, isNullable: false);
        }

        [Alias(@"smart_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = @"smart_group_uuid")]
        [global::Newtonsoft.Json.JsonProperty(@"smart_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"smart_group_uuid")]
        public string SerializedSmartGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(SmartGroupUuid) ?? DefaultValue.For<string>();
            set => SmartGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private long _SequenceNumberField;

        [Alias(@"sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = @"sequence_number")]
        [global::Newtonsoft.Json.JsonProperty(@"sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, @"sequence_number", value, isNullable: false);
        }

        private global::System.Guid? _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, @"customer_uuid", value, isNullable: true);
        }

        [Alias(@"customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(4, Name = @"customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty(@"customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
        public string? SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator==(SmartGroupDelete left, SmartGroupDelete right)
        {
            return global::System.Object.Equals(left, right);
        }

        public static bool operator !=(SmartGroupDelete left, SmartGroupDelete right)
        {
            return !global::System.Object.Equals(left, right);
        }

        public bool Equals(SmartGroupDelete? other)
        {
            return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as SmartGroupDelete);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                this.TenantUuid,
                this.SmartGroupUuid,
                this.SequenceNumber,
                this.CustomerUuid
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            SmartGroupUuid = value.SmartGroupUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
