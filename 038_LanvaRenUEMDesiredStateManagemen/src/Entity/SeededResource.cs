/*
 * Models a seeded resource by its identifier and supplies a Newtonsoft.Json converter that reads a
 * seeded_resources array into a dictionary keyed by ResourceType. The converter loads the current
 * JSON object and walks each group. It keeps only groups whose resource_type names a defined enum
 * member, collects their non-null identifiers and merges groups that share a type. The converter
 * is read-only, and writing throws.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class SeededResource
    {
        /// <summary>
        /// Both attributes are present so that Newtonsoft.Json and System.Text.Json each map the
        /// property to the identifier key.
        /// </summary>
        [JsonProperty("identifier")]
        [JsonPropertyName("identifier")]
        public string Identifier { get; set; }
    }

    public class SeededResourceJsonConverter : Newtonsoft.Json.JsonConverter
    {
        private static readonly Type SeededResourcesObjectType
            = typeof(Dictionary<ResourceType, List<SeededResource>>);

        private static readonly Type ResourceObjectType
                   = typeof(ResourceType);

        public override bool CanConvert(Type objectType)
        {
            // Accepts the dictionary type itself and any type that derives from it.
            return SeededResourcesObjectType.IsAssignableFrom(objectType);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            var seededResourceMap = new Dictionary<ResourceType, List<SeededResource>>();

            // The reader must sit on an object that contains seeded_resources. If that key is
            // missing, an empty map is returned rather than null.
            var seededResources = Newtonsoft.Json.Linq.JObject.Load(reader)["seeded_resources"];
            if (seededResources is null)
            {
                return seededResourceMap;
            }

            foreach (Newtonsoft.Json.Linq.JToken resourceSet in seededResources)
            {
                string resourceTypeToken = (resourceSet["resource_type"] as Newtonsoft.Json.Linq.JValue)?.Value?.ToString();
                // "apps" parses case-insensitively to APPS. A numeric string such as "999" also
                // parses but fails IsDefined, so that group is skipped.
                if (resourceTypeToken != null
                    && Enum.TryParse(resourceTypeToken, true, out ResourceType resourceType)
                    && Enum.IsDefined(ResourceObjectType, resourceType))
                {
                    // A missing resources key yields an empty list. Entries whose identifier is
                    // missing, null or not a scalar value are dropped.
                    var resourceList = resourceSet["resources"]?
                        .Select(resource => new SeededResource()
                        {
                            Identifier = (resource["identifier"] as Newtonsoft.Json.Linq.JValue)?.Value?.ToString()
                        })
                        .Where(resource => resource.Identifier != null)
                        .ToList()
                        ?? new List<SeededResource>();

                    // Two groups with the same type are appended into one list instead of throwing
                    // on a duplicate key.
                    if (seededResourceMap.ContainsKey(resourceType))
                    {
                        seededResourceMap[resourceType].AddRange(resourceList);
                    }
                    else
                    {
                        seededResourceMap.Add(resourceType, resourceList);
                    }
                }
            }

            return seededResourceMap;
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
