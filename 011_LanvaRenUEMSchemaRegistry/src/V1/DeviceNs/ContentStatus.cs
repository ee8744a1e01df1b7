using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.Linq;
using System.Collections;
using Newtonsoft.Json;
using Microsoft.Extensions.ObjectPool;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.content_status", SchemaUri = "avro://device_ns/content_status")]
    [global::ProtoBuf.ProtoContractAttribute(Name = @"DeviceContentStatus", UseProtoMembersOnly = true, Origin = @"device_ns.content_status.proto")]
    public sealed class ContentStatus : global::System.IComparable<ContentStatus>, global::System.IEquatable<ContentStatus>, IValidatable, IValidatableInternal, IDeviceEntity, IEntity, global::LanvaRen.UEM.SchemaRegistry.IForceGenerateItemDiff, global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys
    {
        private global::System.Guid _UuidField;
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.Guid Uuid
        {
            get
            {
                return _UuidField;
            }
            set
            {
                _UuidField = Validator.ValidateAndReturn(this, @"uuid", value);
            }
        }

        [Alias(@"uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        private global::System.Guid _VersionUuidField;
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.Guid VersionUuid
        {
            get
            {
                return _VersionUuidField;
            }
            set
            {
                _VersionUuidField = Validator.ValidateAndReturn(this, @"version_uuid", value);
            }
        }

        [Alias(@"version_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"version_uuid")]
        [Newtonsoft.Json.JsonProperty("version_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version_uuid")]
        public string SerializedVersionUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(VersionUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                VersionUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [Alias(@"resource_match_hash", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"resource_match_hash")]
        [Newtonsoft.Json.JsonProperty("resource_match_hash")]
        [global::System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
        public byte[] ResourceMatchHash
        {
            get
            {
                return ComputedValue.Sha256Bytes(Uuid, VersionUuid);
            }
            private set
            {
                /* do nothing - derived value */
            }
        }

        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedContentStatus _StatusField;
        [Alias(@"status", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"status")]
        [Newtonsoft.Json.JsonProperty("status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedContentStatus Status
        {
            get
            {
                return _StatusField;
            }
            set
            {
                _StatusField = Validator.ValidateAndReturn(this, @"status", value);
            }
        }

        private global::System.DateTimeOffset? _LastViewedAtField;
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? LastViewedAt
        {
            get
            {
                return _LastViewedAtField;
            }
            set
            {
                _LastViewedAtField = Validator.ValidateAndReturn(this, @"last_viewed_at", value!, isNullable: true);
            }
        }

        [Alias(@"last_viewed_at", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"last_viewed_at")]
        [global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("last_viewed_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("last_viewed_at")]
        public string? SerializedLastViewedAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(LastViewedAt);
            }
            set
            {
                LastViewedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        private global::System.DateTimeOffset? _AcknowledgedAtField;
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? AcknowledgedAt
        {
            get
            {
                return _AcknowledgedAtField;
            }
            set
            {
                _AcknowledgedAtField = Validator.ValidateAndReturn(this, @"acknowledged_at", value!, isNullable: true);
            }
        }

        [Alias(@"acknowledged_at", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"acknowledged_at")]
        [global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("acknowledged_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("acknowledged_at")]
        public string? SerializedAcknowledgedAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(AcknowledgedAt);
            }
            set
            {
                AcknowledgedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object> {{"uuid", null!}, {"version_uuid", null!}, {"resource_match_hash", null!}, {"status", null!}, {"last_viewed_at", null!}, {"acknowledged_at", null!}};            

        public static bool operator == (ContentStatus left, ContentStatus right)
        {
            return Equals(left, right);
        }

        public static bool operator != (ContentStatus left, ContentStatus right)
        {
            return !Equals(left, right);
        }


        public int CompareTo(ContentStatus other)
        {
            if(other == null)
            {
                return 1;
            }

            var result = 0;
            result = StructuralComparisons.StructuralComparer.Compare(ResourceMatchHash, other.ResourceMatchHash);
            if(result != 0)
            {
                return result;
            }

            return 0;
        }

        public bool Equals(ContentStatus other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContentStatus);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }


        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }


        private object GetUniqueKeys()
        {
            return new {
                Uuid,
                VersionUuid,
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            Uuid = value.Uuid;
            VersionUuid = value.VersionUuid;
        }
    }
}
