namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    /// <summary>
    /// Return values of the encryptable-volume WMI methods; 0 means the call succeeded, anything
    /// else is an error code.
    /// </summary>
    public static class WmiVolumeStatus
    {
        public const uint Success = 0;
    }
}
