namespace VELVEREN.Win32.Utilities.Bitlocker
{
    /// <summary>
    /// The volume event enum
    /// </summary>
    public enum VolumeChangedEventEnum : ushort
    {
        Inserted = 2,
        Removed = 3
    }
}
