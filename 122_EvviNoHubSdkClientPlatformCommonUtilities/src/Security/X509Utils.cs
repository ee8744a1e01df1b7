using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security
{
    /// <summary>
    /// Creates, issues, loads and exports the certificates that secure host / client communication.
    /// </summary>
    public static class X509Utils
    {
        private const int KeySize = 2048;
        private const string SignatureAlgorithm = "SHA256WITHRSA";
        private static readonly SecureRandom Random = new SecureRandom();

        /// <summary>
        /// A certificate with its private key from PFX bytes, or from PEM text holding the certificate and
        /// its private key; null when the bytes hold neither.
        /// </summary>
        public static X509Certificate2 LoadCertificateFromBytes(byte[] bytes)
        {
            try
            {
                var text = Encoding.ASCII.GetString(bytes);
                if (!text.Contains("-----BEGIN"))
                    return LoadPfx(bytes);

                BcCertificate certificate = null;
                AsymmetricKeyParameter privateKey = null;
                using (var reader = new StringReader(text))
                {
                    var pemReader = new PemReader(reader);
                    object item;
                    while ((item = pemReader.ReadObject()) != null)
                    {
                        if (item is BcCertificate pemCertificate)
                            certificate ??= pemCertificate;
                        else if (item is AsymmetricCipherKeyPair keyPair)
                            privateKey = keyPair.Private;
                        else if (item is AsymmetricKeyParameter { IsPrivate: true } key)
                            privateKey = key;
                    }
                }

                if (certificate == null)
                    return null;
                return privateKey == null ? new X509Certificate2(certificate.GetEncoded()) : ToX509Certificate2(certificate, privateKey);
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogError(ex, "{currentMethod} | Could not load certificate.", Utils.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// A new self-signed CA certificate with its private key, valid from a day ago for the given days.
        /// </summary>
        public static X509Certificate2 CreateCACertificate(string subjectName, int expiresDays)
        {
            var keyPair = NewKeyPair();
            var generator = NewGenerator(subjectName, subjectName, keyPair.Public, expiresDays);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign | KeyUsage.DigitalSignature));

            var certificate = generator.Generate(new Asn1SignatureFactory(SignatureAlgorithm, keyPair.Private, Random));
            return ToX509Certificate2(certificate, keyPair.Private);
        }

        /// <summary>
        /// A new certificate with its private key for the given subject, signed by the CA certificate (which
        /// must hold its private key). The additional names (host names or IP addresses) become subject
        /// alternative names.
        /// </summary>
        public static X509Certificate2 IssueCertificate(string subjectName, X509Certificate2 caCert, string issuerName, string[] additionalInfo, int expiresDays)
        {
            if (caCert == null)
                throw new ArgumentNullException(nameof(caCert));

            var caKey = caCert.GetRSAPrivateKey() ?? throw new ArgumentException("The CA certificate holds no private key.", nameof(caCert));
            var caPrivateKey = DotNetUtilities.GetRsaKeyPair(caKey.ExportParameters(true)).Private;

            var keyPair = NewKeyPair();
            var generator = NewGenerator(subjectName, issuerName, keyPair.Public, expiresDays);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(false));
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_serverAuth, KeyPurposeID.id_kp_clientAuth));
            if (additionalInfo?.Length > 0)
            {
                var names = additionalInfo.Select(name => IPAddress.TryParse(name, out _) ? new GeneralName(GeneralName.IPAddress, name) : new GeneralName(GeneralName.DnsName, name)).ToArray();
                generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(names));
            }

            var certificate = generator.Generate(new Asn1SignatureFactory(SignatureAlgorithm, caPrivateKey, Random));
            return ToX509Certificate2(certificate, keyPair.Private);
        }

        /// <summary>
        /// The certificate as PEM text.
        /// </summary>
        public static string ExportToPEM(this X509Certificate2 certificate) =>
            "-----BEGIN CERTIFICATE-----\r\n" +
            Convert.ToBase64String(certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks) +
            "\r\n-----END CERTIFICATE-----\r\n";

        /// <summary>
        /// The certificate's private key as PEM text; empty when the certificate holds none.
        /// </summary>
        public static string ExportToPEMKey(this X509Certificate2 certificate)
        {
            var key = certificate.HasPrivateKey ? certificate.GetRSAPrivateKey() : null;
            if (key == null)
                return string.Empty;

            using (var writer = new StringWriter())
            {
                var pemWriter = new PemWriter(writer);
                pemWriter.WriteObject(DotNetUtilities.GetRsaKeyPair(key.ExportParameters(true)).Private);
                pemWriter.Writer.Flush();
                return writer.ToString();
            }
        }

        /// <summary>
        /// Read through BouncyCastle: the PFX that a certificate's own Export writes under Mono is not
        /// read back by Mono's X509Certificate2.
        /// </summary>
        private static X509Certificate2 LoadPfx(byte[] bytes)
        {
            var store = new Pkcs12StoreBuilder().Build();
            using (var stream = new MemoryStream(bytes))
                store.Load(stream, Array.Empty<char>());
            var alias = store.Aliases.FirstOrDefault(store.IsKeyEntry);
            return alias == null ? null : ToX509Certificate2(store.GetCertificate(alias).Certificate, store.GetKey(alias).Key);
        }

        private static AsymmetricCipherKeyPair NewKeyPair()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, KeySize));
            return generator.GenerateKeyPair();
        }

        private static Org.BouncyCastle.X509.X509V3CertificateGenerator NewGenerator(string subjectName, string issuerName, AsymmetricKeyParameter publicKey, int expiresDays)
        {
            var generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(120, Random));
            generator.SetSubjectDN(new X509Name(subjectName));
            generator.SetIssuerDN(new X509Name(issuerName));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(expiresDays));
            generator.SetPublicKey(publicKey);
            return generator;
        }

        private static X509Certificate2 ToX509Certificate2(BcCertificate certificate, AsymmetricKeyParameter privateKey)
        {
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("cert", new AsymmetricKeyEntry(privateKey), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, Array.Empty<char>(), Random);
                return new X509Certificate2(stream.ToArray(), string.Empty, X509KeyStorageFlags.Exportable);
            }
        }
    }
}
