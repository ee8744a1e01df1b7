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
        PendingInformation = 7
    }
}
