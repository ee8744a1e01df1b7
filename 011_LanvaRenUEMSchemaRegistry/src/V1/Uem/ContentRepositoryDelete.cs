/*
 * ContentRepositoryDelete is a record bound to a schema. It holds four values (tenant, content
 * repository, sequence number and an optional customer) and serializes through Newtonsoft.Json,
 * System.Text.Json and protobuf-net under snake_case wire names. Each Guid sits in a typed
 * property that JSON ignores, and a string twin converts it through ConvertLogicalType on every
 * read and write for the wire. Every setter sends its value through Validator.ValidateAndReturn
 * with the wire name and a nullable flag, so values that arrive by deserialization take the same
 * path. Equality and hashing compare all four values through one anonymous key object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Immutable;
using Avro;
using ProtoBuf;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// UseProtoMembersOnly limits protobuf-net to members tagged ProtoMember, so only the string
    /// twins and SequenceNumber reach the protobuf wire; the Guid properties never do.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_repository_delete", SchemaUri = "avro://uem/content_repository_delete")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemContentRepositoryDelete", Origin = "uem.content_repository_delete.proto")]
    public sealed class ContentRepositoryDelete : global::System.IEquatable<ContentRepositoryDelete>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IContentEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Written only by the setter below, after ValidateAndReturn has produced the value; the
        /// getter returns it unchanged.
        /// </summary>
        private global::System.Guid _TenantUuidField;
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                // The false flag matches IsNullable = false on the wire alias, and whatever
                // ValidateAndReturn returns is what gets stored.
                _TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryDelete, global::System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        /// <summary>
        /// The wire name and protobuf field 1 belong to this string twin, so renaming or
        /// renumbering it changes the encoded form that existing payloads use.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // If the conversion yields null, the default string from DefaultValue is emitted
                // instead, so this required field never goes out as null.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>();
            }
            set
            {
                // Parsing happens first; a null parse result falls back to the Guid default before
                // the validating TenantUuid setter runs.
                var from = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = from ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
            }
        }
        private global::System.Guid _ContentRepositoryUuidField;
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid ContentRepositoryUuid
        {
            get
            {
                return _ContentRepositoryUuidField;
            }
            set
            {
                _ContentRepositoryUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryDelete, global::System.Guid>(this, "content_repository_uuid", value, false);
            }
        }
        /// <summary>
        /// This follows the same conversion and fallback pattern as the tenant twin, on protobuf
        /// field 2.
        /// </summary>
        [Alias("content_repository_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "content_repository_uuid")]
        [global::Newtonsoft.Json.JsonProperty("content_repository_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("content_repository_uuid")]
        public string SerializedContentRepositoryUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.ContentRepositoryUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>();
            }
            set
            {
                var from = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                this.ContentRepositoryUuid = from ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
            }
        }
        private long _SequenceNumberField;
        /// <summary>
        /// As a plain long this value needs no string twin and carries the wire attributes itself.
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }
            set
            {
                _SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryDelete, long>(this, "sequence_number", value, false);
            }
        }
        private global::System.Nullable<global::System.Guid> _CustomerUuidField;
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                // The true flag matches IsNullable = true, so null is a legitimate stored value
                // here.
                _CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryDelete, global::System.Nullable<global::System.Guid>>(this, "customer_uuid", value, true);
            }
        }
        /// <summary>
        /// Unlike the required Guid twins, neither direction substitutes a default here: the getter
        /// returns ToSerializedUuid's result as is, and a null parse result leaves CustomerUuid
        /// null.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                var from = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                this.CustomerUuid = from;
            }
        }
        /// <summary>
        /// This per-instance dictionary is reachable only through the IValidatableInternal
        /// interface and starts empty for each new object.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// object.Equals returns true for two nulls and false when exactly one side is null;
        /// otherwise it calls the instance Equals. Comparing with null therefore never dereferences
        /// it.
        /// </summary>
        public static bool operator ==(ContentRepositoryDelete left, ContentRepositoryDelete right)
        {
            return object.Equals((object)left, (object) right);
        }
        public static bool operator !=(ContentRepositoryDelete left, ContentRepositoryDelete right)
        {
            return !object.Equals((object)left, (object) right);
        }
        /// <summary>
        /// Anonymous types compare property by property, so two events are equal only when tenant,
        /// repository, sequence number and customer all match, and a null CustomerUuid equals only
        /// another null.
        /// </summary>
        public bool Equals(ContentRepositoryDelete other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as ContentRepositoryDelete);
        /// <summary>
        /// The hash is built from the same four values, so setting any of them changes the hash of
        /// an instance already held in a hashed collection.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
        {
              // Hands this instance, a null second argument and the group name to
              // Validator.ConvertErrorMap and returns its immutable result.
              return Validator.ConvertErrorMap<ContentRepositoryDelete>(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return new { TenantUuid, ContentRepositoryUuid, SequenceNumber, CustomerUuid };
        }
        /// <summary>
        /// Members are read by name through dynamic binding. Any object with these four properties
        /// works, a missing one fails at run time, and each assignment goes through the validating
        /// setters in the order listed.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            TenantUuid = ((dynamic) value).TenantUuid;
            ContentRepositoryUuid = ((dynamic) value).ContentRepositoryUuid;
            SequenceNumber = ((dynamic) value).SequenceNumber;
            CustomerUuid = ((dynamic) value).CustomerUuid;
        }
    }
}
