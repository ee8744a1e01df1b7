/*
 * Carries one execution step's outcome: reason code, description, timestamp text, a
 * skip-notification flag and an optional process exit code. Clear empties every field;
 * SealTimestamp stores the current UTC time as a round-trip ISO 8601 string.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using System;
    using EvviNo.Hub.HubApi.Apps;

    public class ExExecStatus
    {
        public ExReasonCode ReasonCode { get; set; }

        public string Description { get; set; }

        public string Timestamp { get; set; }

        public bool SkipNotification { get; set; }

        public uint? ProcessExitCode { get; set; }

        public void Clear()
        {
            this.ReasonCode = ExReasonCode.None;
            this.Description = string.Empty;
            this.Timestamp = string.Empty;
            this.SkipNotification = false;
            this.ProcessExitCode = null;
        }

        public void SealTimestamp()
        {
            this.Timestamp = DateTime.UtcNow.ToString("o");
        }
    }
}
