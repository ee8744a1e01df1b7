#pragma warning disable RCS1130
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.product_update", SchemaUri = "avro://uem/product_update")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemProductUpdate", Origin = "uem.product_update.proto")]
public sealed class ProductUpdate : IUpdateEvent, IEquatable<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate>, IEvent, IProductEvent, IValidatable, IValidatableInternal
{
	#region Properties

	private Guid _TenantUuidField;

	[JsonIgnore]
	[System.Text.Json.Serialization.JsonIgnore]
	public Guid TenantUuid
	{
		get { return _TenantUuidField; }
		set { _TenantUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate, Guid>(this, "tenant_uuid", value, isNullable: false); }
	}

	[Alias("tenant_uuid", IsNullable = false)]
	[ProtoMember(1, Name = "tenant_uuid")]
	[JsonProperty("tenant_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
	public string SerializedTenantUuid
	{
		get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
		set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
	}

	private Guid _ProductUuidField;

	[JsonIgnore]
	[System.Text.Json.Serialization.JsonIgnore]
	public Guid ProductUuid
	{
		get { return _ProductUuidField; }
		set { _ProductUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate, Guid>(this, "product_uuid", value, isNullable: false); }
	}

	[Alias("product_uuid", IsNullable = false)]
	[ProtoMember(2, Name = "product_uuid")]
	[JsonProperty("product_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("product_uuid")]
	public string SerializedProductUuid
	{
		get { return ConvertLogicalType.ToSerializedUuid(ProductUuid) ?? DefaultValue.For<string>(); }
		set { ProductUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
	}

	private IList<AttributeChange> _ChangesField;

	[Alias("changes", IsNullable = false)]
	[ProtoMember(3, Name = "changes")]
	[JsonProperty("changes")]
	[System.Text.Json.Serialization.JsonPropertyName("changes")]
	public IList<AttributeChange> Changes
	{
		get { return _ChangesField; }
		set { _ChangesField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate, IList<AttributeChange>>(this, "changes", value, isNullable: false); }
	}

	private long _SequenceNumberField;

	[Alias("sequence_number", IsNullable = false)]
	[ProtoMember(4, Name = "sequence_number")]
	[JsonProperty("sequence_number")]
	[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
	public long SequenceNumber
	{
		get { return _SequenceNumberField; }
		set { _SequenceNumberField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate, long>(this, "sequence_number", value, isNullable: false); }
	}

	private Guid? _CustomerUuidField;

	[JsonIgnore]
	[System.Text.Json.Serialization.JsonIgnore]
	public Guid? CustomerUuid
	{
		get { return _CustomerUuidField; }
		set { _CustomerUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate, Guid?>(this, "customer_uuid", value, isNullable: true); }
	}

	[Alias("customer_uuid", IsNullable = true)]
	[ProtoMember(5, Name = "customer_uuid")]
	[NullWrappedValue]
	[JsonProperty("customer_uuid")]
	[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
	public string? SerializedCustomerUuid
	{
		get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
		set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
	}

	IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
	#endregion Properties

	#region Equals and Hashing

	public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate left, LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate right) => Equals(left, right);
	public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate left, LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate right) => !Equals(left, right);
	public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate other) => other is not null && GetUniqueKeys().Equals(other!.GetUniqueKeys());
	public override bool Equals(object obj) => Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate);
	public override int GetHashCode() => GetUniqueKeys().GetHashCode();
	IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap<LanvaRen.UEM.SchemaRegistry.V1.Uem.ProductUpdate>(this, null, groupName: groupName);
	#endregion Equals and Hashing

	#region Schema

	private object GetUniqueKeys() => new { TenantUuid, ProductUuid, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid };
	private void SetUniqueKeys(object value)
	{
		TenantUuid = ((dynamic)value).TenantUuid;
		ProductUuid = ((dynamic)value).ProductUuid;
		Changes = ((dynamic)value).Changes;
		SequenceNumber = ((dynamic)value).SequenceNumber;
		CustomerUuid = ((dynamic)value).CustomerUuid;
	}

	#endregion
}
#pragma warning restore
