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
        OsDriveUnlockApiManagement = 805,
        // The init and TPM events the recovery sample listens for (next free numbers: the code does not settle them).
        BITLOCKER_INIT_FROM_SUSPEND = 24668,
        BITLOCKER_INIT_FROM_HIBERNATE = 24669,
        BITLOCKER_INIT_WITH_TPM = 24670,
        BITLOCKER_RESET_TPM = 24671
    }
}
