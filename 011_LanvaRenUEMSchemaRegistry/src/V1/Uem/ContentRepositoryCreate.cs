#pragma warning disable 649, 793, 8603, 8625, 8632, 8765

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Dynamic;
    using Newtonsoft.Json;
    using ProtoBuf;
    using static Validator;
    using STJ=System.Text.Json.Serialization;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_repository_create", SchemaUri = @"avro://uem/content_repository_create")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemContentRepositoryCreate", Origin = "uem.content_repository_create.proto")]
    public sealed class ContentRepositoryCreate : IEquatable<ContentRepositoryCreate>, IContentEvent, IEvent, IValidatable, IValidatableInternal
    {
        private ContentRepository _ContentField;
        private long _SequenceNumberField;

        [Alias(@"content", IsNullable=false)]
        [ProtoMember(1, Name = "content")]
        [JsonProperty("content"), STJ::JsonPropertyName("content")]
        public ContentRepository Content
        {
            get { return _ContentField; }            
            set { _ContentField = Validator.ValidateAndReturn(this, "content", value, isNullable: false); }
        }
        [Alias(@"sequence_number", IsNullable=false)]
        [ProtoMember(2, Name = "sequence_number")]
        [JsonProperty("sequence_number"), STJ::JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get { return _SequenceNumberField; }            
            set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false); }
        }
        IDictionary<String, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(ContentRepositoryCreate left, ContentRepositoryCreate right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(ContentRepositoryCreate left, ContentRepositoryCreate right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(ContentRepositoryCreate other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as ContentRepositoryCreate);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<String, object> IValidatable.Validate(String groupName)
        {
            return Validator.ConvertErrorMap<ContentRepositoryCreate>(this, groupName: groupName);
        }

        private Object GetUniqueKeys()
        {
            return new
            {
                Content, 
                SequenceNumber
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            Content = value.Content;
            SequenceNumber = value.SequenceNumber;
        }
    }
}
