namespace Core.Model
{
    /// <summary>
    /// Records why a baseline's prerequisites failed, and in which session kind.
    /// </summary>
    public class PrerequisiteFailureModel
    {
        // Please note that in this context, Baselineversion will have negative version codes for tracking Machine Context failures. This is required as machine context and user context are different version streams for same baseline id.
        public int BaselineVersion { get; set; }

        /// <summary>
        /// Kept with the message so a failure can be reported without rerunning the check.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public bool FailedInUserSession { get; set; }
    }
}
