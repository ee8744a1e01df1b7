namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    /// Represents the required parameters for PBKDF2 key derivation.
    /// </summary>
    public class Pbkdf2KeyDerivationOptions : IKeyDerivationOptions
    {
        /// <summary>
        /// Gets or sets the salt used for key derivation.
        /// </summary>
        public byte[] Salt { get; set; }

        /// <summary>
        /// Gets or sets the iteration count of the derivation loop.
        /// </summary>
        public uint IterationCount { get; set; }
    }
}
