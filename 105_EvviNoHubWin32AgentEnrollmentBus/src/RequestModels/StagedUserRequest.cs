/*
 * Builds a request that adds a username to the BaseRequest sections and sets the device model. The
 * model is optional here and is sent as an empty string when omitted or null.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    public class StagedUserRequest : BaseRequest
    {
        public StagedUserRequest(string deviceUid, string sessionId) : base(deviceUid, sessionId)
        {
        }

        public string Username { get; set; }

        public static StagedUserRequest PrepareRequest(string deviceUid, string sessionId, string username,
            string model = null)
        {
            return new StagedUserRequest(deviceUid, sessionId)
            {
                Username = username,
                Device = { Model = model ?? string.Empty }
            };
        }
    }
}
