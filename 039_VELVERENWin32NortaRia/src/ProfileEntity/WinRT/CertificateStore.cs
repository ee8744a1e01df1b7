namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
    /// <summary>
    /// Certificate Store
    /// </summary>
    public enum CertificateStore
    {
        /// <summary>
        /// Personal
        /// </summary>
        Personal = 0,

        /// <summary>
        /// TrustedRoot
        /// </summary>
        TrustedRoot = 1,

        /// <summary>
        /// TrustedPublishers
        /// </summary>
        TrustedPublishers = 2,

        /// <summary>
        /// UnTrustedCertificates
        /// </summary>
        UnTrustedCertificates = 3,

        /// <summary>
        /// TrustedPeople
        /// </summary>
        TrustedPeople = 4,

        /// <summary>
        /// Intermediate
        /// </summary>
        Intermediate = 5,
    }
}
