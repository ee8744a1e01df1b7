namespace EvviNo.Hub.Device.Management.Core
{
    /// <summary>
    /// Conversion status an encryptable volume reports through GetConversionStatus.
    /// </summary>
    public enum BitLockerConversionStatus : uint
    {
        Unencrypted = 0,
        Encrypted = 1,
        EncryptionInProgress = 2,
        DecryptionInProgress = 3,
        EncryptionPauses = 4,
        DecryptionPaused = 5
    }
}
