/*
 * JSON model for a baseline's metadata, mapped to snake_case keys such as baseline_uuid and
 * blob_uri. The template type and hash algorithm use StringEnumConverter, so they are read and
 * written as enum member names rather than numbers.
 */
using Core.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class BaselineMetadata
    {
        [JsonProperty("baseline_uuid")]
        public Guid BaselineUUID { get; set; }
        [JsonProperty("blob_uri")]
        public string BlobUri { get; set; }
        [JsonProperty("baseline_template_type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BaselineTemplateType BaselineTemplateType { get; set; }
        [JsonProperty("blob_hash_algorithm")]
        [JsonConverter(typeof(StringEnumConverter))]
        public HashAlgorithm BlobHashAlgorithm { get; set; }
        [JsonProperty("blob_hash")]
        public string BlobHash { get; set; }
        /// <summary>
        /// Plain DateTime: with Json.NET's default date handling, a timestamp without an offset is
        /// read with an Unspecified kind.
        /// </summary>
        [JsonProperty("created_on")]
        public DateTime CreatedOn { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("root_location_group_id")]
        public int RootLocationGroupID { get; set; }
        [JsonProperty("template_name")]
        public string TemplateName { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("modified_on")]
        public DateTime ModifiedOn { get; set; }
        [JsonProperty("has_customization")]
        public bool HasCustomization { get; set; }
    }
}
