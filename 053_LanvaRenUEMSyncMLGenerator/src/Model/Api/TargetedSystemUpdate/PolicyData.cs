/*
 * Update policy settings: restart behaviour, whether deferral is allowed, the deferral options and
 * a list of schedule policies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class PolicyData
    {
        [JsonProperty("restart_behaviour")]
        public RestartBehaviour RestartBehaviour { get; set; }

        /// <summary>
        /// Nothing ties DeferralOptions to this flag, so the JSON may carry either one without the
        /// other.
        /// </summary>
        [JsonProperty("allow_deferral")]
        public bool AllowDeferral { get; set; }

        [JsonProperty("deferral_options")]
        public DeferralOptionsModel DeferralOptions { get; set; }

        [JsonProperty("schedule_policies")]
        public List<SchedulePolicy> SchedulePolicies { get; set; }
    }
}
