/*
 * Holds one certificate's bytes with its password, thumbprint, subject name, private-key flag and
 * extra info string.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel
{
    public class CertificatePayload
    {
        /// <summary>
        /// String fields start as empty strings rather than null, so they can be concatenated or
        /// compared without null checks. CertificateData and Identifier are not set here and stay
        /// null until assigned.
        /// </summary>
        public CertificatePayload()
        {
            this.CertificatePassword = string.Empty;
            this.CertificateThumbprint = string.Empty;
            this.CertificateSubjectName = string.Empty;
            this.ThirdPartyInfo = string.Empty;
            this.HasPrivateKey = false;
        }

        public byte[] CertificateData { get; set; }

        public string CertificatePassword { get; set; }

        public string CertificateThumbprint { get; set; }

        public string CertificateSubjectName { get; set; }

        public bool HasPrivateKey { get; set; }

        /// <summary>
        /// Gets or sets additional cert properties
        /// </summary>
        public string ThirdPartyInfo { get; set; }

        /// <summary>
        /// Gets or sets id
        /// </summary>
        public string Identifier { get; set; }
    }
}
