/*
 * Pairs a list of condition strings with extended properties whose JSON goes through the converter
 * declared on BaseExtendedProperties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class DeploymentConfiguration
    {
        [JsonProperty("conditions")]
        public IList<string> Conditions { get; set; }

        [JsonProperty("extended_properties")]
        public BaseExtendedProperties ExtendedProperties { get; set; }
    }
}
