namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    ///     This enumeration represents the supported hash algorithms.
    /// </summary>
    public enum HashAlgorithms
    {
        /// <summary>
        ///     The MD5 hash algorithm.
        /// </summary>
        Md5,

        /// <summary>
        ///     The SHA1 hash algorithm.
        /// </summary>
        Sha1,

        /// <summary>
        ///     The SHA256 hash algorithm.
        /// </summary>
        Sha256,

        /// <summary>
        ///     The SHA384 hash algorithm.
        /// </summary>
        Sha384,

        /// <summary>
        ///     The SHA512 hash algorithm.
        /// </summary>
        Sha512
    }
}
