using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.ClientCommunication
{
    public interface IGDPRUiHandler
    {
        Task HandleGdprUserResponseAsync(HubApi.Enrollment.EnrollmentRequest enrollmentRequest);
    }
}
