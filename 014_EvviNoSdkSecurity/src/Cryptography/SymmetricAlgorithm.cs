/*
 * Encrypts and decrypts with the Windows Runtime symmetric APIs for one algorithm fixed at
 * construction. Assigning a key, through Key or KeyAsBuffer, opens the provider named after that
 * algorithm and builds the CryptographicKey that every later call uses, so a key must be set
 * before any Encrypt or Decrypt call. Each overload then checks the key and its input, turns the
 * IV into a buffer only for modes that use one, and calls CryptographicEngine. String overloads
 * move UTF-8 text to and from Base64 ciphertext, while byte and IBuffer overloads pass raw bytes
 * through. Failures are logged as critical and rethrown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Cryptography;

public class SymmetricAlgorithm : ISymmetricAlgorithm
{
    /// <summary>
    /// The only constructor always overwrites this initializer. The value chosen there sets both
    /// the provider name and whether an IV is required.
    /// </summary>
    private readonly SymmetricAlgorithms encryptionAlgorithm = SymmetricAlgorithms.AesCbcPkcs7;

    /// <summary>
    /// Stays null until a key is assigned, so ValidCryptoKey rejects every operation before that
    /// point.
    /// </summary>
    private CryptographicKey cryptoKey;
    /// <summary>
    /// Raw key bytes, kept in step with cryptoKey because only the KeyAsBuffer setter writes either
    /// field.
    /// </summary>
    private IBuffer key;
    private ILogger Logger { get; }

    public SymmetricAlgorithm(
        SymmetricAlgorithms algorithm,
        ILogger logger)
    {
        // The logger is checked first because the algorithm check below logs before it throws.
        Validator.ValidateObject(logger, nameof(logger));
        
        Logger = logger;
        
        // Enum.IsDefined catches integers cast to the enum that match no member, such as
        // (SymmetricAlgorithms)999, which the switches below would otherwise send to their
        // fallbacks.
        if (!Enum.IsDefined(typeof(SymmetricAlgorithms), algorithm))
        {
            var exception = new ArgumentException("Unsupported cryptographic algorithm.");
            Logger.LogError(exception, "Exception");
            throw exception;
        }

        encryptionAlgorithm = algorithm;
    }

    /// <inheritdoc/>
    public IBuffer KeyAsBuffer
    {
        get
        {
            return this.key;
        }

        set
        {
            // This is a reference comparison, so assigning the same buffer instance again skips
            // rebuilding the key.
            if (value != this.key)
            {
                this.key = value;
                // A provider is opened for the current algorithm name, and CreateSymmetricKey
                // needs a key length that algorithm accepts, for example 16, 24 or 32 bytes for
                // AES.
                SymmetricKeyAlgorithmProvider provider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(this.ConvertToSymmetricAlgorithmName());
                this.cryptoKey = provider.CreateSymmetricKey(this.key);
            }
        }
    }

    /// <inheritdoc/>
    public bool RequiresIV
    {
        get
        {
            // ECB modes and the RC4 stream cipher take no IV. Every other member, including all
            // CBC variants, returns true, and its IV must match the cipher block length, for
            // example 16 bytes for AES.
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
        get
        {
            return this.KeyAsBuffer.ToArray();
        }

        set
        {
            this.KeyAsBuffer = value.AsBuffer();
        }
    }

    /// <inheritdoc />
    public string Decrypt(string data, byte[] iv = null)
    {
        try
        {
            ValidCryptoKey();
            Validator.ValidateStringWithWhitespace(data, nameof(data));
            
            var ivAsBuffer = ConvertIvToBuffer(iv);

            var outputString = string.Empty;
            
            // The input must be Base64 text, as produced by Encrypt(string). Malformed text raises
            // a FormatException, which is logged and rethrown below.
            var inputBuffer = Convert.FromBase64String(data).AsBuffer();
            
            var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, inputBuffer, ivAsBuffer);
            // Decrypted bytes are read back as UTF-8, which mirrors the encoding used by
            // Encrypt(string).
            outputString = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, resultBuffer);
            return outputString;

        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            // A bare throw rethrows the original exception with its stack trace after logging it.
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
            
            var ivAsBuffer = ConvertIvToBuffer(iv);
            
            // For the PKCS7 algorithms the engine strips padding here. Ciphertext whose length is
            // not a whole number of blocks, or that was made with a different key or IV, fails in
            // this call.
            var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, data.AsBuffer(), ivAsBuffer);
            
            return resultBuffer.ToArray();
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public IBuffer Decrypt(IBuffer data, IBuffer iv = null)
    {
        try
        {
            ValidCryptoKey();
            ValidIBuffer(data, nameof(data));
            
            // The IBuffer IV is copied to an array because ConvertIvToBuffer takes a byte array. A
            // null IV stays null through the ?. operator.
            var ivAsBuffer = ConvertIvToBuffer(iv?.ToArray());
            
            var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, data, ivAsBuffer);

            return resultBuffer;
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
        // The work runs on the thread pool. Any exception is logged inside the lambda and then
        // reaches the caller when the task is awaited.
        return Task.Run(
            () =>
            {
                try
                {
                    ValidCryptoKey();
                    // Unlike the synchronous string Decrypt, this overload checks only for null or
                    // empty, so whitespace-only input gets as far as Base64 decoding.
                    ValidStringData(data, nameof(data));
                    
                    var ivAsBuffer = ConvertIvToBuffer(iv);
                    
                    var inputBuffer = Convert.FromBase64String(data).AsBuffer();

                    var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, inputBuffer, ivAsBuffer);

                    var outputString = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, resultBuffer);
                    
                    return outputString;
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
                    ValidCryptoKey();
                    ValidByteData(data, nameof(data));
                    var ivAsBuffer = ConvertIvToBuffer(iv);
                    var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, data.AsBuffer(), ivAsBuffer);
                    return resultBuffer.ToArray();
                }
                catch (Exception e)
                {
                    Logger.LogCritical(e, "Exception");
                    throw;
                }
            });
    }

    /// <inheritdoc />
    public Task<IBuffer> DecryptAsync(IBuffer data, IBuffer iv = null)
    {
        return Task.Run(
            () =>
            {
                try
                {
                    ValidCryptoKey();
                    ValidIBuffer(data, nameof(data));
                    var ivAsBuffer = ConvertIvToBuffer(iv?.ToArray());
                    var resultBuffer = CryptographicEngine.Decrypt(this.cryptoKey, data, ivAsBuffer);
                    return resultBuffer;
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
            
            var ivAsBuffer = ConvertIvToBuffer(iv);
            
            var outputString = string.Empty;
            
            // Text becomes UTF-8 bytes before encryption. For example, "hello" becomes 5 bytes,
            // AES_CBC_PKCS7 pads them to one 16-byte block, and the Base64 result is 24 characters
            // long.
            var clearTextBuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
            
            // Algorithms without PKCS7 padding, such as AES_CBC, need plaintext whose length is a
            // whole multiple of the block size, so 5 bytes would fail here.
            var encryptedBuffer = CryptographicEngine.Encrypt(this.cryptoKey, clearTextBuffer, ivAsBuffer);
            
            // Base64 makes the binary ciphertext safe to carry as a string, and Decrypt(string)
            // expects exactly this format.
            outputString = Convert.ToBase64String(encryptedBuffer.ToArray());
            return outputString;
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
            
            var ivAsBuffer = ConvertIvToBuffer(iv);

            // The output length depends on the mode. PKCS7 modes always add between 1 and one full
            // block of padding, so 16 bytes of AES input become 32 bytes of output.
            var resultBuffer = CryptographicEngine.Encrypt(this.cryptoKey, data.AsBuffer(), ivAsBuffer);

            return resultBuffer.ToArray();
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public IBuffer Encrypt(IBuffer data, IBuffer iv = null)
    {
        try
        {
            ValidCryptoKey();
            ValidIBuffer(data, nameof(data));
            var ivAsBuffer = ConvertIvToBuffer(iv?.ToArray());
            
            var resultBuffer = CryptographicEngine.Encrypt(this.cryptoKey, data, ivAsBuffer);

            return resultBuffer;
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
                    // The work is delegated to the synchronous overload, which already logs, so a
                    // failure is logged at critical level twice: once there and once below.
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

    /// <inheritdoc />
    public Task<IBuffer> EncryptAsync(IBuffer data, IBuffer iv = null)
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
    /// Convert an Initialization Vector byte array to an <see cref="IBuffer"/> if required. if the 
    /// <see cref="SymmetricAlgorithm"/> has an <see cref="SymmetricAlgorithm.encryptionAlgorithm"/> that 
    /// does not use an initialization vector (IV) then this will return null.
    /// </summary>
    /// <param name="iv"></param>
    /// <returns></returns>
    private IBuffer ConvertIvToBuffer(byte[] iv)
    {
        // For algorithms that need an IV, a null IV stops the call with an ArgumentNullException
        // before the engine is reached.
        if (this.RequiresIV)
        {
            ValidIvBuffer(iv?.AsBuffer(), nameof(iv));
            return iv.AsBuffer();
        }

        // For ECB and RC4 modes any IV the caller passes is dropped here, and the engine receives
        // null.
        return null;
    }
    
    /// <summary>
    /// Converts the <see cref="SymmetricAlgorithm.encryptionAlgorithm"/> to its corresponding symmetric algorithm string name.
    /// </summary>
    private string ConvertToSymmetricAlgorithmName()
    {
        // These strings are the provider names that SymmetricKeyAlgorithmProvider.OpenAlgorithm
        // accepts. Any member without its own case falls back to AES_CBC_PKCS7.
        switch (this.encryptionAlgorithm)
        {
            case SymmetricAlgorithms.AesCbc:
                return "AES_CBC";
            case SymmetricAlgorithms.AesCbcPkcs7:
                return "AES_CBC_PKCS7";
            case SymmetricAlgorithms.AesEcb:
                return "AES_ECB";
            case SymmetricAlgorithms.DesCbc:
                return "DES_CBC";
            case SymmetricAlgorithms.DesCbcPkcs7:
                return "DES_CBC_PKCS7";
            case SymmetricAlgorithms.DesEcb:
                return "DES_ECB";
            case SymmetricAlgorithms.DesEcbPkcs7:
                return "DES_ECB_PKCS7";
            case SymmetricAlgorithms.Rc2Cbc:
                return "RC2_CBC";
            case SymmetricAlgorithms.Rc2CbcPkcs7:
                return "RC2_CBC_PKCS7";
            case SymmetricAlgorithms.Rc2Ecb:
                return "RC2_ECB";
            case SymmetricAlgorithms.Rc2EcbPkcs7:
                return "RC2_ECB_PKCS7";
            case SymmetricAlgorithms.Rc4:
                return "RC4";
            case SymmetricAlgorithms.TripleDesCbc:
                return "3DES_CBC";
            case SymmetricAlgorithms.TripleDesCbcPkcs7:
                return "3DES_CBC_PKCS7";
            case SymmetricAlgorithms.TripleDesEcb:
                return "3DES_ECB";
            case SymmetricAlgorithms.TripleDesEcbPkcs7:
                return "3DES_ECB_PKCS7";
            default:
                return "AES_CBC_PKCS7";
        }
    }

    /// <summary>
    /// An empty array is rejected along with null. The exception's parameter name is always "data",
    /// while the caller's name appears only in the message.
    /// </summary>
    private void ValidByteData(byte[] data, string parameterName)
    {
        if (data == null || data.Length == 0)
        {
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
        }
    }
    
    private void ValidCryptoKey()
    {
        // Both the built key and the raw key length are checked. The error is an
        // InvalidDataException rather than an argument exception, because no argument is at fault.
        if (this.cryptoKey == null || this.KeyAsBuffer.Length <= 0)
        {
            throw new InvalidDataException("Cryptography key can not be null.");
        }
    }
    
    private void ValidIBuffer(IBuffer data, string parameterName)
    {
        // A zero-length buffer is treated the same as a null buffer.
        if (data == null || data.Length <= 0)
        {
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
        }
    }

    private void ValidIvBuffer(IBuffer iv, string parameterName)
    {
        if (this.RequiresIV && iv == null)
        {
            throw new ArgumentNullException(nameof(iv), $"Parameter {parameterName} cannot be null or have a zero length.");
        }

        if (!RequiresIV && iv != null)
        {
            Logger.LogError("{Algorithm} does not require an {parameter}. It should be null if passed as a parameter.", this.encryptionAlgorithm, parameterName);
        }
    }

    private void ValidStringData(string data, string parameterName)
    {
        // Null and empty strings are rejected, but a whitespace-only string passes.
        if (string.IsNullOrEmpty(data))
        {
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or empty.");
        }
    }
}
