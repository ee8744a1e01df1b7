namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Create User Request object
    /// </summary>
    public class CreateUserRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public CreateUserRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets Confirm Password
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
        /// Gets or sets EmailAddress
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets EmailUserAccount
        /// </summary>
        public string EmailUserAccount { get; set; }

        /// <summary>
        /// Gets or sets SecurityType
        /// </summary>
        public int SecurityType { get; set; }

        /// <summary>
        /// Prepare request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="user">User object</param>
        /// <returns>CreateUserRequest object</returns>
        public static CreateUserRequest PrepareRequest(string deviceUid, string sessionId, User user)
        {
            return new CreateUserRequest(deviceUid, sessionId)
                       {
                           Username = user.Username,
                           Password = user.Password,
                           ConfirmPassword = user.ConfirmPassword,
                           MessageType = user.MessageType,
                           AutoGeneratePasswordForBasicUser = user.AutoGeneratePasswordForBasicUser,
                           EmailAddress = user.EmailAddress,
                           EmailUserAccount = user.EmailUserAccount,
                           SecurityType = user.SecurityType
                       };
        }
    }
}
