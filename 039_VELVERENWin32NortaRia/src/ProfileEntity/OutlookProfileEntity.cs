using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.NortaRia.ProfileEntity
{
    /// <summary>
    /// Outlook Profile Entity
    /// </summary>
    public class OutlookProfileEntity : BaseProfileEntity
    {
        /// <summary>
        /// Gets or sets the profile name
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Gets or sets the default store
        /// </summary>
        public string DefaultStore { get; set; }

        /// <summary>
        /// Gets or sets the mail box name
        /// </summary>
        public string MailBoxName { get; set; }

        /// <summary>
        /// Gets or sets the home server
        /// </summary>
        public string HomeServer { get; set; }

        /// <summary>
        /// Gets or sets the account name
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the default account
        /// </summary>
        public string DefaultAccount { get; set; }

        /// <summary>
        /// Gets or sets the default profile
        /// </summary>
        public string DefaultProfile { get; set; }
    }
}
