/*
 * Holds one Apple device OS update record and exposes its ten values to protobuf-net,
 * Newtonsoft.Json and System.Text.Json under snake_case wire names. Each setter passes the
 * incoming value to Validator.ValidateAndReturn along with that wire name and a nullability flag,
 * and stores whatever it returns. The two timestamps are held as DateTimeOffset? but are carried
 * on the wire only by string twin properties that convert through ConvertLogicalType's ISO-8601
 * UTC helpers. Equality and hashing are value based: both are built from one anonymous object that
 * holds all ten values.
 */
using Avro.Specific;
using Newtonsoft.Json;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using ProtoBuf;
using ProtoBuf.Serializers;
using System;
using System.Buffers;
using System.Buffers.Text;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;

#pragma warning disable 0612, 0618, 1591, SMANU001
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    /// <summary>
    /// UseProtoMembersOnly limits protobuf output to members tagged with ProtoMember, so the two
    /// DateTimeOffset? properties are skipped and their string twins (tags 9 and 10) carry them
    /// instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceOsUpdateApple", Origin="device_ns.os_update.proto")]
    public sealed class OsUpdateApple : global::System.IEquatable<OsUpdateApple>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// The null! initializers only silence nullable warnings, so the required strings stay null
        /// until a setter or deserializer assigns them.
        /// </summary>
        private string _UpdateIdentifierField = null!;
        private bool _IsPendingField = false!;
        private string _BuildVersionField = null!;
        /// <summary>
        /// Until assigned, Status holds the enum's zero value.
        /// </summary>
        private SupportedOsUpdateAppleStatus _StatusField;
        private int _FailureCountField = 0!;
        /// <summary>
        /// The field is declared non-nullable, yet the PendingReasons property accepts and returns
        /// null.
        /// </summary>
        private global::System.Collections.Generic.IList<SupportedOsUpdateApplePendingReason> _PendingReasonsField = null!;
        private string? _DeclarationIdField;
        private string? _LatestFailureReasonField;
        private global::System.Nullable<global::System.DateTimeOffset> _LatestFailureAtField;
        private global::System.Nullable<global::System.DateTimeOffset> _TargetedInstallationAtField;

        /// <summary>
        /// This is a required field: the setter validates with isNullable false, and the wire name
        /// "update_identifier" is passed as the validation key.
        /// </summary>
        [Alias("update_identifier", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"update_identifier")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("update_identifier")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("update_identifier")]
        public string UpdateIdentifier
        {
            get => _UpdateIdentifierField;
            // The wire name is used as the key rather than the C# property name, so any validation
            // output is reported by its serialized name.
            set => _UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value, isNullable: false);
        }

        ///<summary>
        /// True when an update is queued but not yet installed.
        /// 
        /// </summary>
        [Alias("is_pending", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"is_pending")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_pending")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_pending")]
        public bool IsPending
        {
            get => _IsPendingField;
            set => _IsPendingField = Validator.ValidateAndReturn(this, "is_pending", value, isNullable: false);
        }

        ///<summary>
        /// OS build version string (e.g. "24E263").
        /// 
        /// </summary>
        [Alias("build_version", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name=@"build_version")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("build_version")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("build_version")]
        public string BuildVersion
        {
            get => _BuildVersionField;
            set => _BuildVersionField = Validator.ValidateAndReturn(this, "build_version", value, isNullable: false);
        }

        /// <summary>
        /// This is a required enum field, validated under the key "status".
        /// </summary>
        [Alias("status", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"status")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status")]
        public SupportedOsUpdateAppleStatus Status
        {
            get => _StatusField;
            set => _StatusField = Validator.ValidateAndReturn(this, "status", value, isNullable: false);
        }

        /// <summary>
        /// This is a required integer field, validated under the key "failure_count".
        /// </summary>
        [Alias("failure_count", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name=@"failure_count")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("failure_count")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("failure_count")]
        public int FailureCount
        {
            get => _FailureCountField;
            set => _FailureCountField = Validator.ValidateAndReturn(this, "failure_count", value, isNullable: false);
        }

        /// <summary>
        /// This field is optional: null is allowed, and the validation key is "pending_reasons".
        /// </summary>
        [Alias("pending_reasons", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name=@"pending_reasons")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("pending_reasons")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("pending_reasons")]
        public global::System.Collections.Generic.IList<SupportedOsUpdateApplePendingReason>? PendingReasons
        {
            get => _PendingReasonsField;
            set => _PendingReasonsField = Validator.ValidateAndReturn(this, "pending_reasons", value, isNullable: true);
        }

        /// <summary>
        /// NullWrappedValue tells protobuf-net to wrap the value so that null can be told apart
        /// from an empty string on the wire.
        /// </summary>
        [Alias("declaration_id", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name=@"declaration_id")]
        [global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("declaration_id")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("declaration_id")]
        public string? DeclarationId
        {
            get => _DeclarationIdField;
            set => _DeclarationIdField = Validator.ValidateAndReturn(this, "declaration_id", value, isNullable: true);
        }

        ///<summary>
        /// Latest reported failure reason.
        /// 
        /// </summary>
        [Alias("latest_failure_reason", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(8, Name=@"latest_failure_reason")]
        [global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("latest_failure_reason")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("latest_failure_reason")]
        public string? LatestFailureReason
        {
            get => _LatestFailureReasonField;
            set => _LatestFailureReasonField = Validator.ValidateAndReturn(this, "latest_failure_reason", value, isNullable: true);
        }

        /// <summary>
        /// Both JSON serializers ignore this typed property, and it has no ProtoMember tag, so it
        /// is never serialized directly; SerializedLatestFailureAt is its only wire form.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Nullable<global::System.DateTimeOffset> LatestFailureAt
        {
            get => _LatestFailureAtField;
            // The validation key matches the twin's wire name, so errors from either entry point
            // share one key.
            set => _LatestFailureAtField = Validator.ValidateAndReturn(this, "latest_failure_at", value, isNullable: true);
        }

        [Alias("latest_failure_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(9, Name=@"latest_failure_at")]
        [global::Newtonsoft.Json.JsonProperty("latest_failure_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("latest_failure_at")]
        [global::ProtoBuf.NullWrappedValueAttribute()]
        public string? SerializedLatestFailureAt
        {
            // No string is stored here; the text is recomputed from LatestFailureAt on every read.
            get => ConvertLogicalType.ToSerializedIso8601Utc(LatestFailureAt);
            // Assigning through LatestFailureAt rather than the backing field means a parsed value
            // goes through the same validation as a direct assignment.
            set => LatestFailureAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Nullable<global::System.DateTimeOffset> TargetedInstallationAt
        {
            get => _TargetedInstallationAtField;
            set => _TargetedInstallationAtField = Validator.ValidateAndReturn(this, "targeted_installation_at", value, isNullable: true);
        }

        /// <summary>
        /// This is the wire twin of TargetedInstallationAt and works the same way as
        /// SerializedLatestFailureAt.
        /// </summary>
        [Alias("targeted_installation_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(10, Name=@"targeted_installation_at")]
        [global::Newtonsoft.Json.JsonProperty("targeted_installation_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("targeted_installation_at")]
        [global::ProtoBuf.NullWrappedValueAttribute()]
        public string? SerializedTargetedInstallationAt
        {
            // The text is recomputed from the typed value on each read.
            get => ConvertLogicalType.ToSerializedIso8601Utc(TargetedInstallationAt);
            // The parsed value goes through the TargetedInstallationAt setter, so it is validated
            // under "targeted_installation_at".
            set => TargetedInstallationAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        /// <summary>
        /// This dictionary is created once per instance and reachable only through the interface;
        /// it is not part of GetUniqueKeys, so it never affects equality.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// object.Equals handles null on either side: two nulls are equal, a single null is
        /// unequal, and otherwise it calls the Equals(object) override.
        /// </summary>
        public static bool operator ==(OsUpdateApple left, OsUpdateApple right) => object.Equals(left,right);

        public static bool operator !=(OsUpdateApple left, OsUpdateApple right) => !object.Equals(left,right);

        /// <summary>
        /// Anonymous types compare their properties in declaration order, so two records are equal
        /// only when all ten values match.
        /// </summary>
        public bool Equals(OsUpdateApple other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <summary>
        /// A non-OsUpdateApple argument becomes null through "as", and Equals then returns false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as OsUpdateApple);

        /// <summary>
        /// The hash comes from the same anonymous key as Equals, so equal records hash alike;
        /// because every property is settable, changing a field also changes the hash.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Validation is delegated to Validator.ConvertErrorMap, with this instance, a null second
        /// argument and the caller's group name.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// The tuple's generic arguments and constructor arguments must list the same fields in the
        /// same order as SetUniqueKeys. PendingReasons is compared item by item, so two records with
        /// equal reasons in different list instances compare equal.
        /// </summary>
        private object GetUniqueKeys() => new { UpdateIdentifier, IsPending, BuildVersion, Status, FailureCount, PendingReasons = CollectionKey.Of(PendingReasons), DeclarationId, LatestFailureReason, LatestFailureAt, TargetedInstallationAt };

        /// <summary>
        /// The argument is bound at runtime by member name, so any object that exposes these ten
        /// names works; a missing member throws a runtime binder exception.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            // Each assignment goes through the property setter, so every copied value is validated
            // again.
            UpdateIdentifier = value.UpdateIdentifier;
            IsPending = value.IsPending;
            BuildVersion = value.BuildVersion;
            Status = value.Status;
            FailureCount = value.FailureCount;
            PendingReasons = value.PendingReasons;
            DeclarationId = value.DeclarationId;
            LatestFailureReason = value.LatestFailureReason;
            // The typed timestamps are assigned directly, not their serialized string forms.
            LatestFailureAt = value.LatestFailureAt;
            TargetedInstallationAt = value.TargetedInstallationAt;
        }
    }
}
#pragma warning restore 0612, 0618, 1591, SMANU001
#nullable restore
