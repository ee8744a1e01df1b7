/*
 * Converts an enum to and from a JSON string, using each member's EnumMember value when it has one
 * and its declared name otherwise. The constructor builds three lookup tables once per converter
 * instance. Read tries the declared name first, then the EnumMember value, then that value with
 * underscores stripped, and it also accepts an integer token. Write emits the EnumMember value or
 * the name. Unmatched strings, unknown integers and any other token type raise JsonException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public sealed class JsonStringEnumMemberConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Maps each declared name to the string Write emits; for example, Pending with
        /// [EnumMember(Value = "pending")] maps Pending → "pending".
        /// </summary>
        private readonly Dictionary<string, string> transformedNameMaps;
        /// <summary>
        /// Reverse of transformedNameMaps, from wire value to declared name; if two members share
        /// an EnumMember value, the later one overwrites the earlier.
        /// </summary>
        private readonly Dictionary<string, string> originalNameMaps;
        /// <summary>
        /// Maps each integer value to a declared name; members that share a value keep the last
        /// name enumerated.
        /// </summary>
        private readonly Dictionary<int, string> originalValueMaps;

        public JsonStringEnumMemberConverter()
        {
            var enumType = typeof(TEnum);
            var originalNames = enumType.GetEnumNames();

            this.originalValueMaps = new Dictionary<int, string>(originalNames.Length);
            this.transformedNameMaps = new Dictionary<string, string>(originalNames.Length);
            this.originalNameMaps = new Dictionary<string, string>(originalNames.Length);

            var originalValues = enumType.GetEnumValues();

            for (var i = 0; i < originalNames.Length; i++)
            {
                var enumMemberAttribute = enumType.GetField(originalNames[i]).GetCustomAttribute<EnumMemberAttribute>();
                var newEnumValue = enumMemberAttribute?.Value ?? originalNames[i];

                this.transformedNameMaps[originalNames[i]] = newEnumValue;

                this.originalNameMaps[newEnumValue] = originalNames[i];

                this.originalValueMaps[(int)originalValues.GetValue(i)] = originalNames[i];
            }
        }

        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var currentTokenType = reader.TokenType;

            if (currentTokenType == JsonTokenType.String)
            {
                var currentValue = reader.GetString();
                // Enum.TryParse here is case-sensitive and also accepts numeric strings and
                // comma-separated names, so those succeed before the EnumMember lookups run.
                if (Enum.TryParse<TEnum>(currentValue, out var enumValue))
                {
                    return enumValue;
                }
                else if (this.originalNameMaps.TryGetValue(currentValue, out var originalName)
                    || this.originalNameMaps.TryGetValue(currentValue.Replace("_", string.Empty), out originalName))
                {
                    // Reached through the exact wire value or, failing that, the value with
                    // underscores removed. For example, "In_Progress" finds a member named
                    // InProgress that has no EnumMember attribute.
                    return (TEnum)Enum.Parse(typeof(TEnum), originalName);
                }
                else
                {
                    throw new JsonException($"The JSON value '{currentValue}' cannot be converted to {typeof(TEnum).FullName}");
                }
            }
            else if (currentTokenType == JsonTokenType.Number && reader.TryGetInt32(out var currentValue))
            {
                // Only an integer that matches a declared member is accepted. A number that is not
                // an Int32, such as 1.5, falls through to the token-type error below.
                if (this.originalValueMaps.TryGetValue(currentValue, out var originalName) && Enum.TryParse<TEnum>(originalName, out var originalEnumValue))
                {
                    return originalEnumValue;
                }

                throw new JsonException($"The JSON value '{currentValue}' cannot be converted to {typeof(TEnum).FullName}");
            }
            else
            {
                throw new JsonException($"The JSON token {currentTokenType} cannot be converted to {typeof(TEnum).FullName}");
            }
        }

        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            // Looks up by ToString(), so a value without a single named member, such as an
            // undeclared number, has no entry and the lookup throws KeyNotFoundException.
            writer.WriteStringValue(this.transformedNameMaps[value.ToString()]);
        }
    }
}
