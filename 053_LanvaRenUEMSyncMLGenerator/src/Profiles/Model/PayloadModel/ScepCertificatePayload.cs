/*
 * Flat settings for one SCEP certificate request: retry count and timeout, challenge, CA
 * thumbprint, key size and usage, subject, EKUs, Sans and Scepurl. When unset, integers default to
 * zero and strings to null.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel
{
    public class ScepCertificatePayload
    {
        public int MaxRetriesWhenPending { get; set; }

        public int RetryTimeout { get; set; }

        public string ChallengeToken { get; set; }

        public string ThumbprintOfCa { get; set; }

        public string DnsName { get; set; }

        public int KeySize { get; set; }

        public string Identifier { get; set; }

        public string ContainerName { get; set; }

        public int KeyUsage { get; set; }

        public string Subject { get; set; }

        public string EKUs { get; set; }

        public string Sans { get; set; }

        public string Scepurl { get; set; }
    }
}
