using Avro.Specific;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Text.RegularExpressions;
    using global::Avro;
    using global::Avro.Specific;
    using ProtoBuf;

    [Alias("entity_ns.audit", SchemaUri = "avro://entity_ns/audit")]
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "EntityAudit", Origin = "entity_ns.audit.proto")]
    public sealed class Audit : IEquatable<Audit>, IAudit, IEntityAudit, IValidatable, IValidatableInternal
    {
        #region Private fields
        private DateTimeOffset _CreatedAtField;
        private Guid _CreatedByAdminUuidField;
        private DateTimeOffset? _UpdatedAtField;
        private Guid? _UpdatedByAdminUuidField;
        #endregion

        #region Public properties
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public DateTimeOffset CreatedAt
        {
            get { return this._CreatedAtField; }
            set { this._CreatedAtField = Validator.ValidateAndReturn(this, "created_at", value, false); }
        }

        [ProtoMember(1, Name = "created_at")]
        [Alias(@"created_at", IsNullable = false)]
        [JsonProperty("created_at")]
        [System.Text.Json.Serialization.JsonPropertyName("created_at")]
        public string SerializedCreatedAt
        {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.CreatedAt) ?? DefaultValue.For<string>(); }
            set
            {
                DateTimeOffset? result = ConvertLogicalType.FromSerializedIso8601Utc(value);
                this.CreatedAt = result ?? DefaultValue.For<DateTimeOffset>();
            }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CreatedByAdminUuid
        {
            get { return this._CreatedByAdminUuidField; }
            set { this._CreatedByAdminUuidField = Validator.ValidateAndReturn(this, "created_by_admin_uuid", value, false); }
        }

        [ProtoMember(2, Name = "created_by_admin_uuid")]
        [Alias(@"created_by_admin_uuid", IsNullable = false)]
        [JsonProperty("created_by_admin_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("created_by_admin_uuid")]
        public string SerializedCreatedByAdminUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.CreatedByAdminUuid) ?? DefaultValue.For<string>(); }
            set
            {
                Guid? result = ConvertLogicalType.FromSerializedUuid(value);
                this.CreatedByAdminUuid = result ?? DefaultValue.For<Guid>();
            }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public DateTimeOffset? UpdatedAt
        {
            get { return this._UpdatedAtField; }
            set { this._UpdatedAtField = Validator.ValidateAndReturn(this, "updated_at", value, true); }
        }

        [ProtoMember(3, Name = "updated_at")]
        [Alias(@"updated_at", IsNullable = true)]
        [JsonProperty("updated_at")]
        [System.Text.Json.Serialization.JsonPropertyName("updated_at")]
        [NullWrappedValue]
        public string SerializedUpdatedAt
        {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.UpdatedAt); }
            set { this.UpdatedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? UpdatedByAdminUuid
        {
            get { return this._UpdatedByAdminUuidField; }
            set { this._UpdatedByAdminUuidField = Validator.ValidateAndReturn(this, "updated_by_admin_uuid", value, true); }
        }

        [ProtoMember(4, Name = "updated_by_admin_uuid")]
        [NullWrappedValue]
        [Alias(@"updated_by_admin_uuid", IsNullable = true)]
        [JsonProperty("updated_by_admin_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("updated_by_admin_uuid")]
        public string SerializedUpdatedByAdminUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.UpdatedByAdminUuid); }
            set { this.UpdatedByAdminUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }
        #endregion

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        #region Operators
        public static bool operator ==(Audit left, Audit right) => Object.Equals(left, right);
        public static bool operator !=(Audit left, Audit right) => !Object.Equals(left, right);
        #endregion

        #region Equality
        public bool Equals(Audit other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => this.Equals(obj as Audit);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        #endregion

        #region ADT
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys()
        {
            return new
            {
                this.CreatedAt,
                this.CreatedByAdminUuid,
                this.UpdatedAt,
                this.UpdatedByAdminUuid,
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.CreatedAt = value.CreatedAt;
            this.CreatedByAdminUuid = value.CreatedByAdminUuid;
            this.UpdatedAt = value.UpdatedAt;
            this.UpdatedByAdminUuid = value.UpdatedByAdminUuid;
        }
        #endregion
    }
}
