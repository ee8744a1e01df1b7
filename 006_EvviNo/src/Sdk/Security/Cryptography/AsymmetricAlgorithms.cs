namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// This enumeration represents the supported asymmetric encryption algorithms.
    /// </summary>
    public enum AsymmetricAlgorithms
    {
        /// <summary>
        /// The DSA algorithm with SHA1 hash.
        /// </summary>
        DsaSha1,

        /// <summary>
        /// The DSA algorithm with SHA256 hash.
        /// </summary>
        DsaSha256,

        /// <summary>
        /// The ECDSA algorithm with SHA256 hash.
        /// </summary>
        EcdsaP256Sha256,

        /// <summary>
        /// The ECDSA algorithm with SHA384 hash.
        /// </summary>
        EcdsaP384Sha384,

        /// <summary>
        /// The ECDSA algorithm with SHA512 hash.
        /// </summary>
        EcdsaP512Sha512,

        /// <summary>
        /// The RSA OAEP algorithm with SHA1 hash (RSA-OAEP-SHA1).
        /// </summary>
        RsaOaepSha1,

        /// <summary>
        /// The RSA OAEP algorithm with SHA256 hash (RSA-OAEP-SHA256).
        /// </summary>
        RsaOaepSha256,

        /// <summary>
        /// The RSA OAEP algorithm with SHA384 hash (RSA-OAEP-SHA384).
        /// </summary>
        RsaOaepSha384,

        /// <summary>
        /// The RSA OAEP algorithm with SHA512 hash (RSA-OAEP-SHA512).
        /// </summary>
        RsaOaepSha512,

        /// <summary>
        /// The RSA 1 5 algorithm (PKCS #1 v1.5).
        /// </summary>
        RsaPkcs1,

        /// <summary>
        /// The RSA with PKCS #1 v1.5 padding and SHA1 hash.
        /// </summary>
        RsaSignPkcs1Sha1,

        /// <summary>
        /// The RSA with PKCS #1 v1.5 padding and SHA256 hash.
        /// </summary>
        RsaSignPkcs1Sha256,

        /// <summary>
        /// The RSA with PKCS #1 v1.5 padding and SHA384 hash.
        /// </summary>
        RsaSignPkcs1Sha384,

        /// <summary>
        /// The RSA with PKCS #1 v1.5 padding and SHA512 hash.
        /// </summary>
        RsaSignPkcs1Sha512,
        
        /// <summary>
        /// The RSA with PSS padding and SHA1 hash.
        /// </summary>
        RsaSignPssSha1,

        /// <summary>
        /// The RSA with PSS padding and SHA256 hash.
        /// </summary>
        RsaSignPssSha256,

        /// <summary>
        /// The RSA with PSS padding and SHA384 hash.
        /// </summary>
        RsaSignPssSha384,

        /// <summary>
        /// The RSA with PSS padding and SHA512 hash.
        /// </summary>
        RsaSignPssSha512,
    }
}
