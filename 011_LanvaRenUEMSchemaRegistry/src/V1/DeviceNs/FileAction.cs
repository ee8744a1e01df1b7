/*
 * Defines a file action entity with a Guid key, an integer version and a file action status, and
 * every assignment runs through Validator.ValidateAndReturn. The key reaches serializers only as
 * the string SerializedUuid, which converts in both directions and substitutes defaults when a
 * conversion gives null. Comparison, equality and hash code all depend on the Guid only, which
 * keeps ordering consistent with equality.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;


[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("device_ns.file_action", SchemaUri = "avro://device_ns/file_action")]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceFileAction", Origin = "device_ns.file_action.proto")]
public sealed class FileAction : global::System.IComparable<FileAction>, global::System.IEquatable<FileAction>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
{
    private global::System.Guid _UuidField;
    private int _VersionField;
    private V1.DeviceNs.SupportedFileActionStatus _StatusField;

    [global::System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public global::System.Guid Uuid
    {
        get => _UuidField;
        // Uuid carries no serializer attributes of its own, so this setter is reached on
        // deserialization only through SerializedUuid.
        set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
    }

    [Alias("uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(1, Name = "uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
    [Newtonsoft.Json.JsonProperty("uuid")]
    public string SerializedUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
        // A value for which FromSerializedUuid returns null is stored as the default Guid rather
        // than rejected here.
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
    public SupportedFileActionStatus Status
    {
        get => _StatusField;
        set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
    }

    /// <summary>
    /// Each instance gets its own dictionary, and only code holding the internal interface can
    /// reach it.
    /// </summary>
    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(FileAction left, FileAction right) => object.Equals(left, right);
    public static bool operator !=(FileAction left, FileAction right) => !object.Equals(left, right);

    public int CompareTo(FileAction other)
    {
        if (other == null)
            return 1;

        var compareWithResult = 0;

        // Guid.CompareTo decides the whole ordering, and a nonzero result is returned as is.
        compareWithResult = Uuid.CompareTo(other.Uuid);
        if (compareWithResult != 0) return compareWithResult;

        return 0;
    }

    /// <summary>
    /// Hashing the same anonymous object that Equals compares means equal instances always share a
    /// hash code. For example, two copies with one Guid but different statuses collapse to one
    /// entry in a set.
    /// </summary>
    public bool Equals(FileAction other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    public override bool Equals(object obj) => Equals(obj as FileAction);
    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys()
    {
        return new { Uuid };
    }

    private void SetUniqueKeys(dynamic value)
    {
        // The argument is bound at run time, so one without a Uuid member throws then rather than
        // at compile time.
        Uuid = value.Uuid;
    }
}
