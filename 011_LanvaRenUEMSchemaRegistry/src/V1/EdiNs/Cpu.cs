using ProtoBuf;
using System.Collections.Generic;
using System.Collections.Immutable;
using System;
using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    [ProtoContract(UseProtoMembersOnly = true, Name = "EdiCpu", Origin = "edi_ns.cpu.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("edi_ns.cpu", SchemaUri = "avro://edi_ns/cpu")]
    public sealed class Cpu : IEquatable<Cpu>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _DeviceUuidField;
        private string _CpuIdField;
        private string _CpuTypeField;
        private string _ModelField;
        private string _ManufacturerField;
        private long _CoresField;
        private long _VCpusField;
        private long _AddressWidthField;
        private long _ClockSpeedField;
        private long _MaxClockSpeedField;
        private string _SocketDesignationField;

        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.Guid DeviceUuid
        {
            get { return this._DeviceUuidField; }
            set { this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false); }
        }

        [Alias("device_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "device_uuid")]
        [JsonProperty("device_uuid")]
        [JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>(); }
            set { DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }
        }

        [Alias("cpu_id", IsNullable = false)]
        [ProtoMember(2, Name = "cpu_id")]
        [JsonProperty("cpu_id")]
        [JsonPropertyName("cpu_id")]
        public string CpuId
        {
            get { return this._CpuIdField; }
            set { this._CpuIdField = Validator.ValidateAndReturn(this, "cpu_id", value, false); }
        }

        [Alias("cpu_type", IsNullable = false)]
        [ProtoMember(3, Name = "cpu_type")]
        [JsonProperty("cpu_type")]
        [JsonPropertyName("cpu_type")]
        public string CpuType
        {
            get { return this._CpuTypeField; }
            set { this._CpuTypeField = Validator.ValidateAndReturn(this, "cpu_type", value, false); }
        }

        [Alias("model", IsNullable = false)]
        [ProtoMember(4, Name = "model")]
        [JsonProperty("model")]
        [JsonPropertyName("model")]
        public string Model
        {
            get { return this._ModelField; }
            set { this._ModelField = Validator.ValidateAndReturn(this, "model", value, false); }
        }

        [Alias("manufacturer", IsNullable = false)]
        [ProtoMember(5, Name = "manufacturer")]
        [JsonProperty("manufacturer")]
        [JsonPropertyName("manufacturer")]
        public string Manufacturer
        {
            get { return this._ManufacturerField; }
            set { this._ManufacturerField = Validator.ValidateAndReturn(this, "manufacturer", value, false); }
        }

        [Alias("cores", IsNullable = false)]
        [ProtoMember(6, Name = "cores")]
        [JsonProperty("cores")]
        [JsonPropertyName("cores")]
        public long Cores
        {
            get { return this._CoresField; }
            set { this._CoresField = Validator.ValidateAndReturn(this, "cores", value, false); }
        }

        [Alias("v_cpus", IsNullable = false)]
        [ProtoMember(7, Name = "v_cpus")]
        [JsonProperty("v_cpus")]
        [JsonPropertyName("v_cpus")]
        public long VCpus
        {
            get { return this._VCpusField; }
            set { this._VCpusField = Validator.ValidateAndReturn(this, "v_cpus", value, false); }
        }

        [Alias("address_width", IsNullable = false)]
        [ProtoMember(8, Name = "address_width")]
        [JsonProperty("address_width")]
        [JsonPropertyName("address_width")]
        public long AddressWidth
        {
            get { return this._AddressWidthField; }
            set { this._AddressWidthField = Validator.ValidateAndReturn(this, "address_width", value, false); }
        }

        [Alias("clock_speed", IsNullable = false)]
        [ProtoMember(9, Name = "clock_speed")]
        [JsonProperty("clock_speed")]
        [JsonPropertyName("clock_speed")]
        public long ClockSpeed
        {
            get { return this._ClockSpeedField; }
            set { this._ClockSpeedField = Validator.ValidateAndReturn(this, "clock_speed", value, false); }
        }

        [Alias("max_clock_speed", IsNullable = false)]
        [ProtoMember(10, Name = "max_clock_speed")]
        [JsonProperty("max_clock_speed")]
        [JsonPropertyName("max_clock_speed")]
        public long MaxClockSpeed
        {
            get { return this._MaxClockSpeedField; }
            set { this._MaxClockSpeedField = Validator.ValidateAndReturn(this, "max_clock_speed", value, false); }
        }

        [Alias("socket_designation", IsNullable = false)]
        [ProtoMember(11, Name = "socket_designation")]
        [JsonProperty("socket_designation")]
        [JsonPropertyName("socket_designation")]
        public string SocketDesignation
        {
            get { return this._SocketDesignationField; }
            set { this._SocketDesignationField = Validator.ValidateAndReturn(this, "socket_designation", value, false); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Cpu left, Cpu right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Cpu left, Cpu right)
        {
            return !Equals(left, right);
        }

        public bool Equals(Cpu other)
        {
            return other != null &&
                   this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Cpu);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                DeviceUuid,
                CpuId,
                CpuType,
                Model,
                Manufacturer,
                Cores,
                VCpus,
                AddressWidth,
                ClockSpeed,
                MaxClockSpeed,
                SocketDesignation
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            DeviceUuid = value.DeviceUuid;
            CpuId = value.CpuId;
            CpuType = value.CpuType;
            Model = value.Model;
            Manufacturer = value.Manufacturer;
            Cores = value.Cores;
            VCpus = value.VCpus;
            AddressWidth = value.AddressWidth;
            ClockSpeed = value.ClockSpeed;
            MaxClockSpeed = value.MaxClockSpeed;
            SocketDesignation = value.SocketDesignation;
        }
    }
}
