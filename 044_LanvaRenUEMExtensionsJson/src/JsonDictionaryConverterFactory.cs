/*
 * Decides which types get the key-as-JSON dictionary converter and builds a closed generic
 * converter for each one. A type qualifies when one of its interfaces is IDictionary<,> with a key
 * that is neither primitive nor string. The first such interface found supplies the key and value
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class JsonDictionaryConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            var arguments = GetGenericArguments(typeToConvert);

            // Types that implement no IDictionary<,> get an empty array here and are declined.
            if (arguments.Length <= 1)
            {
                return false;
            }

            var keyType = arguments[0];

            // Primitive and string keys are left to the serializer's own dictionary handling. For
            // example, Dictionary<Guid, int> qualifies, while Dictionary<int, int> and
            // Dictionary<string, int> do not.
            return keyType is not null && !keyType.IsPrimitive && keyType != typeof(string);
        }

        public override JsonConverter CreateConverter(
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            var arguments = GetGenericArguments(typeToConvert);
            var keyType = arguments[0];
            var valueType = arguments[1];

            // typeToConvert itself becomes the TDictionary argument, so it must meet the
            // converter's new() and IDictionary constraints, or MakeGenericType throws.
            return (JsonConverter)Activator.CreateInstance(
                typeof(JsonDictionaryConverter<,,>).MakeGenericType(typeToConvert, keyType, valueType));
        }

        private static Type[] GetGenericArguments(Type typeToConvert)
        {
            var genericType = typeToConvert.GetInterfaces()
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (genericType != null)
            {
                return genericType.GetGenericArguments();
            }
            return Array.Empty<Type>();
        }
    }
}
