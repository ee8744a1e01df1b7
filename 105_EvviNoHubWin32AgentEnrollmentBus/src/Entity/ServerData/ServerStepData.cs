/*
 * Mutable state handed from one step handler to the next: the current step name, server URL, last
 * server response, session id, group id and IDForVidmAuth.
 */
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData
{
    public class ServerStepData
    {
        public string StepName { get; set; }
        public string ServerUrl { get; set; }
        public EnrollmentResponse ServerResponse { get; set; }
        public string SessionId { get; set; }
        public string GroupId { get; set; }
        public string IDForVidmAuth { get; set; }
    }
}
