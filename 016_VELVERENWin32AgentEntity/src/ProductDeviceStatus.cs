/*
 * Install and removal states numbered 1 to 10; the last three use upper-case names, and 0 names no
 * member.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProductDeviceStatus
    {
        PendingInstall = 1,
        UnconfirmedInstall = 2,
        ConfirmedInstall = 3,
        PendingRemoval = 4,
        UnconfirmedRemoval = 5,
        ConfirmedRemoval = 6,
        PendingInformation = 7,
        COMPLIANCE_FAILURE = 8,
        NOT_APPLICABLE = 9,
        NOT_INSTALLED_YET = 10,
    }
}
