/*
 * Maps a KeyDerivationAlgorithms value to a derivation object and a matching options object. Only
 * the five PBKDF2 values produce a result: each opens the Windows Runtime provider for its hash
 * and wraps it in a Pbkdf2Algorithm that shares this provider's logger. Every SP800-108 and
 * SP800-56A value, and any unlisted value, ends in NotImplementedException. Callers should pair
 * GetKeyDerivationAlgorithm with GetKeyDerivationAlgorithmOptions for the same value, since
 * Pbkdf2Algorithm rejects any options object that is not a Pbkdf2KeyDerivationOptions.
 */
using Microsoft.Extensions.Logging;
using Windows.Security.Cryptography.Core;

namespace EvviNo.Sdk.Security.KeyDerivation;

public class KeyDerivationProvider : IKeyDerivationProvider
{
    #region Constructor

    /// <summary>
    /// No null check is made here; a null logger is passed on, and Pbkdf2Algorithm's constructor
    /// then throws ArgumentException when a PBKDF2 algorithm is requested.
    /// </summary>
    public KeyDerivationProvider(ILogger logger) : base() => Logger = logger;

    #endregion

    #region Properties

    /// <summary>
    /// Each Pbkdf2Algorithm receives the logger value at construction, so replacing it here affects
    /// only algorithms created afterwards.
    /// </summary>
    public ILogger Logger { get; set; }

    #endregion

    /// <summary>
    /// A new platform provider is opened on each call, and the returned algorithm keeps that
    /// provider for its whole lifetime.
    /// </summary>
    public IKeyDerivationAlgorithm GetKeyDerivationAlgorithm(KeyDerivationAlgorithms algorithm)
    {
        KeyDerivationAlgorithmProvider keyProvider;

        switch (algorithm)
        {
            // The enum case only selects the hash name passed to OpenAlgorithm; all five PBKDF2
            // cases build the same Pbkdf2Algorithm type, so the hash is fixed entirely by the
            // provider handed in.
            case KeyDerivationAlgorithms.PBKDF2_MD5:
                keyProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Pbkdf2Md5);
                return new Pbkdf2Algorithm(Logger, keyProvider);
            case KeyDerivationAlgorithms.PBKDF2_SHA_1:
                keyProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Pbkdf2Sha1);
                return new Pbkdf2Algorithm(Logger, keyProvider);
            case KeyDerivationAlgorithms.PBKDF2_SHA_256:
                keyProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Pbkdf2Sha256);
                return new Pbkdf2Algorithm(Logger, keyProvider);
            case KeyDerivationAlgorithms.PBKDF2_SHA_384:
                keyProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Pbkdf2Sha384);
                return new Pbkdf2Algorithm(Logger, keyProvider);
            case KeyDerivationAlgorithms.PBKDF2_SHA_512:
                keyProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Pbkdf2Sha512);
                return new Pbkdf2Algorithm(Logger, keyProvider);
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_MD5:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp800108CtrHmacMd5);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA1:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp800108CtrHmacSha1);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA256:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp800108CtrHmacSha256);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA384:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp800108CtrHmacSha384);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA512:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp800108CtrHmacSha512);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_MD5:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp80056aConcatMd5);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_1:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp80056aConcatSha1);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_256:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp80056aConcatSha256);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_384:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp80056aConcatSha384);
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_512:
                KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithmNames.Sp80056aConcatSha512);
                throw new NotImplementedException();
            // Any value not listed above, such as an integer cast to the enum outside its defined
            // members, also throws NotImplementedException.
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The returned options must pass Pbkdf2Algorithm's checks before deriving: a non-empty salt
    /// whose byte length is a multiple of 8 and an iteration count other than zero.
    /// </summary>
    public IKeyDerivationOptions GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithms algorithm)
    {
        switch (algorithm)
        {
            // All five PBKDF2 hashes share one options type, so an options object does not record
            // which hash it was created for.
            case KeyDerivationAlgorithms.PBKDF2_MD5:
            case KeyDerivationAlgorithms.PBKDF2_SHA_1:
            case KeyDerivationAlgorithms.PBKDF2_SHA_256:
            case KeyDerivationAlgorithms.PBKDF2_SHA_384:
            case KeyDerivationAlgorithms.PBKDF2_SHA_512:
                return new Pbkdf2KeyDerivationOptions();
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_MD5:
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA1:
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA256:
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA384:
            case KeyDerivationAlgorithms.SP800_108_CTR_HMAC_SHA512:
                throw new NotImplementedException();
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_MD5:
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_1:
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_256:
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_384:
            case KeyDerivationAlgorithms.SP800_56A_CONCAT_SHA_512:
                throw new NotImplementedException();
            default:
                throw new NotImplementedException();
        }
    }
}
