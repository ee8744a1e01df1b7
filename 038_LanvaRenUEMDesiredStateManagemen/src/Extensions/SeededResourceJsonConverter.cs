/*
 * Reads and writes the seeded-resources map, a dictionary from ResourceType to seeded resource
 * identifiers, in the JSON shape {"seeded_resources": [{"resource_type": ..., "resources":
 * [{"identifier": ...}]}]}. Read parses the whole value into a JsonDocument and hands the array to
 * GetSeededResourceMap, which filters and merges the entries. Write emits the same shape, with one
 * array element per dictionary key. JsonUtility registers this converter on the seeded-resources
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Exception;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions;

/// <summary>
/// Json converter for serialization and deserialization of desired seeded state resource.
/// </summary>
public class SeededResourceJsonConverter : JsonConverter<Dictionary<ResourceType, List<SeededResource>>>
{
    private static readonly Type SeededResourcesObjectType = typeof(Dictionary<ResourceType, List<SeededResource>>);

    private static readonly Type ResourceObjectType = typeof(ResourceType);

    /// <inheritdoc />
    public override bool CanConvert(Type typeToConvert)
    {
        // Also claims types derived from the dictionary type, not only the exact type.
        return SeededResourcesObjectType.IsAssignableFrom(typeToConvert);
    }

    /// <inheritdoc />
    public override Dictionary<ResourceType, List<SeededResource>> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var seededResourceMap = new Dictionary<ResourceType, List<SeededResource>>();

        // ParseValue consumes the entire value and advances the reader past it, as a converter's
        // Read must.
        using var document = JsonDocument.ParseValue(ref reader);

        var payload = document.RootElement;
        // Without a seeded_resources property, the result is an empty map rather than an error.
        if (payload.TryGetProperty("seeded_resources", out var seededResources))
        {
            this.GetSeededResourceMap(seededResourceMap, seededResources);
        }

        return seededResourceMap;
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, Dictionary<ResourceType, List<SeededResource>> value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();

        writer.WritePropertyName("seeded_resources");
        writer.WriteStartArray();
        foreach (var resourceEntry in value)
        {
            writer.WriteStartObject();
            // The key is written as its enum name. Read matches names case-insensitively, so the
            // output reads back.
            writer.WriteString("resource_type", resourceEntry.Key.ToString());
            writer.WritePropertyName("resources");
            writer.WriteStartArray();
            foreach (var identifier in resourceEntry.Value)
            {
                writer.WriteStartObject();
                writer.WriteString("identifier", identifier.Identifier);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        writer.WriteEndArray();
        writer.WriteEndObject();
    }

    private void GetSeededResourceMap(Dictionary<ResourceType, List<SeededResource>> seededResourceMap, JsonElement seededResources)
    {
        foreach (var seededResourceSet in seededResources.EnumerateArray())
        {
            // GetProperty throws KeyNotFoundException when an entry lacks resource_type. GetString
            // returns null for a JSON null, which the check below skips.
            var resourceType = seededResourceSet.GetProperty("resource_type").GetString();

            // unsupported/ invalid resource type in seeded resources
            if (resourceType == null || !Enum.TryParse<ResourceType>(resourceType, true, out var resource) || !Enum.IsDefined(ResourceObjectType, (int)resource))
            {
                // Skips entries with a null type, a name that does not parse ignoring case, or a
                // numeric string such as "999" that Enum.TryParse accepts but that names no
                // declared member.
                continue;
            }

            var resourcesList = seededResourceSet.GetProperty("resources").EnumerateArray()
                .Select(resource => new SeededResource { Identifier = resource.GetProperty("identifier").GetString() }).ToList();

            // Entries that repeat a type, for example "Foo" and then "foo", are merged into one
            // list in document order.
            if (seededResourceMap.ContainsKey(resource))
            {
                seededResourceMap[resource].AddRange(resourcesList);
            }
            else
            {
                seededResourceMap.Add(resource, resourcesList);
            }
        }
    }
}
