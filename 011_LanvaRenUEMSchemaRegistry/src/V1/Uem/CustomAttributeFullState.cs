using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Avro;
using Avro.IO;
using Avro.Reflect;
using Avro.Specific;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.custom_attribute_full_state", SchemaUri = "avro://uem/custom_attribute_full_state")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCustomAttributeFullState", Origin = "uem.custom_attribute_full_state.proto")]
    public sealed class CustomAttributeFullState : IFullStateEvent, IEquatable<CustomAttributeFullState>, ICustomAttributeEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        private string _ApplicationGroupNameField;
        private string _NameField;
        private IList<AttributeChange> _AttributesField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;

        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }
        [Alias("application_group_name", IsNullable = false)]
        [ProtoMember(2, Name = "application_group_name")]
        [System.Text.Json.Serialization.JsonPropertyName("application_group_name")]
        [Newtonsoft.Json.JsonProperty("application_group_name")]
        public string ApplicationGroupName
        {
            get => _ApplicationGroupNameField;
            set => _ApplicationGroupNameField = Validator.ValidateAndReturn(this, "application_group_name", value, false);
        }
        [Alias("name", IsNullable = false)]
        [ProtoMember(3, Name = "name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            get => _NameField;
            set => _NameField = Validator.ValidateAndReturn(this, "name", value, false);
        }
        [Alias("attributes", IsNullable = false)]
        [ProtoMember(4, Name = "attributes")]
        [System.Text.Json.Serialization.JsonPropertyName("attributes")]
        [Newtonsoft.Json.JsonProperty("attributes")]
        public IList<AttributeChange> Attributes
        {
            get => _AttributesField;
            set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
        }
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(5, Name = "sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(6, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        public string? SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        public static bool operator ==(CustomAttributeFullState left, CustomAttributeFullState right) => Equals(left, right);
        public static bool operator !=(CustomAttributeFullState left, CustomAttributeFullState right) => !Equals(left, right);
        public bool Equals(CustomAttributeFullState other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as CustomAttributeFullState);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        private object GetUniqueKeys() => new
        {
            TenantUuid,
            ApplicationGroupName,
            Name,
            Attributes = CollectionKey.Of(Attributes),
            SequenceNumber,
            CustomerUuid,
        };


        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            ApplicationGroupName = value.ApplicationGroupName;
            Name = value.Name;
            Attributes = value.Attributes;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
