using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Avro;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Full state of a content repository.
    /// </summary>
    [ProtoContract(Name = "UemContentRepositoryFullState", UseProtoMembersOnly = true, Origin="uem.content_repository_full_state.proto")]    [Alias("uem.content_repository_full_state", SchemaUri="avro://uem/content_repository_full_state")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class ContentRepositoryFullState : IFullStateEvent, IEquatable<ContentRepositoryFullState>, IContentEvent, IEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _ContentRepositoryUuidField;
        private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
        private long _SequenceNumberField;
        private System.Nullable<System.Guid> _CustomerUuidField;        /// <summary>
        /// Tenant uuid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn<ContentRepositoryFullState, System.Guid>(this, "tenant_uuid", value, false);
            }
        }        /// <summary>
        /// Tenant uuid.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }        /// <summary>
        /// Content repository uuid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid ContentRepositoryUuid
        {
            get
            {
                return _ContentRepositoryUuidField;
            }
            set
            {
                _ContentRepositoryUuidField = Validator.ValidateAndReturn<ContentRepositoryFullState, System.Guid>(this, "content_repository_uuid", value, false);
            }
        }        /// <summary>
        /// Content repository uuid.
        /// </summary>
        [Alias("content_repository_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "content_repository_uuid")]
        [JsonProperty("content_repository_uuid")]
        [JsonPropertyName("content_repository_uuid")]
        public string SerializedContentRepositoryUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.ContentRepositoryUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.ContentRepositoryUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }        /// <summary>
        /// List of attributes.
        /// </summary>
        [Alias("attributes", IsNullable = false)]
        [ProtoMember(3, Name = "attributes")]
        [JsonProperty("attributes")]
        [JsonPropertyName("attributes")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
        {
            get
            {
                return _AttributesField;
            }
            set
            {
                _AttributesField = Validator.ValidateAndReturn<ContentRepositoryFullState, System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>>(this, "attributes", value, false);
            }
        }        /// <summary>
        /// Sequence number of the event.
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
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
                _SequenceNumberField = Validator.ValidateAndReturn<ContentRepositoryFullState, long>(this, "sequence_number", value, false);
            }
        }        /// <summary>
        /// Customer uuid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn<ContentRepositoryFullState, System.Nullable<System.Guid>>(this, "customer_uuid", value, true);
            }
        }        /// <summary>
        /// Customer uuid.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid"), NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Indicates whether two models are equal. Two models are considered equal if their field values are equal.
        /// </summary>
        /// <param name="left">Model on the left side of the expression</param>
        /// <param name="right">Model on the right side of the expression</param>
        /// <returns>a Boolean value</returns>
        public static bool operator ==(ContentRepositoryFullState left, ContentRepositoryFullState right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        /// Indicates whether two models are not equal.
        /// </summary>
        /// <param name="left">Model on the left side of the expression</param>
        /// <param name="right">Model on the right side of the expression</param>
        /// <returns>a Boolean value</returns>
        public static bool operator !=(ContentRepositoryFullState left, ContentRepositoryFullState right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Indicates whether the model is equal to another. Two models are considered equal if their field values are equal.
        /// </summary>
        /// <param name="other">Model to compare against</param>
        /// <returns>a Boolean value</returns>
        public bool Equals(ContentRepositoryFullState other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Indicates whether the object is equal to another.
        /// </summary>
        /// <param name="obj"><see cref="Object"/> to compare against</param>
        /// <returns>a Boolean value</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ContentRepositoryFullState);
        }

        /// <summary>
        /// Provides a hash code for the model.
        /// </summary>
        /// <returns>An Integer value.</returns>
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        /// Validates if the current instance is valid as per the Avro schema. This also includes validation of each of the fields in the generated code against supported/mandated validations.
        /// </summary>
        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new {TenantUuid, ContentRepositoryUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid};
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ContentRepositoryUuid = value.ContentRepositoryUuid;
            this.Attributes = value.Attributes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
