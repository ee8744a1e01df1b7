/*
 * JSON converter for enumerable types that reads through the serializer's normal handling but
 * writes a JSON array with null elements left out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public class NonNullItemsConverter<T> : JsonConverter<T>
        where T : IEnumerable
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return JsonSerializer.Deserialize<T>(ref reader, options);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStartArray();
            foreach (var item in value)
            {
                // Nulls are skipped, not written, so [a, null, b] is emitted as [a, b] and the
                // later elements move down one position.
                if (item != null)
                {
                    JsonSerializer.Serialize(writer, item, options);
                }
            }

            writer.WriteEndArray();
        }
    }
}
