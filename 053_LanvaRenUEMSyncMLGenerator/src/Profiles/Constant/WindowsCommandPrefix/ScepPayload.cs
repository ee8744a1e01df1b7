namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{
    /// <summary>
    /// declaration of mandatory Windows SyncML payload command prefix
    /// which is mandatory for executing SyncML commands on Windows platform.
    /// </summary>
    public static class ScepPayload
    {
        /// <summary>
        /// <Get> start tag
        /// </summary>
        public const string GetCmdStartTag = @"<Get>";

        /// <summary>
        /// <Get> end tag
        /// </summary>
        public const string GetCmdEndTag = @"</Get>";

        /// <summary>
        /// Command to get the Current Enrollment Root CA Certificate
        /// </summary>
        public const string CommandToGetEnrollmentRootCertificate = @"<CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MDM_MgmtAuthority/MDM_MgmtAuthority.AuthorityName=%22LanvaRen%22/RootThumbprint</LocURI></Target></Item>";

        /// <summary>
        /// Prefix of Fetch SCEP Enrollment Root Certificate Profile
        /// </summary>
        public const string PrefixToFetchEnrollmentRootCertificate = @"./cimv2/MDM_MgmtAuthority/MDM_MgmtAuthority.AuthorityName=%22LanvaRen%22/RootThumbprint";

        /// <summary>
        /// Prefix of Windows 10 SCEP  Profile Node
        /// </summary>
        public const string PrefixToInstallWindows10ScepNode = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}";

        /// <summary>
        /// Prefix of Windows 10 SCEP RetryCount
        /// </summary>
        public const string PrefixToInstallWindows10ScepRetryCount = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/RetryCount";
        

        /// <summary>
        /// Prefix of Windows 10 SCEP RetryDelay
        /// </summary>
        public const string PrefixToInstallWindows10ScepRetryDelay = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/RetryDelay";

        /// <summary>
        /// Prefix of Windows 10 SCEP KeyUsage
        /// </summary>
        public const string PrefixToInstallWindows10ScepKeyUsage = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyUsage";

        /// <summary>
        /// Prefix of Windows 10 SCEP KeyLength
        /// </summary>
        public const string PrefixToInstallWindows10ScepKeyLength = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyLength";

        /// <summary>
        /// Prefix of Windows 10 SCEP HashAlgorithm
        /// </summary>
        public const string PrefixToInstallWindows10ScepHashAlgorithm = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/HashAlgorithm";

        /// <summary>
        /// Prefix of Windows 10 SCEP SubjectName
        /// </summary>
        public const string PrefixToInstallWindows10ScepSubjectName = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/SubjectName";

        /// <summary>
        /// Prefix of Windows 10 SCEP SubjectAlternativeNames
        /// </summary>
        public const string PrefixToInstallWindows10ScepSubjectAlternativeNames = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/SubjectAlternativeNames";

        /// <summary>
        /// Prefix of Windows 10 SCEP EkuMapping
        /// </summary>
        public const string PrefixToInstallWindows10ScepEkuMapping = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/EKUMapping";

        /// <summary>
        /// Prefix of Windows 10 SCEP KeyProtection
        /// </summary>
        public const string PrefixToInstallWindows10ScepKeyProtection = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyProtection";

        /// <summary>
        /// Prefix of Windows 10 SCEP ServerUrl
        /// </summary>
        public const string PrefixToInstallWindows10ScepServerUrl = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/ServerURL";

        /// <summary>
        /// Prefix of Windows 10 SCEP Challenge
        /// </summary>
        public const string PrefixToInstallWindows10ScepChallenge = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/Challenge";

        /// <summary>
        /// Prefix of Windows 10 SCEP CaThumbprint
        /// </summary>
        public const string PrefixToInstallWindows10ScepCaThumbprint = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/CAThumbprint";

        /// <summary>
        /// Prefix of Windows 10 SCEP Enroll
        /// </summary>
        public const string PrefixToInstallWindows10ScepEnroll = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/Enroll";

        /// <summary>
        /// Prefix of Windows 10 SCEP ContainerName
        /// </summary>
        public const string PrefixToInstallWindows10ScepContainerName = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/ContainerName";

        /// <summary>
        /// Prefix of Enroll Certificate Install to inject root certs
        /// </summary>
        public const string CertificateStoreRootCertInstallEncodedCertificate = @"./Vendor/MSFT/CertificateStore/Root/{CONTEXT}/{THUMBPRINT}/EncodedCertificate";

        /// <summary>
        /// Prefix for Atomic Command
        /// </summary>
        public const string PrefixForAtomic = @"<Atomic><CmdID>{{CmdID}}</CmdID>{0}</Atomic>";
    }
}
