/*
 * ProductJob holds one job record with nine fields. Every property setter passes the incoming
 * value, its wire name and a nullable flag to Validator.ValidateAndReturn, and stores whatever
 * comes back. Uuid and UpdatedAt are hidden from both JSON libraries and protobuf, and are
 * serialized only through string companion properties that convert with ConvertLogicalType.
 * Equality and hashing both use an anonymous object built from all nine properties, so two
 * instances match only when every field matches. Validate passes the instance to
 * Validator.ConvertErrorMap, and IValidatableInternal.ErrorMap gives each instance its own
 * dictionary.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::Avro;
    using global::Avro.Specific;
    using Newtonsoft.Json;
    using global::System.Text.Json.Serialization;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Xml.Serialization;

    /// <summary>
    /// Generated C# code from LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceProductJob", Origin = "device_ns.product.proto")]
    public sealed class ProductJob : global::System.IEquatable<ProductJob>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// These backing fields are written only by the property setters, so every stored value has
        /// gone through Validator.ValidateAndReturn; writing a field directly would skip that call.
        /// </summary>
        private global::System.Guid _UuidField;
        private SupportedProductJobStatus _JobStatusField;
        private int _RetryCountField;
        private bool _IsForceReprocessedField;
        private string _ErrorCodeField;
        private string _ErrorMessageField;
        private string _ExecutionLogsField;
        private global::System.Nullable<global::System.DateTimeOffset> _UpdatedAtField;
        private global::System.Nullable<int> _ReprocessCountField;

        /// <summary>
        /// uuid (Alias: uuid, IsNullable: False)
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid
        {
            get => _UuidField;
            // The false flag marks uuid as non-nullable, which matches IsNullable = false on the
            // serialized alias.
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }

        /// <summary>
        /// Serialized uuid provides logical type integration with Avro.
        /// </summary>
        [Alias(@"uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "uuid")]
        [JsonProperty(PropertyName = "uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            // When the conversion returns null, the getter falls back to
            // DefaultValue.For<string>(). Serializers see uuid only here, because Uuid carries
            // JsonIgnore for both libraries and has no ProtoMember.
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            // If the conversion yields null, DefaultValue.For<Guid>() is used instead; the value
            // goes through the Uuid setter, so validation still runs on deserialized input.
            set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        /// <summary>
        /// job_status (Alias: job_status, IsNullable: False)
        /// </summary>
        [Alias(@"job_status", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "job_status")]
        [JsonProperty(PropertyName = "job_status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("job_status")]
        public SupportedProductJobStatus JobStatus
        {
            get => _JobStatusField;
            // Non-nullable enum field, validated with the flag false like every other non-nullable
            // field here.
            set => _JobStatusField = Validator.ValidateAndReturn(this, "job_status", value, false);
        }

        /// <summary>
        /// retry_count (Alias: retry_count, IsNullable: False)
        /// </summary>
        [Alias(@"retry_count", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "retry_count")]
        [JsonProperty(PropertyName = "retry_count")]
        [global::System.Text.Json.Serialization.JsonPropertyName("retry_count")]
        public int RetryCount
        {
            get => _RetryCountField;
            // Non-nullable int, so an absent value reads as 0 rather than null.
            set => _RetryCountField = Validator.ValidateAndReturn(this, "retry_count", value, false);
        }

        /// <summary>
        /// is_force_reprocessed (Alias: is_force_reprocessed, IsNullable: False)
        /// </summary>
        [Alias(@"is_force_reprocessed", IsNullable = false)]
        [ProtoBuf.ProtoMember(4, Name = "is_force_reprocessed")]
        [JsonProperty(PropertyName = "is_force_reprocessed")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_force_reprocessed")]
        public bool IsForceReprocessed
        {
            get => _IsForceReprocessedField;
            set => _IsForceReprocessedField = Validator.ValidateAndReturn(this, "is_force_reprocessed", value, false);
        }

        /// <summary>
        /// error_code (Alias: error_code, IsNullable: True)
        /// </summary>
        [Alias(@"error_code", IsNullable = true)]
        [ProtoBuf.ProtoMember(5, Name = "error_code"), ProtoBuf.NullWrappedValue]
        [JsonProperty(PropertyName = "error_code")]
        [global::System.Text.Json.Serialization.JsonPropertyName("error_code")]
        public string ErrorCode
        {
            get => _ErrorCodeField;
            // The true flag allows null, which matches IsNullable = true and the
            // ProtoBuf.NullWrappedValue marker on this member.
            set => _ErrorCodeField = Validator.ValidateAndReturn(this, "error_code", value, true);
        }

        /// <summary>
        /// error_message (Alias: error_message, IsNullable: True)
        /// </summary>
        [Alias(@"error_message", IsNullable = true)]
        [ProtoBuf.ProtoMember(6, Name = "error_message"), ProtoBuf.NullWrappedValue]
        [JsonProperty(PropertyName = "error_message")]
        [global::System.Text.Json.Serialization.JsonPropertyName("error_message")]
        public string ErrorMessage
        {
            get => _ErrorMessageField;
            set => _ErrorMessageField = Validator.ValidateAndReturn(this, "error_message", value, true);
        }

        /// <summary>
        /// execution_logs (Alias: execution_logs, IsNullable: True)
        /// </summary>
        [Alias(@"execution_logs", IsNullable = true)]
        [ProtoBuf.ProtoMember(7, Name = "execution_logs"), ProtoBuf.NullWrappedValue]
        [JsonProperty(PropertyName = "execution_logs")]
        [global::System.Text.Json.Serialization.JsonPropertyName("execution_logs")]
        public string ExecutionLogs
        {
            get => _ExecutionLogsField;
            set => _ExecutionLogsField = Validator.ValidateAndReturn(this, "execution_logs", value, true);
        }

        /// <summary>
        /// updated_at (Alias: updated_at, IsNullable: True)
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.DateTimeOffset> UpdatedAt
        {
            get => _UpdatedAtField;
            // DateTimeOffset? accepts null, and the setter passes true to match.
            set => _UpdatedAtField = Validator.ValidateAndReturn(this, "updated_at", value, true);
        }

        /// <summary>
        /// Serialized updated_at provides logical type integration with Avro.
        /// </summary>
        [Alias(@"updated_at", IsNullable = true)]
        [ProtoBuf.ProtoMember(8, Name = "updated_at"), ProtoBuf.NullWrappedValue]
        [JsonProperty(PropertyName = "updated_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("updated_at")]
        public string SerializedUpdatedAt
        {
            // Unlike SerializedUuid, no default is substituted here, so whatever the conversion
            // returns for the nullable value is what gets serialized.
            get => ConvertLogicalType.ToSerializedIso8601Utc(UpdatedAt);
            // The parsed value is assigned through UpdatedAt, so it is validated with the nullable
            // flag set to true.
            set => UpdatedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        /// <summary>
        /// reprocess_count (Alias: reprocess_count, IsNullable: True)
        /// </summary>
        [Alias(@"reprocess_count", IsNullable = true)]
        [ProtoBuf.ProtoMember(9, Name = "reprocess_count"), ProtoBuf.NullWrappedValue]
        [JsonProperty(PropertyName = "reprocess_count")]
        [global::System.Text.Json.Serialization.JsonPropertyName("reprocess_count")]
        public global::System.Nullable<int> ReprocessCount
        {
            get => _ReprocessCountField;
            // NullWrappedValue lets protobuf-net tell a null ReprocessCount apart from 0, while
            // RetryCount has no such wrapper.
            set => _ReprocessCountField = Validator.ValidateAndReturn(this, "reprocess_count", value, true);
        }

        #region IValidatableInternal implementation
        /// <summary>
        /// The initializer runs once per instance, so no two ProductJob objects share an error map;
        /// it is reachable only through a cast to IValidatableInternal.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #endregion

        #region Comparison operators
        public static bool operator ==(ProductJob left, ProductJob right)
        {
            // object.Equals returns true for two nulls and false when exactly one side is null.
            // Otherwise it calls the overridden Equals(object), so the operator never compares
            // references alone.
            return object.Equals(left, right);
        }

        public static bool operator !=(ProductJob left, ProductJob right)
        {
            return !object.Equals(left, right);
        }
        #endregion
        #region IEquatable<T> implementation
        public bool Equals(ProductJob other)
        {
            // The null check uses the overloaded operator, and that ends in object.Equals(other,
            // null), which returns without calling back into this method. Anonymous types compare
            // member by member with default equality, so strings compare by ordinal value and
            // nullables compare HasValue and Value.
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            // The as cast turns null, or any object that is not a ProductJob, into null, so the
            // result is false.
            return Equals(obj as ProductJob);
        }

        public override int GetHashCode()
        {
            // The hash comes from the same anonymous object that Equals uses, so equal jobs hash
            // equally. Since every property is settable, changing any of them changes the hash of
            // a job already stored as a dictionary key or set entry.
            return GetUniqueKeys().GetHashCode();
        }
        #endregion

        #region IValidatable implementation
        /// <summary>
        /// Validates this object instance and returns a map of errors.
        /// </summary>
        /// <param name="groupName">Optional name or group signifier to include in the error map.</param>
        /// <returns>
        /// An immutable dictionary of property names and/or group name to errors.
        /// The <see cref="ValidationException"/> class includes special handling
        /// for the grouping operation and structure as typed by this return value.
        /// </returns>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Passes this instance and groupName on, with default for the middle argument, and
            // returns the converter's result unchanged.
            return Validator.ConvertErrorMap<ProductJob>(this, default, groupName);
        }
        #endregion

        #region Unique-keys tuple support
        private object GetUniqueKeys()
        {
            // Every property is part of the key, so two jobs that differ only in ExecutionLogs or
            // UpdatedAt are not equal.
            return new
            {
                Uuid,
                JobStatus,
                RetryCount,
                IsForceReprocessed,
                ErrorCode,
                ErrorMessage,
                ExecutionLogs,
                UpdatedAt,
                ReprocessCount
            };
        }

        private void SetUniqueKeys(object value)
        {
            // Members are resolved at runtime through dynamic. Any object exposing these nine
            // names works, but a missing member or an uncastable type throws a
            // RuntimeBinderException or an InvalidCastException partway through. Each assignment
            // goes through its setter in this order, so fields set before a failure keep their new
            // values.
            Uuid = (global::System.Guid)((dynamic)value).Uuid;
            JobStatus = (SupportedProductJobStatus)((dynamic)value).JobStatus;
            RetryCount = (int)((dynamic)value).RetryCount;
            IsForceReprocessed = (bool)((dynamic)value).IsForceReprocessed;
            ErrorCode = (string)((dynamic)value).ErrorCode;
            ErrorMessage = (string)((dynamic)value).ErrorMessage;
            ExecutionLogs = (string)((dynamic)value).ExecutionLogs;
            UpdatedAt = (global::System.Nullable<global::System.DateTimeOffset>)((dynamic)value).UpdatedAt;
            ReprocessCount = (global::System.Nullable<int>)((dynamic)value).ReprocessCount;
        }
        #endregion
    }
}
