namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;
    using ProtoBuf;

    [ProtoContract(UseProtoMembersOnly = true, Name = "UemBookDeveloper", Origin = "uem.book.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class BookDeveloper: 
            IEntity,
            IBookEntity,
            IValidatable,
            IValidatableInternal,
            IEquatable<BookDeveloper> {
        private string _NameField;
        private string _BookAddressField;
        private string _BookNumberField;

        [Alias("name", IsNullable = true)]
        [ProtoMember(1, Name = "name")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [JsonProperty("name")]
        public string Name {  
            get {
                return this._NameField;
            }
            set {
                this._NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: true);
            }
        }

        [Alias("book_address", IsNullable = true)]
        [ProtoMember(2, Name = "book_address")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("book_address")]
        [JsonProperty("book_address")]
        public string BookAddress {  
            get {
                return this._BookAddressField;
            }
            set {
                this._BookAddressField = Validator.ValidateAndReturn(this, "book_address", value, isNullable: true);
            }
        }

        [Alias("book_number", IsNullable = true)]
        [ProtoMember(3, Name = "book_number")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("book_number")]
        [JsonProperty("book_number")]
        public string BookNumber {  
            get {
                return this._BookNumberField;
            }
            set {
                this._BookNumberField = Validator.ValidateAndReturn(this, "book_number", value, isNullable: true);
            }
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(BookDeveloper left, BookDeveloper right) => object.Equals(left, right);

        public static bool operator !=(BookDeveloper left, BookDeveloper right) => !object.Equals(left, right);

        public bool Equals(BookDeveloper other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) {
            return Equals(obj as BookDeveloper);
        }

        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return (Name, BookAddress, BookNumber);
        }

        private void SetUniqueKeys(dynamic value) {
            Name = value.Name;
            BookAddress = value.BookAddress;
            BookNumber = value.BookNumber;
        }
    }
}
