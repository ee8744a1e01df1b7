/*
 * Serializable concurrency status of one baseline configuration, with Json.NET names that put the
 * status and both timestamps under a BaselineHost. prefix.
 */
using Newtonsoft.Json;
using System;

namespace Core.Model
{
    public partial class BaselineConcurrencyStatusModel
    {
        [JsonProperty("ConfigurationUuid")]
        public Guid ConfigurationUuid { get; set; }

        /// <summary>
        /// The dot is part of one flat JSON property name; Json.NET does not treat it as nesting.
        /// </summary>
        [JsonProperty("BaselineHost.Status")]
        public ConcurrencyStatus Status { get; set; }

        [JsonProperty("BaselineHost.ReportingTimeStamp")]
        public DateTime ReportingTimeStamp { get; set; }

        [JsonProperty("BaselineHost.ExpirationTimeStamp")]
        public DateTime ExpirationTimeStamp { get; set; }
    }

    /// <summary>
    /// Completed and InProgress start at 1, so a default value of 0 matches neither member.
    /// </summary>
    public enum ConcurrencyStatus
    {
        Completed = 1,
        InProgress = 2
    }
}
