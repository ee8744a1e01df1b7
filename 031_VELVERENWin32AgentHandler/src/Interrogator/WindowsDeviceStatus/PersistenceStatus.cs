/*
 * Lists persistence states numbered 0 to 7 for deactivation and activation, then codes 51 to 53
 * for not found, invalid format and read errors.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus
{
    internal enum PersistenceStatus
    {
        PersistenceDeactivated = 0,
        PersistenceDeactivationPending = 1,
        PersistenceDeactivationPendingReadyForReboot = 2,
        PersistenceDeactivationError = 3,
        PersistenceActivationPending = 4,
        PersistenceActivationPendingReadyForReboot = 5,
        PersistenceActivated = 6,
        PersistenceActivationError = 7,
        NotFound = 51,
        InvalidFormat = 52,
        ReadError = 53
    }
}
