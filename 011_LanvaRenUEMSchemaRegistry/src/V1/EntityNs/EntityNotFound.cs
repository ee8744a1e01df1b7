using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
        [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
        [Alias("entity_ns.entity_not_found", SchemaUri = "avro://entity_ns/entity_not_found")]
        [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntityEntityNotFound", Origin = "entity_ns.entity_not_found.proto")]
        public sealed partial class EntityNotFound : global::System.IEquatable<EntityNotFound>, ICommonEvent, IEvent, IValidatable, IValidatableInternal
        {
        private string _EntitySchemaNameField;

        bool global::System.IEquatable<EntityNotFound>.Equals(EntityNotFound other)
        {
            return this.Equals(other);
        }

        [Alias("entity_schema_name", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "entity_schema_name")]
        [Newtonsoft.Json.JsonProperty("entity_schema_name")]
        [System.Text.Json.Serialization.JsonPropertyName("entity_schema_name")]
        public string EntitySchemaName
        {
            get
            {
                return this._EntitySchemaNameField;
            }
            set
            {
                this._EntitySchemaNameField = Validator.ValidateAndReturn(this, "entity_schema_name", value, false);
            }
        }

        private global::System.Collections.Generic.IDictionary<string, string> _UniqueKeysField;

        [Alias("unique_keys", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "unique_keys")]
        [Newtonsoft.Json.JsonProperty("unique_keys")]
        [System.Text.Json.Serialization.JsonPropertyName("unique_keys")]
        public global::System.Collections.Generic.IDictionary<string, string> UniqueKeys
        {
            get
            {
                return this._UniqueKeysField;
            }
            set
            {
                this._UniqueKeysField = Validator.ValidateAndReturn(this, "unique_keys", value, false);
            }
        }

        private global::System.Guid _TenantUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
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

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        private System.Nullable<global::System.Guid> _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<global::System.Guid> CustomerUuid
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

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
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
        private readonly IDictionary<string, object> ErrorMap = new Dictionary<string, object>();

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get
            {
                return ErrorMap;
            }
        }

        public static bool operator ==(EntityNotFound left, EntityNotFound right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EntityNotFound left, EntityNotFound right)
        {
            return !Equals(left, right);
        }

        public bool Equals(EntityNotFound other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as EntityNotFound);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<EntityNotFound>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                EntitySchemaName, UniqueKeys = CollectionKey.Of(UniqueKeys), TenantUuid, CustomerUuid
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            this.EntitySchemaName = value.EntitySchemaName;
            this.UniqueKeys = value.UniqueKeys;
            this.TenantUuid = value.TenantUuid;
            this.CustomerUuid = value.CustomerUuid;
        }

        }
}
