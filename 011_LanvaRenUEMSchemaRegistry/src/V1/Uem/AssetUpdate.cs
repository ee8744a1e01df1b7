namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using global::Avro;
    using global::Avro.Specific;
    using global::Avro.Generic;
    using ProtoBuf;
    using Newtonsoft.Json;
    using System.Text.Json.Serialization;
    using System.Collections.Immutable;
    
    /// <summary>Uem asset update event</summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name="UemAssetUpdate", Origin="uem.asset_update.proto", UseProtoMembersOnly=true)]
    [Alias("uem.asset_update", SchemaUri="avro://uem/asset_update")]
    public sealed class AssetUpdate : global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<AssetUpdate>, IAssetEvent, IValidatable, IValidatableInternal
    {
        /// <summary>Asset tenant uuid</summary>
        private global::System.Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name="tenant_uuid")]
        [JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<System.String>();
            }
            set
            {
                Guid? deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = deserializedValue ?? DefaultValue.For<System.Guid>();
            }
        }
        
        /// <summary>Asset uuid</summary>
        private global::System.Guid _AssetUuidField;
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid AssetUuid
        {
            get
            {
                return this._AssetUuidField;
            }
            set
            {
                this._AssetUuidField = Validator.ValidateAndReturn(this, "asset_uuid", value, false);
            }
        }
        
        [Alias("asset_uuid", IsNullable=false)]
        [ProtoMember(2, Name="asset_uuid")]
        [JsonProperty("asset_uuid"), System.Text.Json.Serialization.JsonPropertyName("asset_uuid")]
        public string SerializedAssetUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.AssetUuid) ?? DefaultValue.For<System.String>();
            }
            set
            {
                Guid? deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                this.AssetUuid = deserializedValue ?? DefaultValue.For<System.Guid>();
            }
        }
        
        /// <summary>Change summary of this update.</summary>
        private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
        [Alias("changes", IsNullable=false)]
        [ProtoMember(3, Name="changes")]
        [JsonProperty("changes"), System.Text.Json.Serialization.JsonPropertyName("changes")]
        public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
        {
            get
            {
                return this._ChangesField;
            }
            set
            {
                this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }
        
        /// <summary>Sequence number of the event.</summary>
        private System.Int64 _SequenceNumberField;
        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(4, Name="sequence_number")]
        [JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public System.Int64 SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }
        
        /// <summary>Optional customer uuid</summary>
        private global::System.Nullable<global::System.Guid> _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        
        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(5, Name="customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                Guid? deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                this.CustomerUuid = deserializedValue;
            }
        }

        System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator == (AssetUpdate left, AssetUpdate right)
        {
            return System.Object.Equals(left, right);
        }
        
        public static bool operator != (AssetUpdate left, AssetUpdate right)
        {
            return !System.Object.Equals(left, right);
        }
        
        public bool Equals(AssetUpdate other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return this.Equals(obj as AssetUpdate);
        }
        
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<AssetUpdate>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = TenantUuid,
                AssetUuid = AssetUuid,
                Changes = CollectionKey.Of(Changes),
                SequenceNumber = SequenceNumber,
                CustomerUuid = CustomerUuid,
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            AssetUuid = value.AssetUuid;
            Changes = value.Changes;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
