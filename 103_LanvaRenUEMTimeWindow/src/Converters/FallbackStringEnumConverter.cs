using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.TimeWindow.Converters;

/// <summary>
/// String Enum converter that returns a fallback value if JSON parsing fails
/// </summary>
/// <typeparam name="T"></typeparam>
public class FallbackStringEnumConverter<T> : StringEnumConverter
    where T : struct, IConvertible
{
    private readonly T fallbackValue;

    public FallbackStringEnumConverter(T fallbackValue)
    {
        this.fallbackValue = fallbackValue;
    }

    /// <summary>
    /// Falls back only for string or null tokens, for example an unrecognized name. Any other token
    /// that fails to convert, such as a number or an object, still throws.
    /// </summary>
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        try
        {
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
        catch (Exception)
        {
            // Return fallback value if the value is a string or null
            switch (reader.TokenType)
            {
                case JsonToken.String:
                case JsonToken.Null:
                    return fallbackValue;
            }

            // The bare throw keeps the original stack trace.
            throw;
        }
    }
}
