namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    ///     This enumeration defines the supported key derivation algorithms.
    /// </summary>
    public enum KeyDerivationAlgorithms
    {
        /// <summary>
        /// The PBKDF2 MD5 algorithm.
        /// </summary>
        Pbkdf2Md5,

        /// <summary>
        /// The PBKDF2 SHA1 algorithm.
        /// </summary>
        Pbkdf2Sha1,

        /// <summary>
        /// The PBKDF2 SHA256 algorithm.
        /// </summary>
        Pbkdf2Sha256,

        /// <summary>
        /// The PBKDF2 SHA384 algorithm.
        /// </summary>
        Pbkdf2Sha384,

        /// <summary>
        /// The PBKDF2 SHA512 algorithm.
        /// </summary>
        Pbkdf2Sha512,

        /// <summary>
        /// The SP 800-108 CTR HMAC-MD5 algorithm.
        /// </summary>
        Sp800108CtrHmacMd5,

        /// <summary>
        /// The SP 800-108 CTR HMAC-SHA1 algorithm.
        /// </summary>
        Sp800108CtrHmacSha1,

        /// <summary>
        /// The SP 800-108 CTR HMAC-SHA256 algorithm.
        /// </summary>
        Sp800108CtrHmacSha256,

        /// <summary>
        /// The SP 800-108 CTR HMAC-SHA384 algorithm.
        /// </summary>
        Sp800108CtrHmacSha384,

        /// <summary>
        /// The SP 800-108 CTR HMAC-SHA512 algorithm.
        /// </summary>
        Sp800108CtrHmacSha512,

        /// <summary>
        /// The SP 800-56A Concat Derivation Function algorithm with MD5.
        /// </summary>
        Sp80056aConcatMd5,

        /// <summary>
        /// The SP 800-56A Concat Derivation Function algorithm with SHA1.
        /// </summary>
        Sp80056aConcatSha1,

        /// <summary>
        /// The SP 800-56A Concat Derivation Function algorithm with SHA256.
        /// </summary>
        Sp80056aConcatSha256,

        /// <summary>
        /// The SP 800-56A Concat Derivation Function algorithm with SHA384.
        /// </summary>
        Sp80056aConcatSha384,

        /// <summary>
        /// The SP 800-56A Concat Derivation Function algorithm with SHA512.
        /// </summary>
        Sp80056aConcatSha512,
    }
}
