using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using Xunit;

namespace Agent.Tests.ClientPlatformCommonUtilities
{
    public class X509UtilsTests
    {
        private const string CaName = "C=US, O=ExampleOrg, OU=WS1Hub, CN=HubClientPlatformCA";

        [Fact]
        public void IssuedClientCertificateChainsToTheCaAndTravelsAsPem()
        {
            var ca = X509Utils.CreateCACertificate(CaName, 365);
            Assert.True(ca.HasPrivateKey);
            Assert.Equal(ca.Subject, ca.Issuer);

            var leaf = X509Utils.IssueCertificate("C=US, O=ExampleOrg, OU=WS1Hub, CN=localhost", ca, CaName, new[] { "localhost", "127.0.0.1" }, 30);
            Assert.True(leaf.HasPrivateKey);
            Assert.Equal(ca.Subject, leaf.Issuer);
            Assert.InRange((leaf.NotAfter - leaf.NotBefore).TotalDays, 30, 32);

            // The leaf's signature verifies with the CA's public key.
            var bcLeaf = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(leaf.RawData);
            var bcCa = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(ca.RawData);
            bcLeaf.Verify(bcCa.GetPublicKey());
            Assert.NotNull(bcLeaf.GetSubjectAlternativeNames());
            Assert.Contains(bcLeaf.GetSubjectAlternativeNames(), n => n[1].ToString() == "localhost");

            // PEM certificate plus PEM key (the CaCertPlusKey setting) loads back with its key; PFX bytes too.
            var pem = leaf.ExportToPEM() + leaf.ExportToPEMKey();
            var loaded = X509Utils.LoadCertificateFromBytes(Encoding.ASCII.GetBytes(pem));
            Assert.NotNull(loaded);
            Assert.Equal(leaf.Thumbprint, loaded.Thumbprint);
            Assert.True(loaded.HasPrivateKey);
            // PFX written by BouncyCastle: Mono's own Export(Pfx) now and then writes a stream no reader takes.
            var pfx = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            var caKey = Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(ca.GetRSAPrivateKey().ExportParameters(true)).Private;
            pfx.SetKeyEntry("ca", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(caKey), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(bcCa) });
            var pfxBytes = new System.IO.MemoryStream();
            pfx.Save(pfxBytes, new char[0], new Org.BouncyCastle.Security.SecureRandom());
            Assert.Equal(ca.Thumbprint, X509Utils.LoadCertificateFromBytes(pfxBytes.ToArray()).Thumbprint);
            Assert.Null(X509Utils.LoadCertificateFromBytes(Encoding.ASCII.GetBytes("not a certificate")));
        }
    }
}
