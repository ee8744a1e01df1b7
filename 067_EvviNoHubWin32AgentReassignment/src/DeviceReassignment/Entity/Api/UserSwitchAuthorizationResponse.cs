/*
 * Holds the user switch authorization reply, filled by AutoMapper from the V1 response model.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api
{
    public class UserSwitchAuthorizationResponse
    {
        public string AwOneTimeToken { get; set; }

        public string EulaContent { get; set; }

        public int EulaContentId { get; set; }
    }
}
