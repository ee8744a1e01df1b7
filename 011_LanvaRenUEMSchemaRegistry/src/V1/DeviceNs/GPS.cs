/*
 * Suppresses all compiler warnings for the rest of the file, then defines a GPS position entity
 * holding an optional latitude and longitude. Both setters store what Validator.ValidateAndReturn
 * returns and pass true to allow null. Equality and hashing compare the pair of values together,
 * and unlike the action entities there is no ordering.
 */
# pragma warning disable

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;


[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("device_ns.gps", SchemaUri = "avro://device_ns/gps")]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceGps", Origin = "device_ns.gps.proto")]
public sealed class Gps : global::System.IEquatable<Gps>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
{
    private double? _LatitudeField;
    private double? _LongitudeField;

    [Alias("latitude", IsNullable = true)]
    [ProtoBuf.ProtoMember(1, Name = "latitude")]
    [ProtoBuf.NullWrappedValue]
    [global::System.Text.Json.Serialization.JsonPropertyName("latitude")]
    [Newtonsoft.Json.JsonProperty("latitude")]
    public double? Latitude
    {
        get => _LatitudeField;
        set => _LatitudeField = Validator.ValidateAndReturn(this, "latitude", value, true);
    }

    [Alias("longitude", IsNullable = true)]
    [ProtoBuf.ProtoMember(2, Name = "longitude")]
    [ProtoBuf.NullWrappedValue]
    [global::System.Text.Json.Serialization.JsonPropertyName("longitude")]
    [Newtonsoft.Json.JsonProperty("longitude")]
    public double? Longitude
    {
        get => _LongitudeField;
        set => _LongitudeField = Validator.ValidateAndReturn(this, "longitude", value, true);
    }

    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(Gps left, Gps right) => object.Equals(left, right);
    public static bool operator !=(Gps left, Gps right) => !object.Equals(left, right);

    /// <summary>
    /// The comparison is by value over both members. Two positions with both coordinates null are
    /// equal, while latitude 51.5 with a null longitude differs from 51.5 with longitude 0.
    /// </summary>
    public bool Equals(Gps other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    public override bool Equals(object obj) => Equals(obj as Gps);
    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys()
    {
        return new { Latitude, Longitude };
    }

    private void SetUniqueKeys(dynamic value)
    {
        // Latitude is assigned before Longitude, each through its validating setter, and a dynamic
        // argument lacking either member throws at run time.
        Latitude = value.Latitude;
        Longitude = value.Longitude;
    }
}
