namespace EvviNo.Sdk.Security.KeyManagement
{
    /// <summary>
    /// This interface represents a KeySet
    /// </summary>
    public interface IKeySet
    {
        /// <summary>
        /// Gets or sets the crypto key.
        /// </summary>
        byte[] Key { get; set; }

        /// <summary>
        /// Gets or sets the key as a string object.
        /// </summary>
        string KeyAsString { get; set; }

        /// <summary>
        /// Gets or sets the crypto key initialization vector/tweak key
        /// </summary>
        byte[] IV { get; set; }

        /// <summary>
        /// Gets or sets the initialization vector/tweak key as a string object.
        /// </summary>
        string IvAsString { get; set; }
    }
}
