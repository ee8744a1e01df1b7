/*
 * Maps JSON values to ContentType by turning snake case text such as detection_script into
 * PascalCase and parsing it case-insensitively; empty or unmatched text gives Unknown.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;

namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public class ContentTypeSnakeCaseConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ContentType);

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();
            if (string.IsNullOrWhiteSpace(value)) return ContentType.Unknown;

            // Enum.TryParse also accepts digit strings, so "3" gives DetectionScript;
            // "targeted_system_update" gives TargetedSystemUpdate.
            return System.Enum.TryParse<ContentType>(ToPascalCase(value), true, out var result)
                ? result
                : ContentType.Unknown;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the PascalCase name, which reads back because parsing ignores case.
            writer.WriteValue(value?.ToString());
        }

        private static string ToPascalCase(string input)
        {
            var parts = input.ToLowerInvariant().Split('_');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                    parts[i] = char.ToUpper(parts[i][0], CultureInfo.InvariantCulture) + parts[i].Substring(1);
            }
            return string.Join("", parts);
        }
    }
}
