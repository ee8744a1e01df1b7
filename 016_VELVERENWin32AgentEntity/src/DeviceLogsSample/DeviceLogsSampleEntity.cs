using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.DeviceLogsSample
{
    public class DeviceLogsSampleEntity
    {
        /// <summary>
        /// Gets or sets the logs.
        /// </summary>
        [JsonProperty("logs")]
        public List<Logs> Logs { get; set; }
    }

    public class Logs
    {
        /// <summary>
        /// Gets or sets the source uuid.
        /// </summary>
        [JsonProperty("source_uuid")]
        public Guid SourceUuid { get; set; }

        /// <summary>
        /// Gets or sets the log uuid.
        /// </summary>
        [JsonProperty("log_uuid")]
        public Guid LogUuid { get; set; }

        /// <summary>
        /// Gets or sets the generated at.
        /// </summary>
        [JsonProperty("generated_at")]
        public DateTime GeneratedAt { get; set; }

        /// <summary>
        /// Gets or sets the log data.
        /// </summary>
        [JsonProperty("log_data")]
        public byte[] LogData { get; set; }
    }
}
