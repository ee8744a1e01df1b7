/*
 * Defines four drive encryption states and a helper contract for BitLocker status, details and
 * recovery keys, read from a cache or for the user.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    using System.Threading.Tasks;


    public enum DriveState
    {
        Encrypted = 0,
        EncryptionInProgress = 1,
        DecryptionInProgress = 2,
        DriveUnknown = 3
    }

    public interface IBitLockerEncryptionHelper
    {
        Task<string> GetRecoveryKeyFromCacheAsync();

        /// <summary>
        /// The optional flag defaults to true here and in the status method below, so callers who
        /// omit it get the full-system form.
        /// </summary>
        BitLockerEncryptionDetails GetBitLockerDetails(DriveState driveState, bool isFullSystemStatusRequired = true);

        int GetBitLockerEncryptDecryptStatus(bool isFullSystemStatusRequired = true);
        
        bool IsDeviceBitLockerEncrypted();

        Task<string> GetUserBitLockerRecoveryKeyAsync();
    }
}
