namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum CustomQueryEvent
    {
        UNKNOWN = 0,
        LOGIN = 1,
        LOGOUT = 2,
        STARTUP = 3,
        USERSWITCH = 4,
        Locked = 5,
        Unlocked = 6,
        // Names the callers use for the members above.
        NotSpecified = UNKNOWN,
        AfterLogin = LOGIN,
        BeforeLogoff = LOGOUT,
        UserSwitchEvviNo = USERSWITCH,
    }
}
