namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Current state of the drive
    /// </summary>
    internal enum DriveState
    {
        /// <summary>
        /// The drive is fully decrypted.
        /// </summary>
        Decrypted = 0,

        /// <summary>
        /// The drive is fully encrypted.
        /// </summary>
        Encrypted = 1,

        /// <summary>
        /// Encryption is currently in progress.
        /// </summary>
        EncryptionInProgress = 2,

        /// <summary>
        /// Decryption is currently in progress.
        /// </summary>
        DecryptionInProgress = 3,

        /// <summary>
        /// Encryption is currently paused.
        /// </summary>
        EncryptionPaused = 4,

        /// <summary>
        /// Decryption is currently paused.
        /// </summary>
        DecryptionPaused = 5,
    }
}
