using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile
{
    /// <summary>
    /// Represents an ADMX profile entity with its install and remove settings.
    /// </summary>
    public class AdmxProfileEntity : BaseProfileEntity
    {
        /// <summary>
        /// Gets or sets the install settings for the ADMX profile.
        /// </summary>
        public string InstallSettings { get; set; }

        /// <summary>
        /// Gets or sets the remove settings for the ADMX profile.
        /// </summary>
        public string RemoveSettings { get; set; }
    }
}
