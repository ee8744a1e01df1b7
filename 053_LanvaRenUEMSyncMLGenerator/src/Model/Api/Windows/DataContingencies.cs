/*
 * Holds a list of contingency properties; each element is read through the converter declared on
 * the abstract Property type.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class DataContingencies
    {
        [JsonProperty("properties")]
        public IList<Property> Properties { get; set; }
    }
}
