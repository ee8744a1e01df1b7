namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums
{
    public enum ActionStatus
    {
        /// <summary>
        /// UNKNOWN is first, so an unset field defaults to it.
        /// </summary>
        UNKNOWN,
        SUCCESS,
        FAILED,
        BLOCKED,
        DEVICE_STATE_CONFIRMED,
        IN_PROGRESS,
        NOT_APPLICABLE,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        PENDING,
        COMPLETED,
        InstallationFailed,
        PrerequisiteFailed,
        Processing,
        Activated,
        Postponed,
        Retry,
        WaitForIdleThenInstall
    }
}
