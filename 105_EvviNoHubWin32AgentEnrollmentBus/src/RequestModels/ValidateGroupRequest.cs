namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    using System;

    /// <summary>
    /// Validate Group request model
    /// </summary>
    public class ValidateGroupRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public ValidateGroupRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets GroupId
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Gets or sets SamlCompleteUrl
        /// </summary>
        public string SamlCompleteUrl { get; set; }

        /// <summary>
        /// Gets or sets CaptchaValue
        /// </summary>
        public string CaptchaValue { get; set; }

        /// <summary>
        /// Gets or sets WindowsDeviceEnrollmentType
        /// </summary>
        public int WindowsDeviceEnrollmentType { get; set; }

        /// <summary>
        /// Gets or sets Agent capabilities Base64
        /// </summary>
        public string HubCapabilitiesBase64 { get; set; }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="customerCode">Customer Code</param>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="captchaText">Captcha Text</param>
        /// <param name="enrollmentType">Enrollment type</param>
        /// <param name="capabilities">Byte array containing base64 for capabilities</param>
        /// <returns>Validate Group request</returns>
        public static ValidateGroupRequest PrepareRequest(string customerCode, string deviceUid, string captchaText, int enrollmentType, byte[] capabilities)
        {
            return new ValidateGroupRequest(deviceUid, null)
                       {
                           GroupId = customerCode,
                           SamlCompleteUrl = "https://agent.saml.com/AuthenticateComplete",
                           CaptchaValue = captchaText,
                           WindowsDeviceEnrollmentType = enrollmentType,
                           HubCapabilitiesBase64 = capabilities != null ? Convert.ToBase64String(capabilities) : string.Empty
                       };
        }
    }
}
