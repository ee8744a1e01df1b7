/*
 * Lists numeric error codes from 1002 to 1009; no member has the value 1001 or 0.
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public enum ErrorCodes
    {
        LgpoNotSigned = 1002,
        LgpoNotExist = 1003,
        FailedDownloadingBlob = 1004,
        FailedToCreateBaselineFolders = 1005,
        FailedToExtract = 1006,
        BackupFailed = 1007,
        FailedToApplyBaseline = 1008,
        HashMissing = 1009
    }
}
