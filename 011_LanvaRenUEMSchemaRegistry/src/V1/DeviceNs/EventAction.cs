/*
 * Defines an event action entity with a Guid identifier, a version and a status, and each setter
 * stores whatever Validator.ValidateAndReturn returns. Protobuf and both JSON libraries see the
 * Guid only as the string SerializedUuid, whose setter routes back through the Uuid setter.
 * Equality, hashing and ordering all compare Uuid alone, so Version and Status never affect them.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;


[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("device_ns.event_action", SchemaUri = "avro://device_ns/event_action")]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceEventAction", Origin = "device_ns.event_action.proto")]
public sealed class EventAction : global::System.IComparable<EventAction>, global::System.IEquatable<EventAction>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
{
    private global::System.Guid _UuidField;
    private int _VersionField;
    private V1.DeviceNs.SupportedEventActionStatus _StatusField;

    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public global::System.Guid Uuid
    {
        get => _UuidField;
        // The final false matches IsNullable = false on the uuid alias, and the other two setters
        // pass the same flag.
        set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
    }

    [Alias("uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(1, Name = "uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
    [Newtonsoft.Json.JsonProperty("uuid")]
    public string SerializedUuid
    {
        // If the conversion yields null, the getter falls back to DefaultValue.For<string>()
        // instead of returning null.
        get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
        // Assigning through Uuid rather than the field means an incoming string is also validated,
        // and a null conversion result becomes the Guid default.
        set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
    }

    [Alias("version", IsNullable = false)]
    [ProtoBuf.ProtoMember(2, Name = "version")]
    [global::System.Text.Json.Serialization.JsonPropertyName("version")]
    [Newtonsoft.Json.JsonProperty("version")]
    public int Version
    {
        get => _VersionField;
        set => _VersionField = Validator.ValidateAndReturn(this, "version", value, false);
    }

    [Alias("status", IsNullable = false)]
    [ProtoBuf.ProtoMember(3, Name = "status")]
    [global::System.Text.Json.Serialization.JsonPropertyName("status")]
    [Newtonsoft.Json.JsonProperty("status")]
    public SupportedEventActionStatus Status
    {
        get => _StatusField;
        set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
    }

    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// object.Equals returns true for two nulls and false for one null before it calls Equals, so
    /// these operators never throw on null operands.
    /// </summary>
    public static bool operator ==(EventAction left, EventAction right) => object.Equals(left, right);
    public static bool operator !=(EventAction left, EventAction right) => !object.Equals(left, right);

    public int CompareTo(EventAction other)
    {
        // A null argument sorts before every instance.
        if (other == null)
            return 1;

        var compareWithResult = 0;

        compareWithResult = Uuid.CompareTo(other.Uuid);
        if (compareWithResult != 0) return compareWithResult;

        return 0;
    }

    /// <summary>
    /// Anonymous types compare their members by value, so instances with the same Uuid but versions
    /// 1 and 2 are equal. The other != null test resolves through object.Equals without recursing.
    /// </summary>
    public bool Equals(EventAction other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    public override bool Equals(object obj) => Equals(obj as EventAction);
    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys()
    {
        return new { Uuid };
    }

    private void SetUniqueKeys(dynamic value)
    {
        Uuid = value.Uuid;
    }
}
