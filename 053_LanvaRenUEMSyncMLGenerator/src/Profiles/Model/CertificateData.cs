/*
 * Pairs an integer Id with a certificate held as an encoded string.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    public class CertificateData
    {
        public int Id { get; set; }

        public string EncodedCertificate { get; set; }
    }
}
