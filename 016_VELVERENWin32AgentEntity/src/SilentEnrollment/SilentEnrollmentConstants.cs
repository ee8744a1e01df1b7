namespace VELVEREN.Win32.Agent.Entity.SilentEnrollment
{
    /// <summary>
    /// Constants for silent enrollment
    /// </summary>
    public class SilentEnrollmentConstants
    {
        /// <summary>
        /// The initial
        /// </summary>
        public const string Initial = "silentenrollment.";

        /// <summary>
        /// The is silent enrollment
        /// </summary>
        public const string IsSilentEnrollment = "issilentenrollment";

        /// <summary>
        /// The enroll
        /// </summary>
        public const string Enroll = "enroll";

        /// <summary>
        /// The image
        /// </summary>
        public const string Image = "image";

        /// <summary>
        /// The server
        /// </summary>
        public const string Server = "server";

        /// <summary>
        /// The lg name
        /// </summary>
        public const string LgName = "lgname";

        /// <summary>
        /// The user name
        /// </summary>
        public const string UserName = "username";

        /// <summary>
        /// The password
        /// </summary>
        public const string Password = "password";

        /// <summary>
        /// The staged user name
        /// </summary>
        public const string StageUserName = "stageusername";

        /// <summary>
        /// The security type
        /// </summary>
        public const string SecurityType = "securitytype";

        /// <summary>
        /// The staged email username
        /// </summary>
        public const string StageEmailUsername = "stageemailusername";

        /// <summary>
        /// The staged password
        /// </summary>
        public const string StageUserpassword = "stagepassword";

        /// <summary>
        /// The staged email
        /// </summary>
        public const string StageEmail = "stageemail";

        /// <summary>
        /// The device own ership type
        /// </summary>
        public const string DeviceOwnerShipType = "deviceownershiptype";

        /// <summary>
        /// The assigntologgedinuser
        /// </summary>
        public const string AssignToLoggedInUser = "assigntologgedinuser";

        /// <summary>
        /// The mockui
        /// </summary>
        public const string MockUi = "mockui";

        /// <summary>
        /// The recovery token
        /// </summary>
        public const string RecoveryToken = "recoverytoken";

        /// <summary>
        /// The refresh
        /// </summary>
        public const string Refresh = "refresh";

        /// <summary>
        /// The is upgrade
        /// </summary>
        public const string IsUpgrade = "isupgrade";

        /// <summary>
        /// Defer enrollment
        /// </summary>
        public const string DeferEnrollment = "deferenrollment";

        /// <summary>
        /// The event type
        /// </summary>
        public const string EventType = "EventType";

        /// <summary>
        /// Host name
        /// </summary>
        public const string HostName = "hostname";

        /// <summary>
        /// The reboot no notification
        /// </summary>
        public const string RebootNoNotify = "rebootnonotify";

        /// <summary>
        /// The force uninstall
        /// </summary>
        public const string ForceUninstall = "force-uninstall";

        /// <summary>
        /// The msiexec un install
        /// </summary>
        public const string MsiExecUnInstall = "msiexecuninstall";
    }
}
