namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using global::LanvaRen.UEM.SchemaRegistry;
    using global::System.Linq;
    using global::System.Reflection;

    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.tag_full_state", SchemaUri = @"avro://uem/tag_full_state")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemTagFullState", Origin = "uem.tag_full_state.proto")]
    public sealed class TagFullState : global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, global::System.IEquatable<TagFullState>, IEvent, ITagEvent, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;

        private global::System.Guid _TagUuidField;

        private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;

        private long _SequenceNumberField;

        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Guid TagUuid
        {
            get
            {
                return this._TagUuidField;
            }
            set
            {
                this._TagUuidField = Validator.ValidateAndReturn(this, "tag_uuid", value, isNullable: false);
            }
        }

        [Alias("tag_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = "tag_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tag_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tag_uuid")]
        public string SerializedTagUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TagUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TagUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [Alias("attributes", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = "attributes")]
        [global::Newtonsoft.Json.JsonProperty("attributes")]
        [global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
        public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
        {
            get
            {
                return this._AttributesField;
            }
            set
            {
                this._AttributesField = Validator.ValidateAndReturn(this, "attributes", value, isNullable: false);
            }
        }

        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(4, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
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
                this.CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        global::System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(TagFullState left, TagFullState right) => object.Equals(left, right);

        public static bool operator !=(TagFullState left, TagFullState right) => !object.Equals(left, right);

        public bool Equals(TagFullState other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as TagFullState);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<TagFullState>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                this.TenantUuid,
                this.TagUuid,
                Attributes = CollectionKey.Of(this.Attributes),
                this.SequenceNumber,
                this.CustomerUuid
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.TagUuid = value.TagUuid;
            this.Attributes = value.Attributes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
