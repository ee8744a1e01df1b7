/*
 * Converts an enum to and from JSON text. Each member's JSON name comes from its EnumMember
 * attribute or, failing that, the naming policy. The constructor builds three name maps once, and
 * Write looks up the member name to emit its JSON name. Read accepts member names, JSON names with
 * or without underscores and in any case, and integers given as text or as numbers. A null token
 * gives the enum's default. Anything else raises JsonException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class JsonStringEnumMemberConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Used when a string token's value comes back null.
        /// </summary>
        private readonly string message = "Unable to convert empty values to Enum " + typeof(TEnum).FullName;
        private readonly JsonNamingPolicy? jsonNamingPolicy;
        /// <summary>
        /// Keyed by declared member name. With EnumMember(Value = "in-progress") on InProgress,
        /// this maps InProgress to in-progress.
        /// </summary>
        private readonly Dictionary<string, string> transformedNameMaps;
        /// <summary>
        /// Exact JSON name back to member name, so in-progress finds InProgress.
        /// </summary>
        private readonly Dictionary<string, string> originalNameMaps;
        /// <summary>
        /// Upper-cased JSON name back to member name, so "IN-PROGRESS" and "In-Progress" both find
        /// InProgress.
        /// </summary>
        private readonly Dictionary<string, string> caseInsensitiveNameMaps;

        public JsonStringEnumMemberConverter() : this(null)
        {
        }

        public JsonStringEnumMemberConverter(JsonNamingPolicy? namingPolicy)
        {
            jsonNamingPolicy = namingPolicy;
            var type = typeof(TEnum);
            var names = type.GetEnumNames();
            // Built once per converter instance: member name to output name, output name to member
            // name, and upper-cased output name to member name.
            transformedNameMaps = new Dictionary<string, string>(names.Length);
            originalNameMaps = new Dictionary<string, string>(names.Length);
            caseInsensitiveNameMaps = new Dictionary<string, string>(names.Length);
            Initialize(type, names);
        }

        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            JsonTokenType token = reader.TokenType;
            switch (token)
            {
                case JsonTokenType.String:
                    {
                        var value = reader.GetString() ?? throw new JsonException(message);

                        // Numeric text is tried before any name. "2" becomes the value 2 even when
                        // no member has that value, because Enum.ToObject does not check
                        // membership.
                        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var intValue))
                        {
                            // Enum.ToObject converts to whatever underlying type the enum uses.
                            return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
                        }

                        return ReadEnumFromString(value);
                    }

                case JsonTokenType.Number:
                    {
                        // Bare numbers follow the same conversion as numeric strings.
                        if (reader.TryGetInt32(out var intValue))
                            return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
                        // Numbers outside the int range, or with a fraction such as 1.5, are
                        // refused.
                        throw new JsonException($"Unable to convert '{intValue}' to Enum {typeof(TEnum).FullName}");
                    }

                case JsonTokenType.StartObject:
                    {
                        using var jsonDocument = JsonDocument.ParseValue(ref reader);
                        var jsonElement = jsonDocument.RootElement;
                        if (jsonElement.ValueKind == JsonValueKind.String)
                        {
                            var stringValue = jsonElement.GetString() ?? throw new JsonException(message);

                            return ReadEnumFromString(stringValue);
                        }
                    }
                    break;

                // A JSON null yields default(TEnum), the zero value, even when no member is
                // declared as zero.
                case JsonTokenType.Null:
                    {
                        using var jsonDocument = JsonDocument.ParseValue(ref reader);
                        var jsonElement = jsonDocument.RootElement;
                        if (jsonElement.ValueKind == JsonValueKind.Null)
                        {
                            return default(TEnum);
                        }
                    }
                    break;
            }

            throw new JsonException($"Unable to convert token type '{token}' to enum {typeof(TEnum).FullName}");
        }

        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            // Combined flag values or values that are not declared members have no map entry and
            // are written as their own text, "A, B" or a number, which Read takes back.
            writer.WriteStringValue(transformedNameMaps.TryGetValue(value.ToString(), out var name) ? name : value.ToString());
        }

        /// <summary>
        /// Enum.TryParse runs first and is case-sensitive on member names. It also accepts numeric
        /// text and comma lists such as "A, B" for flag enums.
        /// </summary>
        private TEnum ReadEnumFromString(string value)
        {
            if (Enum.TryParse(value, out TEnum result))
            {
                return result;
            }

            // The four lookups run from strictest to loosest: the exact JSON name, the name with
            // underscores removed, then both again upper-cased. For example, "In_Progress" misses
            // the JSON name InProgress on the first lookup and matches on the second.
            if (originalNameMaps.TryGetValue(value, out var enumName) ||
                originalNameMaps.TryGetValue(value.Replace("_", string.Empty), out enumName) ||
                caseInsensitiveNameMaps.TryGetValue(value.ToUpperInvariant(), out enumName) ||
                caseInsensitiveNameMaps.TryGetValue(value.Replace("_", string.Empty).ToUpperInvariant(), out enumName))
            {
                // Both maps return a member name, which Enum.Parse resolves to the value.
                return (TEnum)Enum.Parse(typeof(TEnum), enumName);
            }

            throw new JsonException($"Unable to convert '{value}' to Enum " + typeof(TEnum).FullName);
        }

        private void Initialize(Type enumType, string[] enumNames)
        {
            // Later members overwrite earlier keys in the two reverse maps. Two members with the
            // same JSON name, or with names that differ only in case in the upper-cased map,
            // resolve to the one later in GetEnumNames order.
            for (int i = 0; i < enumNames.Length; i++)
            {
                // Each name from GetEnumNames has a public static field, which is where the
                // EnumMember attribute is read from.
                var enumMemberAttribute = enumType.GetField(enumNames[i]).GetCustomAttribute<EnumMemberAttribute>();
                // An EnumMember attribute with no Value falls through to the naming policy, as a
                // missing attribute does.
                var transformedName = enumMemberAttribute?.Value is not null
                    ? enumMemberAttribute.Value
                    : ApplyJsonNamingPolicy(enumNames[i]);

                transformedNameMaps[enumNames[i]] = transformedName;
                originalNameMaps[transformedName] = enumNames[i];
                caseInsensitiveNameMaps[transformedName.ToUpperInvariant()] = enumNames[i];
            }
        }

        private string ApplyJsonNamingPolicy(string value)
        {
            if (jsonNamingPolicy is not null)
            {
                return jsonNamingPolicy.ConvertName(value);
            }

            return value;
        }
    }
}
