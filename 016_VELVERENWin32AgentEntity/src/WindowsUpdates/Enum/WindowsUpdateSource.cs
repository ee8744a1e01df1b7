namespace VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum
{
    /// <summary>
    /// The source of the Windows update.
    /// </summary>
    public enum WindowsUpdateSource
    {
        Wua,
        Dism,
        Wmi,
        API,
        WSUS,
        HistoryInformation,
        // Names the callers use for the members above.
        WindowsUpdate = Wua,
        DISM = Dism,
    }
}
