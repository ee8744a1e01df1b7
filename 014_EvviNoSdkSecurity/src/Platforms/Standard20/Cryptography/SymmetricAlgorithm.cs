using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Cryptography;

/// <summary>
/// The netstandard2.0 build of SymmetricAlgorithm (the Windows Runtime one is
/// src/Cryptography/SymmetricAlgorithm.cs), with the same checks and encodings; the ciphers of
/// System.Security.Cryptography do the work. Every Encrypt and Decrypt overload throws until a
/// non-empty key has been assigned through Key.
/// </summary>
public class SymmetricAlgorithm : ISymmetricAlgorithm
{
    private readonly SymmetricAlgorithms encryptionAlgorithm = SymmetricAlgorithms.AesCbcPkcs7;

    private System.Security.Cryptography.SymmetricAlgorithm cipher;
    private byte[] key;
    private ILogger Logger { get; }

    public SymmetricAlgorithm(
        SymmetricAlgorithms algorithm,
        ILogger logger)
    {
        Validator.ValidateObject(logger, nameof(logger));

        Logger = logger;

        if (!Enum.IsDefined(typeof(SymmetricAlgorithms), algorithm))
        {
            var exception = new ArgumentException("Unsupported cryptographic algorithm.");
            Logger.LogError(exception, "Exception");
            throw exception;
        }

        encryptionAlgorithm = algorithm;
    }

    /// <summary>
    /// ECB modes and the RC4 stream cipher take no IV; every CBC variant requires one.
    /// </summary>
    public bool RequiresIV
    {
        get
        {
            switch (this.encryptionAlgorithm)
            {
                case SymmetricAlgorithms.AesEcb:
                case SymmetricAlgorithms.DesEcb:
                case SymmetricAlgorithms.DesEcbPkcs7:
                case SymmetricAlgorithms.Rc2Ecb:
                case SymmetricAlgorithms.Rc2EcbPkcs7:
                case SymmetricAlgorithms.Rc4:
                case SymmetricAlgorithms.TripleDesEcb:
                case SymmetricAlgorithms.TripleDesEcbPkcs7:
                    return false;
            }

            return true;
        }
    }

    /// <inheritdoc/>
    public byte[] Key
    {
        // Throws a NullReferenceException if no key has been set.
        get => (byte[])this.key.Clone();

        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The cipher is built for the algorithm chosen in the constructor; a key of a size the
            // cipher does not take throws here, before any data is touched.
            this.cipher = this.CreateCipher();
            if (this.cipher != null)
            {
                this.cipher.Key = value;
            }

            this.key = (byte[])value.Clone();
        }
    }

    /// <inheritdoc />
    public string Decrypt(string data, byte[] iv = null)
    {
        try
        {
            ValidCryptoKey();
            Validator.ValidateStringWithWhitespace(data, nameof(data));

            // The input must be Base64, the form Encrypt(string) returns; the plaintext is read
            // back as UTF-8.
            return Encoding.UTF8.GetString(Transform(false, Convert.FromBase64String(data), ConvertIv(iv)));
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public byte[] Decrypt(byte[] data, byte[] iv = null)
    {
        try
        {
            ValidCryptoKey();
            ValidByteData(data, nameof(data));

            return Transform(false, data, ConvertIv(iv));
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public Task<string> DecryptAsync(string data, byte[] iv = null)
    {
        // Exceptions surface when the returned task is awaited, not when this method is called.
        return Task.Run(
            () =>
            {
                try
                {
                    ValidCryptoKey();
                    ValidStringData(data, nameof(data));

                    return Encoding.UTF8.GetString(Transform(false, Convert.FromBase64String(data), ConvertIv(iv)));
                }
                catch (Exception e)
                {
                    Logger.LogCritical(e, "Exception");
                    throw;
                }
            });
    }

    /// <inheritdoc />
    public Task<byte[]> DecryptAsync(byte[] data, byte[] iv = null)
    {
        return Task.Run(
            () =>
            {
                try
                {
                    return Decrypt(data, iv);
                }
                catch (Exception e)
                {
                    Logger.LogCritical(e, "Exception");
                    throw;
                }
            });
    }

    /// <inheritdoc />
    public string Encrypt(string data, byte[] iv = null)
    {
        try
        {
            ValidCryptoKey();
            ValidStringData(data, nameof(data));

            // Text is encoded as UTF-8 and the ciphertext returned as Base64.
            return Convert.ToBase64String(Transform(true, Encoding.UTF8.GetBytes(data), ConvertIv(iv)));
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public byte[] Encrypt(byte[] data, byte[] iv = null)
    {
        try
        {
            ValidCryptoKey();
            ValidByteData(data, nameof(data));

            return Transform(true, data, ConvertIv(iv));
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public Task<string> EncryptAsync(string data, byte[] iv = null)
    {
        return Task.Run(
            () =>
            {
                try
                {
                    return Encrypt(data, iv);
                }
                catch (Exception e)
                {
                    Logger.LogCritical(e, "Exception");
                    throw;
                }
            });
    }

    /// <inheritdoc />
    public Task<byte[]> EncryptAsync(byte[] data, byte[] iv = null)
    {
        return Task.Run(
            () =>
            {
                try
                {
                    return Encrypt(data, iv);
                }
                catch (Exception e)
                {
                    Logger.LogCritical(e, "Exception");
                    throw;
                }
            });
    }

    /// <summary>
    /// Returns the IV the algorithm uses: null when it takes none (a supplied IV is dropped), and
    /// a missing IV throws when it needs one.
    /// </summary>
    private byte[] ConvertIv(byte[] iv)
    {
        if (this.RequiresIV)
        {
            if (iv == null)
            {
                throw new ArgumentNullException(nameof(iv), $"Parameter {nameof(iv)} cannot be null or have a zero length.");
            }

            return iv;
        }

        if (iv != null)
        {
            Logger.LogError("{Algorithm} does not require an {parameter}. It should be null if passed as a parameter.", this.encryptionAlgorithm, nameof(iv));
        }

        return null;
    }

    /// <summary>
    /// Builds the cipher for the algorithm; RC4 has none in System.Security.Cryptography and is
    /// run by <see cref="Rc4"/>.
    /// </summary>
    private System.Security.Cryptography.SymmetricAlgorithm CreateCipher()
    {
        System.Security.Cryptography.SymmetricAlgorithm created;
        switch (this.encryptionAlgorithm)
        {
            case SymmetricAlgorithms.Rc4:
                return null;
            case SymmetricAlgorithms.DesCbc:
            case SymmetricAlgorithms.DesCbcPkcs7:
            case SymmetricAlgorithms.DesEcb:
            case SymmetricAlgorithms.DesEcbPkcs7:
                created = DES.Create();
                break;
            case SymmetricAlgorithms.Rc2Cbc:
            case SymmetricAlgorithms.Rc2CbcPkcs7:
            case SymmetricAlgorithms.Rc2Ecb:
            case SymmetricAlgorithms.Rc2EcbPkcs7:
                created = RC2.Create();
                break;
            case SymmetricAlgorithms.TripleDesCbc:
            case SymmetricAlgorithms.TripleDesCbcPkcs7:
            case SymmetricAlgorithms.TripleDesEcb:
            case SymmetricAlgorithms.TripleDesEcbPkcs7:
                created = TripleDES.Create();
                break;
            default:
                created = Aes.Create();
                break;
        }

        created.Mode = this.RequiresIV ? CipherMode.CBC : CipherMode.ECB;
        switch (this.encryptionAlgorithm)
        {
            case SymmetricAlgorithms.AesCbcPkcs7:
            case SymmetricAlgorithms.DesCbcPkcs7:
            case SymmetricAlgorithms.DesEcbPkcs7:
            case SymmetricAlgorithms.Rc2CbcPkcs7:
            case SymmetricAlgorithms.Rc2EcbPkcs7:
            case SymmetricAlgorithms.TripleDesCbcPkcs7:
            case SymmetricAlgorithms.TripleDesEcbPkcs7:
                created.Padding = PaddingMode.PKCS7;
                break;
            default:
                // Without padding, the data must be a whole number of blocks.
                created.Padding = PaddingMode.None;
                break;
        }

        return created;
    }

    private byte[] Transform(bool encrypt, byte[] data, byte[] iv)
    {
        if (this.cipher == null)
        {
            return Rc4(this.key, data);
        }

        // CBC takes one block of IV, so a longer one (the key manager keeps a 32-byte IV) is cut to
        // the block length; ECB ignores the IV.
        var blockLength = this.cipher.BlockSize / 8;
        var blockIv = iv == null ? new byte[blockLength] : iv.Length > blockLength ? iv.Take(blockLength).ToArray() : iv;
        using (var transform = encrypt ? this.cipher.CreateEncryptor(this.key, blockIv) : this.cipher.CreateDecryptor(this.key, blockIv))
        {
            return transform.TransformFinalBlock(data, 0, data.Length);
        }
    }

    /// <summary>
    /// RC4 keystream XOR; the same call encrypts and decrypts.
    /// </summary>
    private static byte[] Rc4(byte[] key, byte[] data)
    {
        var s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + key[i % key.Length]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
        }

        var result = new byte[data.Length];
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) & 0xFF;
            j = (j + s[i]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
        }

        return result;
    }

    private void ValidByteData(byte[] data, string parameterName)
    {
        if (data == null || data.Length == 0)
        {
            // Null and empty input both raise ArgumentNullException.
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
        }
    }

    private void ValidCryptoKey()
    {
        if (this.key == null || this.key.Length <= 0)
        {
            throw new InvalidDataException("Cryptography key can not be null.");
        }
    }

    private void ValidStringData(string data, string parameterName)
    {
        // Whitespace-only strings pass this check.
        if (string.IsNullOrEmpty(data))
        {
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or empty.");
        }
    }
}
