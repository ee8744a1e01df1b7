/*
 * Carries the outcome of a PowerShell run: output lines, execution status, terminating and other
 * errors, time taken, per-result property maps, an exit code and an optional error code.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity
{
    public class PowershellExecutionResponse
    {
        public List<string> Results { get; set; }
        public ProvisionJob.Conditions.ExecutionStatus ExecutionStatus { get; set; }
        public string TerminatingError { get; set; }
        public string Errors { get; set; }
        public long ExecutionTime { get; set; }
        public Dictionary<string, Dictionary<string, string>> ResultsProperties { get; set; }
        public int ExitCode { get; set; }
        /// <summary>
        /// ErrorCode is nullable and can be absent, while the int ExitCode always has a value, zero
        /// by default.
        /// </summary>
        public PowershellErrorCode? ErrorCode { get; set; }
    }
}
