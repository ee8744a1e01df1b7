namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;
    using ProtoBuf;

    [ProtoContract(UseProtoMembersOnly = true, Name = "UemBookCost", Origin = "uem.book.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class BookCost: 
            IEntity,
            IBookEntity,
            IValidatable,
            IValidatableInternal,
            IEquatable<BookCost> {
        private string _CurrencyField;
        private double _ValueField;
        private string _ChargeCenterField;

        [Alias("currency", IsNullable = false)]
        [ProtoMember(1, Name = "currency")]
        [System.Text.Json.Serialization.JsonPropertyName("currency")]
        [JsonProperty("currency")]
        public string Currency {  
            get {
                return this._CurrencyField;
            }
            set {
                this._CurrencyField = Validator.ValidateAndReturn(this, "currency", value, isNullable: false);
            }
        }

        [Alias("value", IsNullable = false)]
        [ProtoMember(2, Name = "value")]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        [JsonProperty("value")]
        public double Value {  
            get {
                return this._ValueField;
            }
            set {
                this._ValueField = Validator.ValidateAndReturn(this, "value", value, isNullable: false);
            }
        }

        [Alias("charge_center", IsNullable = true)]
        [ProtoMember(3, Name = "charge_center")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("charge_center")]
        [JsonProperty("charge_center")]
        public string ChargeCenter {  
            get {
                return this._ChargeCenterField;
            }
            set {
                this._ChargeCenterField = Validator.ValidateAndReturn(this, "charge_center", value, isNullable: true);
            }
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(BookCost left, BookCost right) => object.Equals(left, right);

        public static bool operator !=(BookCost left, BookCost right) => !object.Equals(left, right);

        public bool Equals(BookCost other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) {
            return Equals(obj as BookCost);
        }

        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return (Currency, Value, ChargeCenter);
        }

        private void SetUniqueKeys(dynamic value) {
            Currency = value.Currency;
            Value = value.Value;
            ChargeCenter = value.ChargeCenter;
        }
    }
}
