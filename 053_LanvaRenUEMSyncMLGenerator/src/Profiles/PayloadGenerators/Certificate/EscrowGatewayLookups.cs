/*
 * Holds fixed string keys for the encryption and signing certificates' values, passwords and
 * thumbprints, plus a template property. Because the keys are const, they are copied into calling
 * assemblies at compile time, so changing one requires rebuilding the callers. The template
 * property rereads SyncMLTemplate.WindowsArchiveTemplate on every access.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.Certificate
{
    using LanvaRen.UEM.SyncML.Generator.SyncML;

    public static class EscrowGatewayLookups
    {
        public const string EncryptionCertificate = "EG-ENCRYPT-CERT-VALUE";
        public const string EncryptionCertificatePwd = "EG-ENCRYPT-CERT-PASSWORD";
        public const string EncryptionCertificateThumbprint = "EG-ENCRYPT-CERT-THUMBPRINT";

        public const string SigningCertificate = "EG-SIGN-CERT-VALUE";
        public const string SigningCertificatePwd = "EG-SIGN-CERT-PASSWORD";
        public const string SigningCertificateThumbprint = "EG-SIGN-CERT-THUMBPRINT";

        //SyncML template to add encryption certificate in archive settings
        public static string WindowsArchiveTemplate => SyncMLTemplate.WindowsArchiveTemplate;
    }
}
