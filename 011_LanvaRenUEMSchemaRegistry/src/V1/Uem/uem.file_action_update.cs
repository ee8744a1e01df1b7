namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Immutable;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using global::Avro;
    using global::Avro.Specific;
    using LanvaRen.UEM.Messaging;

    #pragma warning disable CS8618
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.file_action_update", SchemaUri = "avro://uem/file_action_update")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name = @"UemFileActionUpdate", Origin = @"uem.file_action_update.proto")]
    public sealed class FileActionUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<FileActionUpdate>, IEvent, IFileActionEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _FileActionUuidField;
        private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private System.Nullable<System.Guid> _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [global::ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
        public string? SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                System.Guid? nullableValue = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = nullableValue ?? DefaultValue.For<System.Guid>();
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Guid FileActionUuid
        {
            get
            {
                return _FileActionUuidField;
            }
            set
            {
                _FileActionUuidField = Validator.ValidateAndReturn(this, "file_action_uuid", value, false);
            }
        }

        [Alias("file_action_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("file_action_uuid")]
        [JsonPropertyName("file_action_uuid")]
        [global::ProtoBuf.ProtoMember(2, Name = @"file_action_uuid")]
        public string? SerializedFileActionUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(FileActionUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                System.Guid? nullableValue = ConvertLogicalType.FromSerializedUuid(value);
                FileActionUuid = nullableValue ?? DefaultValue.For<System.Guid>();
            }
        }

        [Alias("changes", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("changes")]
        [JsonPropertyName("changes")]
        [global::ProtoBuf.ProtoMember(3, Name = @"changes")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
        {
            get
            {
                return _ChangesField;
            }
            set
            {
                _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }

        [Alias("sequence_number", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        [global::ProtoBuf.ProtoMember(4, Name = @"sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }
            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [global::ProtoBuf.ProtoMember(5, Name = @"customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        public string? SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                 CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(FileActionUpdate left, FileActionUpdate right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(FileActionUpdate left, FileActionUpdate right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(FileActionUpdate other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as FileActionUpdate);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = this.TenantUuid,
                FileActionUuid = this.FileActionUuid,
                Changes = CollectionKey.Of(this.Changes),
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
        }

        private void SetUniqueKeys(object value)
        {
            dynamic dynamicValue = value;
            TenantUuid = dynamicValue.TenantUuid;
            FileActionUuid = dynamicValue.FileActionUuid;
            Changes = dynamicValue.Changes;
            SequenceNumber = dynamicValue.SequenceNumber;
            CustomerUuid = dynamicValue.CustomerUuid;
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
    }
    #pragma warning restore CS8618
}
