/*
 * Step result that also carries the fetched user attribute data.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    public class UserAttributeResult : ReassignmentResult
    {
        public UserAttributeData UserAttributeData { get; set; }
    }
}
