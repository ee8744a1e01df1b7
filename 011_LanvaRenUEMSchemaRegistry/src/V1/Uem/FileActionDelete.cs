using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Schema for UemFileActionDelete
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(
        Name = "UemFileActionDelete",
        Origin = "uem.file_action_delete.proto",
        UseProtoMembersOnly = true)]
    [Alias("uem.file_action_delete", SchemaUri = "avro://uem/file_action_delete")]
    public sealed class FileActionDelete : IEquatable<FileActionDelete>, IEvent, IFileActionEvent, IValidatable, IValidatableInternal
    {
        Guid _TenantUuidField;

        /// <summary>
        /// Gets or sets TenantUuid
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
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

        /// <summary>
        /// Gets or sets the value of the SerializedTenantUuid property without additional validation.
        /// </summary>
        // Used by Newtonsoft.Json and ProtoBuf. Setting this property will validate using `TenantUuid`.
        [Alias("tenant_uuid", IsNullable = false)]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { var value = ConvertLogicalType.ToSerializedUuid(TenantUuid); return value == null ? DefaultValue.For<string>() : value; }
            set { var sourceValue = ConvertLogicalType.FromSerializedUuid(value); TenantUuid = sourceValue == null ? DefaultValue.For<Guid>() : sourceValue.Value; }
        }

        Guid _FileActionUuidField;

        /// <summary>
        /// Gets or sets FileActionUuid
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid FileActionUuid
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

        /// <summary>
        /// Gets or sets the value of the SerializedFileActionUuid property without additional validation.
        /// </summary>
        // Used by Newtonsoft.Json and ProtoBuf. Setting this property will validate using `FileActionUuid`.
        [Alias("file_action_uuid", IsNullable = false)]
        [JsonProperty("file_action_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("file_action_uuid")]
        [ProtoMember(2, Name = "file_action_uuid")]
        public string SerializedFileActionUuid
        {
            get { var value = ConvertLogicalType.ToSerializedUuid(FileActionUuid); return value == null ? DefaultValue.For<string>() : value; }
            set { var sourceValue = ConvertLogicalType.FromSerializedUuid(value); FileActionUuid = sourceValue == null ? DefaultValue.For<Guid>() : sourceValue.Value; }
        }

        long _SequenceNumberField;

        /// <summary>
        /// Gets or sets SequenceNumber
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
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

        System.Guid? _CustomerUuidField;

        /// <summary>
        /// Gets or sets CustomerUuid
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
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

        /// <summary>
        /// Gets or sets the value of the SerializedCustomerUuid property without additional validation.
        /// </summary>
        // Used by Newtonsoft.Json and ProtoBuf. Setting this property will validate using `CustomerUuid`.
        [Alias("customer_uuid", IsNullable = true)]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [ProtoMember(4, Name = "customer_uuid")]
        [NullWrappedValue]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }

        /// <inheritdoc/>
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <inheritdoc/>
        public static bool operator ==(FileActionDelete left, FileActionDelete right)
        {
            return object.Equals(left, right);
        }

        /// <inheritdoc/>
        public static bool operator !=(FileActionDelete left, FileActionDelete right)
        {
            return !object.Equals(left, right);
        }

        /// <inheritdoc/>
        public bool Equals(FileActionDelete other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as FileActionDelete);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        /// <inheritdoc/>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<FileActionDelete>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { TenantUuid, FileActionUuid, SequenceNumber, CustomerUuid };
        }

#pragma warning disable 1591
        private void SetUniqueKeys(object value)
        {
            dynamic obj = value;
            TenantUuid = obj.TenantUuid;
            FileActionUuid = obj.FileActionUuid;
            SequenceNumber = obj.SequenceNumber;
            CustomerUuid = obj.CustomerUuid;
        }
#pragma warning restore 1591
    }
}
