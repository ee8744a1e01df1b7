using System;
using Newtonsoft.Json;
using ProtoMember = global::ProtoBuf.ProtoMemberAttribute;


namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    [global::System.CodeDom.Compiler.GeneratedCode(@"LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", @"8.2.9692.199")]
    [ProtoBuf.ProtoContract(Name = @"EdiDriver", UseProtoMembersOnly = true, Origin = @"edi_ns.driver.proto")]
    [Alias(@"edi_ns.driver", SchemaUri = @"avro://edi_ns/driver")]
    public sealed class Driver :
        IEDIEntity, 
        IValidatableInternal, 
        global::System.IEquatable<Driver>
    {
        private global::System.Guid _DeviceUuidField;
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid DeviceUuid
        {
            get => _DeviceUuidField;
            set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value);
        }
        
        [Alias(@"device_uuid", IsNullable = false)]
        [ProtoMember(1, Name = @"device_uuid")]
        [JsonProperty("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public String SerializedDeviceUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<String>();
            set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }
        
        private String _DeviceIdField;
        
        [Alias(@"device_id", IsNullable = false)]
        [ProtoMember(2, Name = @"device_id")]
        [JsonProperty("device_id")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_id")]
        public String DeviceId
        {
            get => _DeviceIdField;
            set => _DeviceIdField = Validator.ValidateAndReturn(this, "device_id", value);
        }
        
        private String _DeviceNameField;
        
        [Alias(@"device_name", IsNullable = false)]
        [ProtoMember(3, Name = @"device_name")]
        [JsonProperty("device_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_name")]
        public String DeviceName
        {
            get => _DeviceNameField;
            set => _DeviceNameField = Validator.ValidateAndReturn(this, "device_name", value);
        }
        
        private global::System.Version _VersionField;
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Version Version
        {
            get => _VersionField;
            set => _VersionField = Validator.ValidateAndReturn(this, "version", value);
        }
        
        [Alias(@"version", IsNullable = false)]
        [ProtoMember(4, Name = @"version")]
        [JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public String SerializedVersion
        {
            get => ConvertLogicalType.ToSerializedVersion(Version) ?? DefaultValue.For<String>();
            set => Version = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>();
        }
        
        private String _ClassField;
        
        [Alias(@"class", IsNullable = false)]
        [ProtoMember(5, Name = @"class")]
        [JsonProperty("class")]
        [global::System.Text.Json.Serialization.JsonPropertyName("class")]
        public String Class
        {
            get => _ClassField;
            set => _ClassField = Validator.ValidateAndReturn(this, "class", value);
        }
        
        private String _PropertyFileField;
        
        [Alias(@"property_file", IsNullable = false)]
        [ProtoMember(6, Name = @"property_file")]
        [JsonProperty("property_file")]
        [global::System.Text.Json.Serialization.JsonPropertyName("property_file")]
        public String PropertyFile
        {
            get => _PropertyFileField;
            set => _PropertyFileField = Validator.ValidateAndReturn(this, "property_file", value);
        }
        
        private String _ProviderField;
        
        [Alias(@"provider", IsNullable = false)]
        [ProtoMember(7, Name = @"provider")]
        [JsonProperty("provider")]
        [global::System.Text.Json.Serialization.JsonPropertyName("provider")]
        public String Provider
        {
            get => _ProviderField;
            set => _ProviderField = Validator.ValidateAndReturn(this, "provider", value);
        }
        
        private String _ManufacturerField;
        
        [Alias(@"manufacturer", IsNullable = false)]
        [ProtoMember(8, Name = @"manufacturer")]
        [JsonProperty("manufacturer")]
        [global::System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
        public String Manufacturer
        {
            get => _ManufacturerField;
            set => _ManufacturerField = Validator.ValidateAndReturn(this, "manufacturer", value);
        }
        
        private String _DriverKeyField;
        
        [Alias(@"driver_key", IsNullable = false)]
        [ProtoMember(9, Name = @"driver_key")]
        [JsonProperty("driver_key")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driver_key")]
        public String DriverKey
        {
            get => _DriverKeyField;
            set => _DriverKeyField = Validator.ValidateAndReturn(this, "driver_key", value);
        }
        
        private global::System.DateTimeOffset _DateField;
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.DateTimeOffset Date
        {
            get => _DateField;
            set => _DateField = Validator.ValidateAndReturn(this, "date", value);
        }
        
        [Alias(@"date", IsNullable = false)]
        [ProtoMember(10, Name = @"date")]
        [JsonProperty("date")]
        [global::System.Text.Json.Serialization.JsonPropertyName("date")]
        public Int64 SerializedDate
        {
            get => ConvertLogicalType.ToSerializedUnixEpochMs(Date) ?? DefaultValue.For<Int64>();
            set => Date = ConvertLogicalType.FromSerializedUnixEpochMs(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
        }
        
        private Int32 _SignedField;
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Int32 Signed
        {
            get => _SignedField;
            set => _SignedField = Validator.ValidateAndReturn(this, "signed", value);
        }
        
        [Alias(@"signed", IsNullable = false)]
        [ProtoMember(11, Name = @"signed")]
        [JsonProperty("signed")]
        [global::System.Text.Json.Serialization.JsonPropertyName("signed")]
        public Boolean SerializedSigned
        {
            get => ConvertLogicalType.ToSerializedIntBoolean(Signed) ?? DefaultValue.For<Boolean>();
            set => Signed = ConvertLogicalType.FromSerializedIntBoolean(value) ?? DefaultValue.For<global::System.Int32>();
        }
        
        global::System.Collections.Generic.IDictionary<global::System.String, global::System.Object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static Boolean operator==(Driver left, Driver right)
            => object.Equals(left, right);
        
        public static Boolean operator!=(Driver left, Driver right)
            => !object.Equals(left, right);
        
        public Boolean Equals(Driver other)
            => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        
        public override Boolean Equals(global::System.Object obj)
            => Equals(obj as Driver);
        
        public override Int32 GetHashCode()
            => GetUniqueKeys().GetHashCode();
        
        global::System.Collections.Immutable.IImmutableDictionary<global::System.String, global::System.Object> IValidatable.Validate(global::System.String groupName)
        {
            return Validator.ConvertErrorMap(this, default, groupName);
        }
        
        private object GetUniqueKeys() => new
        {
            DeviceUuid,
            DeviceId,
            DeviceName,
            Version,
            Class,
            PropertyFile,
            Provider,
            Manufacturer,
            DriverKey,
            Date,
            Signed,
        };
        
        private void SetUniqueKeys(dynamic value)
        {
            DeviceUuid = value.DeviceUuid;
            DeviceId = value.DeviceId;
            DeviceName = value.DeviceName;
            Version = value.Version;
            Class = value.Class;
            PropertyFile = value.PropertyFile;
            Provider = value.Provider;
            Manufacturer = value.Manufacturer;
            DriverKey = value.DriverKey;
            Date = value.Date;
            Signed = value.Signed;
        }
    }
}
