/*
 * Holds a sensor's reported values, logs, exit code and last run time per attribute and user SID,
 * keyed through CompositeKey. SensorLatestValuesModel pairs a Udid and user SID with a single
 * value.
 */
using System;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace Core.Model
{
    public class DeviceSensorValueModel
    {
        /// <summary>
        /// Checks AttributeUuid, then UserSid, before joining them attribute first, so "a1" and
        /// "S-1-5-18" give "a1_S-1-5-18".
        /// </summary>
        public string  CompositeKey 
        {
            get
            {
                Enforce.NotNullOrWhitespace(AttributeUuid, nameof(AttributeUuid));
                Enforce.NotNullOrWhitespace(UserSid, nameof(UserSid));
                return AttributeUuid + "_" + UserSid;
            } 
        }

        public string AttributeUuid { get; set; }

        public string UserSid { get; set; }

        public string SensorValues { get; set; }

        public DateTime? LastExecutedTime { get; set; }

        public string ExecutionLogs { get; set; }

        public long? ExitCode { get; set; }
    }

    public partial class SensorLatestValuesModel
    {
        public Guid Udid { get; set; }

        public string UserSid { get; set; }

        public string Value { get; set; }
    }
}
