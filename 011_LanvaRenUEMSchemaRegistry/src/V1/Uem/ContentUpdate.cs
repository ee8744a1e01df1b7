using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Avro.Specific;
using ProtoBuf;
using NewtonsoftJsonSerialization = Newtonsoft.Json.JsonIgnoreAttribute;
using NewtonsoftJsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
using SystemJsonSerialization = System.Text.Json.Serialization.JsonIgnoreAttribute;
using SystemJsonProperty = System.Text.Json.Serialization.JsonPropertyNameAttribute;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_update", SchemaUri = "avro://uem/content_update")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemContentUpdate", Origin = "uem.content_update.proto")]
    public sealed class ContentUpdate : EventNs.IUpdateEvent, IEquatable<ContentUpdate>, IContentEvent, IEvent, IValidatable, IValidatableInternal
    {
        #region fields
        private Guid _TenantUuidField;
        private Guid _ContentUuidField;
        private IList<AttributeChange> _ChangesField;
        private Int64 _SequenceNumberField;
        private Guid? _CustomerUuidField;
        #endregion

        #region interface properties
        [NewtonsoftJsonSerialization(), SystemJsonSerialization()]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set => this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid"), NewtonsoftJsonProperty("tenant_uuid"), SystemJsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [NewtonsoftJsonSerialization(), SystemJsonSerialization()]
        public Guid ContentUuid
        {
            get => this._ContentUuidField;
            set => this._ContentUuidField = Validator.ValidateAndReturn(this, "content_uuid", value, false);
        }

        [Alias("content_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "content_uuid"), NewtonsoftJsonProperty("content_uuid"), SystemJsonProperty("content_uuid")]
        public string SerializedContentUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.ContentUuid) ?? DefaultValue.For<string>();
            set => this.ContentUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [Alias("changes", IsNullable = false)]
        [ProtoMember(3, Name = "changes"), NewtonsoftJsonProperty("changes"), SystemJsonProperty("changes")]
        public IList<AttributeChange> Changes
        {
            get => this._ChangesField;
            set => this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number"), NewtonsoftJsonProperty("sequence_number"), SystemJsonProperty("sequence_number")]
        public Int64 SequenceNumber
        {
            get => this._SequenceNumberField;
            set => this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

        [NewtonsoftJsonSerialization(), SystemJsonSerialization()]
        public Guid? CustomerUuid
        {
            get => this._CustomerUuidField;
            set => this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [NewtonsoftJsonProperty("customer_uuid"), SystemJsonProperty("customer_uuid")]
        public string? SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        #endregion

        #region interface methods
        public static bool operator ==(ContentUpdate? left, ContentUpdate? right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ContentUpdate? left, ContentUpdate? right)
        {
            return ! object.Equals(left, right);
        }

        public bool Equals(ContentUpdate? other)
        {
            return (other != null) && (this.GetUniqueKeys().Equals(other.GetUniqueKeys()));
        }

        public override bool Equals(object? obj)
        {
            return this.Equals(obj as ContentUpdate);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
            Validator.ConvertErrorMap(this, key: null, groupName: groupName);
        #endregion

        #region helpers
        private object GetUniqueKeys() => new { this.TenantUuid, this.ContentUuid, Changes = CollectionKey.Of(this.Changes), this.SequenceNumber, this.CustomerUuid };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ContentUuid = value.ContentUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
        #endregion
    }
}
