namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Validate username
    /// </summary>
    public class ValidateUserNameRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public ValidateUserNameRequest(string deviceUid, string sessionId = null)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Prepare request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="username">Username</param>
        /// <returns>ValidateUserNameRequest object</returns>
        public static ValidateUserNameRequest PrepareRequest(string deviceUid, string sessionId, string username)
        {
            return new ValidateUserNameRequest(deviceUid, sessionId)
                       {
                           Username = username
                       };
        }
    }
}
