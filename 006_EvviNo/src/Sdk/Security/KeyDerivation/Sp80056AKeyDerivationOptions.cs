namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    /// Represents the required parameters for SP 800-56A key derivation.
    /// </summary>
    public class Sp80056AKeyDerivationOptions : IKeyDerivationOptions
    {
        /// <summary>
        ///  Gets or sets the party U info.
        /// </summary>
        public byte[] PartyUInfo { get; set; }

        /// <summary>
        /// Gets or sets the party V info.
        /// </summary>
        public byte[] PartyVInfo { get; set; }

        /// <summary>
        /// Gets or sets the algorithm id.
        /// </summary>
        public byte[] AlgorithmId { get; set; }

        /// <summary>
        /// Gets or sets supplemental public info.
        /// </summary>
        public byte[] SuppPubInfo { get; set; }

        /// <summary>
        /// Gets or sets supplemental private info.
        /// </summary>
        public byte[] SuppPrivInfo { get; set; }
    }
}
