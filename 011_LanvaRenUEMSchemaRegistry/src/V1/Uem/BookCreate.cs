#pragma warning disable 1591, 8019, 8609, 8632, 8765, 8601
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::Avro;
    using global::ProtoBuf;
    using global::Newtonsoft.Json;
    using global::System.Text.Json.Serialization;

    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.book_create", SchemaUri = "avro://uem/book_create")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemBookCreate", Origin = "uem.book_create.proto")]
    public sealed class BookCreate : System.IEquatable<BookCreate>, IBookEvent, IEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Book _BookField;
        /// <summary>
        /// Aggregated set of Book primitives, mandatory.
        /// </summary>
        [Alias("book", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name = "book")]
        [global::Newtonsoft.Json.JsonProperty("book")]
        [global::System.Text.Json.Serialization.JsonPropertyName("book")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Book Book
        {
            get => _BookField;
            set { _BookField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "book", value, false); }
        }

        private long _SequenceNumberField;
        /// <summary>
        /// Book sequence number.
        /// </summary>
        [Alias("sequence_number", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set { _SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false); }
        }
        IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
        public static bool operator==(BookCreate left, BookCreate right) => object.Equals(left, right);
        public static bool operator!=(BookCreate left, BookCreate right) => !object.Equals(left, right);
        public bool Equals(BookCreate other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => this.Equals(obj as BookCreate);
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { Book, SequenceNumber };
        private void SetUniqueKeys(dynamic value)
        {
            this.Book = value.Book;
            this.SequenceNumber = value.SequenceNumber;
        }
    }
}
#pragma warning restore 1591
