namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums
{
    public enum OverrideType
    {
        /// <summary>
        /// ONE_TIME is value 0, so an unset OverrideType means one-time.
        /// </summary>
        ONE_TIME,
        PERMANENT,
        ONETIME_PERSISTABLE,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        REMOVE,
        OVERRIDE
    }
}
