/*
 * Declares the UI side of reassignment: collecting user inputs for an enrollment request, and
 * publishing success or a generic failure view.
 */
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication
{
    public interface IHandleReassignmentUi
    {
        Task<EnrollmentResponse> GetUserInputsForReassignmentAsync(EnrollmentRequest request);

        Task PublishValidationSuccessAsync();

        Task RedirectToGenericFailureViewAsync();
    }
}
