/*
 * NetworkAdapter holds one network adapter of a device and is serialized through protobuf-net,
 * Newtonsoft.Json and System.Text.Json under the same snake_case names. Every setter passes the
 * incoming value through Validator.ValidateAndReturn with the schema field name and a nullable
 * flag, and stores whatever that call returns. The IP address properties keep IPAddress values in
 * memory, but carry no ProtoMember and are JSON-ignored, so only their string proxy properties
 * reach the wire. Equality, hashing and ordering all rest only on AdapterName and AdapterType.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Linq;
    using global::System.Net;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using ProtoBuf;

    /// <summary>
    /// Represents the NetworkAdapter defined in device_ns.network.proto, version 1
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceNetworkAdapter", Origin = "device_ns.network.proto")]
    public sealed class NetworkAdapter : global::System.IComparable<NetworkAdapter>, global::System.IEquatable<NetworkAdapter>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Name of the device network adapter.
        ///
        /// Examples: 
        ///   - Wi-Fi
        ///   - Ethernet 
        ///   - Cellular
        /// </summary>
        [AliasAttribute("adapter_name", IsNullable = false)]
        [ProtoMember(1, Name = @"adapter_name")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("adapter_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("adapter_name")]
        public string AdapterName { get => _AdapterNameField; set => _AdapterNameField = Validator.ValidateAndReturn(this, "adapter_name", value, false); }
        /// <summary>
        /// AdapterName is the first of the two key fields. CompareTo calls string.CompareTo on the
        /// instance's own value, so it must be non-null on the left-hand object before comparing.
        /// </summary>
        private string _AdapterNameField;
        /// <summary>
        /// Type of the device network adapter.
        ///
        /// Examples: 
        ///   - Wi-Fi
        ///   - Ethernet 
        ///   - Cellular
        /// </summary>
        [AliasAttribute("adapter_type", IsNullable = false)]
        [ProtoMember(2, Name = @"adapter_type")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("adapter_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("adapter_type")]
        public string AdapterType { get => _AdapterTypeField; set => _AdapterTypeField = Validator.ValidateAndReturn(this, "adapter_type", value, false); }
        /// <summary>
        /// AdapterType is the second key field and breaks ties in CompareTo when two adapters share
        /// a name. Like AdapterName, it is passed to the validator with the non-nullable flag.
        /// </summary>
        private string _AdapterTypeField;
        /// <summary>
        /// Device ip address associated with adapter
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Net.IPAddress> IpAddress { get => _IpAddressField; set => _IpAddressField = Validator.ValidateAndReturn(this, "ip_address", value, true); }
        private global::System.Collections.Generic.IList<global::System.Net.IPAddress> _IpAddressField;
        /// <summary>
        /// Serialization Proxy for <see cref="IpAddress"/>.
        ///
        /// Converts the <c>ip_address</c> logical type to and from it's serialized type.
        /// </summary>
        [AliasAttribute("ip_address", IsNullable = true)]
        [ProtoMember(3, Name = @"ip_address")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("ip_address")]
        [global::System.Text.Json.Serialization.JsonPropertyName("ip_address")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedIpAddress { get => IpAddress?.Select(val => ConvertLogicalType.ToSerializedIpAddressV4(val) ?? DefaultValue.For<string>()).ToImmutableList(); set => IpAddress = value != null ? value.Select(val => ConvertLogicalType.FromSerializedIpAddressV4(val) ?? DefaultValue.For<IPAddress>()).ToList() : null; }
        /// <summary>
        /// Browser MAC address of network adapter
        /// </summary>
        [AliasAttribute("mac_address", IsNullable = true)]
        [ProtoMember(4, Name = @"mac_address")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("mac_address")]
        [global::System.Text.Json.Serialization.JsonPropertyName("mac_address")]
        public string MacAddress { get => _MacAddressField; set => _MacAddressField = Validator.ValidateAndReturn(this, "mac_address", value, true); }
        /// <summary>
        /// NullWrappedValue on this and the later optional members makes protobuf-net write the
        /// value inside a wrapper message. That lets null round-trip as absent instead of
        /// collapsing to an empty string, zero or false.
        /// </summary>
        private string _MacAddressField;
        /// <summary>
        /// For wireless devices, wifi ssid
        /// </summary>
        [AliasAttribute("ssid", IsNullable = true)]
        [ProtoMember(5, Name = @"ssid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("ssid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("ssid")]
        public string Ssid { get => _SsidField; set => _SsidField = Validator.ValidateAndReturn(this, "ssid", value, true); }
        private string _SsidField;
        /// <summary>
        /// Signal strength (in dBm) from device network adapter
        /// </summary>
        [AliasAttribute("rssi", IsNullable = true)]
        [ProtoMember(6, Name = @"rssi")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("rssi")]
        [global::System.Text.Json.Serialization.JsonPropertyName("rssi")]
        public global::System.Nullable<float> Rssi { get => _RssiField; set => _RssiField = Validator.ValidateAndReturn(this, "rssi", value, true); }
        /// <summary>
        /// Rssi is nullable, so a missing reading stays null rather than becoming 0 dBm after a
        /// protobuf round trip.
        /// </summary>
        private global::System.Nullable<float> _RssiField;
        /// <summary>
        /// Percentage score of network connectivity calculated using signal strength and signal noise
        /// </summary>
        [AliasAttribute("signal_quality", IsNullable = true)]
        [ProtoMember(7, Name = @"signal_quality")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("signal_quality")]
        [global::System.Text.Json.Serialization.JsonPropertyName("signal_quality")]
        public global::System.Nullable<float> SignalQuality { get => _SignalQualityField; set => _SignalQualityField = Validator.ValidateAndReturn(this, "signal_quality", value, true); }
        /// <summary>
        /// SignalQuality is stored as given; the range is not checked here beyond what the
        /// validator call does.
        /// </summary>
        private global::System.Nullable<float> _SignalQualityField;
        /// <summary>
        /// Signal noise (in dBm) from device network adapter
        /// </summary>
        [AliasAttribute("signal_noise", IsNullable = true)]
        [ProtoMember(8, Name = @"signal_noise")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("signal_noise")]
        [global::System.Text.Json.Serialization.JsonPropertyName("signal_noise")]
        public global::System.Nullable<float> SignalNoise { get => _SignalNoiseField; set => _SignalNoiseField = Validator.ValidateAndReturn(this, "signal_noise", value, true); }
        /// <summary>
        /// SignalNoise uses the same dBm unit as Rssi and is also optional.
        /// </summary>
        private global::System.Nullable<float> _SignalNoiseField;
        /// <summary>
        /// Active network connectivity on such device adapter
        /// </summary>
        [AliasAttribute("is_active_adapter", IsNullable = true)]
        [ProtoMember(9, Name = @"is_active_adapter")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_active_adapter")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_active_adapter")]
        public global::System.Nullable<bool> IsActiveAdapter { get => _IsActiveAdapterField; set => _IsActiveAdapterField = Validator.ValidateAndReturn(this, "is_active_adapter", value, true); }
        /// <summary>
        /// IsActiveAdapter is a nullable bool, so "unknown" (null) stays distinct from false.
        /// </summary>
        private global::System.Nullable<bool> _IsActiveAdapterField;
        /// <summary>
        /// Device global unicast ipv6 associated with adapter
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Net.IPAddress GlobalUnicastIpv6Address { get => _GlobalUnicastIpv6AddressField; set => _GlobalUnicastIpv6AddressField = Validator.ValidateAndReturn(this, "global_unicast_ipv6_address", value, true); }
        /// <summary>
        /// GlobalUnicastIpv6Address is serialized only through SerializedGlobalUnicastIpv6Address
        /// as field 10. That proxy's setter assigns through this property, so validation runs under
        /// "global_unicast_ipv6_address". Unlike the list, there is no default fallback: whatever
        /// FromSerializedIpAddressV6 returns is stored.
        /// </summary>
        private global::System.Net.IPAddress _GlobalUnicastIpv6AddressField;
        /// <summary>
        /// Serialization Proxy for <see cref="GlobalUnicastIpv6Address"/>.
        ///
        /// Converts the <c>global_unicast_ipv6_address</c> logical type to and from it's serialized type.
        /// </summary>
        [AliasAttribute("global_unicast_ipv6_address", IsNullable = true)]
        [ProtoMember(10, Name = @"global_unicast_ipv6_address")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("global_unicast_ipv6_address")]
        [global::System.Text.Json.Serialization.JsonPropertyName("global_unicast_ipv6_address")]
        public string SerializedGlobalUnicastIpv6Address { get => ConvertLogicalType.ToSerializedIpAddressV6(GlobalUnicastIpv6Address); set => GlobalUnicastIpv6Address = ConvertLogicalType.FromSerializedIpAddressV6(value); }
        /// <summary>
        /// Device unique local ipv6 associated with adapter
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Net.IPAddress UniqueLocalIpv6Address { get => _UniqueLocalIpv6AddressField; set => _UniqueLocalIpv6AddressField = Validator.ValidateAndReturn(this, "unique_local_ipv6_address", value, true); }
        /// <summary>
        /// UniqueLocalIpv6Address follows the same proxy pattern as the global unicast address,
        /// using field 11 and the V6 converters.
        /// </summary>
        private global::System.Net.IPAddress _UniqueLocalIpv6AddressField;
        /// <summary>
        /// Serialization Proxy for <see cref="UniqueLocalIpv6Address"/>.
        ///
        /// Converts the <c>unique_local_ipv6_address</c> logical type to and from it's serialized type.
        /// </summary>
        [AliasAttribute("unique_local_ipv6_address", IsNullable = true)]
        [ProtoMember(11, Name = @"unique_local_ipv6_address")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("unique_local_ipv6_address")]
        [global::System.Text.Json.Serialization.JsonPropertyName("unique_local_ipv6_address")]
        public string SerializedUniqueLocalIpv6Address { get => ConvertLogicalType.ToSerializedIpAddressV6(UniqueLocalIpv6Address); set => UniqueLocalIpv6Address = ConvertLogicalType.FromSerializedIpAddressV6(value); }
        /// <summary>
        /// Each instance gets its own error dictionary at construction, so errors recorded for one
        /// adapter never appear in another's Validate result.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// The operators delegate to object.Equals, which returns true for two nulls and false when
        /// only one side is null, before it calls the overridden Equals. That is why the "other !=
        /// null" test inside Equals(NetworkAdapter) does not recurse.
        /// </summary>
        public static bool operator == (NetworkAdapter left, NetworkAdapter right) => object.Equals(left, right);
        public static bool operator != (NetworkAdapter left, NetworkAdapter right) => !object.Equals(left, right);
        /// <summary>
        /// CompareTo sorts by AdapterName, then by AdapterType, using culture-sensitive string
        /// comparison. Example: ("Wi-Fi", "Ethernet") against ("Wi-Fi", "Wireless") has equal
        /// names, so the types decide, and "Ethernet" before "Wireless" gives a negative result.
        /// </summary>
        public int CompareTo(NetworkAdapter other)
        {
            // Returning 1 for a null argument places nulls before every adapter when sorting.
            if (other == null)
                return 1;
            var value = 0;
            value = this.AdapterName.CompareTo(other.AdapterName);
            if (value != 0)
                return value;
            value = this.AdapterType.CompareTo(other.AdapterType);
            if (value != 0)
                return value;
            // Zero is returned only when both key fields compare equal, matching the fields that
            // Equals uses.
            return 0;
        }

        /// <summary>
        /// Equality compares two anonymous key objects. Anonymous types compare each member with
        /// EqualityComparer&lt;T&gt;.Default, so for strings this is an ordinal, case-sensitive
        /// match. All other fields, such as addresses and signal values, are ignored.
        /// </summary>
        public bool Equals(NetworkAdapter other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <summary>
        /// For an object of another type, or null, the as-cast yields null, so the typed Equals
        /// returns false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as NetworkAdapter);

        /// <summary>
        /// The hash is derived from the same anonymous key object as Equals, so equal adapters hash
        /// alike. Because both key properties are settable, changing either one while the object
        /// sits in a hash-based collection changes its hash and can make it unfindable there.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Validate hands this instance, a null second argument and the group name to
        /// Validator.ConvertErrorMap and returns its immutable result.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// The member names AdapterName and AdapterType of this anonymous object are the same names
        /// that SetUniqueKeys reads back dynamically.
        /// </summary>
        private object GetUniqueKeys() => new { this.AdapterName, this.AdapterType };

        /// <summary>
        /// SetUniqueKeys accepts any object exposing AdapterName and AdapterType, bound at run time
        /// through dynamic. If a member is missing, the runtime binder throws. The values go
        /// through the public setters, so validation applies to them.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            AdapterName = ((dynamic)value).AdapterName;
            AdapterType = ((dynamic)value).AdapterType;
        }
    }
}
