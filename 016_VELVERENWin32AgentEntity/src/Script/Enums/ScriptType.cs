namespace VELVEREN.Win32.Agent.Entity.Script.Enums
{
    // All  supported script type.
    public enum ScriptType
    {
        // Powershell command support.
        POWERSHELL = 1,
        // Names the callers use for the members above.
        Powershell = POWERSHELL,
    }
}
