namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    /// Represents the required parameters for SP 800-108 key derivation.
    /// </summary>
    public class SP800108KeyDerivationOptions : IKeyDerivationOptions
    {
        /// <summary>
        /// Gets or sets the label/purpose.
        /// </summary>
        public byte[] Label { get; set; }

        /// <summary>
        /// Gets or sets the context within which key derivation should occur.
        /// </summary>
        public byte[] Context { get; set; }
    }
}
