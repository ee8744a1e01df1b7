/*
 * Converts System.Text.Json nodes into the scalar and array types the rules engine compares, with
 * one method per type. Each method deserializes through a single shared options object. The
 * members match the JsonElement deserializer one for one, including its converter list.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

using LanvaRen.UEM.Primitives;
using LanvaRen.UEM.RulesEngine.JsonConverters;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonNodeDeserializer : IDeserializer<JsonNode>
    {
        /// <summary>
        /// The single shared instance, exposed only through the deserializer interface, with
        /// construction limited to this class.
        /// </summary>
        public static IDeserializer<JsonNode> Instance { get; } = new JsonNodeDeserializer();

        private JsonNodeDeserializer()
        {
        }

        public string? ToString(JsonNode a) =>
            a.Deserialize<string?>(SerializerOptions);

        public string?[]? ToStringArray(JsonNode a) =>
            a.Deserialize<string?[]?>(SerializerOptions);

        public double? ToDouble(JsonNode a) =>
            a.Deserialize<double?>(SerializerOptions);

        public double?[]? ToDoubleArray(JsonNode a) =>
            a.Deserialize<double?[]?>(SerializerOptions);

        public DateTimeOffset? ToDateTimeOffset(JsonNode a) =>
            a.Deserialize<DateTimeOffset?>(SerializerOptions);

        public DateTimeOffset?[]? ToDateTimeOffsetArray(JsonNode a) =>
            a.Deserialize<DateTimeOffset?[]?>(SerializerOptions);

        public Guid? ToGuid(JsonNode a) =>
            a.Deserialize<Guid?>(SerializerOptions);

        public Guid?[]? ToGuidArray(JsonNode a) =>
            a.Deserialize<Guid?[]?>(SerializerOptions);

        public UemVersion? ToUemVersion(JsonNode a) =>
            a.Deserialize<UemVersion?>(SerializerOptions);

        public UemVersion?[]? ToUemVersionArray(JsonNode a) =>
            a.Deserialize<UemVersion?[]?>(SerializerOptions);

        public IpV4? ToIpV4(JsonNode a) =>
            a.Deserialize<IpV4?>(SerializerOptions);

        public IpV4?[]? ToIpV4Array(JsonNode a) =>
            a.Deserialize<IpV4?[]?>(SerializerOptions);

        public bool? ToBool(JsonNode a) =>
            a.Deserialize<bool?>(SerializerOptions);

        public bool?[]? ToBoolArray(JsonNode a) =>
            a.Deserialize<bool?[]?>(SerializerOptions);

        /// <summary>
        /// Created once and shared by every method so that serializer metadata caching is reused.
        /// It is initialized after Instance, which is harmless because the constructor does not
        /// touch it.
        /// </summary>
        private static readonly JsonSerializerOptions SerializerOptions = InitJsonSerializerOptions();

        /// <summary>
        /// These converters take part in every Deserialize call here, both for single values and
        /// for the elements inside arrays.
        /// </summary>
        private static JsonSerializerOptions InitJsonSerializerOptions() =>
            new()
            {
                // callback for specific conversions
                Converters = { new Ipv4Converter(), new UemVersionConverter() }
            };
    }
}
