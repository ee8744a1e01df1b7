/*
 * Holds one record of a host's identity, clock and hardware details. The same snake_case field
 * names are used by protobuf-net, Newtonsoft.Json and System.Text.Json. Every property setter
 * passes the instance, the field name and the new value to Validator.ValidateAndReturn and stores
 * what comes back. Guid, DateTimeOffset and Version values are hidden from JSON and sent only
 * through string "Serialized" twins, which convert through ConvertLogicalType and write back
 * through the typed setters. Equality and hashing build one anonymous object from all sixteen
 * typed values and compare that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
#pragma warning disable 26495
#pragma warning disable 109
#pragma warning disable 28



namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
	/// <summary>
	/// The class is named System, which hides the System namespace inside it, so every framework
	/// type here must be written as global::System. UseProtoMembersOnly means protobuf-net writes
	/// only members marked ProtoMember, so the typed Guid, DateTimeOffset and Version properties go
	/// on the wire only as their string twins.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("edi_ns.system", SchemaUri="avro://edi_ns/system")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name="EdiSystem", Origin="edi_ns.system.proto")]
    public sealed class System : IEquatable<System>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// This is Guid.Empty until a value is assigned, because an unset struct field keeps its
        /// default.
        /// </summary>
        private global::System.Guid _DeviceUuidField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Guid DeviceUuid { get => _DeviceUuidField; set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false); }


        /// <summary>
        /// This is the wire and JSON form of DeviceUuid under proto tag 1. If the converter returns
        /// null, the getter falls back to DefaultValue.For&lt;string&gt;() and the setter to
        /// DefaultValue.For&lt;Guid&gt;().
        /// </summary>
        [Alias("device_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name="device_uuid")]
        [global::Newtonsoft.Json.JsonProperty("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid {
            get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
            // The setter assigns through DeviceUuid rather than the field, so a string read from
            // the wire runs the same validation as a direct Guid assignment.
            set => this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private global::System.Guid _UuidField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Guid Uuid { get => _UuidField; set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false); }


        /// <summary>
        /// This is the string twin of Uuid under proto tag 2 and follows the same conversion and
        /// fallback pattern as SerializedDeviceUuid.
        /// </summary>
        [Alias("uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name="uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid {
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private string _HostnameField;
        /// <summary>
        /// This is a separate mutable dictionary for each instance, created when the object is
        /// constructed. It is implemented explicitly, so it is not part of the public surface and
        /// code reaches it only by casting to IValidatableInternal.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Plain strings like this one carry their ProtoMember and JSON attributes directly and
        /// need no converted twin; the proto tags run 3 to 6 for the four string fields here.
        /// </summary>
        [Alias("hostname", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name="hostname")]
        [global::Newtonsoft.Json.JsonProperty("hostname")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hostname")]
        public string Hostname { get => _HostnameField; set => _HostnameField = Validator.ValidateAndReturn(this, "hostname", value, false); }


        private string _DomainField;
        [Alias("domain", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(4, Name="domain")]
        [global::Newtonsoft.Json.JsonProperty("domain")]
        [global::System.Text.Json.Serialization.JsonPropertyName("domain")]
        public string Domain { get => _DomainField; set => _DomainField = Validator.ValidateAndReturn(this, "domain", value, false); }


        private string _TimezoneField;
        [Alias("timezone", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(5, Name="timezone")]
        [global::Newtonsoft.Json.JsonProperty("timezone")]
        [global::System.Text.Json.Serialization.JsonPropertyName("timezone")]
        public string Timezone { get => _TimezoneField; set => _TimezoneField = Validator.ValidateAndReturn(this, "timezone", value, false); }


        private string _LocalTimezoneField;
        [Alias("local_timezone", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(6, Name="local_timezone")]
        [global::Newtonsoft.Json.JsonProperty("local_timezone")]
        [global::System.Text.Json.Serialization.JsonPropertyName("local_timezone")]
        public string LocalTimezone { get => _LocalTimezoneField; set => _LocalTimezoneField = Validator.ValidateAndReturn(this, "local_timezone", value, false); }


        /// <summary>
        /// The typed timestamp is kept as DateTimeOffset; only SerializedDatetime under tag 7
        /// leaves the object.
        /// </summary>
        private global::System.DateTimeOffset _DatetimeField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.DateTimeOffset Datetime { get => _DatetimeField; set => _DatetimeField = Validator.ValidateAndReturn(this, "datetime", value, false); }


        [Alias("datetime", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(7, Name="datetime")]
        [global::Newtonsoft.Json.JsonProperty("datetime")]
        [global::System.Text.Json.Serialization.JsonPropertyName("datetime")]
        public string SerializedDatetime {
            // The value is written as an ISO 8601 UTC string, so the original offset is not kept
            // on the wire. Equality still matches across offsets, because DateTimeOffset compares
            // instants.
            get => ConvertLogicalType.ToSerializedIso8601Utc(Datetime) ?? DefaultValue.For<string>();
            set => this.Datetime = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
        }

        private string _CpuTypeField;
        [Alias("cpu_type", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(8, Name="cpu_type")]
        [global::Newtonsoft.Json.JsonProperty("cpu_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("cpu_type")]
        public string CpuType { get => _CpuTypeField; set => _CpuTypeField = Validator.ValidateAndReturn(this, "cpu_type", value, false); }


        private string _CpuSubtypeField;
        [Alias("cpu_subtype", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(9, Name="cpu_subtype")]
        [global::Newtonsoft.Json.JsonProperty("cpu_subtype")]
        [global::System.Text.Json.Serialization.JsonPropertyName("cpu_subtype")]
        public string CpuSubtype { get => _CpuSubtypeField; set => _CpuSubtypeField = Validator.ValidateAndReturn(this, "cpu_subtype", value, false); }


        private string _CpuBrandField;
        [Alias("cpu_brand", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(10, Name="cpu_brand")]
        [global::Newtonsoft.Json.JsonProperty("cpu_brand")]
        [global::System.Text.Json.Serialization.JsonPropertyName("cpu_brand")]
        public string CpuBrand { get => _CpuBrandField; set => _CpuBrandField = Validator.ValidateAndReturn(this, "cpu_brand", value, false); }


        /// <summary>
        /// The three counts are 64-bit longs under proto tags 11 to 13 and pass through the same
        /// validator call as the strings.
        /// </summary>
        private long _CoresField;
        [Alias("cores", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(11, Name="cores")]
        [global::Newtonsoft.Json.JsonProperty("cores")]
        [global::System.Text.Json.Serialization.JsonPropertyName("cores")]
        public long Cores { get => _CoresField; set => _CoresField = Validator.ValidateAndReturn(this, "cores", value, false); }


        private long _VCpusField;
        [Alias("v_cpus", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(12, Name="v_cpus")]
        [global::Newtonsoft.Json.JsonProperty("v_cpus")]
        [global::System.Text.Json.Serialization.JsonPropertyName("v_cpus")]
        public long VCpus { get => _VCpusField; set => _VCpusField = Validator.ValidateAndReturn(this, "v_cpus", value, false); }


        private long _PhysicalMemoryField;
        [Alias("physical_memory", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(13, Name="physical_memory")]
        [global::Newtonsoft.Json.JsonProperty("physical_memory")]
        [global::System.Text.Json.Serialization.JsonPropertyName("physical_memory")]
        public long PhysicalMemory { get => _PhysicalMemoryField; set => _PhysicalMemoryField = Validator.ValidateAndReturn(this, "physical_memory", value, false); }


        private string _HardwareVendorField;
        [Alias("hardware_vendor", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(14, Name="hardware_vendor")]
        [global::Newtonsoft.Json.JsonProperty("hardware_vendor")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hardware_vendor")]
        public string HardwareVendor { get => _HardwareVendorField; set => _HardwareVendorField = Validator.ValidateAndReturn(this, "hardware_vendor", value, false); }


        /// <summary>
        /// Unlike the Guid and DateTimeOffset fields, this is a reference type and starts out null.
        /// </summary>
        private global::System.Version _HardwareVersionField;
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Version HardwareVersion { get => _HardwareVersionField; set => _HardwareVersionField = Validator.ValidateAndReturn(this, "hardware_version", value, false); }


        /// <summary>
        /// This is the string form of HardwareVersion under proto tag 15; setting it replaces
        /// HardwareVersion through its validating setter.
        /// </summary>
        [Alias("hardware_version", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(15, Name="hardware_version")]
        [global::Newtonsoft.Json.JsonProperty("hardware_version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hardware_version")]
        public string SerializedHardwareVersion {
            get => ConvertLogicalType.ToSerializedVersion(HardwareVersion) ?? DefaultValue.For<string>();
            set => this.HardwareVersion = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>();
        }

        private string _HardwareSerialField;
        [Alias("hardware_serial", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(16, Name="hardware_serial")]
        [global::Newtonsoft.Json.JsonProperty("hardware_serial")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hardware_serial")]
        public string HardwareSerial { get => _HardwareSerialField; set => _HardwareSerialField = Validator.ValidateAndReturn(this, "hardware_serial", value, false); }


        public static bool operator == (System left, System right)
        {
            // object.Equals handles nulls first: two nulls are equal and one null is not. Only
            // when both sides are non-null does it call Equals(object), which reaches
            // Equals(System).
            return object.Equals(left, right);
        }

        public static bool operator !=(System left, System right)
        {
            return !(left == right);
        }

        public bool Equals(System other)
        {
            // The check other != null goes through operator ==, which calls object.Equals(other,
            // null) and returns at once, so it does not recurse. Both anonymous objects have the
            // same shape in the same assembly, so they share a type whose Equals compares all
            // sixteen values in order with the default comparers. Strings compare
            // case-sensitively, and 12:00+02:00 equals 10:00+00:00.
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) => this.Equals(obj as System);
        /// <summary>
        /// The hash comes from the same key object as Equals, so equal instances hash alike.
        /// Changing any property after the instance is stored in a hash-based collection changes
        /// its hash.
        /// </summary>
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        /// <summary>
        /// This passes null as the second argument and forwards the group name unchanged; the
        /// result is the immutable view that Validator.ConvertErrorMap builds for this instance.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        
        private object GetUniqueKeys()
        { 
            // Adding a new field to equality means adding it here and to SetUniqueKeys, in
            // matching order.
            return new { this.DeviceUuid, this.Uuid, this.Hostname, this.Domain, this.Timezone, this.LocalTimezone, this.Datetime, this.CpuType, this.CpuSubtype, this.CpuBrand, this.Cores, this.VCpus, this.PhysicalMemory, this.HardwareVendor, this.HardwareVersion, this.HardwareSerial }; 
        }
        
        /// <summary>
        /// Because the parameter is dynamic, any object exposing these sixteen property names
        /// works, such as the anonymous object from GetUniqueKeys. A missing member or an
        /// unconvertible value fails only at run time. Assignments happen one by one through the
        /// validating setters, so a failure partway leaves the earlier fields already overwritten.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.DeviceUuid = value.DeviceUuid;
            this.Uuid = value.Uuid;
            this.Hostname = value.Hostname;
            this.Domain = value.Domain;
            this.Timezone = value.Timezone;
            this.LocalTimezone = value.LocalTimezone;
            this.Datetime = value.Datetime;
            this.CpuType = value.CpuType;
            this.CpuSubtype = value.CpuSubtype;
            this.CpuBrand = value.CpuBrand;
            this.Cores = value.Cores;
            this.VCpus = value.VCpus;
            this.PhysicalMemory = value.PhysicalMemory;
            this.HardwareVendor = value.HardwareVendor;
            this.HardwareVersion = value.HardwareVersion;
            this.HardwareSerial = value.HardwareSerial;
        }
    }
}
