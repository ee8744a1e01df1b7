namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
    /// <summary>
    /// Certificate Location
    /// </summary>
    public enum CertificateLocation
    {
        /// <summary>
        /// User Location
        /// </summary>
        User = 1,

        /// <summary>
        /// Machine Location
        /// </summary>
        Machine = 2,
    }
}
