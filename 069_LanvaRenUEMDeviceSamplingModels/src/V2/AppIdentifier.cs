/*
 * Holds a single application identifier; the settings for both Newtonsoft and System.Text.Json
 * leave it out of the output when it is null.
 */
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AppIdentifier
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ApplicationIdentifier { get; set; }
    }
}
