using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// Agent policy for an app or update, written by Serialize.ToJson as
    /// {"policies": {...}} with snake_case names, which the deployment agent reads back.
    /// </summary>
    public class AppPolicy
    {
        [JsonProperty("policies")]
        public Policies Policies { get; set; }
    }

    /// <summary>
    /// Each list is left out of the JSON when null.
    /// </summary>
    public class Policies
    {
        [JsonProperty("service_hours", NullValueHandling = NullValueHandling.Ignore)]
        public ServiceHour[] ServiceHours { get; set; }

        [JsonProperty("restart_options", NullValueHandling = NullValueHandling.Ignore)]
        public RestartOption[] RestartOptions { get; set; }

        /// <summary>
        /// Read by the agent as its app install deferral list.
        /// </summary>
        [JsonProperty("app_install_deferral", NullValueHandling = NullValueHandling.Ignore)]
        public DeferralOption[] DeferralOptions { get; set; }

        [JsonProperty("keep_app_options", NullValueHandling = NullValueHandling.Ignore)]
        public KeepAppOptions KeepAppOptions { get; set; }

        [JsonProperty("schedules", NullValueHandling = NullValueHandling.Ignore)]
        public SchedulePolicy[] Schedules { get; set; }
    }

    public class ServiceHour
    {
        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("operations")]
        public Operation[] Operations { get; set; }

        [JsonProperty("schedules")]
        public Schedule[] Schedules { get; set; }
    }

    /// <summary>
    /// A service-hour schedule entry; service hours are sent with an empty list, so it carries no
    /// fields.
    /// </summary>
    public class Schedule
    {
    }

    public class RestartOption
    {
        [JsonProperty("app_id")]
        public string AppId { get; set; }

        /// <summary>
        /// Restart deadline in days, as text.
        /// </summary>
        [JsonProperty("delay_after")]
        public string DelayAfter { get; set; }

        /// <summary>
        /// Minutes the restart prompt stays up.
        /// </summary>
        [JsonProperty("system_prompt_timeout")]
        public long SystemPromptTimeout { get; set; }
    }

    /// <summary>
    /// Either a user-prompted (UEM) deferral with count, duration and message, or an exit-code
    /// driven deferral with an interval; unset fields are left out.
    /// </summary>
    public class DeferralOption
    {
        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("interval", NullValueHandling = NullValueHandling.Ignore)]
        public long? Interval { get; set; }

        [JsonProperty("max_deferrals", NullValueHandling = NullValueHandling.Ignore)]
        public long? MaxNoOfDeferrals { get; set; }

        [JsonProperty("exit_codes", NullValueHandling = NullValueHandling.Ignore)]
        public int[] ExitCodes { get; set; }

        [JsonProperty("use_uem_deferral", NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseUEMDeferral { get; set; }

        [JsonProperty("max_deferral_duration_in_days", NullValueHandling = NullValueHandling.Ignore)]
        public long? MaxDeferralDurationInDays { get; set; }

        [JsonProperty("deferral_header", NullValueHandling = NullValueHandling.Ignore)]
        public string DeferralHeader { get; set; }

        [JsonProperty("deferral_message", NullValueHandling = NullValueHandling.Ignore)]
        public string DeferralMessage { get; set; }
    }

    /// <summary>
    /// Written as "install" by OperationConverter.
    /// </summary>
    public enum Operation
    {
        Install
    }

    /// <summary>
    /// Schedule actions, written by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Action
    {
        DOWNLOAD,
        INSTALL,
        UNINSTALL
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimeZone
    {
        LOCAL,
        UTC
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Frequency
    {
        DAILY,
        WEEKLY
    }
}
