/*
 * Holds one certificate's full-state event as typed values. Three UUIDs are kept as Guid
 * properties and mirrored by string properties that the Protobuf and JSON serializers read and
 * write, converting through ConvertLogicalType. Every assignment, direct or through a string
 * mirror, ends in a typed setter that passes the value through Validator.ValidateAndReturn before
 * storing it. Equality and hashing both come from one anonymous key object built over all five
 * values, so two instances with the same contents compare equal and hash alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Linq.Expressions;

using avro = global::Avro;


namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
/// <summary>
/// UseProtoMembersOnly limits Protobuf to members marked ProtoMember, so the Guid properties are
/// not on the wire and their string mirrors carry them instead.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[ Alias("uem.certificate_full_state", SchemaUri = "avro://uem/certificate_full_state")]
[global::ProtoBuf.ProtoContract(Name="UemCertificateFullState", Origin = "uem.certificate_full_state.proto", UseProtoMembersOnly = true)]
public sealed class CertificateFullState : global::LanvaRen.UEM.SchemaRegistry.IEvent
   , global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent
   , System.IEquatable<CertificateFullState>
   , global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ICertificateEvent
   , IValidatable
   , IValidatableInternal
{
    


        /// <summary>
        /// Backing fields change only through the property setters; until assigned, the Guids are
        /// Guid.Empty, the list is null and CustomerUuid is null.
        /// </summary>
        private System.Guid _TenantUuidField;
        private System.Guid _CertificateUuidField;
        private System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
        private long _SequenceNumberField;
        private System.Nullable<System.Guid> _CustomerUuidField;

[global::Newtonsoft.Json.JsonIgnore]
[global::System.Text.Json.Serialization.JsonIgnore]
public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            // The final argument matches the IsNullable setting on the alias of the serialized
            // member: false here, true only for customer_uuid.
            set => _TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

[Alias("tenant_uuid", IsNullable = false)]
[global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
public string SerializedTenantUuid
        {
            // A null conversion result is replaced by the default string, so this non-nullable
            // field never falls back to the raw converter output.
            get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); }
            // Deserializers assign this string, and the assignment goes through TenantUuid's
            // setter, so incoming data is validated too; a null parse becomes the default Guid.
            set { this.TenantUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); }
        }

[global::Newtonsoft.Json.JsonIgnore]
[global::System.Text.Json.Serialization.JsonIgnore]
public System.Guid CertificateUuid
        {
            get => _CertificateUuidField;
            set => _CertificateUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "certificate_uuid", value, false);
        }

[Alias("certificate_uuid", IsNullable = false)]
[global::ProtoBuf.ProtoMember(2, Name = "certificate_uuid")]
[global::Newtonsoft.Json.JsonProperty("certificate_uuid")]
[global::System.Text.Json.Serialization.JsonPropertyName("certificate_uuid")]
public string SerializedCertificateUuid
        {
            get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CertificateUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); }
            set { this.CertificateUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); }
        }

/// <summary>
/// Attributes has no string mirror; the list is serialized directly under field number 3.
/// </summary>
[Alias("attributes", IsNullable = false)]
[global::ProtoBuf.ProtoMember(3, Name = "attributes")]
[global::Newtonsoft.Json.JsonProperty("attributes")]
[global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
public System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
        {
            get => _AttributesField;
            set => _AttributesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "attributes", value, false);
        }

[Alias("sequence_number", IsNullable = false)]
[global::ProtoBuf.ProtoMember(4, Name = "sequence_number")]
[global::Newtonsoft.Json.JsonProperty("sequence_number")]
[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

[global::Newtonsoft.Json.JsonIgnore]
[global::System.Text.Json.Serialization.JsonIgnore]
public System.Nullable<System.Guid> CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

/// <summary>
/// NullWrappedValue makes protobuf-net wrap the value so that a null customer_uuid can be told
/// apart from a present one on the wire.
/// </summary>
[Alias("customer_uuid", IsNullable = true)]
[global::ProtoBuf.ProtoMember(5, Name = "customer_uuid"), global::ProtoBuf.NullWrappedValue]
[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
public string SerializedCustomerUuid
        {
            // Unlike the non-nullable UUIDs there is no default fallback, so null passes through
            // in both directions.
            get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); }
            set { this.CustomerUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value); }
        }


    /// <summary>
    /// Each instance gets its own dictionary; Validate hands this instance to ConvertErrorMap
    /// together with the group name.
    /// </summary>
    System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// object.Equals returns true for two nulls and false when only one side is null, and
        /// otherwise calls Equals(object).
        /// </summary>
        public static bool operator ==(CertificateFullState left, CertificateFullState right) => object.Equals(left, right);

        public static bool operator !=(CertificateFullState left, CertificateFullState right) => !object.Equals(left, right);

        /// <summary>
        /// Anonymous types compare member by member, so equality is by value; Attributes is wrapped
        /// by CollectionKey.Of rather than compared as a list reference.
        /// </summary>
        public bool Equals(CertificateFullState other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => this.Equals(obj as CertificateFullState);

        /// <summary>
        /// Built from the same key as Equals, so equal instances yield equal hash codes.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);


        private object GetUniqueKeys()
        {
            return new {TenantUuid, CertificateUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid};
        }
        /// <summary>
        /// Members are read from the dynamic argument by name at run time, so an object lacking one
        /// throws a RuntimeBinderException, and each value still passes through its validating
        /// setter.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
this.TenantUuid = value.TenantUuid;
this.CertificateUuid = value.CertificateUuid;
this.Attributes = value.Attributes;
this.SequenceNumber = value.SequenceNumber;
this.CustomerUuid = value.CustomerUuid;
}
}
}
