using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers
{
    /// <summary>
    /// Payload of Credential interrogators.
    /// DataContract is used in case of deserialization from xml.
    /// </summary>
    [DataContract]
    public class CredentialPayload
    {
        /// <summary>
        /// Gets or sets command id.
        /// </summary>
        [DataMember(Name = "UUID")]
        public string UUID { get; set; }

        /// <summary>
        /// Gets or sets certificate type.
        /// </summary>
        [DataMember(Name = "CertificateType")]
        public string CertificateType { get; set; }

        /// <summary>
        /// Gets or sets certificate name.
        /// </summary>
        [DataMember(Name = "CertificateName")]
        public string CertificateName { get; set; }

        /// <summary>
        /// Gets or sets certificate data.
        /// </summary>
        [DataMember(Name = "CertificateData")]
        public string CertificateData { get; set; }

        /// <summary>
        /// Gets or sets certificate thumbprint.
        /// </summary>
        [DataMember(Name = "CertificateThumbprint")]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Gets or sets certificate password.
        /// </summary>
        [DataMember(Name = "CertificatePassword")]
        public string CertificatePassword { get; set; }
    }
}
