using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Avro;
using Avro.Generic;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using System.Text.Json.Serialization;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[Alias("uem.asset_full_state", SchemaUri = "avro://uem/asset_full_state")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemAssetFullState", Origin = "uem.asset_full_state.proto")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class AssetFullState : IFullStateEvent, IEquatable<AssetFullState>, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid {
						get { return _TenantUuidField; }
						set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value); }
		}
		
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid {
						get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
						set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
		}
		
		private Guid _AssetUuidField;

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid AssetUuid {
						get { return _AssetUuidField; }
						set { _AssetUuidField = Validator.ValidateAndReturn(this, "asset_uuid", value); }
		}
		
		[Alias("asset_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "asset_uuid")]
		[JsonProperty("asset_uuid")]
		[JsonPropertyName("asset_uuid")]
		public string SerializedAssetUuid {
						get { return ConvertLogicalType.ToSerializedUuid(AssetUuid) ?? DefaultValue.For<string>(); }
						set { AssetUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
		}
		
		private IList<AttributeChange> _AttributesField;

		[Alias("attributes", IsNullable = false)]
		[ProtoMember(3, Name = "attributes")]
		[JsonProperty("attributes")]
		[JsonPropertyName("attributes")]
		public IList<AttributeChange> Attributes {
						get { return _AttributesField; }
						set { _AttributesField = Validator.ValidateAndReturn(this, "attributes", value); }
		}
		
		private long _SequenceNumberField;

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(4, Name = "sequence_number")]
		[JsonProperty("sequence_number")]
		[JsonPropertyName("sequence_number")]
		public long SequenceNumber {
						get { return _SequenceNumberField; }
						set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value); }
		}
		
		private Guid? _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid {
						get { return _CustomerUuidField; }
						set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true); }
		}
		
		[Alias("customer_uuid", IsNullable = true)]
		[NullWrappedValue]
		[ProtoMember(5, Name = "customer_uuid")]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid {
						get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
						set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}
		

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(AssetFullState left, AssetFullState right) => object.Equals(left, right);
		public static bool operator !=(AssetFullState left, AssetFullState right) => !object.Equals(left, right);

		public bool Equals(AssetFullState other)
			=> (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
	
		public override bool Equals(object obj) => Equals(obj as AssetFullState);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
			=> Validator.ConvertErrorMap(this, groupName: groupName);

		private object GetUniqueKeys() =>
			new
			{
				TenantUuid,
				AssetUuid,
				Attributes = CollectionKey.Of(Attributes),
				SequenceNumber,
				CustomerUuid,
			};
		
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			AssetUuid = value.AssetUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
