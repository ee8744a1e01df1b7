/*
 * Models one reported targeted system update for a device: a Guid identity, a report time,
 * optional Windows details, an optional failure count, an optional deployment version Guid, and
 * optional install and download times. Guid and time values are kept in typed properties hidden
 * from JSON, while paired string properties carry them over protobuf and both JSON serializers,
 * converting through ConvertLogicalType. Each typed setter, including those reached from the
 * string setters, stores the result of Validator.ValidateAndReturn under the schema field name.
 * Identity is Uuid alone, so equality, hashing and ordering ignore every other field.
 */
using Avro.Specific;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.SchemaRegistry.V1;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"DeviceTargetedSystemUpdate", Origin=@"device_ns.targeted_system_update.proto")]
    [AliasAttribute("device_ns.targeted_system_update", SchemaUri = "avro://device_ns/targeted_system_update")]
    public sealed class TargetedSystemUpdate : global::System.IComparable<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate>, global::System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate>, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IEntity, global::LanvaRen.UEM.SchemaRegistry.IForceGenerateItemDiff, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing Guid for the identity; it is the only value read by CompareTo, Equals and
        /// GetHashCode.
        /// </summary>
        private global::System.Guid _UuidField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Guid Uuid
        {
            get
            {
                return this._UuidField;
            }
            set
            {
                // isNullable is false here because Uuid is a non-nullable Guid and the schema
                // marks uuid as required.
                this._UuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.Guid>(this, "uuid", value, isNullable: false);
            }
        }

        /// <summary>
        /// Wire form of Uuid: protobuf field 1 and JSON "uuid" both read and write this string,
        /// never the Guid itself.
        /// </summary>
        [AliasAttribute("uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
        public string SerializedUuid
        {
            get
            {
                // If the converter returns null, the getter falls back to
                // DefaultValue.For<string>() so the required field is never written as null.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(Uuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                // The converter returns a nullable Guid; when it has no value, for example for a
                // null input, Uuid is set to DefaultValue.For<Guid>() instead, and that assignment
                // still goes through the validating setter.
                var convert = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                Uuid = convert.HasValue ? convert.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
            }
        }

        private global::System.DateTimeOffset _ReportedAtField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.DateTimeOffset ReportedAt
        {
            get
            {
                return this._ReportedAtField;
            }
            set
            {
                this._ReportedAtField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.DateTimeOffset>(this, "reported_at", value, isNullable: false);
            }
        }

        /// <summary>
        /// Wire form of ReportedAt as protobuf field 2 and JSON "reported_at"; like SerializedUuid
        /// it substitutes a default in both directions because the field is required.
        /// </summary>
        [AliasAttribute("reported_at", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"reported_at")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("reported_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("reported_at")]
        public string SerializedReportedAt
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(ReportedAt) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                // When the string converts to no value, ReportedAt receives
                // DefaultValue.For<DateTimeOffset>() rather than staying unchanged.
                var convert = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
                ReportedAt = convert.HasValue ? convert.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.DateTimeOffset>();
            }
        }

        /// <summary>
        /// Nested Windows details, carried directly as protobuf field 3 and JSON "windows" with no
        /// string conversion; null is accepted because the schema marks it nullable.
        /// </summary>
        private TargetedSystemUpdateWindows _WindowsField;
        [AliasAttribute("windows", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name=@"windows")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("windows")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("windows")]
        public TargetedSystemUpdateWindows Windows
        {
            get
            {
                return this._WindowsField;
            }
            set
            {
                this._WindowsField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, TargetedSystemUpdateWindows>(this, "windows", value, isNullable: true);
            }
        }

        private global::System.Nullable<int> _FailureCountField;
        /// <summary>
        /// NullWrappedValue makes protobuf-net wrap the int, so a missing count (null) can be told
        /// apart from a count of 0 on the wire.
        /// </summary>
        [AliasAttribute("failure_count", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"failure_count"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("failure_count")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("failure_count")]
        public global::System.Nullable<int> FailureCount
        {
            get
            {
                return this._FailureCountField;
            }
            set
            {
                this._FailureCountField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.Nullable<int>>(this, "failure_count", value, isNullable: true);
            }
        }

        /// <summary>
        /// Optional Guid exposed to serializers only through SerializedDeploymentVersionUuid.
        /// </summary>
        private global::System.Nullable<global::System.Guid> _DeploymentVersionUuidField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.Guid> DeploymentVersionUuid
        {
            get
            {
                return this._DeploymentVersionUuidField;
            }
            set
            {
                this._DeploymentVersionUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.Nullable<global::System.Guid>>(this, "deployment_version_uuid", value, isNullable: true);
            }
        }

        /// <summary>
        /// Unlike the required fields, this pair has no default fallback: a null Guid produces a
        /// null string and a null or unconvertible string sets the Guid to null.
        /// </summary>
        [AliasAttribute("deployment_version_uuid", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name=@"deployment_version_uuid"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("deployment_version_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("deployment_version_uuid")]
        public string SerializedDeploymentVersionUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(DeploymentVersionUuid);
            }
            set
            {
                // The converter's nullable result is assigned unchanged, so the validating setter
                // sees null whenever no value was produced.
                DeploymentVersionUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        private global::System.Nullable<global::System.DateTimeOffset> _InstalledAtField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> InstalledAt
        {
            get
            {
                return this._InstalledAtField;
            }
            set
            {
                this._InstalledAtField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.Nullable<global::System.DateTimeOffset>>(this, "installed_at", value, isNullable: true);
            }
        }

        /// <summary>
        /// Wire form of InstalledAt as protobuf field 6, converted with the same ISO 8601 UTC
        /// helpers as ReportedAt but with null passed through in both directions.
        /// </summary>
        [AliasAttribute("installed_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name=@"installed_at"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("installed_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("installed_at")]
        public string SerializedInstalledAt
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(InstalledAt);
            }
            set
            {
                InstalledAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        private global::System.Nullable<global::System.DateTimeOffset> _DownloadedAtField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> DownloadedAt
        {
            get
            {
                return this._DownloadedAtField;
            }
            set
            {
                this._DownloadedAtField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate, global::System.Nullable<global::System.DateTimeOffset>>(this, "downloaded_at", value, isNullable: true);
            }
        }

        /// <summary>
        /// Wire form of DownloadedAt as protobuf field 7; it behaves like SerializedInstalledAt,
        /// null in and null out.
        /// </summary>
        [AliasAttribute("downloaded_at", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name=@"downloaded_at"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("downloaded_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("downloaded_at")]
        public string SerializedDownloadedAt
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(DownloadedAt);
            }
            set
            {
                DownloadedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        /// <summary>
        /// Starts empty for each instance and is reachable only through the explicitly implemented
        /// internal interface.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.
            ErrorMap
        { get; } = new global::System.Collections.Generic.Dictionary<string, object>();



        public static bool operator ==(
            TargetedSystemUpdate left,
            TargetedSystemUpdate right)
        {
            // object.Equals handles identity and nulls first, so two null references compare equal
            // and a null never reaches the instance Equals.
            return object.Equals(left, right);
        }
        public static bool operator !=(
            TargetedSystemUpdate left,
            TargetedSystemUpdate right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Orders by Uuid only. Two updates with the same Uuid but different ReportedAt compare as
        /// 0, which agrees with Equals and GetHashCode.
        /// </summary>
        public int CompareTo(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate other)
        {
            // A null other sorts before this instance, so CompareTo(null) is positive instead of
            // throwing.
            if (other == null) return 1;
            var result = 0;
            // Guid.CompareTo gives the sign; the result != 0 check and the final return 0 together
            // pass that sign through unchanged.
            result = Uuid.CompareTo(other.Uuid);
            if (result != 0) return result;
            return 0;
        }
        public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate other)
        {
            // Compares anonymous objects holding only Uuid, so two updates whose only difference
            // is FailureCount or Windows are equal. The != check uses the operator, which does not
            // call back into this method.
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdate);
        }


        /// <summary>
        /// The hash is derived from Uuid alone, so changing Uuid while the instance sits in a hash
        /// set or as a dictionary key makes it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        /// Hands the instance, a null second argument and the caller's group name to
        /// Validator.ConvertErrorMap.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.
            Validate(
            string groupName)
        { return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName); }

        /// <summary>
        /// The single key member is the typed Guid rather than its string form, so keys match
        /// whenever the Guid values match.
        /// </summary>
        private object GetUniqueKeys()
        {
            return new { Uuid };
        }

        /// <summary>
        /// Copies Uuid from any object that exposes it at run time, and the assignment runs the
        /// same validation as a direct set.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        { Uuid = value.Uuid;
        }
    }
}
