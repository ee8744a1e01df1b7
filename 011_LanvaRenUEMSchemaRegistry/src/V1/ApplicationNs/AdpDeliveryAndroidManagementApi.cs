/*
 * Holds the Android Management API delivery settings of an application: one optional settings
 * block and three optional configuration references. Every property setter passes its value
 * through Validator.ValidateAndReturn under its snake_case key and stores what that returns, and
 * Validate turns this object's findings into an error map. The Guid references are hidden from
 * JSON. Their string twins carry them in JSON and protobuf, converting through ConvertLogicalType
 * on each read and write. Equality and hashing compare the four property values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using Avro;
using Avro.Reflect;
using ProtoBuf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs {
	/// <summary>
	/// Configuration used for android management api for Android Device with work profile . AFW applies to both cloud and on-prem <see cref="Application.Models.Entities.Enums.ApplicationDeliveryType.AndroidManagementApi"/>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("application_ns.adp_delivery_android_management_api", SchemaUri = "avro://application_ns/adp_delivery_android_management_api")]
	[ProtoContract(UseProtoMembersOnly = true, Name = @"ApplicationAdpDeliveryAndroidManagementApi", Origin = @"application_ns.adp_delivery_android_management_api.proto")]
	public sealed class AdpDeliveryAndroidManagementApi: IAdpDeliveryGroup, IEquatable<AdpDeliveryAndroidManagementApi>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal {
		/// <summary>
		/// An empty group, for deserializers.
		/// </summary>
		public AdpDeliveryAndroidManagementApi()
		{
		}

		/// <summary>
		/// The Android Management API group of the given deployment parameters; a settings block only where one of its values is set.
		/// </summary>
		public AdpDeliveryAndroidManagementApi(global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters parameters)
		{
			// A null argument leaves every property at its default, the same as the parameterless
			// constructor.
			if (parameters == null)
			{
				return;
			}

			// The settings block is built only when at least one of its four source values is set.
			// For example, parameters carrying only SdkSettingsConfigUuid leave AmapiSettings
			// null, while parameters carrying only AutoUpdatePriority = 3 give a block with
			// priority 3 and null references.
			if (parameters.PreReleaseVersion != null || parameters.AutoUpdatePriority != null || parameters.ConfigurationBlobUuid != null || parameters.PolicyBlobUuid != null)
			{
				// When the block is built because another value is set but AutoUpdatePriority is
				// null, GetValueOrDefault stores the default of the priority type.
				AmapiSettings = new AmapiSettings
				{
					PreReleaseVersion = parameters.PreReleaseVersion,
					AutoUpdatePriority = parameters.AutoUpdatePriority.GetValueOrDefault(),
					ConfigurationBlobUuid = parameters.ConfigurationBlobUuid,
					PolicyBlobUuid = parameters.PolicyBlobUuid,
				};
			}

			// The three references are copied whether or not the settings block was built, and
			// each goes through its validating setter.
			SdkSettingsConfigUuid = parameters.SdkSettingsConfigUuid;
			SettingsConfigUuid = parameters.SettingsConfigUuid;
			AmapiVpnConfigUuid = parameters.AmapiVpnConfigUuid;
		}

		private AmapiSettings _AmapiSettingsField;
		private global::System.Nullable<System.Guid> _SdkSettingsConfigUuidField;
		private global::System.Nullable<System.Guid> _SettingsConfigUuidField;
		private global::System.Nullable<System.Guid> _AmapiVpnConfigUuidField;
		///<summary>
		///         AMAPI settings to allow sideloading of internal app
		/// </summary>
		[Alias("amapi_settings", IsNullable = true)]
		[ProtoMember(1, Name = @"amapi_settings")]
		[JsonPropertyName("amapi_settings")]
		[JsonProperty("amapi_settings")]
		public AmapiSettings AmapiSettings {
			get {
				return this._AmapiSettingsField;
			}
			set {
				this._AmapiSettingsField = Validator.ValidateAndReturn(this, "amapi_settings", value, true);
			}
		}
		/// <summary>
		/// Gets or sets the value of SdkSettingsConfigUuid.
		/// </summary>
		/// <value>
		/// Optional reference to SdkPlugins SDK Settings Config
		/// </value>

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]

		public global::System.Nullable<System.Guid> SdkSettingsConfigUuid {
			get {
				return this._SdkSettingsConfigUuidField;
			}
			set {
				this._SdkSettingsConfigUuidField = Validator.ValidateAndReturn(this, "sdk_settings_config_uuid", value, true);
			}
		}
		/// <summary>
		/// Wire form of SdkSettingsConfigUuid for JSON and protobuf field 2. NullWrappedValue lets
		/// protobuf tell an absent value from a set one.
		/// </summary>
		[Alias("sdk_settings_config_uuid", IsNullable = true)]
		[ProtoMember(2, Name = @"sdk_settings_config_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonPropertyName("sdk_settings_config_uuid")]
		[JsonProperty("sdk_settings_config_uuid")]
public string? SerializedSdkSettingsConfigUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(SdkSettingsConfigUuid);
			}
			set {
				// Writes go through the Guid property, so a deserialized value is validated like a
				// direct assignment.
				this.SdkSettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		/// <summary>
		/// Gets or sets the value of SettingsConfigUuid.
		/// </summary>
		/// <value>
		/// Optional reference to SdkPlugins Settings Config
		/// </value>

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]

		public global::System.Nullable<System.Guid> SettingsConfigUuid {
			get {
				return this._SettingsConfigUuidField;
			}
			set {
				this._SettingsConfigUuidField = Validator.ValidateAndReturn(this, "settings_config_uuid", value, true);
			}
		}
		/// <summary>
		/// Wire form of SettingsConfigUuid for JSON and protobuf field 3. Reads and writes are
		/// converted the same way as the SDK settings reference.
		/// </summary>
		[Alias("settings_config_uuid", IsNullable = true)]
		[ProtoMember(3, Name = @"settings_config_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonPropertyName("settings_config_uuid")]
		[JsonProperty("settings_config_uuid")]
public string? SerializedSettingsConfigUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(SettingsConfigUuid);
			}
			set {
				this.SettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		/// <summary>
		/// Gets or sets the value of AmapiVpnConfigUuid.
		/// </summary>
		/// <value>
		/// Reference to AMAPI VPN Configuration
		/// </value>

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]

		public global::System.Nullable<System.Guid> AmapiVpnConfigUuid {
			get {
				return this._AmapiVpnConfigUuidField;
			}
			set {
				this._AmapiVpnConfigUuidField = Validator.ValidateAndReturn(this, "amapi_vpn_config_uuid", value, true);
			}
		}
		/// <summary>
		/// Wire form of AmapiVpnConfigUuid for JSON and protobuf field 4. Writes are validated
		/// through the Guid property.
		/// </summary>
		[Alias("amapi_vpn_config_uuid", IsNullable = true)]
		[ProtoMember(4, Name = @"amapi_vpn_config_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonPropertyName("amapi_vpn_config_uuid")]
		[JsonProperty("amapi_vpn_config_uuid")]
public string? SerializedAmapiVpnConfigUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(AmapiVpnConfigUuid);
			}
			set {
				this.AmapiVpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		/// <summary>
		/// Each instance gets its own error dictionary, which the validation calls use through the
		/// internal interface.
		/// </summary>
		IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// The static object.Equals treats two nulls as equal and one null as unequal before
		/// calling the instance Equals.
		/// </summary>
		public static bool operator ==(AdpDeliveryAndroidManagementApi? left, AdpDeliveryAndroidManagementApi? right)
		=> Equals(left, right);
		public static bool operator !=(AdpDeliveryAndroidManagementApi? left, AdpDeliveryAndroidManagementApi? right)
		=> !Equals(left, right);
		/// <summary>
		/// Two groups are equal when all four property values match, with AmapiSettings compared by
		/// its own Equals.
		/// </summary>
		public bool Equals(AdpDeliveryAndroidManagementApi? other)
		=> other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object? obj)
		=> Equals(obj as AdpDeliveryAndroidManagementApi);
		/// <summary>
		/// The hash is built from the same four values, so changing any property changes the hash.
		/// An instance changed after being used as a dictionary key or set member will no longer be
		/// found.
		/// </summary>
		public override int GetHashCode()
		=> GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object?>? IValidatable.Validate(string? groupName)
		=> Validator.ConvertErrorMap(this, null, groupName);

		/// <summary>
		/// An anonymous type compares and hashes its members by value, which gives the equality
		/// members their value semantics.
		/// </summary>
		private object? GetUniqueKeys() => new { this.AmapiSettings, this.SdkSettingsConfigUuid, this.SettingsConfigUuid, this.AmapiVpnConfigUuid };
		/// <summary>
		/// Members are read by name at run time, so any object with these four properties is
		/// accepted. Assignments go through the validating setters.
		/// </summary>
		private void SetUniqueKeys(dynamic? value) {
			this.AmapiSettings = value.AmapiSettings;
			this.SdkSettingsConfigUuid = value.SdkSettingsConfigUuid;
			this.SettingsConfigUuid = value.SettingsConfigUuid;
			this.AmapiVpnConfigUuid = value.AmapiVpnConfigUuid;
		}
	}
}
