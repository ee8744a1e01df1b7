namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    using Newtonsoft.Json;

    /// <summary>
    /// Login Credentials request object
    /// </summary>
    public class LoginCredentialsRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public LoginCredentialsRequest(string deviceUid, string sessionId)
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
        /// Gets or sets CaptchaValue
        /// </summary>
        public string CaptchaValue { get; set; }

        /// <summary>
        /// Gets or sets Email Username
        /// </summary>
        public string EmailUserName { get; set; }

        /// <summary>
        /// Gets or sets Email account
        /// </summary>
        public string EmailAccount { get; set; }

        /// <summary>
        /// Gets or sets group id
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GroupId { get; set; }

        /// <summary>
        /// Gets or sets access token
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets external ID
        /// </summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="emailUserName">Email User name</param>
        /// <param name="emailAddress">Email address</param>
        /// <param name="captchaText">Captcha Text</param>
        /// <param name="model">Device model</param>
        /// <returns>LoginCredentialsRequest object</returns>
        public static LoginCredentialsRequest PrepareRequest(
            string deviceUid,
            string sessionId,
            string username,
            string password,
            string emailUserName,
            string emailAddress,
            string captchaText,
            string model)
        {
            return new LoginCredentialsRequest(deviceUid, sessionId)
                       {
                           Username = username,
                           Password = password,
                           CaptchaValue = captchaText,
                           EmailUserName = emailUserName,
                           EmailAccount = emailAddress,
                           Device = { Model = model ?? string.Empty }
                       };
        }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="accessToken">Access Token</param>
        /// <param name="externalId">External ID</param>
        /// <param name="groupId">Group ID</param>
        /// <param name="model">Machine Model</param>
        /// <returns>LoginCredentialsRequest object</returns>
        public static LoginCredentialsRequest PrepareRequest(
            string deviceUid,
            string sessionId,
            string accessToken,
            string externalId,
            string groupId,
            string model)
        {
            return new LoginCredentialsRequest(deviceUid, sessionId)
                       {
                           AccessToken = accessToken,
                           ExternalId = externalId,
                           GroupId = groupId,
                           Device = { Model = model ?? string.Empty }
                       };
        }
    }
}
