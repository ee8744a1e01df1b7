namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using System.CodeDom.Compiler;
	#nullable enable
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Text.Json.Serialization;
	using global::Avro;
	using LanvaRen.UEM.SchemaRegistry;
	using LanvaRen.UEM.SchemaRegistry.Events;
	using Newtonsoft.Json;
	using ProtoBuf;
	using V1.EntityNs;
	/// <summary>
	/// Events emitted by <c>cds/ce-messaging-summary</c> component at regular intervals to offer a complete
	/// disclosure of a device's current entitlements. `DeviceEntitlements` provides a complete picture of the
	/// entitlements.
	///  
	/// Attributes: <c>etag</c>
	/// This event will be captured under CAF event lake:<br/>
	/// CAF Event Lake store global tenant uuid in well know location, add CAF event lake reference in respective event sections.<br/>
	/// </summary>
	[ProtoContract(Name="UemDeviceEntitlements", UseProtoMembersOnly=true, Origin="uem.device_entitlements.proto")]
	[Alias("uem.device_entitlements", SchemaUri="avro://uem/device_entitlements")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class DeviceEntitlements : IComparable<DeviceEntitlements>, Events.IEntityRef<Device>, Events.IEntityRef<DeviceEntitlements>, Events.IUpdatable<DeviceEntitlements, DeviceEntitlementsUpdate>, IDeviceEvent, Events.ICustomHash, IEquatable<DeviceEntitlements>, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal {
		/// <summary>
		/// Date/time when the device is enrolled.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.DateTimeOffset DeviceEnrolledAt { get; set; }

		#region Avro schema fields
		// tenant_uuid
		private System.Guid _TenantUuidField = default!;
		/// <summary>
		/// UEM UUID of the tenant on which the device is enrolled.
		/// 
		///   Attributes: key
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid {
			get { return this._TenantUuidField; }
			set { this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		[global::ProtoBuf.ProtoMember(1, Name="tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[Alias("tenant_uuid", IsNullable=false)]
		public string SerializedTenantUuid {
			get { return ((System.Guid?)this.TenantUuid).ToSerializedUuid() ?? DefaultValue.For<string>(); }
			set { this.TenantUuid = value.FromSerializedUuid() ?? DefaultValue.For<System.Guid>(); }
		}

		// channel_uuid
		private System.Guid _ChannelUuidField = default!;
		/// <summary>
		/// UEM UUID of the channel which provides the device summary message.
		/// 
		/// The possible channel value is:
		///   - LanvaRen Messaging Gateway (AW_MESSAGING_GATEWAY_OTA)
		/// 	
		/// 
		///   Attributes: key
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid ChannelUuid {
			get { return this._ChannelUuidField; }
			set { this._ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, isNullable: false); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
		[global::ProtoBuf.ProtoMember(2, Name="channel_uuid")]
		[global::Newtonsoft.Json.JsonProperty("channel_uuid")]
		[Alias("channel_uuid", IsNullable=false)]
		public string SerializedChannelUuid {
			get { return ((System.Guid?)this.ChannelUuid).ToSerializedUuid() ?? DefaultValue.For<string>(); }
			set { this.ChannelUuid = value.FromSerializedUuid() ?? DefaultValue.For<System.Guid>(); }
		}

		// device_uuid
		private System.Guid _DeviceUuidField = default!;
		/// <summary>
		/// Identifier of the device.
		/// 
		///   Attributes: key
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid DeviceUuid {
			get { return this._DeviceUuidField; }
			set { this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, isNullable: false); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		[global::ProtoBuf.ProtoMember(3, Name="device_uuid")]
		[global::Newtonsoft.Json.JsonProperty("device_uuid")]
		[Alias("device_uuid", IsNullable=false)]
		public string SerializedDeviceUuid {
			get { return ((System.Guid?)this.DeviceUuid).ToSerializedUuid() ?? DefaultValue.For<string>(); }
			set { this.DeviceUuid = value.FromSerializedUuid() ?? DefaultValue.For<System.Guid>(); }
		}

		// device_type
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField = default!;
		/// <summary>
		/// Identifier of the device type.
		/// 
		///   Attributes: key
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("device_type")]
		[global::ProtoBuf.ProtoMember(4, Name="device_type")]
		[global::Newtonsoft.Json.JsonProperty("device_type")]
		[Alias("device_type", IsNullable=false)]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType {
			get { return this._DeviceTypeField; }
			set { this._DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, isNullable: false); }
		}

		// device_organization_group_uuid
		private System.Guid _DeviceOrganizationGroupUuidField = default!;
		/// <summary>
		/// UUID of the organization group the device is assigned to (self).
		/// 
		///   Attributes: sharded_field
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid DeviceOrganizationGroupUuid {
			get { return this._DeviceOrganizationGroupUuidField; }
			set { this._DeviceOrganizationGroupUuidField = Validator.ValidateAndReturn(this, "device_organization_group_uuid", value, isNullable: false); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("device_organization_group_uuid")]
		[global::ProtoBuf.ProtoMember(5, Name="device_organization_group_uuid")]
		[global::Newtonsoft.Json.JsonProperty("device_organization_group_uuid")]
		[Alias("device_organization_group_uuid", IsNullable=false)]
		public string SerializedDeviceOrganizationGroupUuid {
			get { return ((System.Guid?)this.DeviceOrganizationGroupUuid).ToSerializedUuid() ?? DefaultValue.For<string>(); }
			set { this.DeviceOrganizationGroupUuid = value.FromSerializedUuid() ?? DefaultValue.For<System.Guid>(); }
		}

		// device_parent_organization_group_uuids
		private System.Collections.Generic.IList<System.Guid> _DeviceParentOrganizationGroupUuidsField = default!;
		/// <summary>
		/// UUIDs of the parent hierarchy of organization group of device.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("device_parent_organization_group_uuids")]
		[global::ProtoBuf.ProtoMember(6, Name="device_parent_organization_group_uuids")]
		[global::Newtonsoft.Json.JsonProperty("device_parent_organization_group_uuids")]
		[Alias("device_parent_organization_group_uuids", IsNullable=false)]
		public IImmutableList<string> SerializedDeviceParentOrganizationGroupUuids {
			get { return this.DeviceParentOrganizationGroupUuids.Select(val => ((System.Guid?)val).ToSerializedUuid() ?? DefaultValue.For<string>()).ToImmutableList(); }
			set { this.DeviceParentOrganizationGroupUuids = value.Select(val => val.FromSerializedUuid() ?? DefaultValue.For<System.Guid>()).ToList(); }
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Collections.Generic.IList<System.Guid> DeviceParentOrganizationGroupUuids {
			get { return this._DeviceParentOrganizationGroupUuidsField; }
			set { this._DeviceParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "device_parent_organization_group_uuids", value, isNullable: false); }
		}

		// device_friendly_name
		private System.String _DeviceFriendlyNameField = default!;
		/// <summary>
		/// Device friendly name configured in UEM. Nullable for "Not available" value. E.g. OEM is not found on iOS, serial number is not available for Apple Silicon devices
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("device_friendly_name")]
		[global::ProtoBuf.ProtoMember(7, Name="device_friendly_name")]
		[global::ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("device_friendly_name")]
		[Alias("device_friendly_name", IsNullable=true)]
		public System.String DeviceFriendlyName {
			get { return this._DeviceFriendlyNameField; }
			set { this._DeviceFriendlyNameField = Validator.ValidateAndReturn(this, "device_friendly_name", value, isNullable: true); }
		}

		// device_user_uuid
		private System.Guid? _DeviceUserUuidField;
		/// <summary>
		/// UUID of the user the device is assigned to.
		/// 
		///   Attributes: etag
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? DeviceUserUuid {
			get { return this._DeviceUserUuidField; }
			set { this._DeviceUserUuidField = Validator.ValidateAndReturn(this, "device_user_uuid", value, isNullable: true); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("device_user_uuid")]
		[global::ProtoBuf.ProtoMember(8, Name="device_user_uuid")]
		[global::ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("device_user_uuid")]
		[Alias("device_user_uuid", IsNullable=true)]
		public string? SerializedDeviceUserUuid {
			get { return this.DeviceUserUuid.ToSerializedUuid(); }
			set { this.DeviceUserUuid = value.FromSerializedUuid(); }
		}

		// device_user_name
		private System.String _DeviceUserNameField = default!;
		/// <summary>
		/// Name of the user the device is assigned to.
		/// 
		///   Attributes: etag
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("device_user_name")]
		[global::ProtoBuf.ProtoMember(9, Name="device_user_name")]
		[global::ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("device_user_name")]
		[Alias("device_user_name", IsNullable=true)]
		public System.String DeviceUserName {
			get { return this._DeviceUserNameField; }
			set { this._DeviceUserNameField = Validator.ValidateAndReturn(this, "device_user_name", value, isNullable: true); }
		}

		// entitlements
		private System.Collections.Generic.IList<DeviceEntitlement> _EntitlementsField = default!;
		/// <summary>
		/// List of entitlements for an endpoint's resource available on the server. Entitlements are unique by combination of device_uuid, resource_uuid, resource_type, resource_sub_type (if available), resource_version(if available) and assignment_type (if available). An entitlement can be added/updated/deleted.When a <c>DeviceEntitlements</c> event is received, current entitlement states the consumer holds for a device should be replaced by this set of entitlements.
		///  
		///  Attributes: etag
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("entitlements")]
		[global::ProtoBuf.ProtoMember(10, Name="entitlements")]
		[global::Newtonsoft.Json.JsonProperty("entitlements")]
		[Alias("entitlements", IsNullable=true)]
		public System.Collections.Generic.IList<DeviceEntitlement> Entitlements {
			get { return this._EntitlementsField; }
			set { this._EntitlementsField = Validator.ValidateAndReturn(this, "entitlements", value, isNullable: true); }
		}

		// evaluated_resource_types
		private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType> _EvaluatedResourceTypesField = default!;
		/// <summary>
		/// List of resource types that were evaluated for the device. Defaults to an empty list.
		/// 
		///   Attributes: etag
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_types")]
		[global::ProtoBuf.ProtoMember(11, Name="evaluated_resource_types")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_resource_types")]
		[Alias("evaluated_resource_types", IsNullable=true)]
		public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType> EvaluatedResourceTypes {
			get { return this._EvaluatedResourceTypesField; }
			set { this._EvaluatedResourceTypesField = Validator.ValidateAndReturn(this, "evaluated_resource_types", value, isNullable: true); }
		}

		// customer_uuid
		private System.Guid? _CustomerUuidField;
		/// <summary>
		/// The customer uuid of the device. Used for hulk event routing. For a UEM SaaS environment, this helps identify the environment uuid. For other deployments (single tenant, federal on-prem etc) this attribute is not set. Nullable for backward compatibility.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? CustomerUuid {
			get { return this._CustomerUuidField; }
			set { this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true); }
		}

		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		[global::ProtoBuf.ProtoMember(12, Name="customer_uuid")]
		[global::ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[Alias("customer_uuid", IsNullable=true)]
		public string? SerializedCustomerUuid {
			get { return this.CustomerUuid.ToSerializedUuid(); }
			set { this.CustomerUuid = value.FromSerializedUuid(); }
		}

		// evaluated_resource_type
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? _EvaluatedResourceTypeField;
		/// <summary>
		/// The scanner which did the discovery and validation of entitlemenets
		/// 
		///   Attributes: etag
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
		[global::ProtoBuf.ProtoMember(13, Name="evaluated_resource_type")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_resource_type")]
		[Alias("evaluated_resource_type", IsNullable=true)]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? EvaluatedResourceType {
			get { return this._EvaluatedResourceTypeField; }
			set { this._EvaluatedResourceTypeField = Validator.ValidateAndReturn(this, "evaluated_resource_type", value, isNullable: true); }
		}

		// sequence_number
		private System.Int64? _SequenceNumberField;
		/// <summary>
		/// Sequence number to maintain event order. Use XPID (exact processing time) for accurate sequencing as it provides millisecond-level precision. DateTimeOffset can be used for approximate sequencing as it provides second-level precision. Nullable for backward compatibility.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		[global::ProtoBuf.ProtoMember(14, Name="sequence_number")]
		[global::ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[Alias("sequence_number", IsNullable=true)]
		public System.Int64? SequenceNumber {
			get { return this._SequenceNumberField; }
			set { this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: true); }
		}

		#endregion

		#region IValidatable interface
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		#endregion

		#region Operators
		/// <summary>
		/// Equality operator
		/// </summary>
		/// <returns>True if both objects are of the same type and have the same unique identifier.</returns>
		public static bool operator ==(DeviceEntitlements left, DeviceEntitlements right) => Equals(left, right);
		/// <summary>
		/// Inequality operator
		/// </summary>
		/// <returns>True unless both objects are of the same type and have the same unique identifier.</returns>
		public static bool operator !=(DeviceEntitlements left, DeviceEntitlements right) => !Equals(left, right);
		#endregion

		#region Equality and comparison
		/// <summary>
		/// Compares by channel and then by device identifier.
		/// </summary>
		public int CompareTo(DeviceEntitlements? other) {
			if (other == null) {
				return 1;
			}
			int result = this.ChannelUuid.CompareTo(other.ChannelUuid);
			if (result != 0) {
				return result;
			}
			result = this.DeviceUuid.CompareTo(other.DeviceUuid);
			if (result != 0) {
				return result;
			}
			return 0;
		}

		public bool Equals(DeviceEntitlements? other) {
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj) {
			return Equals(obj as DeviceEntitlements);
		}

		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}

		private object GetUniqueKeys() {
			return new { this.ChannelUuid, this.DeviceUuid };
		}

		private void SetUniqueKeys(object value) {
			dynamic keys = value;
			this.ChannelUuid = keys.ChannelUuid;
			this.DeviceUuid = keys.DeviceUuid;
		}
		#endregion

		#region Explicit interface implementation
#nullable disable
		object Events.IEntityRef<DeviceEntitlements>.UniqueKeys {
			get { return GetUniqueKeys(); }
		}

		object Events.IUpdatable<DeviceEntitlements, DeviceEntitlementsUpdate>.UniqueKeys {
			get { return GetUniqueKeys(); }
			set { this.SetUniqueKeys(value); }
		}

		System.Guid Events.IEntityRef<Device>.TenantUuid {
			get { return this.TenantUuid; }
			set { this.TenantUuid = value; }
		}

		object Events.IEntityRef<Device>.UniqueKeys {
			get {
				return ((Events.IEntityRef<Device>)new Device {
					TenantUuid = this.TenantUuid,
					Uuid = this.DeviceUuid,
					ChannelUuid  = this.ChannelUuid
				}).UniqueKeys;
			}
		}

		DeviceEntitlementsUpdate Events.IUpdatable<DeviceEntitlements, DeviceEntitlementsUpdate>.GetEventPayload(System.Int64 sequenceNumber) {
			return new DeviceEntitlementsUpdate {
				TenantUuid = this.TenantUuid,
				DeviceUuid = this.DeviceUuid,
				ChannelUuid = this.ChannelUuid,
				SequenceNumber = sequenceNumber,
				CustomerUuid = this.CustomerUuid
			};
		}
#nullable restore

		/// <summary>
		/// Create byte array sequence among several parts to use in hash calculation
		/// </summary>
		/// <returns>ByteArray</returns>
		IEnumerable<Byte[]> Events.ICustomHash.GetHashableBytes() {
			yield return this.TenantUuid.ToHashableBytes();
			yield return this.ChannelUuid.ToHashableBytes();
			yield return this.DeviceUuid.ToHashableBytes();
			yield return this.DeviceEnrolledAt.ToHashableBytes();
			foreach (var entitlement in GetOrderedEntitlements()) {
				yield return entitlement.ResourceUuid.ToHashableBytes();
				yield return entitlement.Status.ToHashableBytes();
				yield return entitlement.ResourceManagedByOrganizationGroupUuid.ToHashableBytes();
				yield return entitlement.ResourceType.ToHashableBytes();
				yield return ((DeviceEntitlementResourceSubType?)entitlement.ResourceSubType).ToHashableBytes();
				yield return ((String?)entitlement.VersionAgnosticIdentifier).ToHashableBytes();
				yield return ((String?)entitlement.ResourceVersion).ToHashableBytes();
				yield return ((SupportedResourceAssignmentType?)entitlement.AssignmentType).ToHashableBytes();
				yield return ((String?)entitlement.ResourceName).ToHashableBytes();
				yield return entitlement.LastUpdatedAt.ToHashableBytes();
			}
		}

		/// <summary>
		/// Get entitlements in sorted manner
		/// </summary>
		/// <returns>Sorted entitlements</returns>
		private IOrderedEnumerable<DeviceEntitlement> GetOrderedEntitlements() {
			return (Entitlements ?? Array.Empty<DeviceEntitlement>())
				.OrderBy(v => v.ResourceUuid)
				.ThenBy(v => v.Status)
				.ThenBy(v => v.ResourceManagedByOrganizationGroupUuid)
				.ThenBy(v => v.VersionAgnosticIdentifier)
				.ThenBy(v => v.ResourceVersion)
				.ThenBy(v => v.ResourceType)
				.ThenBy(v => v.ResourceSubType)
				.ThenBy(v => v.AssignmentType)
				.ThenBy(v => v.ResourceName);
		}
		#endregion
	}
}
