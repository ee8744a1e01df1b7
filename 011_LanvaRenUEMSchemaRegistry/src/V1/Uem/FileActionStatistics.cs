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
    /// Schema for UemFileActionStatistics
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(
        Name = "UemFileActionStatistics",
        Origin = "uem.file_action_statistics.proto",
        UseProtoMembersOnly = true)]
    [Alias("uem.file_action_statistics", SchemaUri = "avro://uem/file_action_statistics")]
    public sealed class FileActionStatistics : IEquatable<FileActionStatistics>, IEvent, IFileActionEvent, IValidatable, IValidatableInternal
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

        Guid _CustomerUuidField;

        /// <summary>
        /// Gets or sets CustomerUuid
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }

            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
            }

        }

        /// <summary>
        /// Gets or sets the value of the SerializedCustomerUuid property without additional validation.
        /// </summary>
        // Used by Newtonsoft.Json and ProtoBuf. Setting this property will validate using `CustomerUuid`.
        [Alias("customer_uuid", IsNullable = false)]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [ProtoMember(2, Name = "customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { var value = ConvertLogicalType.ToSerializedUuid(CustomerUuid); return value == null ? DefaultValue.For<string>() : value; }
            set { var sourceValue = ConvertLogicalType.FromSerializedUuid(value); CustomerUuid = sourceValue == null ? DefaultValue.For<Guid>() : sourceValue.Value; }
        }

        int _CountField;

        /// <summary>
        /// Gets or sets Count
        /// </summary>
        [Alias("count", IsNullable = false)]
        [ProtoMember(3, Name = "count")]
        [JsonProperty("count")]
        [System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count
        {
            get
            {
                return _CountField;
            }

            set
            {
                _CountField = Validator.ValidateAndReturn(this, "count", value, false);
            }

        }

        /// <inheritdoc/>
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <inheritdoc/>
        public static bool operator ==(FileActionStatistics left, FileActionStatistics right)
        {
            return object.Equals(left, right);
        }

        /// <inheritdoc/>
        public static bool operator !=(FileActionStatistics left, FileActionStatistics right)
        {
            return !object.Equals(left, right);
        }

        /// <inheritdoc/>
        public bool Equals(FileActionStatistics other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as FileActionStatistics);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        /// <inheritdoc/>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<FileActionStatistics>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { TenantUuid, CustomerUuid, Count };
        }

#pragma warning disable 1591
        private void SetUniqueKeys(object value)
        {
            dynamic obj = value;
            TenantUuid = obj.TenantUuid;
            CustomerUuid = obj.CustomerUuid;
            Count = obj.Count;
        }
#pragma warning restore 1591
    }
}
