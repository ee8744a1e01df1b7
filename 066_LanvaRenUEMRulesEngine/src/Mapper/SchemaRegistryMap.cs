using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.Mapper
{
    /// <summary>
    /// Operators allowed for a schema registry type.
    /// </summary>
    internal class SchemaRegistryMap
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the operators.
        /// </summary>
        [JsonProperty(PropertyName = "operators")]
        [JsonPropertyName("operators")]
        public string[] Operators { get; set; }

        /// <summary>
        /// Gets or sets the array operators.
        /// </summary>
        [JsonProperty(PropertyName = "array_operators")]
        [JsonPropertyName("array_operators")]
        public string[] ArrayOperators { get; set; }

        /// <summary>
        /// Gets or sets the logical type.
        /// </summary>
        [JsonProperty(PropertyName = "logical_type")]
        [JsonPropertyName("logical_type")]
        public string LogicalType { get; set; }
    }
}
