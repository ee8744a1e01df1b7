using EvviNo.Hub.DeviceState;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

// The converters DeviceStateContractResolver hands the device state json to: enums as snake case names
// (numbers read too), dates in the invariant round-trip form, free attribute maps as nested name/value maps.

/// <summary>Enums of the device state, written and read by their snake case names.</summary>
public sealed class DeviceStateEnumConverter : StringEnumConverter
{
    public DeviceStateEnumConverter() : base(new SnakeCaseNamingStrategy(), true)
    {
    }
}

/// <summary>Dates with offset of the device state.</summary>
public sealed class DeviceStateDateTimeOffsetJsonConverter : IsoDateTimeConverter
{
    public DeviceStateDateTimeOffsetJsonConverter()
    {
        Culture = CultureInfo.InvariantCulture;
        DateTimeStyles = DateTimeStyles.RoundtripKind;
    }
}

/// <summary>Dates of the device state.</summary>
public sealed class DeviceStateDateTimeJsonConverter : IsoDateTimeConverter
{
    public DeviceStateDateTimeJsonConverter()
    {
        Culture = CultureInfo.InvariantCulture;
        DateTimeStyles = DateTimeStyles.RoundtripKind;
    }
}

/// <summary>A segment's attributes: json objects become name/value maps, arrays lists, the rest plain values.</summary>
public sealed class DeviceStateExpandoObjectConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(SafeNameValueMap<object>);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        => reader.TokenType == JsonToken.Null ? null : ToValue(JToken.Load(reader));

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        => serializer.Serialize(writer, ((SafeNameValueMap<object>)value).ToDictionary(e => e.Key, e => e.Value));

    private static object ToValue(JToken token) => token switch
    {
        JObject obj => new SafeNameValueMap<object>(obj.Properties().Select(p => new KeyValuePair<string, object>(p.Name, ToValue(p.Value)))),
        JArray array => array.Select(ToValue).ToList(),
        JValue value => value.Value,
        _ => null
    };
}

/// <summary>The segments of a device state, by segment name.</summary>
public sealed class DeviceStateSegmentMapConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(SafeNameValueMap<DeviceSegmentEntity>);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var segments = new SafeNameValueMap<DeviceSegmentEntity>();
        foreach (var property in JObject.Load(reader).Properties())
        {
            segments[property.Name] = property.Value.ToObject<DeviceSegmentEntity>(serializer);
        }

        return segments;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteStartObject();
        foreach (var segment in (SafeNameValueMap<DeviceSegmentEntity>)value)
        {
            writer.WritePropertyName(segment.Key);
            serializer.Serialize(writer, segment.Value);
        }

        writer.WriteEndObject();
    }
}
