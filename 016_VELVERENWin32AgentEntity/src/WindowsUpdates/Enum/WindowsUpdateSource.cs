namespace VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum
{
    /// <summary>
    /// The source of the Windows update.
    /// </summary>
    public enum WindowsUpdateSource
    {
        Wua,
        Dism,
        Wmi
    }
}
