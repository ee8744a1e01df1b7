namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Welcome request object
    /// </summary>
    public class WelcomeRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public WelcomeRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Prepare request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <returns>WelcomeRequest object</returns>
        public static WelcomeRequest PrepareRequest(string deviceUid, string sessionId)
        {
            return new WelcomeRequest(deviceUid, sessionId);
        }
    }
}
