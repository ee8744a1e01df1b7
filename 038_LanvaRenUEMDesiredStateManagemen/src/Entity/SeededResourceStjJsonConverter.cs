using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Custom JSON converter for deserializing SeededResources dictionary from EAS format
    /// EAS sends: [{"resource_type":"APPS","resources":[{"identifier":"BBCD_12_1"}]},...]
    /// We need: Dictionary&lt;ResourceType, List&lt;SeededResource&gt;&gt;
    /// </summary>
    public class SeededResourceStjJsonConverter : JsonConverter<Dictionary<ResourceType, List<SeededResource>>>
    {
        private static readonly Type ResourceObjectType = typeof(ResourceType);

        public override Dictionary<ResourceType, List<SeededResource>> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var seededResourceMap = new Dictionary<ResourceType, List<SeededResource>>();

            // Parse the JSON document
            using (var document = JsonDocument.ParseValue(ref reader))
            {
                var root = document.RootElement;

                // Check if seeded_resources property exists
                if (!root.TryGetProperty("seeded_resources", out var seededResourcesElement))
                {
                    return seededResourceMap;
                }

                // Parse each seeded resource group
                foreach (var seededResource in seededResourcesElement.EnumerateArray())
                {
                    ProcessSeededResource(seededResource, seededResourceMap);
                }
            }

            return seededResourceMap;
        }

        public override void Write(Utf8JsonWriter writer, Dictionary<ResourceType, List<SeededResource>> value, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Attempts to extract and validate the resource type from a JSON element
        /// </summary>
        /// <param name="seededResource">JSON element containing the resource type</param>
        /// <param name="resourceType">Output parameter for the valid resource type if found</param>
        /// <returns>True if a valid resource type is found, false otherwise</returns>
        private static bool TryGetResourceType(JsonElement seededResource, out ResourceType resourceType)
        {
            resourceType = ResourceType.UNKNOWN;

            if (!seededResource.TryGetProperty("resource_type", out var resourceTypeElement))
            {
                return false;
            }

            string resourceTypeToken = resourceTypeElement.GetString();
            if (resourceTypeToken == null)
            {
                return false;
            }

            return Enum.TryParse(resourceTypeToken, true, out resourceType) &&
                   Enum.IsDefined(ResourceObjectType, resourceType);
        }

        /// <summary>
        /// Extracts resource identifiers from the resources array in the JSON element
        /// </summary>
        /// <param name="seededResource">JSON element containing the resources array</param>
        /// <returns>List of SeededResource objects</returns>
        private static List<SeededResource> GetResourceIdentifiers(JsonElement seededResource)
        {
            var resourceList = new List<SeededResource>();

            if (!seededResource.TryGetProperty("resources", out var resourcesElement))
            {
                return resourceList;
            }

            foreach (var resource in resourcesElement.EnumerateArray())
            {
                if (resource.TryGetProperty("identifier", out var identifierElement))
                {
                    string identifier = identifierElement.GetString();
                    if (identifier != null)
                    {
                        resourceList.Add(new SeededResource { Identifier = identifier });
                    }
                }
            }

            return resourceList;
        }

        /// <summary>
        /// Processes a single seeded resource group and adds it to the resource map
        /// </summary>
        /// <param name="seededResource">JSON element representing a seeded resource group</param>
        /// <param name="seededResourceMap">Target dictionary to populate</param>
        private static void ProcessSeededResource(
            JsonElement seededResource,
            Dictionary<ResourceType, List<SeededResource>> seededResourceMap)
        {
            // Extract and validate resource type using TryGetProperty
            if (!TryGetResourceType(seededResource, out var resourceType))
            {
                return;
            }

            // Extract resource identifiers
            var resourceList = GetResourceIdentifiers(seededResource);

            if (seededResourceMap.ContainsKey(resourceType))
            {
                seededResourceMap[resourceType].AddRange(resourceList);
                return;
            }

            seededResourceMap.Add(resourceType, resourceList);
        }
    }
}
