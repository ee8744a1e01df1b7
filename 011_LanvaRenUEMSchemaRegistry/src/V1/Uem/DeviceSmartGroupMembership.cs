/*
 * Holds a device's smart-group membership record: tenant, channel and device UUIDs, a list of
 * smart-group UUIDs and an optional customer UUID. Each typed Guid property runs its value through
 * Validator.ValidateAndReturn with its wire name and nullability flag, and a matching
 * string-valued Serialized property converts to and from that typed property for JSON and
 * protobuf. Equality and the standard hash code use one anonymous key built from all five values.
 * A separate byte stream for custom hashing and a device key borrowed from Device serve the event
 * interfaces.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.CodeDom.Compiler;

    using Newtonsoft.Json;
    using LanvaRen.UEM.SchemaRegistry.Events;

    [Alias("uem.device_smart_group_membership", SchemaUri = "avro://uem/device_smart_group_membership")]
    [ProtoBuf.ProtoContract(Name = "UemDeviceSmartGroupMembership", Origin = "uem.device_smart_group_membership.proto", UseProtoMembersOnly = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class DeviceSmartGroupMembership : global::LanvaRen.UEM.SchemaRegistry.Events.ICustomHash, global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device>, System.IEquatable<DeviceSmartGroupMembership>
    , IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing fields are written only through the property setters, so each stored value has
        /// passed validation.
        /// </summary>
        private System.Guid _TenantUuidField;
        private System.Guid _ChannelUuidField;
        private System.Guid _DeviceUuidField;
        private System.Collections.Generic.IList<System.Guid> _SmartGroupUuidsField;
        private System.Nullable<System.Guid> _CustomerUuidField;
        System.Guid global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device>.TenantUuid
        {
            get
            {
                return TenantUuid;
            }
            set
            {
                TenantUuid = value;
            }
        }
        /// <summary>
        /// Builds a throwaway Device carrying this record's tenant, channel and device UUIDs
        /// (DeviceUuid goes into Device.Uuid) and returns that Device's own unique keys, so a
        /// membership resolves to the same key as the device it refers to.
        /// </summary>
        object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device>.UniqueKeys
        {
            get
            {
                var r = new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device()
                {
                    TenantUuid = this.TenantUuid,
                    Uuid = this.DeviceUuid,
                    ChannelUuid = this.ChannelUuid
                };
                return ((global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device>)r).UniqueKeys;
            }
        }
        /// <summary>
        /// Yields the fields in a fixed order: tenant, channel, device, then the customer UUID only
        /// when present, then the smart groups.
        /// </summary>
        System.Collections.Generic.IEnumerable<byte[]> global::LanvaRen.UEM.SchemaRegistry.Events.ICustomHash.GetHashableBytes()
        {
            yield return this.TenantUuid.ToHashableBytes();
            yield return this.ChannelUuid.ToHashableBytes();
            yield return this.DeviceUuid.ToHashableBytes();
            if (this.CustomerUuid.HasValue)
            {
                yield return this.CustomerUuid.ToHashableBytes();
            }

            // Sorting makes the hashed bytes independent of list order; for example, groups [B, A]
            // and [A, B] yield the same sequence.
            foreach (global::System.Guid i in this.SmartGroupUuids.OrderBy(v => v))
            {
                yield return i.ToHashableBytes();
            }
        }
        /// <summary>
        /// Ignored by both JSON serializers; the wire form is the string property below.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        /// <summary>
        /// Protobuf field 1; with UseProtoMembersOnly set on the class, only these Serialized
        /// members with ProtoMember numbers 1 to 5 go on the wire.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // When conversion yields null, the getter falls back to the string default rather
                // than returning null.
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // FromSerializedUuid returns a nullable Guid; an unparsed result becomes the Guid
                // default before passing through the validating TenantUuid setter.
                var r = ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = r != null ? r.Value : DefaultValue.For<System.Guid>();
            }
        }
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid ChannelUuid
        {
            get
            {
                return this._ChannelUuidField;
            }
            set
            {
                this._ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
            }
        }
        [Alias("channel_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "channel_uuid")]
        [JsonProperty("channel_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
        public string SerializedChannelUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.ChannelUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var r = ConvertLogicalType.FromSerializedUuid(value);
                this.ChannelUuid = r != null ? r.Value : DefaultValue.For<System.Guid>();
            }
        }
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid DeviceUuid
        {
            get
            {
                return this._DeviceUuidField;
            }
            set
            {
                this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
            }
        }
        [Alias("device_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "device_uuid")]
        [JsonProperty("device_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var r = ConvertLogicalType.FromSerializedUuid(value);
                this.DeviceUuid = r != null ? r.Value : DefaultValue.For<System.Guid>();
            }
        }
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<System.Guid> SmartGroupUuids
        {
            get
            {
                return this._SmartGroupUuidsField;
            }
            set
            {
                // Flag false marks this list as non-nullable for validation, matching IsNullable =
                // false on its serialized form.
                this._SmartGroupUuidsField = Validator.ValidateAndReturn(this, "smart_group_uuids", value, false);
            }
        }
        [Alias("smart_group_uuids", IsNullable = false)]
        [ProtoBuf.ProtoMember(4, Name = "smart_group_uuids")]
        [JsonProperty("smart_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("smart_group_uuids")]
        public IImmutableList<string> SerializedSmartGroupUuids
        {
            get
            {
                // Builds a new immutable list on every read, so changes to the returned list never
                // reach SmartGroupUuids.
                return this.SmartGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                // Replaces the whole list with a new List; each entry that does not convert
                // becomes the Guid default instead of being dropped, so the count is kept.
                this.SmartGroupUuids = value.Select(val =>
                {
                    var r = ConvertLogicalType.FromSerializedUuid(val);
                    
                    if (r == null)
                    {
                        return DefaultValue.For<System.Guid>();
                    } 
                    else
                    {
                        return r.Value;
                    }
                }).ToList();
            }
        }
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                // The only setter passing true, so a null customer UUID is accepted here.
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        /// <summary>
        /// NullWrappedValue tells protobuf-net to wrap this nullable value so that an absent
        /// customer can be told apart from a present one.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                // No default fallback here: a missing customer UUID serializes as whatever
                // ToSerializedUuid returns for null.
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                var r = ConvertLogicalType.FromSerializedUuid(value);
                this.CustomerUuid = r;
            }
        }
        /// <summary>
        /// Per-instance error store reachable only through IValidatableInternal; Validate reads it
        /// via Validator.ConvertErrorMap.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Object.Equals handles two nulls or the same reference first, then calls the virtual
        /// Equals(object) below.
        /// </summary>
        public static bool operator == (DeviceSmartGroupMembership left, DeviceSmartGroupMembership right)
            => System.Object.Equals(left, right);

        public static bool operator !=(DeviceSmartGroupMembership left, DeviceSmartGroupMembership right)
            => !System.Object.Equals(left, right);

        /// <summary>
        /// The != here is the overloaded operator, which goes through Object.Equals and so returns
        /// false for a null other without recursing back into this method.
        /// </summary>
        public bool Equals(DeviceSmartGroupMembership other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as DeviceSmartGroupMembership);

        /// <summary>
        /// Uses the same anonymous key as Equals, so equal records produce equal hash codes.
        /// </summary>
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// The anonymous type compares its members by value; the list is wrapped in
        /// CollectionKey.Of because the list object would otherwise be compared by reference.
        /// </summary>
        object GetUniqueKeys() => new { TenantUuid, ChannelUuid, DeviceUuid, SmartGroupUuids = CollectionKey.Of(SmartGroupUuids), CustomerUuid };

        /// <summary>
        /// Assigns each member through its validating setter, in the same order as GetUniqueKeys;
        /// the member names on value are bound at run time.
        /// </summary>
        void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ChannelUuid = value.ChannelUuid;
            this.DeviceUuid = value.DeviceUuid;
            this.SmartGroupUuids = value.SmartGroupUuids;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
