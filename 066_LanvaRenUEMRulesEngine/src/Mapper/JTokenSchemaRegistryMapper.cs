/*
 * Reads the top-level "map" property of the raw operator map with Json.NET and deserializes it
 * into SchemaRegistryMap entries.
 */
using JsonNet = Newtonsoft.Json.JsonConvert;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace LanvaRen.UEM.RulesEngine.Mapper
{
    /// <summary>
    /// Schema Registry custom map via JToken.
    /// </summary>
    internal sealed class JTokenSchemaRegistryMapper : SchemaRegistryMapper
    {
        /// <inheritdoc />
        internal override List<SchemaRegistryMap> GetSchemaRegistryMaps(string operatorRawMap)
        {
            var rulesMapRootNode = JObject
                        .Parse(operatorRawMap)
                        .SelectToken("map");

            // The selected subtree is written back to JSON text and read again, so the names in
            // SchemaRegistryMap's JsonProperty attributes decide the field mapping. The "map"
            // property must exist, because SelectToken returns null when it is absent.
            return JsonNet.DeserializeObject<List<SchemaRegistryMap>>(rulesMapRootNode.ToString());
        }
    }
}
