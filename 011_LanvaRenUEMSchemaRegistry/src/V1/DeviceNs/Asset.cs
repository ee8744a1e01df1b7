/*
 * Holds one device asset record whose properties serve Protobuf numbered members, Newtonsoft and
 * System.Text.Json, and schema aliases at once. Every setter passes the incoming value, its wire
 * name and whether null is allowed to Validator.ValidateAndReturn, and stores what comes back.
 * Validate then asks Validator.ConvertErrorMap for this instance's result. Identity rests on Uuid
 * alone: equality, hashing and ordering all derive from it, so two instances that differ only in
 * Version or Status are equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Avro.Reflect;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json.Serialization;

#pragma warning disable CA1825, CS1591
#pragma warning disable CS0618, IDE0018, IDE0060

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(Name=@"DeviceAsset", UseProtoMembersOnly=true, Origin=@"device_ns.asset.proto")]
    [Alias(@"device_ns.asset", SchemaUri=@"avro://device_ns/asset")]
    public sealed partial class Asset : global::System.IComparable<Asset>, global::System.IEquatable<Asset>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        private global::System.Guid _UuidField;
        private int _VersionField;
        private LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedAssetStatus _StatusField;
        private bool _IsActivatedField;
        private string _NameField;
        private global::System.Nullable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedDeviceAssetInstallationStatus> _InstallationStatusField;
        private string _ReasonField;
        private global::System.Nullable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedDeviceAssetContext> _ContextField;

        /// <summary>
        /// Both JSON serializers skip the Guid form. It reaches the wire only as the string in
        /// SerializedUuid, which is why that property, not this one, carries proto member 1 and the
        /// "uuid" alias.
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
            // If the conversion yields null, the getter returns DefaultValue.For<string>() instead
            // of null, which keeps the non-nullable alias satisfied.
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            // This setter assigns through the Uuid setter rather than the field, so deserialized
            // input is validated like a direct assignment. A null conversion result becomes
            // DefaultValue.For<Guid>().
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

        /// <summary>
        /// Although marked obsolete, it still carries proto member 3 and its JSON names, so it
        /// stays part of the serialized shape; the CS0618 suppression keeps this class's own uses
        /// from warning.
        /// </summary>
        [global::System.ObsoleteAttribute]
        [Alias(@"status", IsNullable=false)]
        [ProtoBuf.ProtoMember(3, Name=@"status")]
        [Newtonsoft.Json.JsonProperty("status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedAssetStatus Status
        {
            get => _StatusField;
            set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
        }

        [Alias(@"is_activated", IsNullable=false)]
        [ProtoBuf.ProtoMember(4, Name=@"is_activated")]
        [Newtonsoft.Json.JsonProperty("is_activated")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_activated")]
        public bool IsActivated
        {
            get => _IsActivatedField;
            set => _IsActivatedField = Validator.ValidateAndReturn(this, "is_activated", value, false);
        }

        [Alias(@"name", IsNullable=true)]
        [ProtoBuf.ProtoMember(5, Name=@"name")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get => _NameField;
            set => _NameField = Validator.ValidateAndReturn(this, "name", value, true);
        }

        [Alias(@"installation_status", IsNullable=true)]
        [ProtoBuf.ProtoMember(6, Name=@"installation_status")]
        [Newtonsoft.Json.JsonProperty("installation_status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("installation_status")]
        public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedDeviceAssetInstallationStatus? InstallationStatus
        {
            get => _InstallationStatusField;
            set => _InstallationStatusField = Validator.ValidateAndReturn(this, "installation_status", value, true);
        }

        [Alias(@"reason", IsNullable=true)]
        [ProtoBuf.ProtoMember(7, Name=@"reason")]
        [ProtoBuf.NullWrappedValue()]
        [Newtonsoft.Json.JsonProperty("reason")]
        [global::System.Text.Json.Serialization.JsonPropertyName("reason")]
        public string Reason
        {
            get => _ReasonField;
            set => _ReasonField = Validator.ValidateAndReturn(this, "reason", value, true);
        }

        [Alias(@"context", IsNullable=true)]
        [ProtoBuf.ProtoMember(8, Name=@"context")]
        [Newtonsoft.Json.JsonProperty("context")]
        [global::System.Text.Json.Serialization.JsonPropertyName("context")]
        public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedDeviceAssetContext? Context
        {
            get => _ContextField;
            set => _ContextField = Validator.ValidateAndReturn(this, "context", value, true);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        /// <summary>
        /// object.Equals settles the null cases first: both null gives true and one null gives
        /// false. Only then does it call the instance Equals, so these operators don't throw on
        /// null operands.
        /// </summary>
        public static bool operator ==(Asset left, Asset right)
            => object.Equals(left, right);

        public static bool operator !=(Asset left, Asset right)
            => !object.Equals(left, right);

        /// <summary>
        /// A null other sorts before this instance; otherwise order follows Guid.CompareTo on Uuid.
        /// This agrees with Equals, because both look only at Uuid.
        /// </summary>
        public int CompareTo(Asset other)
        {
            if (other == null)
                return 1;

            var comparison = 0;
            comparison = Uuid.CompareTo(other.Uuid);
            return comparison != 0 ? comparison : 0;
        }

        /// <summary>
        /// `other != null` resolves to object.Equals(other, null), which returns without
        /// re-entering this method, so there is no recursion. The anonymous key objects compare by
        /// their Uuid value.
        /// </summary>
        public bool Equals(Asset other)
            => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj)
            => Equals(obj as Asset);

        /// <summary>
        /// This hashes the same anonymous key that Equals uses, so equal instances hash alike.
        /// Changing Uuid while the object is a dictionary key or set member would leave the entry
        /// under its old hash.
        /// </summary>
        public override int GetHashCode()
            => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys()
            => new { Uuid };

        /// <summary>
        /// Dynamic binding accepts any object with a Uuid member, such as GetUniqueKeys' result;
        /// one without it fails at run time. The assignment still goes through the validating Uuid
        /// setter.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            Uuid = ((dynamic)value).Uuid;
        }
    }
}
