namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using global::Avro;
    using global::Avro.Specific;
    using ProtoBuf;

    [Alias("uem.product_full_state", SchemaUri = "avro://uem/product_full_state")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemProductFullState", Origin = "uem.product_full_state.proto", UseProtoMembersOnly = true)]
    public sealed class ProductFullState : EventNs.IFullStateEvent, IEquatable<ProductFullState>, IEvent, IProductEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        private Guid _ProductUuidField;
        private IList<EventNs.AttributeChange> _AttributesField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get { return _TenantUuidField; }
            set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set
            {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = val != null ? val.GetValueOrDefault() : DefaultValue.For<Guid>();
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid ProductUuid
        {
            get { return _ProductUuidField; }
            set { _ProductUuidField = Validator.ValidateAndReturn(this, "product_uuid", value, false); }
        }

        [Alias("product_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "product_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("product_uuid")]
        [Newtonsoft.Json.JsonProperty("product_uuid")]
        public string SerializedProductUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(ProductUuid) ?? DefaultValue.For<string>(); }
            set
            {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                ProductUuid = val != null ? val.GetValueOrDefault() : DefaultValue.For<Guid>();
            }
        }

        [Alias("attributes", IsNullable = false)]
        [ProtoMember(3, Name = "attributes")]
        [System.Text.Json.Serialization.JsonPropertyName("attributes")]
        [Newtonsoft.Json.JsonProperty("attributes")]
        public IList<EventNs.AttributeChange> Attributes
        {
            get { return _AttributesField; }
            set { _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false); }
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        public long SequenceNumber
        {
            get { return _SequenceNumberField; }
            set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get { return _CustomerUuidField; }
            set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ProductFullState left, ProductFullState right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ProductFullState left, ProductFullState right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ProductFullState other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProductFullState);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { TenantUuid, ProductUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            ProductUuid = value.ProductUuid;
            Attributes = value.Attributes;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
