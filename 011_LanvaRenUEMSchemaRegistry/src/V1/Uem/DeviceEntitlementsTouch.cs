using System; using System.Collections.Immutable; using System.Runtime.Serialization; using ProtoBuf; using Avro; using Avro.Specific; using Newtonsoft.Json;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
#region Schema LanvaRen.UEM.V1.proto.DeviceEntitlementsTouch
	/// <summary>
	/// Data for tracking a touch to an Entitlements Resource due to a ripple effect,<br/>
	/// such as one Resource being linked to another, or through PlaceHolders.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.device_entitlements_touch", SchemaUri="avro://uem/device_entitlements_touch")]
	[ProtoContract(UseProtoMembersOnly=true, Name="UemDeviceEntitlementsTouch", Origin="uem.device_entitlements_touch.proto")]
	public sealed class DeviceEntitlementsTouch : System.IEquatable<DeviceEntitlementsTouch>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
	{
		#region fields
		/// <summary>Gets or sets the TenantUuid field.</summary>
		private System.Guid _TenantUuidField;
		/// <summary>Gets or sets the DeviceUuid field.</summary>
		private System.Guid _DeviceUuidField;
		/// <summary>Gets or sets the SequenceNumber field.</summary>
		private long _SequenceNumberField;
		/// <summary>Gets or sets the CustomerUuid field.</summary>
		private System.Guid? _CustomerUuidField;
		/// <summary>Gets or sets the EvaluatedResourceType field.</summary>
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _EvaluatedResourceTypeField;
		#endregion
		#region properties
		#region TenantUuid
		/// <summary>Gets or sets the TenantUuid.</summary>
		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid
		{
			get { return this._TenantUuidField; }
			set { this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false); }
		}


		[Alias("tenant_uuid", IsNullable=false)]
		[ProtoMember(1, IsRequired=false, Name="tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>(); }
			set { this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}
		#endregion
		#region DeviceUuid
		/// <summary>Gets or sets the DeviceUuid.</summary>
		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid DeviceUuid
		{
			get { return this._DeviceUuidField; }
			set { this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, isNullable: false); }
		}


		[Alias("device_uuid", IsNullable=false)]
		[ProtoMember(2, IsRequired=false, Name="device_uuid")]
		[JsonProperty("device_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public string SerializedDeviceUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? DefaultValue.For<string>(); }
			set { this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}
		#endregion
		#region SequenceNumber
		/// <summary>Gets or sets the SequenceNumber.</summary>


		[Alias("sequence_number", IsNullable=false)]
		[ProtoMember(3, IsRequired=false, Name="sequence_number")]
		[JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get { return this._SequenceNumberField; }
			set { this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false); }
		}
		#endregion
		#region CustomerUuid
		/// <summary>Gets or sets the CustomerUuid.</summary>
		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? CustomerUuid
		{
			get { return this._CustomerUuidField; }
			set { this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true); }
		}


		[Alias("customer_uuid", IsNullable=true)]
		[ProtoMember(4, IsRequired=false, Name="customer_uuid")]
		[NullWrappedValue]
		[JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); }
			set { this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}
		#endregion
		#region EvaluatedResourceType
		/// <summary>Gets or sets the EvaluatedResourceType.</summary>


		[Alias("evaluated_resource_type", IsNullable=false)]
		[ProtoMember(5, IsRequired=false, Name="evaluated_resource_type")]
		[JsonProperty("evaluated_resource_type")]
		[System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType EvaluatedResourceType
		{
			get { return this._EvaluatedResourceTypeField; }
			set { this._EvaluatedResourceTypeField = Validator.ValidateAndReturn(this, "evaluated_resource_type", value, isNullable: false); }
		}
		#endregion

		#region IValidatableInternal members
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
		#endregion
		#region operators
		#region ==
		/// <summary>Performs an equality comparison on two instances of DeviceEntitlementsTouch.</summary>
		/// <param name="left">The first instance of DeviceEntitlementsTouch to compare.</param>
		/// <param name="right">The second instance of DeviceEntitlementsTouch to compare.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public static bool operator==(DeviceEntitlementsTouch left, DeviceEntitlementsTouch right)
		{
			return object.Equals(left, right);
		}
		#endregion
		#region !=
		/// <summary>Performs an inequality comparison on two instances of DeviceEntitlementsTouch.</summary>
		/// <param name="left">The first instance of DeviceEntitlementsTouch to compare.</param>
		/// <param name="right">The second instance of DeviceEntitlementsTouch to compare.</param>
		/// <returns><c>true</c> if the two are not considered equal, <c>false</c> otherwise.</returns>
		public static bool operator!=(DeviceEntitlementsTouch left, DeviceEntitlementsTouch right)
		{
			return !object.Equals(left, right);
		}
		#endregion
		#endregion
		#region methods
		#region IEquatable<DeviceEntitlementsTouch>
		/// <summary>Tests for equality against another instance of DeviceEntitlementsTouch.</summary>
		/// <param name="other">The object to compare against.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public bool Equals(DeviceEntitlementsTouch other)
		{
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		#endregion
		#region override object.Equals
		/// <summary>Tests for equality against another instance of DeviceEntitlementsTouch.</summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as DeviceEntitlementsTouch);
		}
		#endregion
		#region override object.GetHashCode
		/// <summary>Gets the hash code.</summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			return this.GetUniqueKeys().GetHashCode();
		}
		#endregion

		#region IValidatable members
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, groupName: groupName);
		}
		#endregion

		/// <summary>
		/// Gets an anonymous set of properties whose values are defined by this entity type,<br/>
		/// corresponding to the fields and/or properties annotated as either unique keys or entity IDs.<br/>
		/// These properties are intended for internal use only, such as for establishing entity equality.
		/// </summary>
		/// <returns>An anonymous object with only the properties corresponding to the unique keys defined by this type.</returns>
		private object GetUniqueKeys()
		{
			return new
			{
				this.TenantUuid,
				this.DeviceUuid,
				this.SequenceNumber,
				this.CustomerUuid,
				this.EvaluatedResourceType,
			};
		}
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.DeviceUuid = value.DeviceUuid;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
			this.EvaluatedResourceType = value.EvaluatedResourceType;
		}
		#endregion
	}
	#endregion
}
