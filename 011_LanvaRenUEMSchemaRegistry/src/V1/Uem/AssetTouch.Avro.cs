namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.asset_touch", SchemaUri = "avro://uem/asset_touch")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemAssetTouch", Origin = "uem.asset_touch.proto")]
	public sealed class AssetTouch : System.IEquatable<AssetTouch>, IAssetEvent, IEvent, IValidatable, IValidatableInternal
	{
		private System.Guid _TenantUuidField;
		private System.Guid _AssetUuidField;
		private long _SequenceNumberField;
		private System.Guid? _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn<AssetTouch, System.Guid>(this, "tenant_uuid", value, false); }
		}

		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
		[Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
			set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid AssetUuid
		{
			get { return _AssetUuidField; }
			set { _AssetUuidField = Validator.ValidateAndReturn<AssetTouch, System.Guid>(this, "asset_uuid", value, false); }
		}

		[Alias("asset_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMemberAttribute(2, Name = "asset_uuid")]
		[Newtonsoft.Json.JsonPropertyAttribute("asset_uuid")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("asset_uuid")]
		public string SerializedAssetUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(AssetUuid) ?? DefaultValue.For<string>(); }
			set { AssetUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMemberAttribute(3, Name = "sequence_number")]
		[Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		public long SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn<AssetTouch, long>(this, "sequence_number", value, false); }
		}

		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid? CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn<AssetTouch, System.Guid?>(this, "customer_uuid", value, true); }
		}

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMemberAttribute(4, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValueAttribute]
		[Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}

		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(AssetTouch left, AssetTouch right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(AssetTouch left, AssetTouch right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(AssetTouch other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AssetTouch);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<AssetTouch>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { TenantUuid, AssetUuid, SequenceNumber, CustomerUuid };
		}

		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			AssetUuid = value.AssetUuid;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
