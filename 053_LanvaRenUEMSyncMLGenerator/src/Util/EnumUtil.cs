/*
 * Maps enum values to another enum type, or from strings, by member name, and supplies a Json.NET
 * converter for arrays of enums. Every mapping ends in TryMapEnumValue<T>(string), which parses
 * without regard to case and then requires the result to be a defined member. On failure the Map
 * methods throw ArgumentException, the OrDefault methods return default, and the Try methods
 * return false. The converter reads names or numbers through MapEnumValue and writes member names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.SyncML.Generator.Util
{
    public static class EnumUtil
    {
        /// <summary>
        /// Mapping goes through the member name, so a source member Red maps to the target member
        /// named Red in any case, whatever their numeric values. A name missing from the target
        /// throws.
        /// </summary>
        public static T2 MapEnumValue<T1, T2>(T1 source) where T1 : struct, System.Enum where T2 : struct, System.Enum
        {
            T2 result;
            string name = source.ToString();
            if (!TryMapEnumValue<T2>(name, out result))
            {
                throw new ArgumentException(string.Format("Cannot map enum value '{0}' from enum type '{1}' to enum type '{2}'.", source, typeof(T1).FullName, typeof(T2).FullName));
            }
            
            return result;
        }

        public static T MapEnumValue<T>(string source) where T : struct, System.Enum
        {
            T result;
            // Calling ToString on the string parameter means a null source raises
            // NullReferenceException rather than ArgumentException.
            string name = source.ToString();
            if (!TryMapEnumValue<T>(name, out result))
            {
                throw new ArgumentException(string.Format("Cannot map enum value '{0}' to enum type '{1}'.",source, typeof(T).FullName));
            }

            return result;
        }

        public static T2 MapEnumValueOrDefault<T1, T2>(T1 source) where T1 : struct, System.Enum where T2 : struct, System.Enum
        {            
            T2 result;
            string name = source.ToString();
            if (!TryMapEnumValue<T2>(name, out result))
            {
                return default(T2);
            }
            else
            {
                return result;
            }
        }

        public static T MapEnumValueOrDefault<T>(string source) where T : struct, System.Enum
        {
            T result;
            // Here a null source goes straight to Enum.TryParse, which returns false, so the
            // result is default(T).
            if (!TryMapEnumValue<T>(source, out result))
            {
                return default(T);
            }
            else
            {
                return result;
            }
        }

        public static bool TryMapEnumValue<T1, T2>(T1 source, out T2 result) where T1 : struct, System.Enum where T2 : struct, System.Enum
        {
            return TryMapEnumValue<T2>(source.ToString(), out result);
        }

        public static bool TryMapEnumValue<T>(string name, out T result) where T : struct, System.Enum
        {
            // TryParse also accepts numeric text and comma-separated names, so IsDefined rejects
            // results that have no single named member. For example, "99" parses but fails unless
            // 99 is a member, and "A, B" on a flags enum gives a combined value that fails unless
            // that value has its own member.
            return System.Enum.TryParse<T>(name, true, out result) && System.Enum.IsDefined(typeof(T), result);
        }

        public class EnumArrayConverter<T> : JsonConverter where T : struct, System.Enum
        {

            public override bool CanConvert(Type objectType)
            {
                // Only exact T[] arrays are handled; other collection types go to other
                // converters.
                return objectType == typeof(T[]);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                // Any token other than null or an array start, such as a bare string, is an error.
                if (reader.TokenType != JsonToken.StartArray)
                {
                    throw new JsonSerializationException($"Expected StartArray token, got {reader.TokenType}.");
                }

                var collection = new List<T>();
                var finished = false;

                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        finished = true;
                        break;
                    }

                    // Integer tokens become their decimal text, so [1, "Red"] maps 1 by number and
                    // Red by name, and each must pass IsDefined.
                    if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Integer)
                    {
                        var stringValue = reader.Value.ToString();
                        try
                        {
                            // Unknown values raise ArgumentException, which the catch below
                            // turns into a serialization error.
                            var enumValue = MapEnumValue<T>(stringValue);
                            collection.Add(enumValue);
                        }
                        catch (ArgumentException exception)
                        {
                            throw new JsonSerializationException(
                                $"Error converting value '{stringValue}' to enum '{typeof(T)}'.",
                                exception
                            );
                        }
                    }
                    else
                    {
                        // Nested arrays, objects, nulls and every other token type inside the
                        // array are rejected.
                        throw new JsonSerializationException(
                            $"Unexpected token {reader.TokenType} when parsing enum array.");
                    }
                }

                // Running out of tokens before EndArray means the JSON was cut short.
                if (!finished)
                {
                    throw new JsonSerializationException(
                        "Expected EndArray token but reached end of JSON while parsing enum array.");
                }

                return collection.ToArray();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var collection = value as T[];

                if (collection == null)
                {
                    serializer.Serialize(writer, null);
                    return;
                }

                // Each element is written by name. A value with no named member is written as its
                // number text, and ReadJson refuses such text on reading.
                serializer.Serialize(writer, collection.Select(tv => tv.ToString()));
            }
        }

    }
}
