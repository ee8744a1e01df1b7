namespace EvviNo.Hub.Common
{
    /// <summary>
    /// The error contant.
    /// </summary>
    public class ErrorContant
    {
        /// <summary>
        /// The process failed to start string
        /// </summary>
        public const string ProcessFailedTostart = "Failed to start the process.";

        /// <summary>
        /// The process timeout message
        /// </summary>
        public const string ProcessErrorTimeOut = "Maximum timeout Exceeded.";
    }
}
