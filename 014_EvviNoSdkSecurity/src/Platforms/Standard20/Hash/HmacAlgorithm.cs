using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// The netstandard2.0 build of HmacAlgorithm (the Windows Runtime one is src/Hash/HmacAlgorithm.cs),
    /// with the same checks and encodings. The HMAC classes of System.Security.Cryptography do the
    /// work; AES-CMAC (NIST SP 800-38B), which they lack, is built on its AES cipher.
    /// </summary>
    public class HmacAlgorithm : IHmacAlgorithm
    {
        private HmacAlgorithms algorithm { get; }
        private ILogger Logger { get; }

        public HmacAlgorithm(HmacAlgorithms algorithm, ILogger logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            if (!Enum.IsDefined(typeof(HmacAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported HMAC algorithm.");
                Logger.LogCritical(e, "Exception");
                throw e;
            }
            this.algorithm = algorithm;
        }

        /// <summary>
        /// The text is encoded as UTF-8 and the MAC returned as Base64 text, the form the string
        /// VerifySignature expects.
        /// </summary>
        public string Sign(string data, byte[] key)
        {
            try
            {
                Validator.ValidateString(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));

                return Convert.ToBase64String(Mac(Encoding.UTF8.GetBytes(data), key));
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        public byte[] Sign(byte[] data, byte[] key)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));

                return Mac(data, key);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Text that is not valid Base64 throws a FormatException, logged and rethrown; a wrong key
        /// or wrong data gives false.
        /// </summary>
        public bool VerifySignature(string data, byte[] key, string hmacSignature)
        {
            try
            {
                Validator.ValidateString(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));
                Validator.ValidateString(hmacSignature, nameof(hmacSignature));

                return Verify(Encoding.UTF8.GetBytes(data), key, Convert.FromBase64String(hmacSignature));
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        public bool VerifySignature(byte[] data, byte[] key, byte[] hmacSignature)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                Validator.ValidateByteArray(hmacSignature, nameof(hmacSignature));
                Validator.ValidateByteArray(key, nameof(key));

                return Verify(data, key, hmacSignature);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Compares a freshly computed MAC with the supplied one over their whole length.
        /// </summary>
        private bool Verify(byte[] data, byte[] key, byte[] hmacSignature)
        {
            var mac = Mac(data, key);
            var difference = mac.Length ^ hmacSignature.Length;
            for (var i = 0; i < Math.Min(mac.Length, hmacSignature.Length); i++)
            {
                difference |= mac[i] ^ hmacSignature[i];
            }

            return difference == 0;
        }

        /// <summary>
        /// The key is taken anew on every call, so no key material is kept between calls. A declared
        /// member not listed falls back to HMAC-SHA256.
        /// </summary>
        private byte[] Mac(byte[] data, byte[] key)
        {
            if (algorithm == HmacAlgorithms.AesCmac)
            {
                return AesCmac(data, key);
            }

            using (var hmac = CreateHmac(key))
            {
                return hmac.ComputeHash(data);
            }
        }

        private HMAC CreateHmac(byte[] key)
        {
            switch (algorithm)
            {
                case HmacAlgorithms.HmacMd5:
                    return new HMACMD5(key);

                case HmacAlgorithms.HmacSha1:
                    return new HMACSHA1(key);

                case HmacAlgorithms.HmacSha384:
                    return new HMACSHA384(key);

                case HmacAlgorithms.HmacSha512:
                    return new HMACSHA512(key);

                default:
                    return new HMACSHA256(key);
            }
        }

        /// <summary>
        /// CMAC: the last block is XORed with subkey K1 when whole, or padded with 10..0 and XORed
        /// with K2; the blocks are chained through AES in CBC fashion from a zero block.
        /// </summary>
        private static byte[] AesCmac(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (var encryptor = aes.CreateEncryptor(key, new byte[16]))
                {
                    byte[] Encrypt(byte[] block) => encryptor.TransformFinalBlock(block, 0, 16);
                    byte[] Double(byte[] block)
                    {
                        var doubled = new byte[16];
                        for (var i = 0; i < 16; i++)
                        {
                            doubled[i] = (byte)((block[i] << 1) | (i < 15 ? block[i + 1] >> 7 : 0));
                        }

                        doubled[15] ^= (byte)((block[0] >> 7) * 0x87);
                        return doubled;
                    }

                    var k1 = Double(Encrypt(new byte[16]));
                    var blocks = Math.Max(1, (data.Length + 15) / 16);
                    var whole = data.Length > 0 && data.Length % 16 == 0;
                    var last = data.Skip((blocks - 1) * 16).Concat(whole ? new byte[0] : new byte[] { 0x80 }).Concat(new byte[16]).Take(16).ToArray();
                    var subkey = whole ? k1 : Double(k1);

                    var x = new byte[16];
                    for (var n = 0; n < blocks; n++)
                    {
                        var block = n < blocks - 1 ? data.Skip(n * 16).Take(16).ToArray() : last.Select((b, i) => (byte)(b ^ subkey[i])).ToArray();
                        x = Encrypt(x.Select((b, i) => (byte)(b ^ block[i])).ToArray());
                    }

                    return x;
                }
            }
        }
    }
}
