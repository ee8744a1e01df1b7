/*
 * System.Text.Json converter that stores a UemVersion as a JSON string, reading through
 * UemVersion.Parse and writing ToString output, so values round-trip only if Parse accepts that
 * text.
 */
using System;
using System.Text;

using LanvaRen.UEM.Primitives;

using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.JsonConverters
{
    public class UemVersionConverter : JsonConverter<UemVersion>
    {
        public override UemVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return UemVersion.Parse(reader.GetString());
        }
        

        public override void Write(Utf8JsonWriter writer, UemVersion val, JsonSerializerOptions options)
        {
            writer.WriteStringValue(val.ToString());
        }
    }
}
