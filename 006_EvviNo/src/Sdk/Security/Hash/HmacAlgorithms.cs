namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    ///     This enumeration represents the supported Hmac algorithms.
    /// </summary>
    public enum HmacAlgorithms
    {
        /// <summary>
        ///     The AES-CMAC algorithm using Nist SP 800-38B.
        /// </summary>
        AesCmac,

        /// <summary>
        ///     The HMAC-MD5 algorithm.
        /// </summary>
        HmacMd5,

        /// <summary>
        ///     The HMAC-SHA1 algorithm.
        /// </summary>
        HmacSha1,

        /// <summary>
        ///     The HMAC-SHA256 algorithm.
        /// </summary>
        HmacSha256,

        /// <summary>
        ///     The HMAC-SHA384 algorithm.
        /// </summary>
        HmacSha384,

        /// <summary>
        ///     The HMAC-SHA512 algorithm.
        /// </summary>
        HmacSha512
    }
}
