/*
 * Holds one device baseline record: its installation outcome, optional error details, compliance
 * state and the policies found non-compliant. Every property setter sends its value through
 * Validator.ValidateAndReturn with the wire name and a nullable flag before storing it. The two
 * Guid-valued members, Uuid and NonCompliantPolicyUuids, are kept as Guids in memory but reach
 * Protobuf, JSON and aliases only through string-converting companion properties. Equality,
 * hashing and ordering depend on Uuid alone, and Validate asks Validator.ConvertErrorMap for this
 * instance's error result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Serialization;
using Avro.Reflect;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json.Serialization;

#pragma warning disable CA1825, CS1591
#pragma warning disable CS0618, IDE0018, IDE0060

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(Name=@"DeviceBaseline", UseProtoMembersOnly=true, Origin=@"device_ns.baseline.proto")]
    [Alias(@"device_ns.baseline", SchemaUri=@"avro://device_ns/baseline")]
    public sealed partial class Baseline : global::System.IComparable<Baseline>, global::System.IEquatable<Baseline>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        private global::System.Guid _UuidField;
        private int _VersionField;
        private LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedBaselineInstallationStatus _InstallationStatusField;
        private bool _IsInstalledInActiveUserSessionField;
        private global::System.Nullable<int> _InstallationErrorCodeField;
        private string _InstallationErrorMessageField;
        private global::System.Nullable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedBaselineComplianceStatus> _ComplianceStatusField;
        private global::System.Nullable<int> _CompliancePercentageField;
        private global::System.Nullable<bool> _IsComplianceCheckedInActiveUserSessionField;
        /// <summary>
        /// Stored as a mutable IList&lt;Guid&gt;; it may be null, and null passes through the
        /// serialized companion as null rather than as an empty list.
        /// </summary>
        private global::System.Collections.Generic.IList<global::System.Guid> _NonCompliantPolicyUuidsField;

        /// <summary>
        /// Hidden from both JSON serializers; SerializedUuid below carries proto member 1 and the
        /// "uuid" alias in its place.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid
        {
            get => _UuidField;
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }

        [Alias(@"uuid", IsNullable=false)]
        [ProtoBuf.ProtoMember(1, Name=@"uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            // A null conversion result falls back to DefaultValue.For<string>(). The setter
            // mirrors this with DefaultValue.For<Guid>() and routes through Uuid so that
            // validation runs.
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias(@"version", IsNullable=false)]
        [ProtoBuf.ProtoMember(2, Name=@"version")]
        [Newtonsoft.Json.JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public int Version
        {
            get => _VersionField;
            set => _VersionField = Validator.ValidateAndReturn(this, "version", value, false);
        }

        [Alias(@"installation_status", IsNullable=false)]
        [ProtoBuf.ProtoMember(3, Name=@"installation_status")]
        [Newtonsoft.Json.JsonProperty("installation_status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("installation_status")]
        public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedBaselineInstallationStatus InstallationStatus
        {
            get => _InstallationStatusField;
            set => _InstallationStatusField = Validator.ValidateAndReturn(this, "installation_status", value, false);
        }

        [Alias(@"is_installed_in_active_user_session", IsNullable=false)]
        [ProtoBuf.ProtoMember(4, Name=@"is_installed_in_active_user_session")]
        [Newtonsoft.Json.JsonProperty("is_installed_in_active_user_session")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_installed_in_active_user_session")]
        public bool IsInstalledInActiveUserSession
        {
            get => _IsInstalledInActiveUserSessionField;
            set => _IsInstalledInActiveUserSessionField = Validator.ValidateAndReturn(this, "is_installed_in_active_user_session", value, false);
        }

        [Alias(@"installation_error_code", IsNullable=true)]
        [ProtoBuf.ProtoMember(5, Name=@"installation_error_code")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("installation_error_code")]
        [global::System.Text.Json.Serialization.JsonPropertyName("installation_error_code")]
        public int? InstallationErrorCode
        {
            get => _InstallationErrorCodeField;
            set => _InstallationErrorCodeField = Validator.ValidateAndReturn(this, "installation_error_code", value, true);
        }

        [Alias(@"installation_error_message", IsNullable=true)]
        [ProtoBuf.ProtoMember(6, Name=@"installation_error_message")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("installation_error_message")]
        [global::System.Text.Json.Serialization.JsonPropertyName("installation_error_message")]
        public string InstallationErrorMessage
        {
            get => _InstallationErrorMessageField;
            set => _InstallationErrorMessageField = Validator.ValidateAndReturn(this, "installation_error_message", value, true);
        }

        [Alias(@"compliance_status", IsNullable=true)]
        [ProtoBuf.ProtoMember(7, Name=@"compliance_status")]
        [Newtonsoft.Json.JsonProperty("compliance_status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("compliance_status")]
        public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedBaselineComplianceStatus? ComplianceStatus
        {
            get => _ComplianceStatusField;
            set => _ComplianceStatusField = Validator.ValidateAndReturn(this, "compliance_status", value, true);
        }

        [Alias(@"compliance_percentage", IsNullable=true)]
        [ProtoBuf.ProtoMember(8, Name=@"compliance_percentage")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("compliance_percentage")]
        [global::System.Text.Json.Serialization.JsonPropertyName("compliance_percentage")]
        public int? CompliancePercentage
        {
            get => _CompliancePercentageField;
            set => _CompliancePercentageField = Validator.ValidateAndReturn(this, "compliance_percentage", value, true);
        }

        [Alias(@"is_compliance_checked_in_active_user_session", IsNullable=true)]
        [ProtoBuf.ProtoMember(9, Name=@"is_compliance_checked_in_active_user_session")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("is_compliance_checked_in_active_user_session")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_compliance_checked_in_active_user_session")]
        public bool? IsComplianceCheckedInActiveUserSession
        {
            get => _IsComplianceCheckedInActiveUserSessionField;
            set => _IsComplianceCheckedInActiveUserSessionField = Validator.ValidateAndReturn(this, "is_compliance_checked_in_active_user_session", value, true);
        }

        /// <summary>
        /// The in-memory Guid list is hidden from JSON and carries no proto member. Its setter
        /// validates under the same "non_compliant_policy_uuids" name that the string companion
        /// serializes under, so both paths report against one key.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Guid> NonCompliantPolicyUuids
        {
            get => _NonCompliantPolicyUuidsField;
            set => _NonCompliantPolicyUuidsField = Validator.ValidateAndReturn(this, "non_compliant_policy_uuids", value, true);
        }

        /// <summary>
        /// This is the wire-facing form of NonCompliantPolicyUuids and holds no state of its own;
        /// each get and set converts between the Guid list and strings element by element.
        /// </summary>
        [Alias(@"non_compliant_policy_uuids", IsNullable=true)]
        [ProtoBuf.ProtoMember(10, Name=@"non_compliant_policy_uuids")]
        [Newtonsoft.Json.JsonProperty("non_compliant_policy_uuids")]
        [global::System.Text.Json.Serialization.JsonPropertyName("non_compliant_policy_uuids")]
        public IImmutableList<string> SerializedNonCompliantPolicyUuids
        {
            // Each read builds a new immutable snapshot in the same order. For example, a list of
            // three Guids yields three strings, an empty list yields an empty list, and a null
            // list yields null. Later changes to NonCompliantPolicyUuids don't alter a snapshot
            // already returned.
            get => NonCompliantPolicyUuids?
                .Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>())
                .ToImmutableList();
            // Each string is parsed back to a Guid, and any element that converts to null becomes
            // DefaultValue.For<Guid>(). The result is a fresh List<Guid> assigned through the
            // validating setter. A null input stays null.
            set => NonCompliantPolicyUuids = value?
                .Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>())
                .ToList();
        }

        /// <summary>
        /// Each instance gets its own dictionary, which starts empty. It is reachable only through
        /// IValidatableInternal and plays no part in equality.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        /// <summary>
        /// object.Equals returns true for two nulls and false for one null before delegating, so
        /// comparing against null never throws.
        /// </summary>
        public static bool operator ==(Baseline left, Baseline right)
            => object.Equals(left, right);

        public static bool operator !=(Baseline left, Baseline right)
            => !object.Equals(left, right);

        /// <summary>
        /// A null argument sorts before this instance. Otherwise the Guid ordering of Uuid decides,
        /// matching Equals, which also uses only Uuid.
        /// </summary>
        public int CompareTo(Baseline other)
        {
            if (other == null)
                return 1;

            var comparison = 0;
            comparison = Uuid.CompareTo(other.Uuid);
            return comparison != 0 ? comparison : 0;
        }

        /// <summary>
        /// The null check goes through operator !=, which ends in object.Equals(other, null)
        /// without calling back here. The keys are anonymous { Uuid } objects, so two baselines
        /// with the same Uuid are equal even if their compliance data differ.
        /// </summary>
        public bool Equals(Baseline other)
            => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj)
            => Equals(obj as Baseline);

        /// <summary>
        /// This hashes the same key Equals uses; mutating Uuid while the instance sits in a
        /// hash-based collection would leave it under its old hash.
        /// </summary>
        public override int GetHashCode()
            => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// An anonymous type supplies property-wise equality and hashing over its single member,
        /// Uuid.
        /// </summary>
        private object GetUniqueKeys()
            => new { Uuid };

        /// <summary>
        /// Dynamic binding reads Uuid from any object that has that member, such as the key built
        /// above, and throws at run time otherwise. The value is assigned through the validating
        /// setter.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            Uuid = ((dynamic)value).Uuid;
        }
    }
}
