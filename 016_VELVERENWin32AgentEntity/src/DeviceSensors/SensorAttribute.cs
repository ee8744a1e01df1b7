/*
 * Holds one sensor result with its identifiers, value, operation, data type, organisation and
 * optional execution time.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public class SensorAttribute
    {
        public string Id { get; set; }

        public string UuId { get; set; }

        public string Value { get; set; }

        public string Operation { get; set; }

        public string DataType { get; set; }

        public string Name { get; set; }

        public string OrganisationUuid { get; set; }

        public DateTime? ExecutedAt { get; set; }

        /// <summary>
        /// Newtonsoft skips this, so the log buffer stays out of any JSON output.
        /// </summary>
        [JsonIgnore]
        public StringBuilder ExecutionLogs { get; set; }
    }
}
