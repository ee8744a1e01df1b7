/*
 * Converts System.Text.Json elements into the scalar and array types the rules engine compares,
 * with one method per type. Each method calls Deserialize with one shared options object. A JSON
 * null literal deserializes to null for these nullable targets, because JsonElement is a struct
 * and never arrives as a null reference itself.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using LanvaRen.UEM.Primitives;
using LanvaRen.UEM.RulesEngine.JsonConverters;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonElementDeserializer : IDeserializer<JsonElement>
    {
        /// <summary>
        /// The single shared instance, exposed only through the deserializer interface.
        /// </summary>
        public static IDeserializer<JsonElement> Instance { get; } = new JsonElementDeserializer();

        private JsonElementDeserializer()
        {
        }

        public string? ToString(JsonElement a) =>
            a.Deserialize<string?>(SerializerOptions);

        public string?[]? ToStringArray(JsonElement a) =>
            a.Deserialize<string?[]?>(SerializerOptions);

        public double? ToDouble(JsonElement a) =>
            a.Deserialize<double?>(SerializerOptions);

        public double?[]? ToDoubleArray(JsonElement a) =>
            a.Deserialize<double?[]?>(SerializerOptions);

        public DateTimeOffset? ToDateTimeOffset(JsonElement a) =>
            a.Deserialize<DateTimeOffset?>(SerializerOptions);

        public DateTimeOffset?[]? ToDateTimeOffsetArray(JsonElement a) =>
            a.Deserialize<DateTimeOffset?[]?>(SerializerOptions);

        public Guid? ToGuid(JsonElement a) =>
            a.Deserialize<Guid?>(SerializerOptions);

        public Guid?[]? ToGuidArray(JsonElement a) =>
            a.Deserialize<Guid?[]?>(SerializerOptions);

        public UemVersion? ToUemVersion(JsonElement a) =>
            a.Deserialize<UemVersion?>(SerializerOptions);

        public UemVersion?[]? ToUemVersionArray(JsonElement a) =>
            a.Deserialize<UemVersion?[]?>(SerializerOptions);

        public IpV4? ToIpV4(JsonElement a) =>
            a.Deserialize<IpV4?>(SerializerOptions);

        public IpV4?[]? ToIpV4Array(JsonElement a) =>
            a.Deserialize<IpV4?[]?>(SerializerOptions);

        public bool? ToBool(JsonElement a) =>
            a.Deserialize<bool?>(SerializerOptions);

        public bool?[]? ToBoolArray(JsonElement a) =>
            a.Deserialize<bool?[]?>(SerializerOptions);

        /// <summary>
        /// The options are built once and reused by every method, since System.Text.Json caches
        /// type metadata per options instance. Static initializers run in declaration order, so
        /// Instance is created before this field is set. That order is harmless because the
        /// constructor does not read the options.
        /// </summary>
        private static readonly JsonSerializerOptions SerializerOptions = InitJsonSerializerOptions();

        /// <summary>
        /// The converters registered here apply to every call, including the elements inside the
        /// array targets.
        /// </summary>
        private static JsonSerializerOptions InitJsonSerializerOptions() =>
            new()
            {
                // callback for specific conversions
                Converters = { new Ipv4Converter(), new UemVersionConverter() }
            };
    }
}
