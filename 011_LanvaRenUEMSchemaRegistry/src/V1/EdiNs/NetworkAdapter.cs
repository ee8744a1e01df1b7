using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Net;
using System.Text.Json.Serialization;
using ProtoBuf;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
using JsonPropertyAttribute = System.Text.Json.Serialization.JsonPropertyNameAttribute;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(Name = "EdiNetworkAdapter", UseProtoMembersOnly = true, Origin = "edi_ns.network_adapter.proto")]
    [Alias("edi_ns.network_adapter", SchemaUri = "avro://edi_ns/network_adapter")]
    public sealed class NetworkAdapter : global::System.IEquatable<NetworkAdapter>, LanvaRen.UEM.SchemaRegistry.V1.EdiNs.IEDIEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
		private global::System.Guid _DeviceUuidField;
		private string _NameField;
		private string _ConnectionIdField;
		private string _TypeField;
		private string _DescriptionField;
		private string _MacField;
		private string _ManufacturerField;
		private string _ServiceField;
		private string _DhcpEnabledField;
		private global::System.Net.IPAddress _DhcpServerField;
		private string _DnsDomainField;
		private string _DnsServerSearchOrderField;

        /// <b><i>Field device_uuid</i></b>
		[JsonIgnore] [Newtonsoft.Json.JsonIgnore]
		public global::System.Guid DeviceUuid
		{
			get => _DeviceUuidField;

			set => _DeviceUuidField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "device_uuid", value, false);
		}

        /// <b><i>Field device_uuid</i></b>
        /// exposed as a <see cref="string"/>
		[JsonProperty("device_uuid")]
		[Newtonsoft.Json.JsonProperty("device_uuid")]
		[ProtoMember(1, Name = "device_uuid")]
        [Alias("device_uuid", IsNullable = false)]
		public string SerializedDeviceUuid
		{
			get => LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();

			set => DeviceUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
		}

        /// <b><i>Field name</i></b>
		[ProtoMember(2, Name = "name")] [JsonProperty("name")] [Newtonsoft.Json.JsonProperty("name")]
        [Alias("name", IsNullable = false)]
		public string Name
		{
			get => _NameField;

			set => _NameField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "name", value, false);
		}

        /// <b><i>Field connection_id</i></b>
		[ProtoMember(3, Name = "connection_id")] [JsonProperty("connection_id")] [Newtonsoft.Json.JsonProperty("connection_id")]
        [Alias("connection_id", IsNullable = false)]
		public string ConnectionId
		{
			get => _ConnectionIdField;

			set => _ConnectionIdField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "connection_id", value, false);
		}

        /// <b><i>Field type</i></b>
		[ProtoMember(4, Name = "type")] [JsonProperty("type")] [Newtonsoft.Json.JsonProperty("type")]
        [Alias("type", IsNullable = false)]
		public string Type
		{
			get => _TypeField;

			set => _TypeField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "type", value, false);
		}

        /// <b><i>Field description</i></b>
		[ProtoMember(5, Name = "description")] [JsonProperty("description")] [Newtonsoft.Json.JsonProperty("description")]
        [Alias("description", IsNullable = false)]
		public string Description
		{
			get => _DescriptionField;

			set => _DescriptionField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "description", value, false);
		}

        /// <b><i>Field mac</i></b>
		[ProtoMember(6, Name = "mac")] [JsonProperty("mac")] [Newtonsoft.Json.JsonProperty("mac")]
        [Alias("mac", IsNullable = false)]
		public string Mac
		{
			get => _MacField;

			set => _MacField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "mac", value, false);
		}

        /// <b><i>Field manufacturer</i></b>
		[ProtoMember(7, Name = "manufacturer")] [JsonProperty("manufacturer")] [Newtonsoft.Json.JsonProperty("manufacturer")]
        [Alias("manufacturer", IsNullable = false)]
		public string Manufacturer
		{
			get => _ManufacturerField;

			set => _ManufacturerField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "manufacturer", value, false);
		}

		[ProtoMember(8, Name = "service")] [JsonProperty("service")] [Newtonsoft.Json.JsonProperty("service")]
        [Alias("service", IsNullable = false)]
		public string Service
		{
			get => _ServiceField;

			set => _ServiceField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "service", value, false);
		}

        /// <b><i>Field dhcp_enabled</i></b>
		[ProtoMember(9, Name = "dhcp_enabled")] [JsonProperty("dhcp_enabled")] [Newtonsoft.Json.JsonProperty("dhcp_enabled")]
        [Alias("dhcp_enabled", IsNullable = false)]
		public string DhcpEnabled
		{
			get => _DhcpEnabledField;

			set => _DhcpEnabledField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "dhcp_enabled", value, false);
		}

        /// <b><i>Field dhcp_server</i></b>
		[JsonIgnore] [Newtonsoft.Json.JsonIgnore]
		public global::System.Net.IPAddress DhcpServer
		{
			get => _DhcpServerField;

			set => _DhcpServerField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "dhcp_server", value, false);
		}

        /// <b><i>Field dhcp_server</i></b>
        /// exposed as a <see cref="string"/>
		[JsonProperty("dhcp_server")]
		[Newtonsoft.Json.JsonProperty("dhcp_server")]
		[ProtoMember(10, Name = "dhcp_server")]
        [Alias("dhcp_server", IsNullable = false)]
		public string SerializedDhcpServer
		{
			get => LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIpAddressV4(DhcpServer) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();

			set => DhcpServer = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIpAddressV4(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Net.IPAddress>();
		}

        /// <b><i>Field dns_domain</i></b>
		[ProtoMember(11, Name = "dns_domain")] [JsonProperty("dns_domain")] [Newtonsoft.Json.JsonProperty("dns_domain")]
        [Alias("dns_domain", IsNullable = false)]
		public string DnsDomain
		{
			get => _DnsDomainField;

			set => _DnsDomainField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "dns_domain", value, false);
		}

        /// <b><i>Field dns_server_search_order</i></b>
		[ProtoMember(12, Name = "dns_server_search_order")] [JsonProperty("dns_server_search_order")] [Newtonsoft.Json.JsonProperty("dns_server_search_order")]
        [Alias("dns_server_search_order", IsNullable = false)]
		public string DnsServerSearchOrder
		{
			get => _DnsServerSearchOrderField;

			set => _DnsServerSearchOrderField = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "dns_server_search_order", value, false);
		}

		global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(NetworkAdapter left, NetworkAdapter right) => object.Equals(left, right);

		public static bool operator !=(NetworkAdapter left, NetworkAdapter right) => !object.Equals(left, right);

		public bool Equals(NetworkAdapter other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object obj) => Equals(obj as NetworkAdapter);

		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) => LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<NetworkAdapter>(this, null, groupName);

		private object GetUniqueKeys() => (DeviceUuid, Name, ConnectionId, Type, Description, Mac, Manufacturer, this.Service, DhcpEnabled, DhcpServer, DnsDomain, DnsServerSearchOrder);

		private void SetUniqueKeys(dynamic value)
		{
			DeviceUuid = value.DeviceUuid;
			Name = value.Name;
			ConnectionId = value.ConnectionId;
			Type = value.Type;
			Description = value.Description;
			Mac = value.Mac;
			Manufacturer = value.Manufacturer;
			this.Service = value.Service;
			DhcpEnabled = value.DhcpEnabled;
			DhcpServer = value.DhcpServer;
			DnsDomain = value.DnsDomain;
			DnsServerSearchOrder = value.DnsServerSearchOrder;
		}
    }
}
