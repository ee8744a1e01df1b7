using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(Name = "UemContentCreate", UseProtoMembersOnly = true, Origin = "uem.content_create.proto")]
    [Alias("uem.content_create", SchemaUri = "avro://uem/content_create")]
    public sealed class ContentCreate : IEquatable<ContentCreate>, IContentEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Content _ContentField;
        [ProtoBuf.ProtoMember(1,Name = @"content" )]
        [Alias("content", IsNullable = false)]
        [JsonProperty("content")]
        [JsonPropertyName("content")]
        public Content Content
        {
            get
            {
                return _ContentField;
            }

            set
            {
                _ContentField = Validator.ValidateAndReturn(this, "content", value, false);
            }

        }

        private long _SequenceNumberField;
        [ProtoBuf.ProtoMember(2,Name = @"sequence_number" )]
        [Alias("sequence_number", IsNullable = false)]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }

            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }

        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(ContentCreate left, ContentCreate right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ContentCreate left, ContentCreate right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ContentCreate other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ContentCreate);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { Content = this.Content, SequenceNumber = this.SequenceNumber, };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.Content = value.Content;
            this.SequenceNumber = value.SequenceNumber;
        }
    }
}
