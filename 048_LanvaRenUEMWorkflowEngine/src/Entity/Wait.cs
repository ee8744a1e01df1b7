/*
 * Wait state with a Seconds count and an optional time-window policy that is left out of the JSON
 * when null.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Wait : BaseState
    {
        public override StateType Type => StateType.Wait;
        public long Seconds { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TimeWindowPolicy TimeWindowPolicy { get; set; }
    }
}
