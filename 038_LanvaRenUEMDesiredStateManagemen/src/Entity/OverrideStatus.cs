namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum OverrideStatus
    {
        UNKNOWN = 0,
        PENDING = 1,
        COMPLETED = 2,
        FAILED = 3,
        // PROCESSED is for internal server use only. Not to be used at service boundaries.
        PROCESSED = 4,
        // Terminal states named by the LiteDB override store; numbered after the highest value.
        AcknowledgementReceived = 5,
        TimedOut = 6
    }
}
