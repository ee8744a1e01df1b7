/*
 * Outcome of running a condition: condition and execution statuses, log text, an error log path
 * and a flag for a download that failed because of the network.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class ExecutionResult
    {
        public ConditionResultStatus ConditionStatus { get; set; }

        public ExecutionStatus ExecutionStatus { get; set; }

        public string Logs { get; set; }

        /// <summary>
        /// Defaults to 9 rather than 0 unless a caller sets another value.
        /// </summary>
        public int SetFrequency { get; set; } = 9;

        public bool DownloadFailedFromNetworkIssue { get; set; }

        public string ErrorLogFilePath { get; set; }
    }
}
