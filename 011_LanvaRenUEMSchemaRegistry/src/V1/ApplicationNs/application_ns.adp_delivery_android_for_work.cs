#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS1712

namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using ProtoBuf;

	/// <summary>
	/// Settings on Kairos part and Android framework part<br/>
	///
	///Kairos settings:<br/>
	///third_party_assets: Appconfig uuid<br/>
	///sdk_settings_config_uuid: SDK config settings profile uuid<br/>
	///<br/>
	///Android framework settings:<br/>
	///settings_config_uuid: Persistent config<br/>
	///afw_vpn_config_uuid: Persistent vpn setting <br/>
	///<br/>
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("application_ns.adp_delivery_android_for_work", SchemaUri = "avro://application_ns/adp_delivery_android_for_work")]
	[ProtoBuf.ProtoContract(Name = @"ApplicationAdpDeliveryAndroidForWork", UseProtoMembersOnly = true, Origin = @"application_ns.adp_delivery_android_for_work.proto")]
	public sealed class AdpDeliveryAndroidForWork : IAdpDeliveryGroup, IEquatable<AdpDeliveryAndroidForWork>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// An empty group, for deserializers.
		/// </summary>
		public AdpDeliveryAndroidForWork()
		{
		}

		/// <summary>
		/// The Android for Work group of the given deployment parameters; an assets block only where one of its values is set.
		/// </summary>
		public AdpDeliveryAndroidForWork(global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters parameters)
		{
			if (parameters == null)
			{
				return;
			}

			if (parameters.PreReleaseVersion != null || parameters.AutoUpdatePriority != null || parameters.ConfigurationBlobUuid != null)
			{
				ThirdPartyAssets = new ApplicationThirdPartyAssets
				{
					PreReleaseVersion = parameters.PreReleaseVersion,
					AutoUpdatePriority = parameters.AutoUpdatePriority.GetValueOrDefault(),
					ConfigurationBlobUuid = parameters.ConfigurationBlobUuid,
				};
			}

			SdkSettingsConfigUuid = parameters.SdkSettingsConfigUuid;
			SettingsConfigUuid = parameters.SettingsConfigUuid;
			AfwVpnConfigUuid = parameters.AfwVpnConfigUuid;
		}

		[Alias("third_party_assets", IsNullable = true)]
		[ProtoMember(1, Name = "third_party_assets")]
		[Newtonsoft.Json.JsonProperty("third_party_assets")]
		[System.Text.Json.Serialization.JsonPropertyName("third_party_assets")]
		public ApplicationThirdPartyAssets ThirdPartyAssets
		{
			get => _ThirdPartyAssetsField;
			set => _ThirdPartyAssetsField = Validator.ValidateAndReturn(this, "third_party_assets", value, true);
		}

		private ApplicationThirdPartyAssets _ThirdPartyAssetsField;
		[Alias("sdk_settings_config_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(2, Name = "sdk_settings_config_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("sdk_settings_config_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("sdk_settings_config_uuid")]
		public string SerializedSdkSettingsConfigUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(SdkSettingsConfigUuid);
			set => SdkSettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? SdkSettingsConfigUuid
		{
			get => _SdkSettingsConfigUuidField;
			set => _SdkSettingsConfigUuidField = Validator.ValidateAndReturn(this, "sdk_settings_config_uuid", value, true);
		}

		private global::System.Guid? _SdkSettingsConfigUuidField;
		[Alias("settings_config_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(3, Name = "settings_config_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("settings_config_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("settings_config_uuid")]
		public string SerializedSettingsConfigUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(SettingsConfigUuid);
			set => SettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? SettingsConfigUuid
		{
			get => _SettingsConfigUuidField;
			set => _SettingsConfigUuidField = Validator.ValidateAndReturn(this, "settings_config_uuid", value, true);
		}

		private global::System.Guid? _SettingsConfigUuidField;
		[Alias("afw_vpn_config_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(4, Name = "afw_vpn_config_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("afw_vpn_config_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("afw_vpn_config_uuid")]
		public string SerializedAfwVpnConfigUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(AfwVpnConfigUuid);
			set => AfwVpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? AfwVpnConfigUuid
		{
			get => _AfwVpnConfigUuidField;
			set => _AfwVpnConfigUuidField = Validator.ValidateAndReturn(this, "afw_vpn_config_uuid", value, true);
		}

		private global::System.Guid? _AfwVpnConfigUuidField;
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
		public static bool operator ==(AdpDeliveryAndroidForWork left, AdpDeliveryAndroidForWork right) => object.Equals(left, right);
		public static bool operator !=(AdpDeliveryAndroidForWork left, AdpDeliveryAndroidForWork right) => !object.Equals(left, right);
		public bool Equals(AdpDeliveryAndroidForWork other) => other is object && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as AdpDeliveryAndroidForWork);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private object GetUniqueKeys() => new { ThirdPartyAssets, SdkSettingsConfigUuid, SettingsConfigUuid, AfwVpnConfigUuid };
		private void SetUniqueKeys(dynamic value)
		{
			ThirdPartyAssets = value.ThirdPartyAssets;
			SdkSettingsConfigUuid = value.SdkSettingsConfigUuid;
			SettingsConfigUuid = value.SettingsConfigUuid;
			AfwVpnConfigUuid = value.AfwVpnConfigUuid;
		}
	}
}
