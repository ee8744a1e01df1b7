/*
 * Provision job row holding a policy job id, name, integer status and result code, logs with their
 * hash, and a condition payload. It also keeps the last processed time, the products as an untyped
 * ArrayList, and retry, pause-resume and frequency values.
 */
using System;
using System.Collections;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    public partial class ProvisionJobModel
    {
        /// <summary>
        /// Sets FrequencyLimit to 9 before any object initializer or deserializer assignment runs,
        /// so that value holds only when none is supplied.
        /// </summary>
        public ProvisionJobModel()
        {
            FrequencyLimit = 9;
        }

        public int PolicyJobId { get; set; }

        public string Name { get; set; }

        public int Status { get; set; }

        public int ResultCode { get; set; }

        public string Logs { get; set; }

        public string ConditionPayload { get; set; }

        public DateTime? LastProcessedTime { get; set; }

        public ArrayList Products { get; set; }

        public string Description { get; set; }

        public int FrequencyLimit { get; set; }

        public bool InterrrogaterSent { get; set; }

        public int PauseResume { get; set; }

        public int RetryCount { get; set; }

        public string LogFileHash { get; set; }
    }
}
