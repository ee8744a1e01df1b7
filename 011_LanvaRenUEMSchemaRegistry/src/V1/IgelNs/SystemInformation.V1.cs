#pragma warning disable CS8632 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.IgelNs
{
    [ProtoContract(UseProtoMembersOnly=true, Name="IgelSystemInformation", Origin="igel_ns.system_information.proto")]
    [Alias("igel_ns.system_information", SchemaUri="avro://igel_ns/system_information")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed partial class SystemInformation : IEquatable<SystemInformation>, IEntity, IThirdPartyEntity, IValidatable, IValidatableInternal
    {
        #pragma warning disable CS1591
        
        private string _FirmwareDescriptionField;
        
        private string _IgelCloudGatewayField;
        
        private System.DateTimeOffset? _LastBootTimeField;
        
        private string _NetworkNameField;
        
        private long? _RuntimeSinceLastBootField;
        
        private long? _TotalOperatingTimeField;
        
        private long? _BatteryLevelField;
        
        private long? _CpuSpeedField;
        
        private string _CpuTypeField;
        
        private long? _FlashSizeField;
        
        private long? _NetworkSpeedField;
        
        private string _DuplexModeField;
        
        private string _GraphicsChipset1Field;
        
        private string _GraphicsMemory1Field;
        
        private string _GraphicsChipset2Field;
        
        private string _GraphicsMemory2Field;
        
        private string _OsTypeField;
        
        public static bool operator==(SystemInformation left, SystemInformation right) => object.Equals(left, right);
        
        public static bool operator!=(SystemInformation left, SystemInformation right) => !object.Equals(left, right);
        
        [Alias("firmware_description", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("firmware_description")]
        [JsonPropertyName("firmware_description")]
        [ProtoMember(1, Name="firmware_description")]
        [NullWrappedValue]
        public string FirmwareDescription {
            get {
                return this._FirmwareDescriptionField;
            }
            set {
                this._FirmwareDescriptionField = Validator.ValidateAndReturn<SystemInformation, string>(this, "firmware_description", value, true);
            }
        }
        
        [Alias("igel_cloud_gateway", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("igel_cloud_gateway")]
        [JsonPropertyName("igel_cloud_gateway")]
        [ProtoMember(2, Name="igel_cloud_gateway")]
        [NullWrappedValue]
        public string IgelCloudGateway {
            get {
                return this._IgelCloudGatewayField;
            }
            set {
                this._IgelCloudGatewayField = Validator.ValidateAndReturn<SystemInformation, string>(this, "igel_cloud_gateway", value, true);
            }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.DateTimeOffset? LastBootTime {
            get {
                return this._LastBootTimeField;
            }
            set {
                this._LastBootTimeField = Validator.ValidateAndReturn<SystemInformation, System.DateTimeOffset?>(this, "last_boot_time", value, true);
            }
        }
        
        [Alias("last_boot_time", IsNullable=true)]
        [ProtoMember(3, Name="last_boot_time")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("last_boot_time")]
        [JsonPropertyName("last_boot_time")]
        public string SerializedLastBootTime {
            get {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.LastBootTime);
            }
            set {
                this.LastBootTime = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        
        [Alias("network_name", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("network_name")]
        [JsonPropertyName("network_name")]
        [ProtoMember(4, Name="network_name")]
        [NullWrappedValue]
        public string NetworkName {
            get {
                return this._NetworkNameField;
            }
            set {
                this._NetworkNameField = Validator.ValidateAndReturn<SystemInformation, string>(this, "network_name", value, true);
            }
        }
        
        [Alias("runtime_since_last_boot", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("runtime_since_last_boot")]
        [JsonPropertyName("runtime_since_last_boot")]
        [ProtoMember(5, Name="runtime_since_last_boot")]
        [NullWrappedValue]
        public long? RuntimeSinceLastBoot {
            get {
                return this._RuntimeSinceLastBootField;
            }
            set {
                this._RuntimeSinceLastBootField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "runtime_since_last_boot", value, true);
            }
        }
        
        [Alias("total_operating_time", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("total_operating_time")]
        [JsonPropertyName("total_operating_time")]
        [ProtoMember(6, Name="total_operating_time")]
        [NullWrappedValue]
        public long? TotalOperatingTime {
            get {
                return this._TotalOperatingTimeField;
            }
            set {
                this._TotalOperatingTimeField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "total_operating_time", value, true);
            }
        }
        
        [Alias("battery_level", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("battery_level")]
        [JsonPropertyName("battery_level")]
        [ProtoMember(7, Name="battery_level")]
        [NullWrappedValue]
        public long? BatteryLevel {
            get {
                return this._BatteryLevelField;
            }
            set {
                this._BatteryLevelField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "battery_level", value, true);
            }
        }
        
        [Alias("cpu_speed", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("cpu_speed")]
        [JsonPropertyName("cpu_speed")]
        [ProtoMember(8, Name="cpu_speed")]
        [NullWrappedValue]
        public long? CpuSpeed {
            get {
                return this._CpuSpeedField;
            }
            set {
                this._CpuSpeedField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "cpu_speed", value, true);
            }
        }
        
        [Alias("cpu_type", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("cpu_type")]
        [JsonPropertyName("cpu_type")]
        [ProtoMember(9, Name="cpu_type")]
        [NullWrappedValue]
        public string CpuType {
            get {
                return this._CpuTypeField;
            }
            set {
                this._CpuTypeField = Validator.ValidateAndReturn<SystemInformation, string>(this, "cpu_type", value, true);
            }
        }
        
        [Alias("flash_size", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("flash_size")]
        [JsonPropertyName("flash_size")]
        [ProtoMember(10, Name="flash_size")]
        [NullWrappedValue]
        public long? FlashSize {
            get {
                return this._FlashSizeField;
            }
            set {
                this._FlashSizeField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "flash_size", value, true);
            }
        }
        
        [Alias("network_speed", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("network_speed")]
        [JsonPropertyName("network_speed")]
        [ProtoMember(11, Name="network_speed")]
        [NullWrappedValue]
        public long? NetworkSpeed {
            get {
                return this._NetworkSpeedField;
            }
            set {
                this._NetworkSpeedField = Validator.ValidateAndReturn<SystemInformation, long?>(this, "network_speed", value, true);
            }
        }
        
        [Alias("duplex_mode", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("duplex_mode")]
        [JsonPropertyName("duplex_mode")]
        [ProtoMember(12, Name="duplex_mode")]
        [NullWrappedValue]
        public string DuplexMode {
            get {
                return this._DuplexModeField;
            }
            set {
                this._DuplexModeField = Validator.ValidateAndReturn<SystemInformation, string>(this, "duplex_mode", value, true);
            }
        }
        
        [Alias("graphics_chipset_1", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("graphics_chipset_1")]
        [JsonPropertyName("graphics_chipset_1")]
        [ProtoMember(13, Name="graphics_chipset_1")]
        [NullWrappedValue]
        public string GraphicsChipset1 {
            get {
                return this._GraphicsChipset1Field;
            }
            set {
                this._GraphicsChipset1Field = Validator.ValidateAndReturn<SystemInformation, string>(this, "graphics_chipset_1", value, true);
            }
        }
        
        [Alias("graphics_memory_1", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("graphics_memory_1")]
        [JsonPropertyName("graphics_memory_1")]
        [ProtoMember(14, Name="graphics_memory_1")]
        [NullWrappedValue]
        public string GraphicsMemory1 {
            get {
                return this._GraphicsMemory1Field;
            }
            set {
                this._GraphicsMemory1Field = Validator.ValidateAndReturn<SystemInformation, string>(this, "graphics_memory_1", value, true);
            }
        }
        
        [Alias("graphics_chipset_2", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("graphics_chipset_2")]
        [JsonPropertyName("graphics_chipset_2")]
        [ProtoMember(15, Name="graphics_chipset_2")]
        [NullWrappedValue]
        public string GraphicsChipset2 {
            get {
                return this._GraphicsChipset2Field;
            }
            set {
                this._GraphicsChipset2Field = Validator.ValidateAndReturn<SystemInformation, string>(this, "graphics_chipset_2", value, true);
            }
        }
        
        [Alias("graphics_memory_2", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("graphics_memory_2")]
        [JsonPropertyName("graphics_memory_2")]
        [ProtoMember(16, Name="graphics_memory_2")]
        [NullWrappedValue]
        public string GraphicsMemory2 {
            get {
                return this._GraphicsMemory2Field;
            }
            set {
                this._GraphicsMemory2Field = Validator.ValidateAndReturn<SystemInformation, string>(this, "graphics_memory_2", value, true);
            }
        }
        
        [Alias("os_type", IsNullable=true)]
        [Newtonsoft.Json.JsonProperty("os_type")]
        [JsonPropertyName("os_type")]
        [ProtoMember(17, Name="os_type")]
        [NullWrappedValue]
        public string OsType {
            get {
                return this._OsTypeField;
            }
            set {
                this._OsTypeField = Validator.ValidateAndReturn<SystemInformation, string>(this, "os_type", value, true);
            }
        }
        
        private readonly IDictionary<string, object> __ErrorMap = new Dictionary<string, object>();
        IDictionary<string, object> IValidatableInternal.ErrorMap => this.__ErrorMap;
        
        public bool Equals(SystemInformation other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return this.Equals(obj as SystemInformation);
        }
        
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<SystemInformation>(this, null, groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new {
                this.FirmwareDescription, 
                this.IgelCloudGateway, 
                this.LastBootTime, 
                this.NetworkName, 
                this.RuntimeSinceLastBoot, 
                this.TotalOperatingTime, 
                this.BatteryLevel, 
                this.CpuSpeed, 
                this.CpuType, 
                this.FlashSize, 
                this.NetworkSpeed, 
                this.DuplexMode, 
                this.GraphicsChipset1, 
                this.GraphicsMemory1, 
                this.GraphicsChipset2, 
                this.GraphicsMemory2, 
                this.OsType
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            this.FirmwareDescription = value.FirmwareDescription;
            this.IgelCloudGateway = value.IgelCloudGateway;
            this.LastBootTime = value.LastBootTime;
            this.NetworkName = value.NetworkName;
            this.RuntimeSinceLastBoot = value.RuntimeSinceLastBoot;
            this.TotalOperatingTime = value.TotalOperatingTime;
            this.BatteryLevel = value.BatteryLevel;
            this.CpuSpeed = value.CpuSpeed;
            this.CpuType = value.CpuType;
            this.FlashSize = value.FlashSize;
            this.NetworkSpeed = value.NetworkSpeed;
            this.DuplexMode = value.DuplexMode;
            this.GraphicsChipset1 = value.GraphicsChipset1;
            this.GraphicsMemory1 = value.GraphicsMemory1;
            this.GraphicsChipset2 = value.GraphicsChipset2;
            this.GraphicsMemory2 = value.GraphicsMemory2;
            this.OsType = value.OsType;
        }
        #pragma warning restore CS1591
    }
}
#pragma warning restore CS8632 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.
