/*
 * Holds one optional-feature record for a device, serialized under snake_case field names by
 * protobuf, Newtonsoft.Json and System.Text.Json. Every property setter passes its value through
 * Validator.ValidateAndReturn with the schema field name before storing it, and Validate later
 * hands the instance to Validator.ConvertErrorMap for a named group. Equality and hashing both use
 * one anonymous object built from all five fields, so instances with identical values are equal.
 * The device Guid reaches serializers only as a string.
 */
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs;

#pragma warning disable
#nullable enable

[ProtoContract(UseProtoMembersOnly = true, Name = "EdiOptionalFeature", Origin = "edi_ns.optional_feature.proto")]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("edi_ns.optional_feature", SchemaUri = "avro://edi_ns/optional_feature")]
public sealed class OptionalFeature : global::System.IEquatable<OptionalFeature>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
{
    private global::System.Guid _DeviceUuidField;
    private string _NameField;
    private string _CaptionField;
    private int _StateField;
    private string _InstallStateField;

    [global::Newtonsoft.Json.JsonIgnore]
    [global::System.Text.Json.Serialization.JsonIgnore]
    public global::System.Guid DeviceUuid
    {
        get
        {
            return _DeviceUuidField;
        }
        set
        {
            _DeviceUuidField = Validator.ValidateAndReturn<OptionalFeature, global::System.Guid>(this, "device_uuid", value, isNullable: false);
        }
    }

    /// <summary>
    /// This string property is the wire form of DeviceUuid, which both JSON libraries ignore. Its
    /// getter formats the Guid and falls back to DefaultValue.For&lt;string&gt;() when the
    /// conversion yields null. Its setter parses the text, falls back to the default Guid, and
    /// assigns through DeviceUuid, so validation still runs.
    /// </summary>
    [Alias("device_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "device_uuid")]
    [global::Newtonsoft.Json.JsonProperty("device_uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
    public string SerializedDeviceUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }
    }

    [Alias("name", IsNullable = false)]
    [ProtoMember(2, Name = "name")]
    [global::Newtonsoft.Json.JsonProperty("name")]
    [global::System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name
    {
        get
        {
            return _NameField;
        }
        set
        {
            _NameField = Validator.ValidateAndReturn<OptionalFeature, string>(this, "name", value, isNullable: false);
        }
    }

    [Alias("caption", IsNullable = false)]
    [ProtoMember(3, Name = "caption")]
    [global::Newtonsoft.Json.JsonProperty("caption")]
    [global::System.Text.Json.Serialization.JsonPropertyName("caption")]
    public string Caption
    {
        get
        {
            return _CaptionField;
        }
        set
        {
            _CaptionField = Validator.ValidateAndReturn<OptionalFeature, string>(this, "caption", value, isNullable: false);
        }
    }

    [Alias("state", IsNullable = false)]
    [ProtoMember(4, Name = "state")]
    [global::Newtonsoft.Json.JsonProperty("state")]
    [global::System.Text.Json.Serialization.JsonPropertyName("state")]
    public int State
    {
        get
        {
            return _StateField;
        }
        set
        {
            _StateField = Validator.ValidateAndReturn<OptionalFeature, int>(this, "state", value, isNullable: false);
        }
    }

    [Alias("install_state", IsNullable = false)]
    [ProtoMember(5, Name = "install_state")]
    [global::Newtonsoft.Json.JsonProperty("install_state")]
    [global::System.Text.Json.Serialization.JsonPropertyName("install_state")]
    public string InstallState
    {
        get
        {
            return _InstallStateField;
        }
        set
        {
            _InstallStateField = Validator.ValidateAndReturn<OptionalFeature, string>(this, "install_state", value, isNullable: false);
        }
    }

    /// <summary>
    /// This map is created per instance and is reachable only through the IValidatableInternal
    /// interface, not through the public surface.
    /// </summary>
    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(OptionalFeature left, OptionalFeature right)
    {
        // object.Equals returns true when both sides are null and false when only one is, and
        // otherwise calls the overridden Equals.
        return object.Equals(left, right);
    }

    public static bool operator !=(OptionalFeature left, OptionalFeature right)
    {
        return !object.Equals(left, right);
    }

    public bool Equals(OptionalFeature other)
    {
        // The `other != null` test goes through the overloaded operator, which ends in
        // object.Equals(other, null) and so cannot recurse. Anonymous objects compare member by
        // member, so string fields match case-sensitively.
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as OptionalFeature);
    }

    public override int GetHashCode()
    {
        // The hash comes from the same anonymous object as Equals, so it stays consistent with
        // equality. Changing any field after the instance is placed in a hashed collection changes
        // its hash.
        return GetUniqueKeys().GetHashCode();
    }

    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        return Validator.ConvertErrorMap<OptionalFeature>(this, null, groupName);
    }

    private object GetUniqueKeys()
    {
        return new
        {
            DeviceUuid =  DeviceUuid,
            Name =  Name,
            Caption =  Caption,
            State =  State,
            InstallState =  InstallState,
        };
    }

    /// <summary>
    /// The members of the dynamic argument bind at run time, so an argument without a matching
    /// member fails during the call. Each assignment goes through a validating setter.
    /// </summary>
    private void SetUniqueKeys(dynamic value)
    {
        DeviceUuid = value.DeviceUuid;
        Name = value.Name;
        Caption = value.Caption;
        State = value.State;
        InstallState = value.InstallState;
    }
}
