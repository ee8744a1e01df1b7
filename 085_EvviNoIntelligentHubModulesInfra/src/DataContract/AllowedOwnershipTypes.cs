using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Represents the list of ownership types that are allowed.
    /// </summary>
    public class AllowedOwnershipTypes
    {
        /// <summary>
        /// The list strings containing ownership types that are allowed.
        /// </summary>
        [JsonProperty("ownershipTypes")]
        public List<string> OwnershipTypes { get; set; }
    }
}
