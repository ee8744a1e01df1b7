/*
 * Defines an update event for a custom attribute, carrying tenant, application group, name, a list
 * of attribute changes, a sequence number and an optional customer id. Every property setter
 * passes the incoming value to Validator.ValidateAndReturn, along with the wire field name and a
 * flag saying whether null is allowed, and then stores whatever that call returns. The two Guid
 * fields are held as typed values and reach JSON and protobuf only through string twin properties,
 * which convert on each get and set. Equality and hashing both use the same six-field tuple built
 * by GetUniqueKeys.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using Newtonsoft.Json.Converters;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Collections.Immutable;

    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.custom_attribute_update", SchemaUri="avro://uem/custom_attribute_update")]
    [global::ProtoBuf.ProtoContract(Name=@"UemCustomAttributeUpdate", UseProtoMembersOnly=true, Origin=@"uem.custom_attribute_update.proto")]
public sealed class CustomAttributeUpdate : ICustomAttributeEvent, global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, global::System.IEquatable<CustomAttributeUpdate>, IEvent, IValidatable, IValidatableInternal
{
    /// <summary>
    /// Backing field for the typed tenant id; serializers skip TenantUuid and read or write
    /// SerializedTenantUuid instead.
    /// </summary>
    private global::System.Guid _TenantUuidField;
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public global::System.Guid TenantUuid
    {
        get => this._TenantUuidField;
        // The false flag tells the validator that tenant_uuid may not be null, matching
        // IsNullable=false on the serialized alias.
        set => this._TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
    }
    /// <summary>
    /// The ProtoMember numbers 1 to 6 are the protobuf wire tags, so renumbering them changes how
    /// existing encoded data is read.
    /// </summary>
    [Alias("tenant_uuid", IsNullable=false)]
    [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    [global::ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
    public string SerializedTenantUuid
    {
        // When conversion yields null, the ?? supplies the registry's default string instead of
        // passing null through.
        get => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
        // Assigning here goes through the TenantUuid setter, so text coming off the wire is
        // validated as well; a null conversion falls back to the default Guid.
        set => this.TenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
    }
    private string _ApplicationGroupNameField;
    [Alias("application_group_name", IsNullable=false)]
    [global::Newtonsoft.Json.JsonProperty("application_group_name")]
    [global::System.Text.Json.Serialization.JsonPropertyName("application_group_name")]
    [global::ProtoBuf.ProtoMember(2, Name=@"application_group_name")]
    public string ApplicationGroupName
    {
        get => this._ApplicationGroupNameField;
        set => this._ApplicationGroupNameField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "application_group_name", value, false);
    }
    private string _NameField;
    [Alias("name", IsNullable=false)]
    [global::Newtonsoft.Json.JsonProperty("name")]
    [global::System.Text.Json.Serialization.JsonPropertyName("name")]
    [global::ProtoBuf.ProtoMember(3, Name=@"name")]
    public string Name
    {
        get => this._NameField;
        set => this._NameField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "name", value, false);
    }
    private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
    [Alias("changes", IsNullable=false)]
    [global::Newtonsoft.Json.JsonProperty("changes")]
    [global::System.Text.Json.Serialization.JsonPropertyName("changes")]
    [global::ProtoBuf.ProtoMember(4, Name=@"changes")]
    public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes
    {
        get => this._ChangesField;
        set => this._ChangesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "changes", value, false);
    }
    private long _SequenceNumberField;
    [Alias("sequence_number", IsNullable=false)]
    [global::Newtonsoft.Json.JsonProperty("sequence_number")]
    [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    [global::ProtoBuf.ProtoMember(5, Name=@"sequence_number")]
    public long SequenceNumber
    {
        get => this._SequenceNumberField;
        // Validated like the other required fields, with nullable passed as false.
        set => this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false);
    }
    private global::System.Nullable<global::System.Guid> _CustomerUuidField;
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public global::System.Nullable<global::System.Guid> CustomerUuid
    {
        get => this._CustomerUuidField;
        // Here the flag is true, unlike the other fields, because customer_uuid is the only
        // optional field.
        set => this._CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, true);
    }
    /// <summary>
    /// NullWrappedValue lets protobuf-net carry a null for this field rather than needing a value.
    /// </summary>
    [Alias("customer_uuid", IsNullable=true)]
    [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    [global::ProtoBuf.ProtoMember(6, Name=@"customer_uuid")]
    [global::ProtoBuf.NullWrappedValue]
    public string SerializedCustomerUuid
    {
        // Unlike the tenant getter, there is no default fallback here, so a null CustomerUuid
        // serializes as null.
        get => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
        set => this.CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
    }

    /// <summary>
    /// Created fresh with each instance and reachable only through the IValidatableInternal
    /// interface; Validate reads it by way of ConvertErrorMap.
    /// </summary>
    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// The static object.Equals returns true for two nulls and false when only one side is null,
    /// and only then calls the typed Equals, so either operand may be null.
    /// </summary>
    public static bool operator ==(CustomAttributeUpdate left, CustomAttributeUpdate right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(CustomAttributeUpdate left, CustomAttributeUpdate right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    /// The other != null check goes through the overloaded operator, which reaches object.Equals
    /// and returns without recursing back into this method.
    /// </summary>
    public bool Equals(CustomAttributeUpdate other)
    {
        // The comparison goes through the tuple's default equality for each item. Changes is
        // wrapped so that equal contents in separate lists compare equal.
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as CustomAttributeUpdate);
    }

    /// <summary>
    /// The hash is built from the same tuple as Equals, so equal instances hash alike; since every
    /// field is settable, the hash follows whatever values are current.
    /// </summary>
    public override int GetHashCode()
    {
        return GetUniqueKeys().GetHashCode();
    }

    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        // Passes this instance, a null second argument and the caller's group name on to
        // ConvertErrorMap.
        return Validator.ConvertErrorMap<CustomAttributeUpdate>(this, null, groupName);
    }

    /// <summary>
    /// The tuple order here defines which fields take part in equality; adding a field to the event
    /// without adding it here leaves that field out of comparisons.
    /// </summary>
    private object GetUniqueKeys()
    {
        return (this.TenantUuid, this.ApplicationGroupName, this.Name, CollectionKey.Of(this.Changes), this.SequenceNumber, this.CustomerUuid);
    }

    /// <summary>
    /// Reads six members by name from any object at runtime, so a missing member or a value that
    /// fails its cast throws during the call. Each assignment goes through its property setter and
    /// is validated, in tenant-first order.
    /// </summary>
    private void SetUniqueKeys(dynamic value)
    {
        this.TenantUuid = (global::System.Guid)value.TenantUuid;
        this.ApplicationGroupName = (string)value.ApplicationGroupName;
        this.Name = (string)value.Name;
        this.Changes = (global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>)value.Changes;
        this.SequenceNumber = (long)value.SequenceNumber;
        this.CustomerUuid = (global::System.Nullable<global::System.Guid>)value.CustomerUuid;
    }
}
}
