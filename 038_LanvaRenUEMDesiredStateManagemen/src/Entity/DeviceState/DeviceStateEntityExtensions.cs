using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

/// <summary>
/// Reads segments of a device state back in the shape they were stored in
/// (see <see cref="DeviceStateSchemaExtensions"/>).
/// </summary>
public static class DeviceStateEntityExtensions
{
    /// <summary>
    /// The named segment as <typeparamref name="T"/>, or default when the device state has no such segment.
    /// </summary>
    public static T GetSegmentAs<T>(this DeviceStateEntity deviceState, string segmentName)
    {
        var attributes = deviceState?.Segments?[segmentName]?.Attributes;
        if (attributes == null)
        {
            return default;
        }

        return JToken.FromObject(attributes, DeviceStateSchemaExtensions.DefaultJsonSerializer)
            .ToObject<T>(DeviceStateSchemaExtensions.DefaultJsonSerializer);
    }

    /// <summary>
    /// The attribute found by following <paramref name="path"/> inside the named segment, or
    /// <paramref name="defaultValue"/> when a step of the path is missing.
    /// </summary>
    public static T GetAttributeValue<T>(this DeviceStateEntity deviceState, string segmentName, T defaultValue, params string[] path)
    {
        object current = deviceState?.Segments?[segmentName]?.Attributes;
        foreach (var key in path)
        {
            switch (current)
            {
                case IDictionary<string, object> map when map.TryGetValue(key, out var next):
                    current = next;
                    break;
                case JObject jObject when jObject.TryGetValue(key, out var token):
                    current = token;
                    break;
                default:
                    return defaultValue;
            }
        }

        switch (current)
        {
            case null:
                return defaultValue;
            case T value:
                return value;
            case JToken token:
                return token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>(DeviceStateSchemaExtensions.DefaultJsonSerializer);
            default:
                return JToken.FromObject(current, DeviceStateSchemaExtensions.DefaultJsonSerializer).ToObject<T>(DeviceStateSchemaExtensions.DefaultJsonSerializer);
        }
    }
}
