/*
 * Gathers what one profile works with: current and previous ProfilePayloadSettings, certificate
 * payloads keyed by string, SCEP payloads, blob and certificate data, identifier lists, flags and
 * template strings. No property is initialized here, so every collection is null until a caller
 * assigns it, and each bool starts false.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System.Collections.Generic;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel;

    public class ProfileContext
    {
        public ProfilePayloadSettings ProfilePayloadSettings { get; set; }

        public Dictionary<string, List<CertificatePayload>> PayloadCertificates { get; set; }

        public Dictionary<string, List<CertificatePayload>> OldSmimeCertificates { get; set; }

        public Dictionary<string, ScepCertificatePayload> ScepPayloadCertificates { get; set; }

        public string CommandPrefix { get; set; }

        public List<BlobData> BlobData { get; set; }

        public List<CertificateData> CertificateData { get; set; }

        public ProfilePayloadSettings PreviousVersionSettings { get; set; }

        public string IdentityProviderTenantId { get; set; }

        public Dictionary<string, List<PayloadIdentifierOnDeviceEntity>> CertificateProfileIdentifiers { get; set; }

        public bool CredentialPayloadProcessed { get; set; }

        public string EscrowGWWindowsArchiveTemplate { get; set; }

        public bool ProcessEscrowGatewayProfiles { get; set; }

        public string PreviousWiFiSsidToRemove { get; set; }
    }
}
