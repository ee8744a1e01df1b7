/*
 * Time-window settings used by Task and Wait; CheckType is written as In or Out, not as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class TimeWindowPolicy
    {

        public string TimeWindowType { get; set; }

        public long IntervalBetweenChecks { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public TimeWindowCheckType CheckType { get; set; }
    }
}
