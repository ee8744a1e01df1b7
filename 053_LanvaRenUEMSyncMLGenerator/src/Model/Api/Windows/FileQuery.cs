/*
 * File match criteria with lower and upper bounds on date, size and version, plus an optional
 * CheckEquals flag.
 */
using System;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class FileQuery
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Non-nullable, so a missing max_date or min_date becomes DateTime.MinValue and a missing
        /// size becomes 0, which cannot be told apart from explicit values.
        /// </summary>
        [JsonProperty("max_date")]
        public DateTime MaxDate { get; set; }

        [JsonProperty("max_size")]
        public int MaxSize { get; set; }

        [JsonProperty("max_version")]
        public string MaxVersion { get; set; }

        [JsonProperty("min_date")]
        public DateTime MinDate { get; set; }

        [JsonProperty("min_size")]
        public int MinSize { get; set; }

        [JsonProperty("min_version")]
        public string MinVersion { get; set; }

        [JsonProperty("check_equals")]
        public bool? CheckEquals { get; set; }
    }
}
