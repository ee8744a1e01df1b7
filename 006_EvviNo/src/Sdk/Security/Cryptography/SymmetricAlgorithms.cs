namespace EvviNo.Sdk.Security.Cryptography
{
    using System;

    /// <summary>
    /// This enumeration represents the supported symmetric encryption algorithms.
    /// </summary>
    public enum SymmetricAlgorithms
    {
        /// <summary>
        /// The AES encryption algorithm with CBC mode.
        /// </summary>
        AesCbc,

        /// <summary>
        /// The AES encryption algorithm with CBC mode and PKCS7 padding.
        /// </summary>
        AesCbcPkcs7,

        /// <summary>
        /// The AES encryption algorithm with ECB mode.
        /// </summary>
        AesEcb,

        /// <summary>
        /// The AES encryption algorithm with ECB mode and PKCS7 padding.
        /// </summary>
        [Obsolete("AesEcbPkcs7 is deprecated and will be removed in a future release. Do not use.", true)]
        AesEcbPkcs7,

        /// <summary>
        /// The DES encryption algorithm with CBC mode.
        /// </summary>
        DesCbc,

        /// <summary>
        /// The DES encryption algorithm with CBC mode and PKCS7 padding.
        /// </summary>
        DesCbcPkcs7,

        /// <summary>
        /// The DES encryption algorithm with ECB mode.
        /// </summary>
        DesEcb,

        /// <summary>
        /// The DES encryption algorithm with ECB mode and PKCS7 padding.
        /// </summary>
        DesEcbPkcs7,

        /// <summary>
        /// The RC2 encryption algorithm with CBC mode.
        /// </summary>
        Rc2Cbc,

        /// <summary>
        /// The RC2 encryption algorithm with CBC mode and PKCS7 padding.
        /// </summary>
        Rc2CbcPkcs7,

        /// <summary>
        /// The RC2 encryption algorithm with ECB mode.
        /// </summary>
        Rc2Ecb,

        /// <summary>
        /// The RC2 encryption algorithm with ECB mode and PKCS7 padding.
        /// </summary>
        Rc2EcbPkcs7,

        /// <summary>
        /// The RC4 encryption algorithm.
        /// </summary>
        Rc4,

        /// <summary>
        /// The TripleDES encryption algorithm with CBC mode.
        /// </summary>
        TripleDesCbc,

        /// <summary>
        /// The TripleDES encryption algorithm with CBC mode and PKCS7 padding.
        /// </summary>
        TripleDesCbcPkcs7,

        /// <summary>
        /// The TripleDES encryption algorithm with ECB mode.
        /// </summary>
        TripleDesEcb,

        /// <summary>
        /// The TripleDES encryption algorithm with ECB mode and PKCS7 padding.
        /// </summary>
        TripleDesEcbPkcs7,
    }
}
