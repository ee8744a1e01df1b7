/*
 * Account or session a sensor runs in. System, LocalSystem and UserLoggedInAndSystem are aliases
 * equal to SYSTEM, 2, so they compare equal to it.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum ExecutionContext
    {
        UNKNOWN = 0,
        ADMIN = 1,
        SYSTEM = 2,
        USER = 3,
        Device = 4,
        PerUserAnyLoginStatus = 5,
        PerUserLoggedInOnly = 6,
        SystemWithoutUi = 7,
        UserLoggedIn = 8,
        // Names the callers use for the members above.
        System = SYSTEM,
        User = USER,
        LocalSystem = SYSTEM,
        UserLoggedInAndSystem = SYSTEM,
    }
}
