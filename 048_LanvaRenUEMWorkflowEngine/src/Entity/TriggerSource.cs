namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public enum TriggerSource
    {
        DEFAULT = 0,
        SCHEDULE = 1,
        LOGIN = 2,
        LOGOUT = 3,
        STARTUP = 4,
        NETWORKCHANGE = 5,
        CLIENTTRIGGER = 6,
        // Device state change trigger (next free number: the code does not settle it).
        Device = 7
    }
}
