using System; using System.Collections.Immutable; using System.Runtime.Serialization; using ProtoBuf; using Avro; using Avro.Specific; using Newtonsoft.Json;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
#region Schema LanvaRen.UEM.V1.proto.DeviceEvaluationRequest
	/// <summary>
	/// Data for all Entitlements Resource evaluations for a Device.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.device_evaluation_request", SchemaUri="avro://uem/device_evaluation_request")]
	[ProtoContract(UseProtoMembersOnly=true, Name="UemDeviceEvaluationRequest", Origin="uem.device_evaluation_request.proto")]
	public sealed class DeviceEvaluationRequest : System.IComparable<DeviceEvaluationRequest>, System.IEquatable<DeviceEvaluationRequest>, IDeviceEvent, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		#region fields
		/// <summary>Gets or sets the TenantUuid field.</summary>
		private System.Guid _TenantUuidField;
		/// <summary>Gets or sets the DeviceUuid field.</summary>
		private System.Guid _DeviceUuidField;
		/// <summary>Gets or sets the UserUuid field.</summary>
		private System.Guid _UserUuidField;
		/// <summary>Gets or sets the DeviceType field.</summary>
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
		/// <summary>Gets or sets the NotifyDevice field.</summary>
		private bool _NotifyDeviceField;
		/// <summary>Gets or sets the Target field.</summary>
		private string _TargetField;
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
		#region UserUuid
		/// <summary>Gets or sets the UserUuid.</summary>
		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid UserUuid
		{
			get { return this._UserUuidField; }
			set { this._UserUuidField = Validator.ValidateAndReturn(this, "user_uuid", value, isNullable: false); }
		}


		[Alias("user_uuid", IsNullable=false)]
		[ProtoMember(3, IsRequired=false, Name="user_uuid")]
		[JsonProperty("user_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("user_uuid")]
		public string SerializedUserUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(this.UserUuid) ?? DefaultValue.For<string>(); }
			set { this.UserUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}
		#endregion
		#region DeviceType
		/// <summary>Gets or sets the DeviceType.</summary>


		[Alias("device_type", IsNullable=false)]
		[ProtoMember(4, IsRequired=false, Name="device_type")]
		[JsonProperty("device_type")]
		[System.Text.Json.Serialization.JsonPropertyName("device_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
		{
			get { return this._DeviceTypeField; }
			set { this._DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, isNullable: false); }
		}
		#endregion
		#region NotifyDevice
		/// <summary>Gets or sets the NotifyDevice.</summary>


		[Alias("notify_device", IsNullable=false)]
		[ProtoMember(5, IsRequired=false, Name="notify_device")]
		[JsonProperty("notify_device")]
		[System.Text.Json.Serialization.JsonPropertyName("notify_device")]
		public bool NotifyDevice
		{
			get { return this._NotifyDeviceField; }
			set { this._NotifyDeviceField = Validator.ValidateAndReturn(this, "notify_device", value, isNullable: false); }
		}
		#endregion
		#region Target
		/// <summary>
		/// Gets or sets the Target.<br/>
		/// Short-hand for only evaluating a single resource, and not notifying the device.<br/>
		/// When this field is provided, make sure <see cref="NotifyDevice" /> is explicitly set to false.
		/// </summary>


		[Alias("target", IsNullable=true)]
		[ProtoMember(6, IsRequired=false, Name="target")]
		[NullWrappedValue]
		[JsonProperty("target")]
		[System.Text.Json.Serialization.JsonPropertyName("target")]
		public string Target
		{
			get { return this._TargetField; }
			set { this._TargetField = Validator.ValidateAndReturn(this, "target", value, isNullable: true); }
		}
		#endregion

		#region IValidatableInternal members
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
		#endregion
		#region operators
		#region ==
		/// <summary>Performs an equality comparison on two instances of DeviceEvaluationRequest.</summary>
		/// <param name="left">The first instance of DeviceEvaluationRequest to compare.</param>
		/// <param name="right">The second instance of DeviceEvaluationRequest to compare.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public static bool operator==(DeviceEvaluationRequest left, DeviceEvaluationRequest right)
		{
			return object.Equals(left, right);
		}
		#endregion
		#region !=
		/// <summary>Performs an inequality comparison on two instances of DeviceEvaluationRequest.</summary>
		/// <param name="left">The first instance of DeviceEvaluationRequest to compare.</param>
		/// <param name="right">The second instance of DeviceEvaluationRequest to compare.</param>
		/// <returns><c>true</c> if the two are not considered equal, <c>false</c> otherwise.</returns>
		public static bool operator!=(DeviceEvaluationRequest left, DeviceEvaluationRequest right)
		{
			return !object.Equals(left, right);
		}
		#endregion
		#endregion
		#region methods
		#region IComparable<DeviceEvaluationRequest>
		/// <summary>Compares the fields of this instance of DeviceEvaluationRequest.</summary>
		/// <param name="other">The other instance of DeviceEvaluationRequest to compare against.</param>
		/// <returns>Less than zero if this record sorts before the other, greater than zero if it sorts after, or zero if it is equal.</returns>
		public int CompareTo(DeviceEvaluationRequest other)
		{
			if (other == null) return 1;
			var ck = 0;
			ck = this.TenantUuid.CompareTo(other.TenantUuid);
			if (ck != 0) return ck;
			ck = this.DeviceUuid.CompareTo(other.DeviceUuid);
			if (ck != 0) return ck;
			return 0;
		}
		#endregion
		#region IEquatable<DeviceEvaluationRequest>
		/// <summary>Tests for equality against another instance of DeviceEvaluationRequest.</summary>
		/// <param name="other">The object to compare against.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public bool Equals(DeviceEvaluationRequest other)
		{
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		#endregion
		#region override object.Equals
		/// <summary>Tests for equality against another instance of DeviceEvaluationRequest.</summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns><c>true</c> if the two are considered equal, <c>false</c> otherwise.</returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as DeviceEvaluationRequest);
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
			};
		}
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.DeviceUuid = value.DeviceUuid;
		}
		#endregion
	}
	#endregion
}
