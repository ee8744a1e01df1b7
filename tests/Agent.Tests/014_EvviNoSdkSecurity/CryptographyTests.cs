using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvviNo.Sdk.Security.Cryptography;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.Security
{
    public class CryptographyTests
    {
        // PKCS #8 key pair and X.509 SubjectPublicKeyInfo of one RSA-1024 key, and a PKCS #8 DSA-1024 key pair.
        private static readonly byte[] RsaKeyPair = Convert.FromBase64String("MIICeAIBADANBgkqhkiG9w0BAQEFAASCAmIwggJeAgEAAoGBAMb0b4DCNTRRUunHhtbGQOqukq1kjwknB+Y9rDQ0jOWZWs6t5RanD4/9yMJqcVJ/58SToezq1EKCpayFmzfaE2MaMrHpMVNZrSAR+cRQzbnOZn6t436Vvq9OHcBsOASsge0n25vb8xP+VUNuSkhVp6qk318pEdjuj64avfYbkOPtAgMBAAECgYEAxpKDk8zCk5QzoBfAUi8P7ewNg7hhNu5Y6QlXDcgBdMvKIYzYoPJfCwVu0fSxZHk61y3OqQt8jWGegAHd+THUtAnU3cLKGYrn9/FDV4L76NP3ayCwev4pE9XCmGxUXaVOcpsfO7T462woGTrD0xmhdyNAMTo4W6MKiFZ7KhQKICECQQD2mBwSX3Bao9T3/id3L/xeqzWrhxUG6jj6K/KmUPOTCoczJgh30ckQI6pE9l9LfY8Qw7QVnThdvxkRfxCCLj15AkEAzosltWm2zHMU6EoQYbPEYT73NlAr5hT+18O9GNXFrffQv0imYDG+kZTbPbrRbC1mau875sI3mCj/1GCUfJNhFQJBAOUezi5wCPfe87l8p3TB3E6l69c1St9C76/a97l6y+aayKZIt2OFQ7lAOiubc020GyLrg771dvL75THxiwg6KJkCQCpt7U4qLFItpfLeHCVl/4aWn8Q5jfsS/xMl87ehWp2VVf2lmAAU1/giIzO4KANYBD0dbinGZhNNANkJChfZUs0CQQC6HiRur/bZXP3+7x0cZMciDyqPBgT1VVS3sE9+J5OLDYAH+AHlaFj7O0JuuZNHZquPUFgy/pQvzEmtb4hkrfIv");
        private static readonly byte[] RsaPublicKey = Convert.FromBase64String("MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDG9G+AwjU0UVLpx4bWxkDqrpKtZI8JJwfmPaw0NIzlmVrOreUWpw+P/cjCanFSf+fEk6Hs6tRCgqWshZs32hNjGjKx6TFTWa0gEfnEUM25zmZ+reN+lb6vTh3AbDgErIHtJ9ub2/MT/lVDbkpIVaeqpN9fKRHY7o+uGr32G5Dj7QIDAQAB");
        private static readonly byte[] DsaKeyPair = Convert.FromBase64String("MIIBSwIBADCCASsGByqGSM44BAEwggEeAoGBAO140h/YGInqHijezet0ToNt6VXpUgqQi2x+l+iLrnq5wFsCx+KrNk/d3wjUdgc6FKRg3RToaVn+6Aa2TLFsi+dk9ECk8GbOrcbqQWEAXRnHoA+DAIL7aV/PQhm9mhLT6y3DnMUjlNQOx7Y74W2u3FcGAprviCu2HCvqJb447LBXAhUA8QcdpGXvWoXe1g4p76TE5706wekCgYBoXT2t4gIdUYE+4vbrYZOfVTkCiQdbyB9qXVUJDZGxLjkK2a0GaP/dQObGoB9tEiNT5Q2pWLDYNsDB2h3cIKbSLxAwn3t5gl4zSECoZye2cLKuzE4riLLWa/ic+g99FLNF9BcxyaYboJ754L/ZeDXiZh+3h1ZgWK36IIU+VRQa7AQXAhUAyV66u6yZpFwwD/mqyVeRw4VODwQ=");

        private static readonly CryptographicProvider Provider = new CryptographicProvider(NullLogger.Instance);

        private static ISymmetricAlgorithm Symmetric(SymmetricAlgorithms algorithm, byte[] key)
        {
            var symmetric = Provider.GetSymmetricAlgorithm(algorithm);
            symmetric.Key = key;
            return symmetric;
        }

        [Fact]
        public void AesCbcPkcs7_EncryptsAsTheStandardCipherAndDecryptsBack()
        {
            var key = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            var iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            var aes = Symmetric(SymmetricAlgorithms.AesCbcPkcs7, key);

            var encrypted = aes.Encrypt("hello world", iv);

            using (var reference = Aes.Create())
            {
                var expected = reference.CreateEncryptor(key, iv).TransformFinalBlock(Encoding.UTF8.GetBytes("hello world"), 0, 11);
                Assert.Equal(Convert.ToBase64String(expected), encrypted);
            }
            Assert.Equal("hello world", aes.Decrypt(encrypted, iv));
        }

        [Fact]
        public void SymmetricIvRules_CbcNeedsOneBlockOfIv_EcbIgnoresIt_NoKeyThrows()
        {
            var key = new byte[16];
            var iv = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
            var cbc = Symmetric(SymmetricAlgorithms.AesCbcPkcs7, key);
            var ecb = Symmetric(SymmetricAlgorithms.AesEcb, key);
            var block = new byte[16];

            Assert.Throws<ArgumentNullException>(() => cbc.Encrypt(block));
            Assert.Equal(cbc.Encrypt(block, iv.Take(16).ToArray()), cbc.Encrypt(block, iv));
            Assert.Equal(ecb.Encrypt(block), ecb.Encrypt(block, iv));
            Assert.Throws<CryptographicException>(() => ecb.Encrypt(new byte[5]));
            Assert.Throws<InvalidDataException>(() => Provider.GetSymmetricAlgorithm(SymmetricAlgorithms.AesCbc).Encrypt(block, iv));
        }

        [Fact]
        public void Rc4_MatchesTheKnownKeystream()
        {
            var rc4 = Symmetric(SymmetricAlgorithms.Rc4, Encoding.ASCII.GetBytes("Key"));

            var encrypted = rc4.Encrypt(Encoding.ASCII.GetBytes("Plaintext"));

            Assert.Equal("BBF316E8D940AF0AD3", BitConverter.ToString(encrypted).Replace("-", ""));
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(rc4.Decrypt(encrypted)));
        }

        [Fact]
        public void Rsa_EncryptsWithThePublicKeyAndSignsWithTheKeyPair()
        {
            var oaep = Provider.GetAsymmetricAlgorithm(AsymmetricAlgorithms.RsaOaepSha1);
            var signer = Provider.GetAsymmetricAlgorithm(AsymmetricAlgorithms.RsaSignPkcs1Sha256);

            Assert.Equal("secret", oaep.Decrypt(oaep.Encrypt("secret", RsaPublicKey), RsaKeyPair));

            var signature = signer.Sign("message", RsaKeyPair);
            Assert.True(signer.VerifySignature("message", RsaKeyPair, signature));
            Assert.False(signer.VerifySignature("massage", RsaKeyPair, signature));
            Assert.Throws<CryptographicException>(() => signer.Encrypt("secret", RsaPublicKey));
        }

        [Fact]
        public void Dsa_SignsWithAKeyPairWhosePublicPartIsComputed()
        {
            var dsa = Provider.GetAsymmetricAlgorithm(AsymmetricAlgorithms.DsaSha1);
            var data = Encoding.UTF8.GetBytes("message");

            var signature = dsa.Sign(data, DsaKeyPair);

            Assert.True(dsa.VerifySignature(data, DsaKeyPair, signature));
            Assert.False(dsa.VerifySignature(Encoding.UTF8.GetBytes("massage"), DsaKeyPair, signature));
        }
    }
}
