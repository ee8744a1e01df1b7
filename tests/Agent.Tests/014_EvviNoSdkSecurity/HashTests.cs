using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Sdk.Security.Hash;
using EvviNo.Sdk.Security.KeyDerivation;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.Security
{
    public class HashTests
    {
        private static readonly HashProvider Provider = new HashProvider(NullLogger.Instance);

        private static byte[] Hex(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        [Fact]
        public void Sha256_HashesTextAsBase64_AndAStreamInChunksLikeItsBytes()
        {
            var sha256 = Provider.GetHashAlgorithm(HashAlgorithms.Sha256);
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();

            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", sha256.HashData("abc"));
            Assert.Equal(sha256.HashData(data), sha256.HashData(new MemoryStream(data)));
        }

        [Fact]
        public void Sha256_HashesAStreamThatReadsLessThanAsked_LikeItsBytes()
        {
            var sha256 = Provider.GetHashAlgorithm(HashAlgorithms.Sha256);
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();

            Assert.Equal(sha256.HashData(data), sha256.HashData(new ShortReadStream(data)));
        }

        private sealed class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] data) : base(data)
            {
            }

            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 100));
        }

        [Fact]
        public void HmacSha256_SignsTheKnownVector_AndRejectsChangedData()
        {
            // RFC 4231, test case 2.
            var hmac = Provider.GetHmacAlgorithm(HmacAlgorithms.HmacSha256);
            var key = Encoding.ASCII.GetBytes("Jefe");

            var signature = hmac.Sign("what do ya want for nothing?", key);

            Assert.Equal(Convert.ToBase64String(Hex("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843")), signature);
            Assert.True(hmac.VerifySignature("what do ya want for nothing?", key, signature));
            Assert.False(hmac.VerifySignature("what do ya want for nothing!", key, signature));
        }

        [Theory]
        // RFC 4493: a whole block, and a message ending in a partial block.
        [InlineData("6bc1bee22e409f96e93d7e117393172a", "070a16b46b4d4144f79bdd9dd04a287c")]
        [InlineData("6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e5130c81c46a35ce411", "dfa66747de9ae63030ca32611497c827")]
        public void AesCmac_MatchesRfc4493(string message, string mac)
        {
            var cmac = Provider.GetHmacAlgorithm(HmacAlgorithms.AesCmac);

            Assert.Equal(Hex(mac), cmac.Sign(Hex(message), Hex("2b7e151628aed2a6abf7158809cf4f3c")));
        }

        [Fact]
        public async Task Pbkdf2Sha256_DerivesAsTheStandardAlgorithm_AndChecksItsOptions()
        {
            var provider = new KeyDerivationProvider(NullLogger.Instance);
            var pbkdf2 = provider.GetKeyDerivationAlgorithm(KeyDerivationAlgorithms.Pbkdf2Sha256);
            var options = (Pbkdf2KeyDerivationOptions)provider.GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithms.Pbkdf2Sha256);
            options.Salt = Encoding.ASCII.GetBytes("saltSALT");
            options.IterationCount = 1000;

            var derived = await pbkdf2.DeriveKeyAsync(Encoding.ASCII.GetBytes("password"), 40, options);

            Assert.Equal(new Rfc2898DeriveBytes(Encoding.ASCII.GetBytes("password"), options.Salt, 1000, HashAlgorithmName.SHA256).GetBytes(40), derived);
            await Assert.ThrowsAsync<ArgumentException>(() => pbkdf2.DeriveKeyAsync(new byte[] { 1 }, 20, options));
            options.Salt = new byte[12];
            await Assert.ThrowsAsync<ArgumentException>(() => pbkdf2.DeriveKeyAsync(new byte[] { 1 }, 32, options));
            Assert.Throws<NotImplementedException>(() => provider.GetKeyDerivationAlgorithm(KeyDerivationAlgorithms.Sp800108CtrHmacSha256));
        }
    }
}
