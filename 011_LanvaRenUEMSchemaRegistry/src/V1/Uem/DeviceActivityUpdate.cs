/*
 * Carries a device activity update event and exposes it to protobuf, Newtonsoft.Json and
 * System.Text.Json. Identifiers and timestamps are stored as typed Guid and DateTimeOffset values,
 * which the serializers ignore. Each typed value has a string twin that the serializers read and
 * write, converting through ConvertLogicalType. Every assignment, including one made during
 * deserialization through a twin, goes through Validator.ValidateAndReturn with a flag saying
 * whether null is allowed. Equality and hashing compare all eight typed values together.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Device received an activity reporting update
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.device_activity_update", SchemaUri = "avro://uem/device_activity_update")]
    [ProtoContract(Name = "UemDeviceActivityUpdate", Origin = "uem.device_activity_update.proto", UseProtoMembersOnly = true)]
    public sealed class DeviceActivityUpdate : IEquatable<DeviceActivityUpdate>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing field for TenantUuid; it is written only by that property's setter, so every
        /// stored value has passed through the validator.
        /// </summary>
        private Guid _TenantUuidField;

        private SupportedChannelContext _ChannelContextField;

        private Guid _ChannelUuidField;

        private Guid _DeviceUuidField;

        private Int64 _SequenceNumberField;

        private DateTimeOffset? _ApplicationLastSeenAtField;

        private Guid? _CustomerUuidField;

        private DateTimeOffset? _BaselineLastSeenAtField;

        /// <summary>
        /// Uuid of the tenant serving the device.
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                // The false flag marks the value as not nullable, matching IsNullable = false on
                // the serialized alias tenant_uuid.
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// Uuid of the tenant serving the device.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public String SerializedTenantUuid
        {
            get
            {
                // If the converter returns null, DefaultValue.For<String>() is used instead, so
                // the non-nullable wire field tenant_uuid never gets the converter's null
                // directly.
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<String>();
            }
            set
            {
                // The string is assigned through TenantUuid rather than the field, so deserialized
                // input is validated the same way as code assignments. A null result from the
                // converter is replaced by the Guid default.
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        /// <summary>
        /// Management channel the device belongs to
        /// </summary>
        [Alias("channel_context", IsNullable = false)]
        [ProtoMember(2, Name = "channel_context")]
        [JsonProperty("channel_context")]
        [global::System.Text.Json.Serialization.JsonPropertyName("channel_context")]
        public SupportedChannelContext ChannelContext
        {
            get
            {
                return _ChannelContextField;
            }
            set
            {
                // ChannelContext has no string twin; the serializers read and write this property
                // directly as member 2.
                _ChannelContextField = Validator.ValidateAndReturn(this, "channel_context", value, false);
            }
        }

        /// <summary>
        /// Management channel the device belongs to
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid ChannelUuid
        {
            get
            {
                return _ChannelUuidField;
            }
            set
            {
                // Validated as non-nullable, like the other identifiers that make up the device's
                // key.
                _ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
            }
        }

        /// <summary>
        /// Management channel the device belongs to
        /// </summary>
        [Alias("channel_uuid", IsNullable = false)]
        [ProtoMember(3, Name = "channel_uuid")]
        [JsonProperty("channel_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
        public String SerializedChannelUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? DefaultValue.For<String>();
            }
            set
            {
                // Same conversion and default fallback as SerializedTenantUuid, but for protobuf
                // member 3.
                ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        /// <summary>
        /// UUID of the device
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid DeviceUuid
        {
            get
            {
                return _DeviceUuidField;
            }
            set
            {
                // Validated as non-nullable; the serialized form is device_uuid, member 4.
                _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
            }
        }

        /// <summary>
        /// UUID of the device
        /// </summary>
        [Alias("device_uuid", IsNullable = false)]
        [ProtoMember(4, Name = "device_uuid")]
        [JsonProperty("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public String SerializedDeviceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<String>();
            }
            set
            {
                // Routed through DeviceUuid so that the validator also sees the deserialized
                // value.
                DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        /// <summary>
        /// Sequence number of the activity reporting message. The number is unique per (tenant, channel, device) tuple within a given producer
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(5, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public Int64 SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }
            set
            {
                // The Int64 is written to the wire as is, member 5, with no logical-type
                // conversion, so any long value reaches the validator unchanged.
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        /// <summary>
        /// Timestamp of the most recent device activity observed by the application; null if the channel does not report this metric
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public DateTimeOffset? ApplicationLastSeenAt
        {
            get
            {
                return _ApplicationLastSeenAtField;
            }
            set
            {
                // The true flag permits null, because a channel that does not report this metric
                // leaves it empty.
                _ApplicationLastSeenAtField = Validator.ValidateAndReturn(this, "application_last_seen_at", value, true);
            }
        }

        /// <summary>
        /// Timestamp of the most recent device activity observed by the application; null if the channel does not report this metric
        /// </summary>
        [Alias("application_last_seen_at", IsNullable = true)]
        [ProtoMember(6, Name = "application_last_seen_at")]
        [NullWrappedValue]
        [JsonProperty("application_last_seen_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("application_last_seen_at")]
        public String? SerializedApplicationLastSeenAt
        {
            get
            {
                // There is no default fallback here, unlike the Guid twins: a null timestamp stays
                // null on the wire, and NullWrappedValue marks protobuf member 6 for null
                // wrapping.
                return ConvertLogicalType.ToSerializedIso8601Utc(ApplicationLastSeenAt);
            }
            set
            {
                // Parses the ISO-8601 UTC string back into ApplicationLastSeenAt; a null result
                // clears the value instead of substituting a default.
                ApplicationLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        /// <summary>
        /// UUID of the customer this device belongs to
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                // Customer is optional, so null passes validation here, unlike the three required
                // identifiers.
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        /// <summary>
        /// UUID of the customer this device belongs to
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(7, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public String? SerializedCustomerUuid
        {
            get
            {
                // Returns the converter's result as is, so a missing customer serializes as null
                // rather than as a default string.
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                // A null result from the converter leaves CustomerUuid null instead of a default
                // Guid, keeping "no customer" distinct from a real identifier.
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        /// <summary>
        /// Timestamp of the most recent device activity observed by the application that changed any activity baseline type; null if the channel does not report this metric
        /// </summary>
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public DateTimeOffset? BaselineLastSeenAt
        {
            get
            {
                return _BaselineLastSeenAtField;
            }
            set
            {
                // Validated as nullable, for the same reason as ApplicationLastSeenAt.
                _BaselineLastSeenAtField = Validator.ValidateAndReturn(this, "baseline_last_seen_at", value, true);
            }
        }

        /// <summary>
        /// Timestamp of the most recent device activity observed by the application that changed any activity baseline type; null if the channel does not report this metric
        /// </summary>
        [Alias("baseline_last_seen_at", IsNullable = true)]
        [ProtoMember(8, Name = "baseline_last_seen_at")]
        [NullWrappedValue]
        [JsonProperty("baseline_last_seen_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("baseline_last_seen_at")]
        public String? SerializedBaselineLastSeenAt
        {
            get
            {
                // Same null-preserving ISO-8601 conversion as the application timestamp, for
                // member 8.
                return ConvertLogicalType.ToSerializedIso8601Utc(BaselineLastSeenAt);
            }
            set
            {
                // Assigned through BaselineLastSeenAt so that the nullable validation path runs.
                BaselineLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        /// <summary>
        /// Each instance gets its own dictionary at construction. Because it is an explicit
        /// interface implementation, callers reach it only through IValidatableInternal and not as
        /// a public member.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Object.Equals(left, right) returns true for the same reference or two nulls and false
        /// when only one side is null; otherwise it calls the overridden Equals.
        /// </summary>
        public static bool operator==(DeviceActivityUpdate left, DeviceActivityUpdate right)
        {
            return Object.Equals(left, right);
        }

        /// <summary>
        /// Negates the same Object.Equals path, so it always gives the opposite answer to ==.
        /// </summary>
        public static bool operator!=(DeviceActivityUpdate left, DeviceActivityUpdate right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(DeviceActivityUpdate other)
        {
            // The null test uses operator!=, which hands a non-null other and null to
            // Object.Equals; that returns false without calling Equals again, so there is no
            // recursion. Anonymous objects compare member by member, so two updates that differ
            // only in SequenceNumber, say 5 and 6, are unequal.
            return other != null && (this.GetUniqueKeys().Equals(other.GetUniqueKeys()));
        }

        public override bool Equals(Object obj)
        {
            // The as cast yields null for a different type or for null, and the typed Equals then
            // returns false.
            return this.Equals(obj as DeviceActivityUpdate);
        }

        public override Int32 GetHashCode()
        {
            // The anonymous object's hash combines the same eight values that Equals compares, so
            // equal updates hash alike. Changing any property changes the hash, which matters for
            // an instance already stored in a hash-based collection.
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Passes the group name through with a null second argument; the result is an
            // immutable map produced by Validator for this instance.
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            // All eight typed properties are included, not the serialized strings. The "unique
            // keys" are therefore the entire content of the event, and equality is full value
            // equality.
            return new
            {
                this.TenantUuid,
                this.ChannelContext,
                this.ChannelUuid,
                this.DeviceUuid,
                this.SequenceNumber,
                this.ApplicationLastSeenAt,
                this.CustomerUuid,
                this.BaselineLastSeenAt
            };
        }

        /// <summary>
        /// The argument is bound at run time. It needs members with these eight names, and a
        /// missing member fails when it is accessed. Each assignment goes through the property
        /// setter, so the values are validated in the same order as they are listed in
        /// GetUniqueKeys.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ChannelContext = value.ChannelContext;
            this.ChannelUuid = value.ChannelUuid;
            this.DeviceUuid = value.DeviceUuid;
            this.SequenceNumber = value.SequenceNumber;
            this.ApplicationLastSeenAt = value.ApplicationLastSeenAt;
            this.CustomerUuid = value.CustomerUuid;
            this.BaselineLastSeenAt = value.BaselineLastSeenAt;
        }
    }
}
