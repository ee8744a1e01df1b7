// This is based on the win32_EncryptableVolume class documentation
// https://docs.microsoft.com/en-us/previous-versions/windows/desktop/win32_encryptablevolume
// https://docs.microsoft.com/en-us/windows/desktop/SecProv/protectorType-win32-encryptablevolume
// https://msdn.microsoft.com/en-us/library/windows/desktop/cc316788(v=vs.85).aspx
namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    /// <summary>
    /// Values follow the protector type numbers of the Win32_EncryptableVolume class, so they must
    /// not be renumbered.
    /// </summary>
    public enum ProtectorType
    {
        AllTypes = 0,
        Tpm = 1,
        ExternalKey = 2, // An external key. A USB drive, for example.
        NumericalPassword = 3, // A numerical password.
        TpmAndStartupPin = 4, // A TPM and a PIN
        Passphrase = 8
    }
    
    /// <summary>
    /// Class of common response status codes.
    /// </summary>
    public struct StatusCodes
    {
        // This error is returned if an attempt is made to add a protector 
        // identical to another protector on this volume. 
        public const uint ProtectorAlreadyExists = 0x80310031u;

        // This error is returned if an attempt is made to delete key protectors on a volume that is acting as the OS volume
        // such as c: drive.
        public const uint IsOsVolume = 0x80310019u;

        // This error is returned if auto unlock is enabled on this Volume.
        public const uint AutoUnlockEnabled = 0x80310029u;

        // This error is returned if Win32_EncryptableVolume method is invoked with non-os drive.
        public const uint NonOsDrive = 0x80310023u;

        // This error is returned if failed to DeleteKeyProtectors because OS drive has autounlock key.
        public const uint AutoUnlockErrorDeleteKeyProtectors = 0x8031001Fu;
        
        // This error is returned if EncryptableVolume.Encrypt method encountered an encryption method mismatch error.
        public const uint EncryptionMethodMismatch = 0x80070057u;
    }
}
