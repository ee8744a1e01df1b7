namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Text.Json.Serialization;
    using global::Avro.Specific;
    using Newtonsoft.Json;
    using ProtoBuf;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("edi_ns.memory", SchemaUri = "avro://edi_ns/memory")]
    [ProtoContract(Name = "EdiMemory", Origin = "edi_ns.memory.proto", UseProtoMembersOnly = true)]
    public sealed class Memory : IEquatable<Memory>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        private Guid _DeviceUuidField;

        private long _DataWidthField;

        private long _CapacityField;

        private string _DeviceLocatorField;

        private string _BankLocatorField;

        private string _MemoryTypeField;

        private string _ManufacturerField;

        private string _PartNumberField;

        private string _SerialField;

        private long _SpeedField;

        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public Guid DeviceUuid
        {
            get
            {
                return this._DeviceUuidField;
            }
            set
            {
                this._DeviceUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, global::System.Guid>(this, "device_uuid", value, false);
            }
        }

        [Alias("device_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "device_uuid")]
        [JsonProperty("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                this.DeviceUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }

        [Alias("data_width", IsNullable = false)]
        [ProtoMember(2, Name = "data_width")]
        [JsonProperty("data_width")]
        [global::System.Text.Json.Serialization.JsonPropertyName("data_width")]
        public long DataWidth
        {
            get
            {
                return this._DataWidthField;
            }
            set
            {
                this._DataWidthField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, long>(this, "data_width", value, false);
            }
        }

        [Alias("capacity", IsNullable = false)]
        [ProtoMember(3, Name = "capacity")]
        [JsonProperty("capacity")]
        [global::System.Text.Json.Serialization.JsonPropertyName("capacity")]
        public long Capacity
        {
            get
            {
                return this._CapacityField;
            }
            set
            {
                this._CapacityField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, long>(this, "capacity", value, false);
            }
        }

        [Alias("device_locator", IsNullable = false)]
        [ProtoMember(4, Name = "device_locator")]
        [JsonProperty("device_locator")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_locator")]
        public string DeviceLocator
        {
            get
            {
                return this._DeviceLocatorField;
            }
            set
            {
                this._DeviceLocatorField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "device_locator", value, false);
            }
        }

        [Alias("bank_locator", IsNullable = false)]
        [ProtoMember(5, Name = "bank_locator")]
        [JsonProperty("bank_locator")]
        [global::System.Text.Json.Serialization.JsonPropertyName("bank_locator")]
        public string BankLocator
        {
            get
            {
                return this._BankLocatorField;
            }
            set
            {
                this._BankLocatorField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "bank_locator", value, false);
            }
        }

        [Alias("memory_type", IsNullable = false)]
        [ProtoMember(6, Name = "memory_type")]
        [JsonProperty("memory_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("memory_type")]
        public string MemoryType
        {
            get
            {
                return this._MemoryTypeField;
            }
            set
            {
                this._MemoryTypeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "memory_type", value, false);
            }
        }

        [Alias("manufacturer", IsNullable = false)]
        [ProtoMember(7, Name = "manufacturer")]
        [JsonProperty("manufacturer")]
        [global::System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
        public string Manufacturer
        {
            get
            {
                return this._ManufacturerField;
            }
            set
            {
                this._ManufacturerField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "manufacturer", value, false);
            }
        }

        [Alias("part_number", IsNullable = false)]
        [ProtoMember(8, Name = "part_number")]
        [JsonProperty("part_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("part_number")]
        public string PartNumber
        {
            get
            {
                return this._PartNumberField;
            }
            set
            {
                this._PartNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "part_number", value, false);
            }
        }

        [Alias("serial", IsNullable = false)]
        [ProtoMember(9, Name = "serial")]
        [JsonProperty("serial")]
        [global::System.Text.Json.Serialization.JsonPropertyName("serial")]
        public string Serial
        {
            get
            {
                return this._SerialField;
            }
            set
            {
                this._SerialField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, string>(this, "serial", value, false);
            }
        }

        [Alias("speed", IsNullable = false)]
        [ProtoMember(10, Name = "speed")]
        [JsonProperty("speed")]
        [global::System.Text.Json.Serialization.JsonPropertyName("speed")]
        public long Speed
        {
            get
            {
                return this._SpeedField;
            }
            set
            {
                this._SpeedField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory, long>(this, "speed", value, false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Memory left, Memory right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(Memory left, Memory right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(Memory other)
        {
            return !(other is null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Memory);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Memory>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return (this.DeviceUuid, this.DataWidth, this.Capacity, this.DeviceLocator, this.BankLocator, this.MemoryType, this.Manufacturer, this.PartNumber, this.Serial, this.Speed);
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.DeviceUuid = value.DeviceUuid;
            this.DataWidth = value.DataWidth;
            this.Capacity = value.Capacity;
            this.DeviceLocator = value.DeviceLocator;
            this.BankLocator = value.BankLocator;
            this.MemoryType = value.MemoryType;
            this.Manufacturer = value.Manufacturer;
            this.PartNumber = value.PartNumber;
            this.Serial = value.Serial;
            this.Speed = value.Speed;
        }
    }
}
