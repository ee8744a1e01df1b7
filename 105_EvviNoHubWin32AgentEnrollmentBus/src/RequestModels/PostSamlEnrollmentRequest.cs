namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Post SAML Enrollment Request
    /// </summary>
    public class PostSamlEnrollmentRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public PostSamlEnrollmentRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets GroupId
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="groupId">Group ID</param>
        /// <returns>PostSamlEnrollmentRequest object</returns>
        public static PostSamlEnrollmentRequest PrepareRequest(string deviceUid, string sessionId, string groupId)
        {
            return new PostSamlEnrollmentRequest(deviceUid, sessionId)
                       {
                           GroupId = groupId
                       };
        }
    }
}
