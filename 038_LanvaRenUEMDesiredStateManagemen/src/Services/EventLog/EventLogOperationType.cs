namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    public enum EventLogOperationType
    {
        UNKNOWN = 0,
        ACTION_CREATE = 1,
        ACTION_UPDATE = 2,
        ACTION_DELETE = 3,
        ACTION_STATUS_UPDATE = 3 // Map action status updated to same type as action delete for backward compatibility.
    }
}
