using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using Avro;
using LanvaRen.UEM.Messaging;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.user_group_create", SchemaUri = "avro://uem/user_group_create")]
    [ProtoContract(Name = "UemUserGroupCreate", UseProtoMembersOnly=true, Origin="uem.user_group_create.proto")]
    public sealed class UserGroupCreate: IEquatable<UserGroupCreate>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private UserGroup _UserGroupField;
        private Int64 _SequenceNumberField;

        [Alias("user_group", IsNullable=false)]
        [ProtoMember(1, Name = "user_group")]
        [System.Text.Json.Serialization.JsonPropertyName("user_group")]
        [Newtonsoft.Json.JsonProperty("user_group")]
        public UserGroup UserGroup
        {
            get { return _UserGroupField; }
            set { _UserGroupField = Validator.ValidateAndReturn<UserGroupCreate, UserGroup>(this, "user_group", value, false); }
        }

        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(2, Name = "sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        public Int64 SequenceNumber
        {
            get { return _SequenceNumberField; }
            set { _SequenceNumberField = Validator.ValidateAndReturn<UserGroupCreate, Int64>(this, "sequence_number", value, false); }
        }
        IDictionary<String, Object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
        public static bool operator == (UserGroupCreate left, UserGroupCreate right) => object.Equals(left, right);
        public static bool operator != (UserGroupCreate left, UserGroupCreate right) => !object.Equals(left, right);
        public bool Equals(UserGroupCreate? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object? obj) => Equals(obj as UserGroupCreate);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap<UserGroupCreate>(this, null, groupName);
        private object GetUniqueKeys() => new { UserGroup, SequenceNumber };
        private void SetUniqueKeys(dynamic value)
        {
            UserGroup = value.UserGroup;
            SequenceNumber = value.SequenceNumber;
        }
    }
}
