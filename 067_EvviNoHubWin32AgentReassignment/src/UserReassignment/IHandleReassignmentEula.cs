/*
 * Shows the reassignment EULA, returning a boolean, and publishes validation messages to the UI.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public interface IHandleReassignmentEula
    {
        Task<bool> ShowReassignmentEulaAsync();

        Task PublishValidationMessageToUiAsync();
    }
}
