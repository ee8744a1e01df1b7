#pragma warning disable CS1591
#pragma warning disable CS0612
#pragma warning disable CS8981
#nullable enable
using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs {
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [AliasAttribute("device_ns.trust_policy", SchemaUri = "avro://device_ns/trust_policy")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceTrustPolicy", Origin = "device_ns.trust_policy.proto")]
    public sealed partial class TrustPolicy: global::System.IComparable<TrustPolicy>, global::System.IEquatable<TrustPolicy>, LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IEntity, LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal {
        /// <summary>
        /// Name is optional; null is a valid value, and it is not part of the key.
        /// </summary>
        private string? _NameField = default!;
    
        /// <remarks>
        /// Field Origin: name
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("name")]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "name")]
        [AliasAttribute("name", IsNullable = true)]
        [global::ProtoBuf.NullWrappedValueAttribute]
        public string? Name
        {
            get => _NameField;
            // The field is declared nullable, so the validator accepts null here.
            set => _NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: true);
        }
    
        private global::System.Guid _UuidField = default!;
    
        /// <remarks>
        /// Field Origin: uuid
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        public global::System.Guid Uuid {
            get => _UuidField;
            // Uuid is the first key field for sorting and equality; each write is validated.
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
        }
    
        /// <summary>
        /// WARNING! This type is for internal use only!
        /// It must remain public because of the source generators.
        /// DO NOT use this property in your code, this is not the setter you are looking for.
        /// </summary>
        /// <remarks>
        /// Field Origin: uuid
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "uuid")]
        [AliasAttribute("uuid", IsNullable = false)]
        public string SerializedUuid {
            // Sent as a string; if the conversion returns null, the string default is written
            // instead.
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            // An unparsable input becomes the Guid default and then passes through the validating
            // setter.
            set => Uuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>());
        }
    
        private global::System.Guid _VersionField = default!;
    
        /// <remarks>
        /// Field Origin: version
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        public global::System.Guid Version {
            get => _VersionField;
            // Version is also a Guid, so it is compared by Guid order, not by size or time.
            set => _VersionField = Validator.ValidateAndReturn(this, "version", value, isNullable: false);
        }
    
        /// <summary>
        /// WARNING! This type is for internal use only!
        /// It must remain public because of the source generators.
        /// DO NOT use this property in your code, this is not the setter you are looking for.
        /// </summary>
        /// <remarks>
        /// Field Origin: version
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("version")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("version")]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "version")]
        [AliasAttribute("version", IsNullable = false)]
        public string SerializedVersion {
            get => ConvertLogicalType.ToSerializedUuid(Version) ?? DefaultValue.For<string>();
            // A missing version falls back to the Guid default, which then counts as a key value.
            set => Version = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>());
        }
    
        private SupportedComplianceStatus _ComplianceStatusField = default!;
    
        /// <remarks>
        /// Field Origin: compliance_status
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("compliance_status")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("compliance_status")]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = "compliance_status")]
        [AliasAttribute("compliance_status", IsNullable = false)]
        public SupportedComplianceStatus ComplianceStatus {
            get => _ComplianceStatusField;
            // The compliance status is not part of the key, so a new evaluation result leaves the
            // record equal to its previous state.
            set => _ComplianceStatusField = Validator.ValidateAndReturn(this, "compliance_status", value, isNullable: false);
        }
    
        private string _TypeField = default!;
    
        /// <remarks>
        /// Field Origin: type
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("type")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("type")]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = "type")]
        [AliasAttribute("type", IsNullable = false)]
        public string Type {
            get => _TypeField;
            // Not part of the key; two policies that differ only in type are still equal.
            set => _TypeField = Validator.ValidateAndReturn(this, "type", value, isNullable: false);
        }
    
        private global::System.DateTimeOffset _LastEvaluatedAtField = default!;
    
        /// <remarks>
        /// Field Origin: last_evaluated_at
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        public global::System.DateTimeOffset LastEvaluatedAt {
            get => _LastEvaluatedAtField;
            // Non-nullable, so an unset value is DateTimeOffset's default and is written that way.
            set => _LastEvaluatedAtField = Validator.ValidateAndReturn(this, "last_evaluated_at", value, isNullable: false);
        }
    
        /// <summary>
        /// WARNING! This type is for internal use only!
        /// It must remain public because of the source generators.
        /// DO NOT use this property in your code, this is not the setter you are looking for.
        /// </summary>
        /// <remarks>
        /// Field Origin: last_evaluated_at
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_evaluated_at")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("last_evaluated_at")]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = "last_evaluated_at")]
        [AliasAttribute("last_evaluated_at", IsNullable = false)]
        public string SerializedLastEvaluatedAt {
            // Serialized as ISO 8601 in UTC; the offset is normalized in the wire form.
            get => ConvertLogicalType.ToSerializedIso8601Utc(LastEvaluatedAt) ?? DefaultValue.For<string>();
            // A missing or unparsable timestamp becomes default(DateTimeOffset), not null.
            set => LastEvaluatedAt = (ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>());
        }
    
        /// <summary>
        /// Nullable on purpose; null means no next evaluation is set.
        /// </summary>
        private global::System.DateTimeOffset? _NextEvaluationAtField = default!;
    
        /// <remarks>
        /// Field Origin: next_evaluation_at
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        public global::System.DateTimeOffset? NextEvaluationAt
        {
            get => _NextEvaluationAtField;
            // This field accepts null, unlike LastEvaluatedAt.
            set => _NextEvaluationAtField = Validator.ValidateAndReturn(this, "next_evaluation_at", value, isNullable: true);
        }

        /// <summary>
        /// WARNING! This type is for internal use only!
        /// It must remain public because of the source generators.
        /// DO NOT use this property in your code, this is not the setter you are looking for.
        /// </summary>
        /// <remarks>
        /// Field Origin: next_evaluation_at
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("next_evaluation_at")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("next_evaluation_at")]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name = "next_evaluation_at")]
        [AliasAttribute("next_evaluation_at", IsNullable = true)]
        [global::ProtoBuf.NullWrappedValueAttribute]
        public string SerializedNextEvaluationAt
        {
            // There is no default fallback here, so a null time stays null and the wrapper
            // attribute keeps that on the Protocol Buffers wire.
            get => ConvertLogicalType.ToSerializedIso8601Utc(NextEvaluationAt);
            // A null or unparsable string leaves NextEvaluationAt null.
            set => NextEvaluationAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        /// <summary>
        /// Determines whether the specified LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TrustPolicy are equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(TrustPolicy left, TrustPolicy right)
        {
            // Handles nulls before calling the instance Equals, as the other record does.
            return global::System.Object.Equals(left, right);
        }
    
        /// <summary>
        /// Determines whether the specified LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TrustPolicy are not equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(TrustPolicy left, TrustPolicy right)
        {
            return !global::System.Object.Equals(left, right);
        }
    
        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="other"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="other"/>. Greater than zero This instance follows <paramref name="other"/> in the sort order.
        /// </returns>
        public int CompareTo(TrustPolicy? other)
        {
            // A null counts as less than any instance, so nulls sort first.
            if (other is null) {
                return 1;
            }
            int value = 0;
            // Sorting goes by Uuid first, then by Version, matching the key used by Equals, so
            // CompareTo returns 0 exactly when Equals returns true.
            value = this.Uuid.CompareTo(other.Uuid);
            if (value != 0) {
                return value;
            }
            value = this.Version.CompareTo(other.Version);
            if (value != 0) {
                return value;
            }
            // Equal Uuid and Version give 0, so a sort does not order by the other fields.
            return 0;
        }
    
        /// <summary>
        /// Determines whether the specified <see cref = "LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TrustPolicy"/> is equal to this instance.
        /// </summary>
        public bool Equals(TrustPolicy? other)
        {
            // Only Uuid and Version decide equality; name, status, type and times are ignored.
            return other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
    
        /// <summary>
        /// Determines whether the specified <see cref = "System.Object"/> is equal to this instance.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return Equals(obj as TrustPolicy);
        }
    
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes only the key fields, so changing Uuid or Version while the record is in a
            // hashed set breaks lookup.
            return GetUniqueKeys().GetHashCode();
        }
    
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
        {
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, key: null, groupName);
        }
    
        private object GetUniqueKeys()
        {
            // The key lists Uuid before Version, and this order has to match the order used in
            // CompareTo.
            return new { Uuid, Version };
        }
    
        private void SetUniqueKeys(object value)
        {
            // Resolved at run time; the value must expose Uuid and Version as Guids, or the call
            // throws. Each assignment passes through its validating setter.
            Uuid = ((dynamic) value).Uuid;
            Version = ((dynamic) value).Version;
        }
    }
}
#pragma warning restore CS8981
#pragma warning restore CS0612
#pragma warning restore CS1591
