namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Location Group Selector request object
    /// </summary>
    public class LgSelectorRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public LgSelectorRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets LocationGroupId
        /// </summary>
        public int LocationGroupId { get; set; }

        /// <summary>
        /// Prepare Request
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="lgId">Location Group ID</param>
        /// <returns>LgSelectorRequest object</returns>
        public static LgSelectorRequest PrepareRequest(string deviceUid, string sessionId, int lgId)
        {
            return new LgSelectorRequest(deviceUid, sessionId)
                       {
                           LocationGroupId = lgId
                       };
        }
    }
}
