/*
 * Data classes that System.Text.Json maps to and from a policy document, using the snake_case
 * names given in the JsonPropertyName attributes. PolicyObject is the outer wrapper whose policies
 * member holds one Policy, which groups per-app restart, deferral, wipe and keep options with a
 * list of schedules. The value-type members are nullable, so a field missing from the JSON stays
 * null instead of becoming 0 or false, which lets readers tell an unset option from an explicit
 * one.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;

namespace EvviNo.Hub.SfdAgent.Schemas
{
    public class Policy
    {
        /// <summary>
        /// Restart and deferral options are lists in which each entry carries its own AppId,
        /// whereas wipe and keep options are single objects that each name one app.
        /// </summary>
        [JsonPropertyName("restart_options")]
        public IList<RestartOptions> RestartOptions { get; set; }

        [JsonPropertyName("app_install_deferral")]
        public IList<AppInstallDeferral> AppInstallDeferral { get; set; }

        [JsonPropertyName("enterprise_wipe_options")]
        public EnterpriseWipeOptions EnterpriseWipeOptions { get; set; }

        [JsonPropertyName("keep_app_options")]
        public KeepAppOptions KeepAppOptions { get; set; }

        /// <summary>
        /// The list type is read-only to consumers, but the public setter still lets the serializer
        /// assign the whole list.
        /// </summary>
        [JsonPropertyName("schedules")]
        public IReadOnlyList<Schedule> Schedules { get; set; }
    }

    public class PolicyObject
    {
        [JsonPropertyName("policies")]
        public Policy Policies { get; set; }
    }

    public class AppInstallDeferral
    {
        [JsonPropertyName("app_id")]
        public string AppId { get; set; }

        [JsonPropertyName("interval")]
        public int? Interval { get; set; }

        [JsonPropertyName("max_deferrals")]
        public int? MaxDeferrals { get; set; }

        [JsonPropertyName("exit_codes")]
        public IList<int> ExitCodes { get; set; }

        [JsonPropertyName("use_uem_deferral")]
        public bool? UseUemDeferral { get; set; }

        [JsonPropertyName("max_deferral_duration_in_days")]
        public int? MaxDeferralDurationInDays { get; set; }

        [JsonPropertyName("deferral_header")]
        public string DeferralHeader { get; set; }

        [JsonPropertyName("deferral_message")]
        public string DeferralMessage { get; set; }
    }

    public class EnterpriseWipeOptions
    {
        [JsonPropertyName("app_id")]
        public string AppId { get; set; }

        [JsonPropertyName("keep_app")]
        public bool? KeepApp { get; set; }

        [JsonPropertyName("keep_appdata")]
        public bool? KeepAppData { get; set; }
    }

    public class KeepAppOptions
    {
        [JsonPropertyName("app_id")]
        public string AppId { get; set; }

        [JsonPropertyName("keep_app_on_enterprise_wipe")]
        public bool? KeepAppOnEnterpriseWipe { get; set; }

        [JsonPropertyName("keep_app_on_unassignment")]
        public bool? KeepAppOnUnassignment { get; set; }
    }

    public class RestartOptions
    {
        [JsonPropertyName("app_id")]
        public string AppId { get; set; }

        [JsonPropertyName("delay_after")]
        public string DelayAfter { get; set; }

        [JsonPropertyName("system_prompt_timeout")]
        public uint? SystemPromptTimeout { get; set; }
    }
}
