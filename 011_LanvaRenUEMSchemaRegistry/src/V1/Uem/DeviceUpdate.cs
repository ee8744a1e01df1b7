using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Avro;
using Avro.Specific;
using global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using global::LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using global::LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDeviceUpdate", Origin = "uem.device_update.proto"), Alias("uem.device_update", SchemaUri = "avro://uem/device_update")]
    public sealed class DeviceUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<DeviceUpdate>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedChannelContext _ChannelContextField;
        private Guid _ChannelUuidField;
        private Guid _DeviceUuidField;
        private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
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

        [ProtoMember(1, Name = "tenant_uuid"), Newtonsoft.Json.JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid"), Alias("tenant_uuid", IsNullable = false)]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(new Guid?(this.TenantUuid)) ?? DefaultValue.For<string>();
            }

            set
            {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [ProtoMember(2, Name = "channel_context"), Alias("channel_context", IsNullable = false), Newtonsoft.Json.JsonProperty("channel_context"), System.Text.Json.Serialization.JsonPropertyName("channel_context")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedChannelContext ChannelContext
        {
            get
            {
                return this._ChannelContextField;
            }

            set
            {
                this._ChannelContextField = Validator.ValidateAndReturn(this, "channel_context", value, false);
            }
        }

        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public Guid ChannelUuid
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

        [ProtoMember(3, Name = "channel_uuid"), Newtonsoft.Json.JsonProperty("channel_uuid"), System.Text.Json.Serialization.JsonPropertyName("channel_uuid"), Alias("channel_uuid", IsNullable = false)]
        public string SerializedChannelUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(new Guid?(this.ChannelUuid)) ?? DefaultValue.For<string>();
            }

            set
            {
                this.ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public Guid DeviceUuid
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

        [ProtoMember(4, Name = "device_uuid"), Newtonsoft.Json.JsonProperty("device_uuid"), System.Text.Json.Serialization.JsonPropertyName("device_uuid"), Alias("device_uuid", IsNullable = false)]
        public string SerializedDeviceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(new Guid?(this.DeviceUuid)) ?? DefaultValue.For<string>();
            }

            set
            {
                this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [ProtoMember(5, Name = "changes"), Alias("changes", IsNullable = false), Newtonsoft.Json.JsonProperty("changes"), System.Text.Json.Serialization.JsonPropertyName("changes")]
        public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
        {
            get
            {
                return this._ChangesField;
            }

            set
            {
                this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }

        [ProtoMember(6, Name = "sequence_number"), Alias("sequence_number", IsNullable = false), Newtonsoft.Json.JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }

            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }

            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [ProtoMember(7, Name = "customer_uuid"), NullWrappedValue, Newtonsoft.Json.JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid"), Alias("customer_uuid", IsNullable = true)]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }

            set
            {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(DeviceUpdate left, DeviceUpdate right) => Equals(left, right);

        public static bool operator !=(DeviceUpdate left, DeviceUpdate right) => !Equals(left, right);

        public bool Equals(DeviceUpdate other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as DeviceUpdate);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            this.TenantUuid,
            this.ChannelContext,
            this.ChannelUuid,
            this.DeviceUuid,
            Changes = CollectionKey.Of(this.Changes),
            this.SequenceNumber,
            this.CustomerUuid,
        };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ChannelContext = value.ChannelContext;
            this.ChannelUuid = value.ChannelUuid;
            this.DeviceUuid = value.DeviceUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
