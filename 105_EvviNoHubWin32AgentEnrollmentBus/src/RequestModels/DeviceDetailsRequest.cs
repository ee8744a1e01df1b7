namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    /// <summary>
    /// Device details request object
    /// </summary>
    public class DeviceDetailsRequest : BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">SessionID</param>
        public DeviceDetailsRequest(string deviceUid, string sessionId)
            : base(deviceUid, sessionId)
        {
        }

        /// <summary>
        /// Gets or sets OwnerId
        /// </summary>
        public int OwnerId { get; set; }

        /// <summary>
        /// Gets or sets AssetTag
        /// </summary>
        public string AssetTag { get; set; }

        /// <summary>
        /// Prepare request    
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="ownerShipId">Ownership ID</param>
        /// <param name="assetNumber">Asset Number</param>
        /// <param name="model">Model</param>
        /// <returns>DeviceDetailsRequest object</returns>
        public static DeviceDetailsRequest PrepareRequest(
            string deviceUid,
            string sessionId,
            int ownerShipId,
            string assetNumber,
            string model)
        {
            return new DeviceDetailsRequest(deviceUid, sessionId)
                       {
                           OwnerId = ownerShipId,
                           AssetTag = string.IsNullOrEmpty(assetNumber) ? string.Empty : assetNumber,
                           Device = { Model = model ?? string.Empty }
                       };
        }
    }
}
