namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// EULA enrollment request
    /// </summary>
    public class EulaRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public EulaRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets EulaId
        /// </summary>
        public int EulaId { get; set; }

        /// <summary>
        /// Gets or sets EulaAccepted
        /// </summary>
        public bool EulaAccepted { get; set; }

        /// <summary>
        /// Prepare request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="eulaId">EULA ID</param>
        /// <param name="success">Status</param>
        /// <returns>EulaRequest object</returns>
        public static EulaRequest PrepareRequest(string deviceUid, string sessionId, int eulaId, bool success)
        {
            return new EulaRequest(deviceUid, sessionId)
                       {
                           EulaId = eulaId,
                           EulaAccepted = success
                       };
        }
    }
}
