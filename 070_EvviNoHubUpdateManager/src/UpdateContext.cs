/*
 * Carries one update run's progress in memory: target versions, attempt count, error details, the
 * current state with its status, the overall status and the timestamp of each, plus download
 * scheduling times. UpdateContextProvider fills it from the registry and writes it back.
 */
using System;

namespace EvviNo.Hub.UpdateManager
{
    public class UpdateContext
    {
        public string UpdateVersion { get; set; }
        public string SfdUpdateVersion { get; set; }
        public int UpdateAttempts { get; set; }
        public UpdateError ErrorType { get; set; }
        public string ErrorDescription { get; set; }
        public bool IsImageScenario { get; set; }
        public UpdateState State { get; set; }
        public UpdateStatus StateStatus { get; set; }
        public UpdateStatus OverallStatus { get; set; }
        public DateTimeOffset OverallStatusTimestamp { get; set; }
        public DateTimeOffset StateTimestamp { get; set; }
        public DateTimeOffset StateStatusTimestamp { get; set; }

        public DateTimeOffset LastDownloadAttempt { get; set; } = DateTimeOffset.MinValue;

        public DateTimeOffset NextDownloadAttempt { get; set; } = DateTimeOffset.MinValue;

        public string LastReportedHubVersion { get; set; }

        /// <summary>
        /// True once OverallStatus is Failed or any value after Failed in the enum's order.
        /// </summary>
        public bool Done => OverallStatus >= UpdateStatus.Failed;
    }
}
