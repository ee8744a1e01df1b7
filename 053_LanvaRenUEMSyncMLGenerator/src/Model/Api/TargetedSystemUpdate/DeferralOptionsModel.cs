/*
 * Deferral settings for a targeted system update in snake_case JSON: deferral count and hourly
 * interval, days until automatic install, and message text and title.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class DeferralOptionsModel
    {
        /// <summary>
        /// No StringEnumConverter is attached, so Newtonsoft reads and writes this enum as its
        /// number; the same holds for DeferralMessageType.
        /// </summary>
        [JsonProperty("notification_method")]
        public NotificationMethod NotificationMethod { get; set; }

        [JsonProperty("days_until_automatic_install")]
        public int DaysUntilAutomaticInstall { get; set; }

        [JsonProperty("max_deferral_times")]
        public int MaxDeferralTimes { get; set; }

        [JsonProperty("deferral_interval_in_hours")]
        public int DeferralIntervalInHours { get; set; }

        [JsonProperty("deferral_message_type")]
        public DeferralMessageType DeferralMessageType { get; set; }

        [JsonProperty("deferral_message")]
        public string DeferralMessage { get; set; }

        [JsonProperty("deferral_message_title")]
        public string DeferralMessageTitle { get; set; }
    }
}
