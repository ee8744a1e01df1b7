/*
 * Plain data holder with one settable string, a session id.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels
{
    public class EnrollmentHeader
    {
        public string SessionId {  get; set; }
    }
}
