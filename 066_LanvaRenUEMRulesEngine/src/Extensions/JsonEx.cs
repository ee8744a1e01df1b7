/*
 * Extension helpers over the three JSON models in use: System.Text.Json JsonElement and JsonNode,
 * plus Newtonsoft JToken. ToObject converts a node to T, the MethodInfo fields let
 * reflection-built calls reach it, and SelectNode reads one child by key.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.RulesEngine.Extensions
{
    internal static class JsonEx
    {
        /// <summary>
        /// Returned for non-objects and missing keys, so callers see ValueKind Null rather than the
        /// Undefined of a default element.
        /// </summary>
        private static readonly JsonElement NullElement =
            JsonSerializer.SerializeToElement<object>(null);

        /// <summary>
        /// These are open generic definitions, so MakeGenericMethod must supply T before they can
        /// be invoked.
        /// </summary>
        public static readonly MethodInfo NodeToObjectMethodDefinition =
            typeof(JsonEx).GetMethod(nameof(ToObject), [typeof(JsonNode)])!;

        public static readonly MethodInfo JTokenToObjectMethodDefinition =
            typeof(JsonEx).GetMethod(nameof(ToObject), [typeof(JToken)])!;

        public static T ToObject<T>(this JsonNode @this)
        {
            if (@this is null)
            {
                return default;
            }

            // A string value first tries a cached constructor of T that takes one string argument;
            // when there is none, it falls through to Deserialize.
            if (@this is JsonValue jsonValue && jsonValue.TryGetValue(out string stringValue))
            {
                var constructor = ConstructorCache.GetOrAdd(typeof(T));
                if (constructor is not null)
                    return (T)constructor.Invoke(new object[] { stringValue });
            }

            return JsonSerializer.Deserialize<T>(@this);
        }

        public static T ToObject<T>(this JToken @this)
        {
            if (@this is null)
            {
                return default;
            }

            return (T)@this.ToObject(typeof(T));
        }

        public static JsonElement SelectNode(this JsonElement @this, string key)
        {
            if (@this.ValueKind != JsonValueKind.Object)
            {
                return NullElement;
            }

            return @this.TryGetProperty(key, out var element) ? element : NullElement;
        }

        public static JsonNode SelectNode(this JsonNode @this, string key)
        {
            if (@this is not JsonObject)
            {
                return null;
            }

            return @this[key];
        }

        public static JToken SelectNode(this JToken @this, string key)
        {
            if (@this is null)
            {
                return null;
            }

            // SelectToken reads key as a path, so dotted keys reach nested tokens, unlike the
            // other overloads.
            return @this.SelectToken(key);
        }
    }
}
