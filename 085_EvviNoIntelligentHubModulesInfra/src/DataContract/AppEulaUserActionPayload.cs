/*
 * Request body for accepting or declining a license agreement. The content id and revision number
 * point at the exact text, Accept carries the choice, and the app identifiers are grouped by app
 * type.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class AppEulaUserActionPayload
    {
        [JsonProperty(PropertyName = "content_id")]
        public int ContentId { get; set; }

        [JsonProperty(PropertyName = "revision_number")]
        public int RevisionNumber { get; set; }

        [JsonProperty(PropertyName = "accept")]
        public bool Accept { get; set; }

        [JsonProperty(PropertyName = "eula_type")]
        public string EulaType { get; set; }

        [JsonProperty(PropertyName = "application_identifiers_by_application_type")]
        public AppIdsByAppType AppIdsByType { get; set; }
    }
}
