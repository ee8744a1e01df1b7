namespace VELVEREN.Win32.Agent.Entity.Script.Enums
{
    // All supported platform.
    public enum Platform
    {
        // Windows RT  platform.
        WIN_RT = 0,

        // PC platform.
        WINDOWS_PC,
        All,
        // Names the callers use for the members above.
        Win32 = WINDOWS_PC,
    }
}
