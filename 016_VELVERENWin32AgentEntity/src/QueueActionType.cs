/*
 * Queue action kinds 0 to 4; every alias reuses one of them, so DeviceSensorEvaluation and
 * DeviceSensorActionChannel are both 2.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum QueueActionType
    {
        UserReassignment = 0,
        BitLockerRecoveryKey = 1, 
        DeviceSensor = 2,
        EnrollmentResilience = 3,
        Provision = 4,
        // Names the callers use for the members above.
        DeviceReassignment = UserReassignment,
        Encryption = BitLockerRecoveryKey,
        DeviceSensorEvaluation = DeviceSensor,
        DeviceSensorActionChannel = DeviceSensor,
        Enroll = EnrollmentResilience,
    }
}
