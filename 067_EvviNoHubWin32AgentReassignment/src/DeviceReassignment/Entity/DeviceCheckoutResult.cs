/*
 * Adds the mapped checkout reply to the success flag and event data inherited from
 * ReassignmentResult.
 */
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    public class DeviceCheckoutResult : ReassignmentResult
    {
        public DeviceCheckoutResponse CheckoutResponse { get; set; }
    }
}
