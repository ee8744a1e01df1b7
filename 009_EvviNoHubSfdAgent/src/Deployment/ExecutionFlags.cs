using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Configured execution behavior settings.
    /// </summary>
    [Flags]
    public enum ExecutionFlags
    {
        /// <summary>
        /// Force reboot after execution, even if specified return code does not request.
        /// </summary>
        ForceReboot = 1,

        /// <summary>
        /// Check the execution exit code against the session's return code lists.
        /// </summary>
        CheckExitCode = 2,

        /// <summary>
        /// Perform the reboot silently.
        /// </summary>
        PerformReboot = 4,

        /// <summary>
        /// Create an elevated impersonation token before execution.
        /// </summary>
        CreateElevatedToken = 8
    }
}
