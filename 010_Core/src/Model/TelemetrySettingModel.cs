/*
 * Telemetry setting value keyed by Key, with the time it was last updated.
 */
using LiteDB;
using System;

namespace Core.Model
{
    public class TelemetrySettingModel
    {
        [BsonId]
        public string Key { get; set; }

        public string Value { get; set; }


        public DateTime UpdatedDate { get; set; }
    }
}
