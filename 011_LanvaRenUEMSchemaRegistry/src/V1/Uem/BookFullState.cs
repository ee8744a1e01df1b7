using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;
using Avro.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
#pragma warning disable IDE1006 // Naming rule violation: These words must begin with upper case characters
#pragma warning disable CA1707  // Identifiers should not have underscores
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Book event message captures all the changes to the attributes in the book
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.book_full_state", SchemaUri = "avro://uem/book_full_state")]
    [ProtoContract(Origin = "uem.book_full_state.proto", Name = "UemBookFullState", UseProtoMembersOnly = true)]
    public sealed class BookFullState : IFullStateEvent, IEquatable<BookFullState>, IBookEvent, IEvent, IValidatable, IValidatableInternal
    {
        #region Private Fields
        private Guid _TenantUuidField;
        private Guid _UuidField;
        private IList<AttributeChange> _AttributesField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;
        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Tenant id where the event is processed
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// Tenant id where the event is processed
        /// </summary>
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [Alias("tenant_uuid", IsNullable = false)]        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                Guid? parsed = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = parsed ?? DefaultValue.For<Guid>();
            }
        }

        /// <summary>
        /// Book ID where this event is processed
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid
        {
            get
            {
                return _UuidField;
            }
            set
            {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }

        /// <summary>
        /// Book ID where this event is processed
        /// </summary>
        [ProtoMember(2, Name = "uuid")]
        [JsonProperty("uuid")]
        [Alias("uuid", IsNullable = false)]        [JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                Guid? parsed = ConvertLogicalType.FromSerializedUuid(value);
                Uuid = parsed ?? DefaultValue.For<Guid>();
            }
        }

        /// <summary>
        /// List of non-null fields included in the book object, each of which has a name and a new value as part of an update operation.
        /// </summary>
        [JsonProperty("attributes")]
        [ProtoMember(3, Name = "attributes")]
        [Alias("attributes", IsNullable = false)]        [JsonPropertyName("attributes")]
        public IList<AttributeChange> Attributes
        {
            get
            {
                return _AttributesField;
            }
            set
            {
                _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
            }
        }

        /// <summary>
        /// Number this event for the catalogId and type combo.
        /// </summary>
        [JsonProperty("sequence_number")]
        [ProtoMember(4, Name = "sequence_number")]
        [Alias("sequence_number", IsNullable = false)]        [JsonPropertyName("sequence_number")]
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

        /// <summary>
        /// Customer id where the event is processed
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        /// <summary>
        /// Customer id where the event is processed
        /// </summary>
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [Alias("customer_uuid", IsNullable = true)]        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Gets the error dictionary (for internal use only)
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        #region Public override Methods
        public static bool operator ==(BookFullState left, BookFullState right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(BookFullState left, BookFullState right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(BookFullState other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as BookFullState);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        #endregion Public Methods

        #region IValidatable Methods
        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        #endregion Public Methods

        #region Private Methods
        private object GetUniqueKeys()
        {
            return new { TenantUuid, Uuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };
        }
        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            Uuid = value.Uuid;
            Attributes = value.Attributes;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
        #endregion Private Methods
    }
}
#pragma warning restore IDE1006 // Naming rule violation: These words must begin with upper case characters
#pragma warning restore CA1707  // Identifiers should not have underscores
