namespace VELVEREN.Win32.Agent.Entity.SilentEnrollment
{
    /// <summary>
    /// Consists of the data properties required for Silent enrollment
    /// </summary>
    public class SilentEnrollmentEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SilentEnrollmentEntity"/> class.
        /// </summary>
        public SilentEnrollmentEntity()
        {
            this.InitializeEntities();
        }

        /// <summary>
        /// Gets or sets the API Server.
        /// </summary>
        /// <value>The server.</value>
        public string DeviceServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the Location Group Name.
        /// </summary>
        /// <value>The Location Group Name.</value>
        public string LocationGroupCode { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        /// <value>The user name.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a silent enrollment.
        /// </summary>
        /// <value><c>true</c> if this instance is a silent enrollment; otherwise, <c>false</c>.
        /// </value>
        public bool IsSilentEnrollment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [previous state silent enroll].
        /// </summary>
        /// <value><c>true</c> if [previous state silent enroll]; otherwise, <c>false</c>.</value>
        public bool IsPreviousStateSilentEnroll { get; set; }

        /// <summary>
        /// Gets or sets the device ownership type.
        /// </summary>
        /// <value>The device ownership type.</value>
        public string DeviceOwnerShipType { get; set; }

        #region Staging properties

        /// <summary>
        /// Gets or sets the name of the staged user.
        /// </summary>
        /// <value>The name of the staged user.</value>
        public string StagedUserName { get; set; }

        /// <summary>
        /// Gets or sets the security type.
        /// </summary>
        /// <value>The security type.</value>
        public SecurityType SecurityType { get; set; }

        /// <summary>
        /// Gets or sets the staged email username.
        /// </summary>
        /// <value>The staged email username.</value>
        public string StagedEmailUsername { get; set; }

        /// <summary>
        /// Gets or sets the staged email.
        /// </summary>
        /// <value>The staged email.</value>
        public string StagedEmail { get; set; }

        /// <summary>
        /// Gets or sets the staged password.
        /// </summary>
        /// <value>The staged password.</value>
        public string StagedPassword { get; set; }

        #endregion

        /// <summary>
        /// Initializes the entities.
        /// </summary>
        private void InitializeEntities()
        {
            this.DeviceServiceUrl = string.Empty;
            this.LocationGroupCode = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.StagedUserName = string.Empty;
            this.StagedEmailUsername = string.Empty;
            this.StagedEmail = string.Empty;
            this.StagedPassword = string.Empty;
        }
    }
}
