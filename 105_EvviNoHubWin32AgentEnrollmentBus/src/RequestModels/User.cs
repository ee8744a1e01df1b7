namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// User model
    /// </summary>
    public class User
    {
        /// <summary>
        /// Gets or sets Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets confirm password
        /// </summary>
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Gets or sets MessageType
        /// </summary>
        public int MessageType { get; set; }

        /// <summary>
        /// Gets or sets AutoGeneratePasswordForBasicUser
        /// </summary>
        public bool AutoGeneratePasswordForBasicUser { get; set; }

        /// <summary>
        /// Gets or sets Email Address
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets Email user account
        /// </summary>
        public string EmailUserAccount { get; set; }

        /// <summary>
        /// Gets or sets SecurityType
        /// </summary>
        public int SecurityType { get; set; }
    }
}
