using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities.UserInfo
{
    /// <summary>
    /// This is the response we get from API that we call to get user information.
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Username of the device user
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Type of Account i.e. Directory or Local
        /// </summary>
        public string AccountType { get; set; }

        /// <summary>
        /// Organization group that the user belongs to
        /// </summary>
        public string LocationGroup { get; set; }

        /// <summary>
        /// User ID of the device user
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// UEM indicates user UUID as `UserUUID`
        /// </summary>
        public string UserUuid { get; set; }

        /// <summary>
        /// User email address
        /// </summary>
        public string UserEmailAddress { get; set; }

        public EnrollmentStagingMode DeviceStagingType { get; set; }
    }
}
