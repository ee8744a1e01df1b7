namespace VELVEREN.Win32.Agent.Entity
{
    public enum QueueActionType
    {
        UserReassignment = 0,
        BitLockerRecoveryKey = 1, 
        DeviceSensor = 2,
        EnrollmentResilience = 3
    }
}
