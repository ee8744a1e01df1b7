using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;

namespace EvviNo.Sdk.Security.KeyDerivation;

/// <summary>
/// The netstandard2.0 build of Pbkdf2Algorithm (the Windows Runtime one is
/// src/KeyDerivation/Pbkdf2Algorithm.cs), with the same checks: PBKDF2 (RFC 8018) over the HMAC of
/// System.Security.Cryptography for the hash chosen by the provider.
/// </summary>
public class Pbkdf2Algorithm : IKeyDerivationAlgorithm
{
    #region Constructor

    public Pbkdf2Algorithm(ILogger logger, Func<byte[], HMAC> createHmac) : base()
    {
        ValidObject(logger, "logger");
        Logger = logger;
        ValidObject(createHmac, "createHmac");
        CreateHmac = createHmac;
    }

    #endregion

    #region Properties

    private Func<byte[], HMAC> CreateHmac { get; set; }
    private ILogger Logger { get; set; }

    #endregion

    public async Task<string> DeriveKeyAsync(string keyMaterial, uint keySize, IKeyDerivationOptions options)
    {
        ValidString(keyMaterial, nameof(keyMaterial));

        // The string is encoded as UTF-8 before derivation, and the result comes back as Base64.
        var result = await DeriveKeyAsync(Encoding.UTF8.GetBytes(keyMaterial), keySize, options);
        return Convert.ToBase64String(result);
    }

    public Task<byte[]> DeriveKeyAsync(byte[] keyMaterial, uint keySize, IKeyDerivationOptions options)
    {
        ValidBytes(keyMaterial, nameof(keyMaterial));
        // keySize is in bytes and must be a multiple of 8. For example, 32 passes and 20 throws.
        ValidKeySize(keySize, nameof(keySize));
        ValidateOptions(options, nameof(options));

        // Derivation runs on a thread-pool thread because high iteration counts can block for a
        // long time.
        return Task.Run(() =>
        {
            var pbkdf2KeyOptions = (Pbkdf2KeyDerivationOptions)options;
            using (var hmac = CreateHmac(keyMaterial))
            {
                var result = new byte[keySize];
                var block = new byte[pbkdf2KeyOptions.Salt.Length + 4];
                Buffer.BlockCopy(pbkdf2KeyOptions.Salt, 0, block, 0, pbkdf2KeyOptions.Salt.Length);

                // Each output block i is U1 ^ U2 ^ ... ^ Uc, with U1 = HMAC(salt || i) and
                // Un = HMAC(Un-1); i counts from 1, big-endian.
                for (uint index = 1, offset = 0; offset < keySize; index++)
                {
                    block[block.Length - 4] = (byte)(index >> 24);
                    block[block.Length - 3] = (byte)(index >> 16);
                    block[block.Length - 2] = (byte)(index >> 8);
                    block[block.Length - 1] = (byte)index;

                    var u = hmac.ComputeHash(block);
                    var t = (byte[])u.Clone();
                    for (uint iteration = 1; iteration < pbkdf2KeyOptions.IterationCount; iteration++)
                    {
                        u = hmac.ComputeHash(u);
                        for (var i = 0; i < t.Length; i++)
                        {
                            t[i] ^= u[i];
                        }
                    }

                    var count = (int)Math.Min((uint)t.Length, keySize - offset);
                    Buffer.BlockCopy(t, 0, result, (int)offset, count);
                    offset += (uint)count;
                }

                return result;
            }
        });
    }

    private void ValidKeySize(uint keySize, string parameter)
    {
        if (keySize % 8 != 0)
        {
            var ex = new ArgumentException(parameter + " is not correct size. It should be 8 base.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidBytes(byte[] buffer, string parameter)
    {
        if (buffer == null || buffer.Length <= 0)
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
        // Options of any other type are reported as null, using the same message.
        var pbkdf2Options = options as Pbkdf2KeyDerivationOptions;
        if (pbkdf2Options == null)
        {
            ArgumentException ex = new ArgumentException(parameter + " can not be null.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }

        // The salt must be non-empty and its length a multiple of 8 bytes. For example, 16 passes
        // and 12 throws.
        if (pbkdf2Options.Salt == null || pbkdf2Options.Salt.Length <= 0 || pbkdf2Options.Salt.Length % 8 != 0)
        {
            ArgumentException ex = new ArgumentException(parameter + ".Salt can not be null, and must be an 8 based number.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }

        // Zero iterations are rejected. Any value of 1 or more is accepted.
        if (pbkdf2Options.IterationCount == 0)
        {
            ArgumentException ex = new ArgumentException(parameter + ".Iterations can not be 0. The recommend minimal iteration count is 10000.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }

    private void ValidString(string data, string parameter)
    {
        if (string.IsNullOrEmpty(data))
        {
            var ex = new ArgumentException(parameter + " can not be null or empty.", parameter);
            Logger?.LogCritical(ex, nameof(Exception));
            throw ex;
        }
    }
}
