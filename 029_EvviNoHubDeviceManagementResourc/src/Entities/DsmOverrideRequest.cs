/*
 * Request body listing resource overrides, serialized under the resources key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    public class DsmOverrideRequest
    {
        [JsonProperty("resources")]
        public List<Override> Overrides { get; set; } 
    }
}
