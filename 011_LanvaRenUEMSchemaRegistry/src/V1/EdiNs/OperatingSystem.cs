namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    using ProtoBuf;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Text.Json.Serialization;
    using Newtonsoft.Json;
    using global::Avro.Specific;
    
    /// <summary>This entity represents an operating system that is running on a device.</summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias(@"edi_ns.operating_system", SchemaUri = "avro://edi_ns/operating_system")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "EdiOperatingSystem", Origin = "edi_ns.operating_system.proto")]
    public sealed class OperatingSystem : global::System.IEquatable<OperatingSystem>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _DeviceUuidField;
        private string _NameField;
        private global::System.Version _VersionField;
        private string _BuildField;
        private string _PlatformField;
        private global::System.DateTimeOffset _InstallDateField;
        private string _CodenameField;
        
        /// <summary>The unique identifier of the device on which
        /// this operating system is running.</summary>
        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid DeviceUuid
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
        
        [Alias(@"device_uuid", IsNullable = false)]
        [ProtoMember(1, Name = @"device_uuid")]
        [JsonProperty("device_uuid")]
        [JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>(); }
            set { DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }
        }

        /// <summary>The name of the operating system.</summary>
        [Alias(@"name", IsNullable = false)]
        [ProtoMember(2, Name = @"name")]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return this._NameField;
            }
            set
            {
                this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }
        
        /// <summary>The version of this operating system.</summary>
        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Version Version
        {
            get
            {
                return this._VersionField;
            }
            set
            {
                this._VersionField = Validator.ValidateAndReturn(this, "version", value, false);
            }
        }
        
        [Alias(@"version", IsNullable = false)]
        [ProtoMember(3, Name = @"version")]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public string SerializedVersion
        {
            get { return ConvertLogicalType.ToSerializedVersion(Version) ?? DefaultValue.For<string>(); }
            set { Version = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>(); }
        }

        /// <summary>A build identifier of the operating system.</summary>
        [Alias(@"build", IsNullable = false)]
        [ProtoMember(4, Name = @"build")]
        [JsonProperty("build")]
        [JsonPropertyName("build")]
        public string Build
        {
            get
            {
                return this._BuildField;
            }
            set
            {
                this._BuildField = Validator.ValidateAndReturn(this, "build", value, false);
            }
        }
        
        /// <summary>The platform the device operates on.</summary>
        [Alias(@"platform", IsNullable = false)]
        [ProtoMember(5, Name = @"platform")]
        [JsonProperty("platform")]
        [JsonPropertyName("platform")]
        public string Platform
        {
            get
            {
                return this._PlatformField;
            }
            set
            {
                this._PlatformField = Validator.ValidateAndReturn(this, "platform", value, false);
            }
        }
        
        /// <summary>The date and time that the operating system
        /// was installed on the device.</summary>
        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.DateTimeOffset InstallDate
        {
            get
            {
                return this._InstallDateField;
            }
            set
            {
                this._InstallDateField = Validator.ValidateAndReturn(this, "install_date", value, false);
            }
        }
        
        [Alias(@"install_date", IsNullable = false)]
        [ProtoMember(6, Name = @"install_date")]
        [JsonProperty("install_date")]
        [JsonPropertyName("install_date")]
        public long SerializedInstallDate
        {
            get { return ConvertLogicalType.ToSerializedUnixEpochMs(InstallDate) ?? DefaultValue.For<long>(); }
            set { InstallDate = ConvertLogicalType.FromSerializedUnixEpochMs(value) ?? DefaultValue.For<global::System.DateTimeOffset>(); }
        }

        /// <summary>A name for a given version of the operating system.</summary>
        [Alias(@"codename", IsNullable = false)]
        [ProtoMember(7, Name = @"codename")]
        [JsonProperty("codename")]
        [JsonPropertyName("codename")]
        public string Codename
        {
            get
            {
                return this._CodenameField;
            }
            set
            {
                this._CodenameField = Validator.ValidateAndReturn(this, "codename", value, false);
            }
        }
        
        /// <summary>
        /// The errors that occurred during validation.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Returns true if the two instances are equivalent.
        /// </summary>
        /// <param name="left">A <see cref="OperatingSystem"/> instance to perform the comparison on.</param>
        /// <param name="right">A <see cref="OperatingSystem"/> instance to perform the comparison with.</param>
        public static bool operator ==(OperatingSystem left, OperatingSystem right)
        {
            return object.Equals(left, right);
        }
    
        /// <summary>
        /// Returns true if the two instances are different.
        /// </summary>
        /// <param name="left">A <see cref="OperatingSystem"/> instance to perform the comparison on.</param>
        /// <param name="right">A <see cref="OperatingSystem"/> instance to perform the comparison with.</param>
        public static bool operator !=(OperatingSystem left, OperatingSystem right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>Determines whether another <see cref="OperatingSystem"/> is equal to the current object.</summary>
        /// <param name="other">A <see cref="OperatingSystem"/> instance to compare with the current object.</param>
        public bool Equals(OperatingSystem other)
        {
            return other != default(OperatingSystem) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>Determines whether another object is equal to the current object.</summary>
        /// <param name="obj">An object to compare with the current object.</param>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as OperatingSystem);
        }

        /// <summary>Gets the 32-bit signed hash code of the current instance.</summary>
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
            return new
            {
                DeviceUuid = DeviceUuid,
                Name = Name,
                Version = Version,
                Build = Build,
                Platform = Platform,
                InstallDate = InstallDate,
                Codename = Codename,
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            DeviceUuid = value.DeviceUuid;
            Name = value.Name;
            Version = value.Version;
            Build = value.Build;
            Platform = value.Platform;
            InstallDate = value.InstallDate;
            Codename = value.Codename;
        }
    }
}
