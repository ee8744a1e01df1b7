/*
 * Holds the shared System.Text.Json option sets. Field initializers build each set, then the
 * static constructor attaches converters. Because the static constructor runs before any static
 * member is first read, the converters are in place before any serializer call uses these options.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class JsonUtility
    {
        /// <summary>
        /// Writes snake_case property names (ResourceUuid → resource_uuid) and omits nulls; reading
        /// ignores name case and tolerates trailing commas.
        /// </summary>
        public static readonly JsonSerializerOptions DefaultSerializerOptions = new()
        {
            PropertyNamingPolicy = new SnakeCaseNamingStrategy(),
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            AllowTrailingCommas = true,
            PropertyNameCaseInsensitive = true
        };

        public static readonly JsonSerializerOptions JsonSerializerOptionsIndented = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            AllowTrailingCommas = true
        };

        public static readonly JsonSerializerOptions SeededResourcesJsonSerializerOptions = new()
        {
            PropertyNamingPolicy = new SnakeCaseNamingStrategy(),
            WriteIndented = true,
        };

        public static readonly JsonSerializerOptions ResourcesDiffSerializerOptions = new()
        {
            WriteIndented = false,
        };

        private static readonly SeededResourceJsonConverter ConverterSeededResourceJsonConverter = new SeededResourceJsonConverter();

        static JsonUtility()
        {
            SeededResourcesJsonSerializerOptions.Converters.Add(ConverterSeededResourceJsonConverter);
            // Registered after the seeded-resource converter. The true argument lets enums also be
            // read from integers.
            SeededResourcesJsonSerializerOptions.Converters.Add(new JsonStringEnumConverter(new EnumNamingStrategy(), true));
            // Diff output drops null entries from sub-resource lists and from JSON arrays.
            ResourcesDiffSerializerOptions.Converters.Add(new NonNullItemsConverter<List<SubResourceV2>>());
            ResourcesDiffSerializerOptions.Converters.Add(new NonNullItemsConverter<JsonArray>());
        }
    }
}
