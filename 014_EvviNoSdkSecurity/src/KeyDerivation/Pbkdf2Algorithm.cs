/*
 * Derives key bytes with PBKDF2 through the Windows Runtime cryptography API, using a provider
 * chosen by the caller that fixes the hash. The string and byte-array overloads convert their
 * input to an IBuffer and delegate to the IBuffer overload, which validates its arguments and then
 * creates the key and derives the material on a thread-pool task. The string overload encodes the
 * password as UTF-8 and returns the derived bytes as Base64. Each validation failure is logged as
 * critical and thrown as ArgumentException.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.Extensions.Logging;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

namespace EvviNo.Sdk.Security.KeyDerivation;

public class Pbkdf2Algorithm : IKeyDerivationAlgorithm
{
    #region Constructor

    public Pbkdf2Algorithm(ILogger logger, KeyDerivationAlgorithmProvider keyProvider) : base()
    {
        ValidObject(logger, "logger");
        Logger = logger;
        ValidObject(keyProvider, "keyProvider");
        KeyProvider = keyProvider;
    }

    #endregion

    #region Properties

    private KeyDerivationAlgorithmProvider KeyProvider { get; set; }
    private ILogger Logger { get; set; }

    #endregion

    /// <summary>
    /// A null or empty string is rejected before encoding, so this path never hands an empty buffer
    /// to the IBuffer overload.
    /// </summary>
    public async Task<string> DeriveKeyAsync(string keyMaterial, uint keySize, IKeyDerivationOptions options)
    {
        ValidString(keyMaterial, nameof(keyMaterial));

        var result = await DeriveKeyAsync(CryptographicBuffer.ConvertStringToBinary(keyMaterial, BinaryStringEncoding.Utf8), keySize, options);
        return Convert.ToBase64String(result?.ToArray());
    }

    /// <summary>
    /// Validation runs synchronously, so bad arguments throw to the caller before any task starts;
    /// the cast inside the task cannot yield null because ValidateOptions has already rejected
    /// non-PBKDF2 options.
    /// </summary>
    public Task<IBuffer> DeriveKeyAsync(IBuffer keyMaterial, uint keySize, IKeyDerivationOptions options)
    {
        ValidIBuffer(keyMaterial, nameof(keyMaterial));
        ValidKeySize(keySize, nameof(keySize));
        ValidateOptions(options, nameof(options));

        return Task.Run(() =>
        {
            // CreateKey turns the password into a key for the provider's hash; salt and iteration
            // count are supplied separately through the PBKDF2 parameters.
            var cryptoKey = KeyProvider.CreateKey(keyMaterial);
            var pbkdf2KeyOptions = options as Pbkdf2KeyDerivationOptions;
            var derivedKeyParameters = KeyDerivationParameters.BuildForPbkdf2(pbkdf2KeyOptions.Salt.AsBuffer(), pbkdf2KeyOptions.IterationCount);
            return CryptographicEngine.DeriveKeyMaterial(cryptoKey, derivedKeyParameters, keySize);
        });
    }

    /// <summary>
    /// A null array becomes a null buffer through the null-conditional, so ValidIBuffer reports it
    /// as ArgumentException rather than a NullReferenceException.
    /// </summary>
    public async Task<byte[]> DeriveKeyAsync(byte[] keyMaterial, uint keySize, IKeyDerivationOptions options)
    {
        var result = await DeriveKeyAsync(keyMaterial?.AsBuffer(), keySize, options);
        return result?.ToArray();
    }

    private void ValidKeySize(uint keySize, string parameter)
    {
        // Example: 256 passes, while 100 fails because 100 % 8 is 4; zero also passes this check.
        if (keySize % 8 != 0)
        {
            var ex = new ArgumentException(parameter + " is not correct size. It should be 8 base.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidIBuffer(IBuffer buffer, string parameter)
    {
        if (buffer == null || (buffer != null && buffer.Length <= 0))
        {
            var ex = new ArgumentException(parameter + " can not be null or empty.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidObject(object obj, string parameter)
    {
        if (obj == null)
        {
            var ex = new ArgumentException(parameter + " can not be null.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidateOptions(IKeyDerivationOptions options, string parameter)
    {
        var pbkdf2Options = options as Pbkdf2KeyDerivationOptions;
        if (pbkdf2Options == null)
        {
            ArgumentException ex = new ArgumentException(parameter + " can not be null.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }

        // Example: a 16-byte salt passes, while a 12-byte salt fails because 12 % 8 is 4, and a
        // null or empty salt fails the first two tests.
        if (pbkdf2Options?.Salt == null || (pbkdf2Options != null && pbkdf2Options.Salt?.Length <= 0) || (pbkdf2Options != null && (pbkdf2Options.Salt?.Length % 8) != 0))
        {
            ArgumentException ex = new ArgumentException(parameter + ".Salt can not be null, and must be an 8 based number.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }

        // Only zero is rejected; any other count is accepted.
        if (pbkdf2Options != null && pbkdf2Options.IterationCount == 0)
        {
            ArgumentException ex = new ArgumentException(parameter + ".Iterations can not be 0. The recommend minimal iteration count is 10000.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidString(string data, string parameter)
    {
        // string.IsNullOrEmpty already covers null, and a whitespace-only string such as " "
        // passes.
        if (data == null || string.IsNullOrEmpty(data))
        {
            var ex = new ArgumentException(parameter + " can not be null or empty.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }
}
