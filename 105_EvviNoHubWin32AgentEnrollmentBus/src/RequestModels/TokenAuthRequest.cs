namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Token Authentication Request
    /// </summary>
    public class TokenAuthRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public TokenAuthRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets Captcha Value
        /// </summary>
        public string CaptchaValue { get; set; }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="token">Token</param>
        /// <param name="captchaText">Captcha Text</param>
        /// <param name="model">Device model</param>
        /// <returns>TokenAuthRequest object</returns>
        public static TokenAuthRequest PrepareRequest(string deviceUid, string sessionId, string token, string captchaText, string model)
        {
            return new TokenAuthRequest(deviceUid, sessionId)
                       {
                           Token = token,
                           CaptchaValue = captchaText,
                           Device = { Model = model ?? string.Empty }
                       };
        }
    }
}
