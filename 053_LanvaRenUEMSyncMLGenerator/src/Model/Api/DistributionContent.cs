/*
 * Describes one downloadable file of an application: its name, file type string, size, digests,
 * content type and the list of sources it can be fetched from.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Enum;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class DistributionContent
    {
        // unique name
        [JsonProperty("name")]
        public string Name { get; set; }

        // APP or GENERIC.
        [JsonProperty("file_type")]
        public string FileType { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("digests")]
        public IList<Digest> Digests { get; set; }

        [JsonProperty("sources")]
        public IList<ISource> Sources { get; set; }

        /// <summary>
        /// Goes through ContentTypeSnakeCaseConverter instead of the default Newtonsoft enum form,
        /// which would be the number.
        /// </summary>
        [JsonProperty("content_type")]
        [JsonConverter(typeof(ContentTypeSnakeCaseConverter))]
        public ContentType ContentType { get; set; }
    }
}
