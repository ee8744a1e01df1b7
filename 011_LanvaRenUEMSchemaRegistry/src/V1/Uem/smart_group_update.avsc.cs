using System;
using System.Collections.Immutable;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using ProtoBuf;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

/// <summary>
/// Generated class for <c>uem.smart_group_update</c> Avro Schema.
///
/// Smart group attribute update event.
/// </summary>
[Alias("uem.smart_group_update", SchemaUri = "avro://uem/smart_group_update")]
[ProtoContract(Name = "UemSmartGroupUpdate", UseProtoMembersOnly = true, Origin = "uem.smart_group_update.proto")]
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
public sealed class SmartGroupUpdate : IUpdateEvent, IEquatable<SmartGroupUpdate>, IEvent, ISmartGroupEvent, IValidatable, IValidatableInternal
{
    private Guid _TenantUuidField;
    /// <summary>
    /// The Guid form is hidden from both JSON libraries, so JSON carries only the string property
    /// under the same name and never emits the key twice.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid TenantUuid
    {
        get => _TenantUuidField;
        // Every assignment, including those made by deserializers through SerializedTenantUuid,
        // passes through the Validator under the schema field name.
        set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
    }

    [Alias("tenant_uuid", IsNullable = false)] // Alias only needed for Confluent Avro Serializer
    [ProtoMember(1, Name = "tenant_uuid")] // Wire name is the same as the field name (for Improved backward compatibility)
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid"), Newtonsoft.Json.JsonProperty("tenant_uuid")]
    public string SerializedTenantUuid
    {
        // Boxing to Guid? lets the UUID share the nullable conversion used by CustomerUuid. If the
        // conversion returns null, the wire value falls back to the string default.
        get => ConvertLogicalType.ToSerializedUuid((Guid?)TenantUuid) ?? DefaultValue.For<string>();
        // A null or unconvertible input falls back to the Guid default rather than leaving the
        // previous value, so the required field is always assigned. It still goes through the
        // validating TenantUuid setter.
        set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private Guid _SmartGroupUuidField;
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid SmartGroupUuid
    {
        get => _SmartGroupUuidField;
        set => _SmartGroupUuidField = Validator.ValidateAndReturn(this, "smart_group_uuid", value, isNullable: false);
    }

    [Alias("smart_group_uuid", IsNullable = false)] // Alias only needed for Confluent Avro Serializer
    [ProtoMember(2, Name = "smart_group_uuid")] // Wire name is the same as the field name (for Improved backward compatibility)
    [System.Text.Json.Serialization.JsonPropertyName("smart_group_uuid"), Newtonsoft.Json.JsonProperty("smart_group_uuid")]
    public string SerializedSmartGroupUuid
    {
        get => ConvertLogicalType.ToSerializedUuid((Guid?)SmartGroupUuid) ?? DefaultValue.For<string>();
        // Same fallback as the tenant UUID: a null conversion result becomes the Guid default, and
        // the validating setter still runs.
        set => SmartGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private IList<AttributeChange> _ChangesField;
    [Alias("changes", IsNullable = false)] // Alias only needed for Confluent Avro Serializer
    [ProtoMember(3, Name = "changes")] // Wire name is the same as the field name (for Improved backward compatibility)
    [System.Text.Json.Serialization.JsonPropertyName("changes"), Newtonsoft.Json.JsonProperty("changes")]
    public IList<AttributeChange> Changes
    {
        get => _ChangesField;
        // Validated as non-nullable, just like the scalar fields; the list's contents are stored
        // as given.
        set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, isNullable: false);
    }

    private long _SequenceNumberField;
    [Alias("sequence_number", IsNullable = false)] // Alias only needed for Confluent Avro Serializer
    [ProtoMember(4, Name = "sequence_number")] // Wire name is the same as the field name (for Improved backward compatibility)
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number"), Newtonsoft.Json.JsonProperty("sequence_number")]
    public long SequenceNumber
    {
        get => _SequenceNumberField;
        set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
    }

    private Guid? _CustomerUuidField;
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? CustomerUuid
    {
        get => _CustomerUuidField;
        // Unlike the other fields, this one is validated with isNullable set to true, which
        // matches the optional customer id.
        set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
    }

    [Alias("customer_uuid", IsNullable = true)] // Alias only needed for Confluent Avro Serializer
    [ProtoMember(5, Name = "customer_uuid")] // Wire name is the same as the field name (for Improved backward compatibility)
    [NullWrappedValue] // For WrappedValue (ProtoBuf) support - treats null as an empty value
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid"), Newtonsoft.Json.JsonProperty("customer_uuid")]
    public string SerializedCustomerUuid
    {
        // There is no default fallback here, so a missing customer stays null on the wire and in
        // the model.
        get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
        // A null input clears CustomerUuid; the setter accepts this because the field is declared
        // nullable.
        set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
    }

#region Object overrides

    /// <summary>
    /// Tests that left is equal to right.
    /// </summary>
    /// <param name="left">Left hand value</param>
    /// <param name="right">Right hand value</param>
    /// <returns><c>true</c> if left and right are equal, <c>false</c> otherwise</returns>
    public static bool operator ==(SmartGroupUpdate left, SmartGroupUpdate right) => Equals(left, right);

    /// <summary>
    /// Tests that left is NOT equal to right.
    /// </summary>
    /// <param name="left">Left hand value</param>
    /// <param name="right">Right hand value</param>
    /// <returns><c>true</c> if left and right are not equal, <c>false</c> otherwise</returns>
    public static bool operator !=(SmartGroupUpdate left, SmartGroupUpdate right) => !Equals(left, right);

    /// <summary>
    /// Returns <c>true</c> if the specified instance has the same field values as this instance.
    /// </summary>
    /// <param name="other">Instance to compare to</param>
    /// <returns><c>true</c> if the specified instance is equal to this instance, false otherwise.</returns>
    public bool Equals(SmartGroupUpdate other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

    /// <summary>
    /// Returns <c>true</c> if the specified object is a <c>SmartGroupUpdate</c> and is equal to this instance.
    /// </summary>
    /// <param name="obj">Instance to compare to</param>
    /// <returns><c>true</c> if the specified object is equal to this instance, false otherwise.</returns>
    public override bool Equals(object obj) => Equals(obj as SmartGroupUpdate);

    /// <summary>
    /// Returns the unique hash code for this instance. This is calculated by combining the hash codes of all
    /// the fields in this schema.
    /// </summary>
    /// <returns>Hash code for this instance</returns>
    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

#endregion

#region Validatable implementation

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        // Validation results come from the Validator using this instance and the group name
        // supplied by the caller.
        return Validator.ConvertErrorMap(this, null, groupName);
    }
#endregion
    /// <summary>
    /// Equality and hashing both go through this anonymous object, whose Equals and GetHashCode
    /// combine the members listed here in order. Any new schema field must be added here to take
    /// part in comparison. All members are settable, so the hash changes after any assignment; an
    /// instance must not be mutated while it is a key in a hashed collection.
    /// </summary>
    private object GetUniqueKeys() => new
    {
        TenantUuid,
        SmartGroupUuid,
        Changes = CollectionKey.Of(Changes),
        SequenceNumber,
        CustomerUuid
    };
    /// <summary>
    /// The value is bound at run time through Microsoft.CSharp, so any object exposing these five
    /// member names works. A missing member throws only when its line runs, and the members before
    /// it are already assigned by then.
    /// </summary>
    private void SetUniqueKeys(dynamic value)
    {
        // Assigning through the public properties runs each value through the Validator, just as a
        // deserializer does.
        TenantUuid = value.TenantUuid;
        SmartGroupUuid = value.SmartGroupUuid;
        Changes = value.Changes;
        SequenceNumber = value.SequenceNumber;
        CustomerUuid = value.CustomerUuid;
    }
}
