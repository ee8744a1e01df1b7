using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;

namespace EvviNo.Sdk.Security.Cryptography;

/// <summary>
/// The netstandard2.0 build of AsymmetricAlgorithm (the Windows Runtime one is
/// src/Cryptography/AsymmetricAlgorithm.cs). Keys come in the Windows Runtime's default blobs: a
/// key pair as PKCS #8 PrivateKeyInfo, a public key as X.509 SubjectPublicKeyInfo (DER). RSA, DSA
/// and ECDSA of System.Security.Cryptography do the work; signatures of DSA and ECDSA are r||s.
/// </summary>
public class AsymmetricAlgorithm : IAsymmetricAlgorithm
{
    private readonly AsymmetricAlgorithms algorithm;
    private readonly ILogger logger;

    public AsymmetricAlgorithm(AsymmetricAlgorithms algorithm, ILogger logger)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

        if (!Enum.IsDefined(typeof(AsymmetricAlgorithms), algorithm))
        {
            var exception = new ArgumentException("Unsupported cryptographic algorithm.");
            logger.LogError(exception, "Exception");
            throw exception;
        }

        this.algorithm = algorithm;
    }

    public string Decrypt(string data, byte[] keyPair)
    {
        ValidStringData(data, nameof(data));
        ValidByteData(keyPair, nameof(keyPair));
        // The input is Base64 text, as the string Encrypt returns; the plaintext is read as UTF-8.
        return Run(() => Encoding.UTF8.GetString(DecryptCore(Convert.FromBase64String(data), keyPair)));
    }

    public byte[] Decrypt(byte[] data, byte[] keyPair)
    {
        ValidByteData(data, nameof(data));
        ValidByteData(keyPair, nameof(keyPair));
        return Run(() => DecryptCore(data, keyPair));
    }

    public string Encrypt(string data, byte[] publicKey)
    {
        ValidStringData(data, nameof(data));
        ValidByteData(publicKey, nameof(publicKey));
        return Run(() => Convert.ToBase64String(EncryptCore(Encoding.UTF8.GetBytes(data), publicKey)));
    }

    public byte[] Encrypt(byte[] data, byte[] publicKey)
    {
        ValidByteData(data, nameof(data));
        ValidByteData(publicKey, nameof(publicKey));
        return Run(() => EncryptCore(data, publicKey));
    }

    public byte[] Sign(byte[] data, byte[] key)
    {
        ValidByteData(data, nameof(data));
        ValidByteData(key, nameof(key));
        return Run(() => SignCore(data, key));
    }

    public string Sign(string data, byte[] key)
    {
        ValidStringData(data, nameof(data));
        ValidByteData(key, nameof(key));
        return Run(() => Convert.ToBase64String(SignCore(Encoding.UTF8.GetBytes(data), key)));
    }

    public bool VerifySignature(byte[] data, byte[] key, byte[] signature)
    {
        ValidByteData(data, nameof(data));
        ValidByteData(key, nameof(key));
        ValidByteData(signature, nameof(signature));
        return Run(() => VerifyCore(data, key, signature));
    }

    public bool VerifySignature(string data, byte[] key, string signature)
    {
        ValidStringData(data, nameof(data));
        ValidByteData(key, nameof(key));
        ValidStringData(signature, nameof(signature));
        return Run(() => VerifyCore(Encoding.UTF8.GetBytes(data), key, Convert.FromBase64String(signature)));
    }

    private string Name => algorithm.ToString();

    private bool IsDsa => Name.StartsWith("Dsa");

    private bool IsEcdsa => Name.StartsWith("Ecdsa");

    private HashAlgorithmName Hash =>
        Name.EndsWith("Sha1") ? HashAlgorithmName.SHA1 :
        Name.EndsWith("Sha384") ? HashAlgorithmName.SHA384 :
        Name.EndsWith("Sha512") ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;

    /// <summary>
    /// Only the RSA OAEP and PKCS #1 algorithms encrypt; the engine rejects a signing algorithm.
    /// </summary>
    private RSAEncryptionPadding EncryptionPadding =>
        algorithm == AsymmetricAlgorithms.RsaPkcs1 ? RSAEncryptionPadding.Pkcs1 :
        Name.StartsWith("RsaOaep") ? RSAEncryptionPadding.CreateOaep(Hash) :
        throw new CryptographicException($"{algorithm} does not encrypt.");

    private byte[] EncryptCore(byte[] data, byte[] publicKey)
    {
        var padding = EncryptionPadding;
        using (var rsa = (RSA)ImportPublicKey(publicKey))
        {
            return rsa.Encrypt(data, padding);
        }
    }

    private byte[] DecryptCore(byte[] data, byte[] keyPair)
    {
        var padding = EncryptionPadding;
        using (var rsa = (RSA)ImportKeyPair(keyPair))
        {
            return rsa.Decrypt(data, padding);
        }
    }

    private byte[] SignCore(byte[] data, byte[] keyPair)
    {
        using (var key = ImportKeyPair(keyPair))
        {
            switch (key)
            {
                case DSA dsa: return dsa.CreateSignature(HashData(data));
                case ECDsa ecdsa: return ecdsa.SignData(data, Hash);
                default: return ((RSA)key).SignData(data, Hash, SignaturePadding());
            }
        }
    }

    /// <summary>
    /// Verification imports the key as a key pair, as the Windows Runtime build does; a signature
    /// that does not match gives false.
    /// </summary>
    private bool VerifyCore(byte[] data, byte[] keyPair, byte[] signature)
    {
        using (var key = ImportKeyPair(keyPair))
        {
            switch (key)
            {
                case DSA dsa: return dsa.VerifySignature(HashData(data), signature);
                case ECDsa ecdsa: return ecdsa.VerifyData(data, signature, Hash);
                default: return ((RSA)key).VerifyData(data, signature, Hash, SignaturePadding());
            }
        }
    }

    private byte[] HashData(byte[] data)
    {
        using (var hash = IncrementalHash.CreateHash(Hash))
        {
            hash.AppendData(data);
            return hash.GetHashAndReset();
        }
    }

    private RSASignaturePadding SignaturePadding() =>
        Name.StartsWith("RsaSignPss") ? RSASignaturePadding.Pss :
        Name.StartsWith("RsaSignPkcs1") ? RSASignaturePadding.Pkcs1 :
        throw new CryptographicException($"{algorithm} does not sign.");

    private ECCurve Curve =>
        algorithm == AsymmetricAlgorithms.EcdsaP384Sha384 ? ECCurve.NamedCurves.nistP384 :
        algorithm == AsymmetricAlgorithms.EcdsaP512Sha512 ? ECCurve.NamedCurves.nistP521 : ECCurve.NamedCurves.nistP256;

    /// <summary>
    /// PrivateKeyInfo: SEQUENCE { version, AlgorithmIdentifier { oid, parameters }, OCTET STRING key }.
    /// </summary>
    private System.Security.Cryptography.AsymmetricAlgorithm ImportKeyPair(byte[] blob)
    {
        var info = new Der(blob).Next(0x30);
        info.Bytes(0x02);
        var algorithmId = info.Next(0x30);
        var privateKey = new Der(info.Bytes(0x04));
        algorithmId.Bytes(0x06);

        if (IsDsa)
        {
            // DSS parameters { p, q, g }; the key is the INTEGER x, and y = g^x mod p.
            var parameters = algorithmId.Next(0x30);
            var p = parameters.Integer();
            var q = parameters.Integer();
            var g = parameters.Integer();
            var x = privateKey.Integer();
            var dsa = DSA.Create();
            dsa.ImportParameters(new DSAParameters { P = p, Q = q, G = Der.Pad(g, p.Length), X = Der.Pad(x, q.Length), Y = ModPow(g, x, p) });
            return dsa;
        }

        if (IsEcdsa)
        {
            // ECPrivateKey { 1, OCTET STRING d, [0] curve (optional), [1] BIT STRING public point }.
            var ecKey = privateKey.Next(0x30);
            ecKey.Bytes(0x02);
            var d = ecKey.Bytes(0x04);
            if (ecKey.At(0xA0))
            {
                ecKey.Bytes(0xA0);
            }

            var parameters = EcPoint(ecKey.Next(0xA1).Bytes(0x03));
            parameters.D = d;
            return ECDsa.Create(parameters);
        }

        // RSAPrivateKey { 0, n, e, d, p, q, dp, dq, qinv }.
        var rsaKey = privateKey.Next(0x30);
        rsaKey.Bytes(0x02);
        var n = rsaKey.Integer();
        var half = (n.Length + 1) / 2;
        var rsa = RSA.Create();
        rsa.ImportParameters(new RSAParameters
        {
            Modulus = n,
            Exponent = rsaKey.Integer(),
            D = Der.Pad(rsaKey.Integer(), n.Length),
            P = Der.Pad(rsaKey.Integer(), half),
            Q = Der.Pad(rsaKey.Integer(), half),
            DP = Der.Pad(rsaKey.Integer(), half),
            DQ = Der.Pad(rsaKey.Integer(), half),
            InverseQ = Der.Pad(rsaKey.Integer(), half)
        });
        return rsa;
    }

    /// <summary>
    /// SubjectPublicKeyInfo: SEQUENCE { AlgorithmIdentifier, BIT STRING key }; only RSA public keys
    /// encrypt.
    /// </summary>
    private System.Security.Cryptography.AsymmetricAlgorithm ImportPublicKey(byte[] blob)
    {
        var info = new Der(blob).Next(0x30);
        info.Next(0x30);
        var rsaKey = new Der(info.Bytes(0x03).Skip(1).ToArray()).Next(0x30);
        var rsa = RSA.Create();
        rsa.ImportParameters(new RSAParameters { Modulus = rsaKey.Integer(), Exponent = rsaKey.Integer() });
        return rsa;
    }

    /// <summary>
    /// An uncompressed point: 0 unused bits, 0x04, X, Y.
    /// </summary>
    private ECParameters EcPoint(byte[] bitString)
    {
        var length = (bitString.Length - 2) / 2;
        return new ECParameters
        {
            Curve = Curve,
            Q = new ECPoint { X = bitString.Skip(2).Take(length).ToArray(), Y = bitString.Skip(2 + length).ToArray() }
        };
    }

    private static byte[] ModPow(byte[] g, byte[] x, byte[] p)
    {
        BigInteger ToBig(byte[] bytes) => new BigInteger(Enumerable.Reverse(bytes).Concat(new byte[] { 0 }).ToArray());
        var y = Enumerable.Reverse(BigInteger.ModPow(ToBig(g), ToBig(x), ToBig(p)).ToByteArray()).SkipWhile(b => b == 0).ToArray();
        return Der.Pad(y, p.Length);
    }

    /// <summary>
    /// Failures are logged at critical level and rethrown unchanged; argument checks run before,
    /// outside it.
    /// </summary>
    private T Run<T>(Func<T> operation)
    {
        try
        {
            return operation();
        }
        catch (Exception exception)
        {
            logger.LogCritical(exception, "Exception");
            throw;
        }
    }

    private void ValidByteData(byte[] data, string parameterName)
    {
        // An empty array is rejected as well as null, both with ArgumentNullException.
        if (data == null || data.Length == 0)
            throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
    }

    private void ValidStringData(string data, string parameterName)
    {
        // Whitespace-only strings pass this check; only null and empty strings are rejected.
        if (string.IsNullOrEmpty(data))
            throw new ArgumentException($"Parameter {parameterName} cannot be null or empty.");
    }

    /// <summary>
    /// A reader over DER content, one element after another.
    /// </summary>
    private sealed class Der
    {
        private readonly byte[] bytes;
        private int position;

        public Der(byte[] bytes) => this.bytes = bytes;

        /// <summary>Big-endian bytes left-padded with zeros to the length the key parameters need.</summary>
        public static byte[] Pad(byte[] value, int length) => value.Length >= length ? value : new byte[length - value.Length].Concat(value).ToArray();

        /// <summary>True when the next element has the tag.</summary>
        public bool At(byte tag) => position < bytes.Length && bytes[position] == tag;

        /// <summary>The next element, read as the elements it holds.</summary>
        public Der Next(byte tag) => new Der(Bytes(tag));

        /// <summary>An INTEGER without its sign byte.</summary>
        public byte[] Integer() => Bytes(0x02).SkipWhile((b, i) => b == 0 && i == 0).ToArray();

        /// <summary>The content of the next element, which must have the tag.</summary>
        public byte[] Bytes(byte tag)
        {
            if (bytes[position++] != tag)
            {
                throw new CryptographicException("The key blob is not in the expected format.");
            }

            int length = bytes[position++];
            if (length > 0x80)
            {
                var count = length & 0x7F;
                for (length = 0; count > 0; count--)
                {
                    length = (length << 8) | bytes[position++];
                }
            }

            var content = new byte[length];
            Buffer.BlockCopy(bytes, position, content, 0, length);
            position += length;
            return content;
        }
    }
}
