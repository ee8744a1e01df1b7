/*
 * Plain data holder with two settable strings, an enrollment URL and a group id.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels
{
    public class AutoDiscoveryResponse
    {
        public string EnrollmentUrl { get; set; }
        public string GroupId { get; set; }
    }
}
