#nullable enable

using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using LanvaRen.UEM.Messaging;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"UemSmartGroupStatistics", Origin = @"uem.smart_group_statistics.proto")]
    [Alias(@"uem.smart_group_statistics", SchemaUri = @"avro://uem/smart_group_statistics")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class SmartGroupStatistics : global::System.IEquatable<SmartGroupStatistics>, IEvent, ISmartGroupEvent, IValidatable, IValidatableInternal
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

        private global::System.Guid _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, @"customer_uuid", value, isNullable: false);
        }

        [Alias(@"customer_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = @"customer_uuid")]
        [global::Newtonsoft.Json.JsonProperty(@"customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private int _CountField;

        [Alias(@"count", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = @"count")]
        [global::Newtonsoft.Json.JsonProperty(@"count")]
        [global::System.Text.Json.Serialization.JsonPropertyName(@"count")]
        public int Count
        {
            get => _CountField;
            set => _CountField = Validator.ValidateAndReturn(this, @"count", value, isNullable: false);
        }

        IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator==(SmartGroupStatistics left, SmartGroupStatistics right)
        {
            return global::System.Object.Equals(left, right);
        }

        public static bool operator !=(SmartGroupStatistics left, SmartGroupStatistics right)
        {
            return !global::System.Object.Equals(left, right);
        }

        public bool Equals(SmartGroupStatistics? other)
        {
            return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as SmartGroupStatistics);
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
                this.CustomerUuid,
                this.Count
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            CustomerUuid = value.CustomerUuid;
            Count = value.Count;
        }
    }
}
