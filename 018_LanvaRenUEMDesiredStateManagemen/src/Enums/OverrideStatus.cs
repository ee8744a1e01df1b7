namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums
{
    public enum OverrideStatus
    {
        /// <summary>
        /// UNKNOWN is first, so a default value means unknown.
        /// </summary>
        UNKNOWN,
        PENDING,
        COMPLETED,
        FAILED,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        Active
    }
}
