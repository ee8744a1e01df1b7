using System.Security.Cryptography;
using Microsoft.Extensions.Logging;

namespace EvviNo.Sdk.Security.KeyDerivation;

/// <summary>
/// The netstandard2.0 build of KeyDerivationProvider (the Windows Runtime one is
/// src/KeyDerivation/KeyDerivationProvider.cs).
/// </summary>
public class KeyDerivationProvider : IKeyDerivationProvider
{
    #region Constructor

    public KeyDerivationProvider(ILogger logger) : base() => Logger = logger;

    #endregion

    #region Properties

    public ILogger Logger { get; set; }

    #endregion

    /// <summary>
    /// Only the PBKDF2 variants return an algorithm; every other value throws
    /// NotImplementedException, as the Windows Runtime build does.
    /// </summary>
    public IKeyDerivationAlgorithm GetKeyDerivationAlgorithm(KeyDerivationAlgorithms algorithm)
    {
        switch (algorithm)
        {
            case KeyDerivationAlgorithms.Pbkdf2Md5:
                return new Pbkdf2Algorithm(Logger, key => new HMACMD5(key));
            case KeyDerivationAlgorithms.Pbkdf2Sha1:
                return new Pbkdf2Algorithm(Logger, key => new HMACSHA1(key));
            case KeyDerivationAlgorithms.Pbkdf2Sha256:
                return new Pbkdf2Algorithm(Logger, key => new HMACSHA256(key));
            case KeyDerivationAlgorithms.Pbkdf2Sha384:
                return new Pbkdf2Algorithm(Logger, key => new HMACSHA384(key));
            case KeyDerivationAlgorithms.Pbkdf2Sha512:
                return new Pbkdf2Algorithm(Logger, key => new HMACSHA512(key));
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Only PBKDF2 variants have options, and all five share the same empty options object. The
    /// caller must fill in the salt and iteration count.
    /// </summary>
    public IKeyDerivationOptions GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithms algorithm)
    {
        switch (algorithm)
        {
            case KeyDerivationAlgorithms.Pbkdf2Md5:
            case KeyDerivationAlgorithms.Pbkdf2Sha1:
            case KeyDerivationAlgorithms.Pbkdf2Sha256:
            case KeyDerivationAlgorithms.Pbkdf2Sha384:
            case KeyDerivationAlgorithms.Pbkdf2Sha512:
                return new Pbkdf2KeyDerivationOptions();
            default:
                throw new NotImplementedException();
        }
    }
}
