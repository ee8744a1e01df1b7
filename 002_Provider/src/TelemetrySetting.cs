/*
 * Key/value telemetry setting row, stamped with its last update time.
 */
using System;

namespace Provider
{
    public partial class TelemetrySetting
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public System.DateTime UpdatedDate { get; set; }
    }
}
