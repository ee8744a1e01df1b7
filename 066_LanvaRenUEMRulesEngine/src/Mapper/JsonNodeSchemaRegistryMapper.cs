/*
 * Reads the top-level "map" property of the raw operator map with System.Text.Json and
 * deserializes it into SchemaRegistryMap entries, which are mapped through their JsonPropertyName
 * attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Json = System.Text.Json;

namespace LanvaRen.UEM.RulesEngine.Mapper
{
    /// <summary>
    /// Schema Registry custom map via JsonNode.
    /// </summary>
    internal sealed class JsonNodeSchemaRegistryMapper : SchemaRegistryMapper
    {
        /// <inheritdoc />
        internal override List<SchemaRegistryMap> GetSchemaRegistryMaps(string operatorRawMap)
        {
            var documentOptions = new Json.JsonDocumentOptions { CommentHandling = Json.JsonCommentHandling.Skip };

            // Comments in the input are skipped rather than rejected.
            using var document = Json.JsonDocument.Parse(operatorRawMap, documentOptions);
            var rulesMapRootNode = document.RootElement.GetProperty("map");

            // The element belongs to the document, so deserialization has to finish inside the
            // using scope. GetProperty throws KeyNotFoundException when "map" is missing.
            return Json.JsonSerializer.Deserialize<List<SchemaRegistryMap>>(rulesMapRootNode);
        }
    }
}
