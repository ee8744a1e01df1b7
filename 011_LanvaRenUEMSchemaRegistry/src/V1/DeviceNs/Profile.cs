#region ReSharper disable InconsistentNaming

#pragma warning disable 0162, 0219

// ReSharper disable RedundantAttributeUsageProperty
// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable RedundantTypeArgumentsOfMethod
// ReSharper disable RedundantCast
// ReSharper disable TooWideLocalVariableScope
// ReSharper disable ReplaceWithSingleAssignment

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	using global::Avro;
	using global::Avro.Specific;
	using global::System;
	using global::System.Collections.Concurrent;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.ComponentModel;
	using global::System.Runtime.CompilerServices;
	using global::System.Text.Json.Serialization;

	[Alias("device_ns.profile", SchemaUri = "avro://device_ns/profile")]
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = "DeviceProfile", Origin = "device_ns.profile.proto", UseProtoMembersOnly = true)]
	public sealed class Profile : global::System.IComparable<Profile>, global::System.IEquatable<Profile>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// A UUID to uniquely identify the profile.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private global::System.Guid _UuidField;
		/// <summary>
		/// A value indicating the profile version. Increments each time the
		/// profile is modified.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private int _VersionField;
		/// <summary>
		/// A value indicating whether there is a passcode to remove the
		/// profile.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private bool _HasRemovalPasscodeField;
		/// <summary>
		/// A value indicating whether the profile is assigned to the device.
		/// A profile assigned to the device is actively sent down to the
		/// device and the device is required to be compliant with the
		/// profile.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private bool _IsAssignedField;
		/// <summary>
		/// A value indicating whether this profile is managed or
		/// unmanaged (preload).
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private bool _IsManagedField;
		/// <summary>
		/// Profile display name.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private string _NameField;
		/// <summary>
		/// A value indicating whether the payload can be removed for the
		/// profiles.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private bool _PayloadRemovalAllowedField;
		/// <summary>
		/// A value indicating whether the profile was delivered to the device
		/// using provisioning product.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private bool _IsInstalledViaProvisioningProductField;
		/// <summary>
		/// Status of the profile. Values include:
		///
		/// * ASSIGNED - profile is assigned and shows up in app catalog.
		/// * INSTALLED - profile is installed to device - shows as 'Device
		/// Profiles for this device'
		/// * AVAILABLE - profile is available and shows in app catalog.
		///
		/// This property is deprecated in favor of the
		/// isInstalledViaProvisioningProduct and managementType properties.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private SupportedProfileStatus _StatusField;
		/// <summary>
		/// A value indicating the profile identifier.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private string _IdentifierField;
		/// <summary>
		/// A value indicating the MDM management technique for the profile.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private SupportedProfileManagementType _ManagementTypeField;
		/// <summary>
		/// A value indicating whether the profile is activated.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<bool> _IsActivatedField;
		/// <summary>
		/// The installation state of the profile.  Unlike isActivated,
		/// this field is populated only when the device reports an
		/// installation state (some device types do not).
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<SupportedDeviceProfileInstallationStatus> _InstallationStatusField;
		/// <summary>
		/// Contains a webhook to return the reason for all non-internal
		/// errors.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private string _ReasonField;
		/// <summary>
		/// A value indicating the profile context.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<SupportedDeviceProfileContext> _ContextField;
		/// <summary>
		/// A value indicating whether the profile is a default profile
		/// controlled by the device itself.  This field is populated only by
		/// supported device types.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<bool> _IsSystemProfileField;
		/// <summary>
		/// A value indicating whether the device has a live SmartDevices SDK
		/// connection and is not on a managed network.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<bool> _IsOrphanField;
		/// <summary>
		/// A value indicating the method to deliver the resource. This is
		/// specific to the declarative capable devices (Windows 10 and Apple
		/// devices).
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<SupportedResourceDeliveryMethod> _DeliveryMethodField;

		[global::System.Text.Json.Serialization.JsonIgnore]
		[global::Newtonsoft.Json.JsonIgnore]
		public global::System.Guid Uuid
		{
			get => _UuidField;
			// The setter validates with nullability off; Guid.Empty is a value, not null, so
			// whether it is rejected is up to the validator's rules for "uuid".
			set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
		}

		[Alias("uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		[global::Newtonsoft.Json.JsonProperty("uuid")]
		public string SerializedUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
			// A string that does not parse as a UUID yields Guid.Empty instead of throwing, so bad
			// input becomes the all-zero identity and then passes through the uuid validation.
			set => Uuid = value.FromSerializedUuid() ?? DefaultValue.For<global::System.Guid>();
		}

		[Alias("version", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "version")]
		[global::System.Text.Json.Serialization.JsonPropertyName("version")]
		[global::Newtonsoft.Json.JsonProperty("version")]
		public int Version
		{
			get => _VersionField;
			set => _VersionField = Validator.ValidateAndReturn(this, "version", value, false);
		}

		[Alias("has_removal_passcode", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "has_removal_passcode")]
		[global::System.Text.Json.Serialization.JsonPropertyName("has_removal_passcode")]
		[global::Newtonsoft.Json.JsonProperty("has_removal_passcode")]
		public bool HasRemovalPasscode
		{
			get => _HasRemovalPasscodeField;
			set => _HasRemovalPasscodeField = Validator.ValidateAndReturn(this, "has_removal_passcode", value, false);
		}

		[Alias("is_assigned", IsNullable = false)]
		[ProtoBuf.ProtoMember(4, Name = "is_assigned")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_assigned")]
		[global::Newtonsoft.Json.JsonProperty("is_assigned")]
		public bool IsAssigned
		{
			get => _IsAssignedField;
			set => _IsAssignedField = Validator.ValidateAndReturn(this, "is_assigned", value, false);
		}

		[Alias("is_managed", IsNullable = false)]
		[ProtoBuf.ProtoMember(5, Name = "is_managed")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_managed")]
		[global::Newtonsoft.Json.JsonProperty("is_managed")]
		public bool IsManaged
		{
			get => _IsManagedField;
			set => _IsManagedField = Validator.ValidateAndReturn(this, "is_managed", value, false);
		}

		[Alias("name", IsNullable = false)]
		[ProtoBuf.ProtoMember(6, Name = "name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("name")]
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string Name
		{
			get => _NameField;
			set => _NameField = Validator.ValidateAndReturn(this, "name", value, false);
		}

		[Alias("payload_removal_allowed", IsNullable = false)]
		[ProtoBuf.ProtoMember(7, Name = "payload_removal_allowed")]
		[global::System.Text.Json.Serialization.JsonPropertyName("payload_removal_allowed")]
		[global::Newtonsoft.Json.JsonProperty("payload_removal_allowed")]
		public bool PayloadRemovalAllowed
		{
			get => _PayloadRemovalAllowedField;
			set => _PayloadRemovalAllowedField = Validator.ValidateAndReturn(this, "payload_removal_allowed", value, false);
		}

		[Alias("is_installed_via_provisioning_product", IsNullable = false)]
		[ProtoBuf.ProtoMember(8, Name = "is_installed_via_provisioning_product")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_installed_via_provisioning_product")]
		[global::Newtonsoft.Json.JsonProperty("is_installed_via_provisioning_product")]
		public bool IsInstalledViaProvisioningProduct
		{
			get => _IsInstalledViaProvisioningProductField;
			set => _IsInstalledViaProvisioningProductField = Validator.ValidateAndReturn(this, "is_installed_via_provisioning_product", value, false);
		}

		/// <summary>
		/// Kept on the wire as field 9 and required, so callers must still set it even though it is
		/// marked obsolete.
		/// </summary>
		[global::System.ObsoleteAttribute]
		[Alias("status", IsNullable = false)]
		[ProtoBuf.ProtoMember(9, Name = "status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("status")]
		[global::Newtonsoft.Json.JsonProperty("status")]
		public SupportedProfileStatus Status
		{
			get => _StatusField;
			set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
		}

		[Alias("identifier", IsNullable = false)]
		[ProtoBuf.ProtoMember(10, Name = "identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("identifier")]
		[global::Newtonsoft.Json.JsonProperty("identifier")]
		public string Identifier
		{
			get => _IdentifierField;
			set => _IdentifierField = Validator.ValidateAndReturn(this, "identifier", value, false);
		}

		[Alias("management_type", IsNullable = false)]
		[ProtoBuf.ProtoMember(11, Name = "management_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("management_type")]
		[global::Newtonsoft.Json.JsonProperty("management_type")]
		public SupportedProfileManagementType ManagementType
		{
			get => _ManagementTypeField;
			set => _ManagementTypeField = Validator.ValidateAndReturn(this, "management_type", value, false);
		}

		[Alias("is_activated", IsNullable = true)]
		[ProtoBuf.ProtoMember(12, Name = "is_activated")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_activated")]
		[global::Newtonsoft.Json.JsonProperty("is_activated")]
		public global::System.Nullable<bool> IsActivated
		{
			get => _IsActivatedField;
			set => _IsActivatedField = Validator.ValidateAndReturn(this, "is_activated", value, true);
		}

		[Alias("installation_status", IsNullable = true)]
		[ProtoBuf.ProtoMember(13, Name = "installation_status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("installation_status")]
		[global::Newtonsoft.Json.JsonProperty("installation_status")]
		public global::System.Nullable<SupportedDeviceProfileInstallationStatus> InstallationStatus
		{
			get => _InstallationStatusField;
			set => _InstallationStatusField = Validator.ValidateAndReturn(this, "installation_status", value, true);
		}

		[Alias("reason", IsNullable = true)]
		[ProtoBuf.ProtoMember(14, Name = "reason")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("reason")]
		[global::Newtonsoft.Json.JsonProperty("reason")]
		public string Reason
		{
			get => _ReasonField;
			set => _ReasonField = Validator.ValidateAndReturn(this, "reason", value, true);
		}

		[Alias("context", IsNullable = true)]
		[ProtoBuf.ProtoMember(15, Name = "context")]
		[global::System.Text.Json.Serialization.JsonPropertyName("context")]
		[global::Newtonsoft.Json.JsonProperty("context")]
		public global::System.Nullable<SupportedDeviceProfileContext> Context
		{
			get => _ContextField;
			set => _ContextField = Validator.ValidateAndReturn(this, "context", value, true);
		}

		[Alias("is_system_profile", IsNullable = true)]
		[ProtoBuf.ProtoMember(16, Name = "is_system_profile")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_system_profile")]
		[global::Newtonsoft.Json.JsonProperty("is_system_profile")]
		public global::System.Nullable<bool> IsSystemProfile
		{
			get => _IsSystemProfileField;
			set => _IsSystemProfileField = Validator.ValidateAndReturn(this, "is_system_profile", value, true);
		}

		[Alias("is_orphan", IsNullable = true)]
		[ProtoBuf.ProtoMember(17, Name = "is_orphan")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_orphan")]
		[global::Newtonsoft.Json.JsonProperty("is_orphan")]
		public global::System.Nullable<bool> IsOrphan
		{
			get => _IsOrphanField;
			set => _IsOrphanField = Validator.ValidateAndReturn(this, "is_orphan", value, true);
		}

		[Alias("delivery_method", IsNullable = true)]
		[ProtoBuf.ProtoMember(18, Name = "delivery_method")]
		[global::System.Text.Json.Serialization.JsonPropertyName("delivery_method")]
		[global::Newtonsoft.Json.JsonProperty("delivery_method")]
		public global::System.Nullable<SupportedResourceDeliveryMethod> DeliveryMethod
		{
			get => _DeliveryMethodField;
			set => _DeliveryMethodField = Validator.ValidateAndReturn(this, "delivery_method", value, true);
		}

		static Profile()
		{
			// Cross-field rule: a null DeliveryMethod always passes. With a value, IMPERATIVE
			// accepts DDM or MDM and DECLARATIVE accepts only DDM; any other management type
			// accepts every delivery method.
			Validator.ComplexRuleFor<Profile>(profile => !profile.DeliveryMethod.HasValue ? Array.Empty<string>() :
				profile.ManagementType switch
				{
					SupportedProfileManagementType.IMPERATIVE
						when profile.DeliveryMethod is not (SupportedResourceDeliveryMethod.DDM or SupportedResourceDeliveryMethod.MDM)
						=> new[] { "For Imperative profiles, delivery_method must be null, DDM, or MDM." },

					SupportedProfileManagementType.DECLARATIVE
						when profile.DeliveryMethod is not SupportedResourceDeliveryMethod.DDM
						=> new[] { "For Declarative profiles, delivery_method must be null or DDM." },

					_ => Array.Empty<string>(),
				});
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(Profile left, Profile right)
		{
		    return object.Equals(left, right);
		}

		public static bool operator !=(Profile left, Profile right)
		{
		    return !object.Equals(left, right);
		}

		public int CompareTo(Profile other)
		{
			if (other == null) return 1;
			// Orders by Uuid alone; Version, Name and every other field are ignored, so two
			// versions of one profile compare as 0.
			if (this.Uuid.CompareTo(other.Uuid) is int __cmpUuid && __cmpUuid != 0) return __cmpUuid;
			return 0;
		}

		public bool Equals(Profile other)
		{
			// Equality and hashing use only Uuid, matching CompareTo, so an edited profile with a
			// higher Version still equals its earlier copy.
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as Profile);
		}

		public override int GetHashCode()
		{
			// Safe to use as a dictionary key only while Uuid is unchanged; assigning Uuid or
			// SerializedUuid after insertion moves its hash.
			return this.GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			// Passes the default rule set for the given group; complex rules registered in the
			// static constructor are part of what is checked.
			return Validator.ConvertErrorMap<Profile>(this, default, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { Uuid };
		}

		private void SetUniqueKeys(object value)
		{
			// Assigns through the Uuid property, so the value goes through the same validation as
			// any other write.
			this.Uuid = ((dynamic)value).Uuid;
		}
	}
}
#pragma warning restore 0162, 0219
#endregion // ReSharper restore InconsistentNaming
