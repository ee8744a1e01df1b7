using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Avro;
using Avro.IO;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.os_update_full_state", SchemaUri = "avro://uem/os_update_full_state")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemOsUpdateFullState", Origin = "uem.os_update_full_state.proto")]
#nullable  enable
    public sealed class OsUpdateFullState : IFullStateEvent, IEquatable<OsUpdateFullState>, IEvent, IOsUpdateEvent, IValidatable, IValidatableInternal
    {
        #region Fields

        private System.Guid _TenantUuidField;

        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string? SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set
            {
                var converted = ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = converted ?? DefaultValue.For<System.Guid>();
            }
        }


        private string _UpdateIdentifierField;

        [Alias("update_identifier", IsNullable = false)]
        [ProtoMember(2, Name = "update_identifier")]
        [JsonProperty("update_identifier")]
        [System.Text.Json.Serialization.JsonPropertyName("update_identifier")]
        public string UpdateIdentifier
        {
            get => _UpdateIdentifierField;
            set
            {
                _UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value, false);
            }
        }


        private IList<AttributeChange> _AttributesField;

        [Alias("attributes", IsNullable = false)]
        [ProtoMember(3, Name = "attributes")]
        [JsonProperty("attributes")]
        [System.Text.Json.Serialization.JsonPropertyName("attributes")]
        public IList<AttributeChange> Attributes
        {
            get => _AttributesField;
            set
            {
                _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
            }
        }


        private long _SequenceNumberField;

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        private System.Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string? SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set
            {
                var converted = ConvertLogicalType.FromSerializedUuid(value);
                this.CustomerUuid = converted;
            }
        }

        IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #endregion

        #region Equality Operators
        public static bool operator ==(OsUpdateFullState? left, OsUpdateFullState? right) => left?.Equals(right) ?? (right is null);

        public static bool operator !=(OsUpdateFullState left, OsUpdateFullState right) => !(left == right);
        #endregion

        #region IEquatable<OsUpdateFullState> Members

        public bool Equals(OsUpdateFullState? other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object? obj) => this.Equals(obj as OsUpdateFullState);
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        #endregion

        #region IValidatable Members
        IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, groupName: groupName);
        #endregion

        #region Object Helper Methods
        private object GetUniqueKeys() => new
        {
            TenantUuid,
            UpdateIdentifier,
            Attributes = CollectionKey.Of(Attributes),
            SequenceNumber,
            CustomerUuid,
        };
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.UpdateIdentifier = value.UpdateIdentifier;
            this.Attributes = value.Attributes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
        #endregion
    }
}
#nullable  disable
