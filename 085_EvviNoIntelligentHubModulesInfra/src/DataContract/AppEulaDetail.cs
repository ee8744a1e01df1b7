/*
 * Describes one end-user license agreement read from JSON. It is identified by a UUID, plus a
 * content id and a revision number. It also holds the culture of its text, its due date and status
 * as raw strings, and its title and body content.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class AppEulaDetail
    {
        [JsonProperty(PropertyName = "eulaUUID")]
        public string EulaUUID { get; set; }

        [JsonProperty(PropertyName = "eulaContentId")]
        public int ContentId { get; set; }

        [JsonProperty(PropertyName = "revisionNumber")]
        public int RevisionNumber { get; set; }

        [JsonProperty(PropertyName = "cultureId")]
        public string CultureId { get; set; }

        [JsonProperty(PropertyName = "cultureDescription")]
        public string CultureDescription { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing happens here.
        /// </summary>
        [JsonProperty(PropertyName = "dueDate")]
        public string DueDate { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }
    }
}
