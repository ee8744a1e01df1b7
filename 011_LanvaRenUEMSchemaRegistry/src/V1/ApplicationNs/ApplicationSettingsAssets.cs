namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs
{
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "ApplicationApplicationSettingsAssets", Origin = "application_ns.adp_delivery_ios.proto")]
	public sealed class ApplicationSettingsAssets : global::System.IEquatable<ApplicationSettingsAssets>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
	{
		private bool? _IsRemovalPreventedField;
		private global::System.Guid? _AttributesBlobUuidField;
		private global::System.Guid? _ConfigurationBlobUuidField;
		private global::System.Guid? _VpnConfigUuidField;
		private global::System.Guid? _DnsProxyProfileUuidField;
		private global::System.Guid? _ContentFilterProfileUuidField;
		private global::System.Guid? _RelayProfileUuidField;


		[Alias("is_removal_prevented", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(1, Name = @"is_removal_prevented")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_removal_prevented")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_removal_prevented")]
		public bool? IsRemovalPrevented
		{
			get => _IsRemovalPreventedField;
			set => _IsRemovalPreventedField = Validator.ValidateAndReturn(this, "is_removal_prevented", value, isNullable: true);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? AttributesBlobUuid
		{
			get => _AttributesBlobUuidField;
			set => _AttributesBlobUuidField = Validator.ValidateAndReturn(this, "attributes_blob_uuid", value, isNullable: true);
		}

		[Alias("attributes_blob_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(2, Name = @"attributes_blob_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("attributes_blob_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("attributes_blob_uuid")]
		public string SerializedAttributesBlobUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(AttributesBlobUuid);
			set => AttributesBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? ConfigurationBlobUuid
		{
			get => _ConfigurationBlobUuidField;
			set => _ConfigurationBlobUuidField = Validator.ValidateAndReturn(this, "configuration_blob_uuid", value, isNullable: true);
		}

		[Alias("configuration_blob_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(3, Name = @"configuration_blob_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("configuration_blob_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("configuration_blob_uuid")]
		public string SerializedConfigurationBlobUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(ConfigurationBlobUuid);
			set => ConfigurationBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? VpnConfigUuid
		{
			get => _VpnConfigUuidField;
			set => _VpnConfigUuidField = Validator.ValidateAndReturn(this, "vpn_config_uuid", value, isNullable: true);
		}

		[Alias("vpn_config_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(4, Name = @"vpn_config_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("vpn_config_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("vpn_config_uuid")]
		public string SerializedVpnConfigUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(VpnConfigUuid);
			set => VpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? DnsProxyProfileUuid
		{
			get => _DnsProxyProfileUuidField;
			set => _DnsProxyProfileUuidField = Validator.ValidateAndReturn(this, "dns_proxy_profile_uuid", value, isNullable: true);
		}

		[Alias("dns_proxy_profile_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(5, Name = @"dns_proxy_profile_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("dns_proxy_profile_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("dns_proxy_profile_uuid")]
		public string SerializedDnsProxyProfileUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(DnsProxyProfileUuid);
			set => DnsProxyProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? ContentFilterProfileUuid
		{
			get => _ContentFilterProfileUuidField;
			set => _ContentFilterProfileUuidField = Validator.ValidateAndReturn(this, "content_filter_profile_uuid", value, isNullable: true);
		}

		[Alias("content_filter_profile_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(6, Name = @"content_filter_profile_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("content_filter_profile_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("content_filter_profile_uuid")]
		public string SerializedContentFilterProfileUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(ContentFilterProfileUuid);
			set => ContentFilterProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? RelayProfileUuid
		{
			get => _RelayProfileUuidField;
			set => _RelayProfileUuidField = Validator.ValidateAndReturn(this, "relay_profile_uuid", value, isNullable: true);
		}

		[Alias("relay_profile_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(7, Name = @"relay_profile_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("relay_profile_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("relay_profile_uuid")]
		public string SerializedRelayProfileUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(RelayProfileUuid);
			set => RelayProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
		}


		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(ApplicationSettingsAssets left, ApplicationSettingsAssets right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(ApplicationSettingsAssets left, ApplicationSettingsAssets right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(ApplicationSettingsAssets other)
		{
			return other != null &&
				GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ApplicationSettingsAssets);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, groupName: groupName);
		}


		private object GetUniqueKeys()
		{
			return new
			{
				IsRemovalPrevented,
				AttributesBlobUuid,
				ConfigurationBlobUuid,
				VpnConfigUuid,
				DnsProxyProfileUuid,
				ContentFilterProfileUuid,
				RelayProfileUuid,
			};
		}

		private void SetUniqueKeys(dynamic value)
		{
			IsRemovalPrevented = value.IsRemovalPrevented;
			AttributesBlobUuid = value.AttributesBlobUuid;
			ConfigurationBlobUuid = value.ConfigurationBlobUuid;
			VpnConfigUuid = value.VpnConfigUuid;
			DnsProxyProfileUuid = value.DnsProxyProfileUuid;
			ContentFilterProfileUuid = value.ContentFilterProfileUuid;
			RelayProfileUuid = value.RelayProfileUuid;
		}
	}
}
