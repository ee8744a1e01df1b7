/*
 * ContentRepositoryStatistics is a record bound to a schema. It pairs a tenant and a customer,
 * both required Guids, with an int count, and serializes through Newtonsoft.Json, System.Text.Json
 * and protobuf-net under snake_case wire names. Each Guid sits in a property that JSON ignores,
 * while a string twin converts it through ConvertLogicalType for the wire. All setters, including
 * those reached during deserialization, send values through Validator.ValidateAndReturn with the
 * wire name and false as the nullable flag. Equality and hashing compare all three values, count
 * included.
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
    /// With UseProtoMembersOnly, protobuf-net encodes only the members tagged ProtoMember, which
    /// are the two string twins and Count.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_repository_statistics", SchemaUri = "avro://uem/content_repository_statistics")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemContentRepositoryStatistics", Origin = "uem.content_repository_statistics.proto")]
    public sealed class ContentRepositoryStatistics : global::System.IEquatable<ContentRepositoryStatistics>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IContentEvent, IValidatable, IValidatableInternal
    {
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
                // ValidateAndReturn decides the stored value, and this backing field is written
                // nowhere else in the class.
                _TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryStatistics, global::System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // A null conversion result is replaced by the default string, which keeps this
                // required field non-null on the wire.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>();
            }
            set
            {
                var from = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                // When parsing yields null, the Guid default is stored, and it still goes through
                // the validating TenantUuid setter.
                this.TenantUuid = from ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
            }
        }
        /// <summary>
        /// The customer is required here, unlike the nullable customer of ContentRepositoryDelete,
        /// so it gets the same default fallbacks as the tenant.
        /// </summary>
        private global::System.Guid _CustomerUuidField;
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryStatistics, global::System.Guid>(this, "customer_uuid", value, false);
            }
        }
        /// <summary>
        /// This is protobuf field 2; changing the number or name alters the encoding that existing
        /// payloads rely on.
        /// </summary>
        [Alias("customer_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "customer_uuid")]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>();
            }
            set
            {
                var from = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                this.CustomerUuid = from ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
            }
        }
        private int _CountField;
        /// <summary>
        /// An int needs no conversion, so Count carries the wire attributes itself on field 3.
        /// </summary>
        [Alias("count", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "count")]
        [global::Newtonsoft.Json.JsonProperty("count")]
        [global::System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count
        {
            get
            {
                return _CountField;
            }
            set
            {
                _CountField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ContentRepositoryStatistics, System.Int32>(this, "count", value, false);
            }
        }
        /// <summary>
        /// This dictionary starts empty for each instance and is reachable only through
        /// IValidatableInternal.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Two nulls compare equal and a single null compares unequal; otherwise the instance
        /// Equals decides.
        /// </summary>
        public static bool operator ==(ContentRepositoryStatistics left, ContentRepositoryStatistics right)
        {
            return object.Equals((object)left, (object) right);
        }
        public static bool operator !=(ContentRepositoryStatistics left, ContentRepositoryStatistics right)
        {
            return !object.Equals((object)left, (object) right);
        }
        /// <summary>
        /// Two statistics objects for the same tenant and customer are unequal when their counts
        /// differ, for example Count 5 against Count 6.
        /// </summary>
        public bool Equals(ContentRepositoryStatistics other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as ContentRepositoryStatistics);
        /// <summary>
        /// The hash uses the same key values as Equals, so setting any of them changes the hash.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
        {
              // Returns whatever Validator.ConvertErrorMap builds from this instance, a null
              // second argument and the group name.
              return Validator.ConvertErrorMap<ContentRepositoryStatistics>(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return new { TenantUuid, CustomerUuid, Count };
        }
        /// <summary>
        /// Dynamic member lookup means a source object without TenantUuid, CustomerUuid or Count
        /// fails at run time, and every assignment runs through the validating setters.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            TenantUuid = ((dynamic) value).TenantUuid;
            CustomerUuid = ((dynamic) value).CustomerUuid;
            Count = ((dynamic) value).Count;
        }
    }
}
