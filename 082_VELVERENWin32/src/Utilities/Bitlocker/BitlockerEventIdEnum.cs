namespace VELVEREN.Win32.Utilities.Bitlocker
{
    public enum BitlockerEventIdEnum : long
    {
        FinalizationSweepStarted = 24664,
        FinalizationSweepCompleted = 24667,
        EncryptionStarted = 24660,
        Suspend = 773,
        Resume = 774,
        FixedDriveUnlock = 782,
        OsDriveUnlock = 24652,
        OsDriveUnlockApiManagement = 805
    }
}
