/*
 * Step result that also carries the mapped user switch authorization reply.
 */
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    public class UserSwitchAuthorizationResult : ReassignmentResult
    {
        public UserSwitchAuthorizationResponse AuthorizationResponse { get; set; }
    }
}
