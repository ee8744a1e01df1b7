using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    /// <summary>
    /// Represents the interface of the actions to be performed in case of the reassignment failure.
    /// </summary>
    public interface IReassignmentFailureAction
    {
        /// <summary>
        /// Handles the failure by running the required tasks.
        /// </summary>
        /// <param name="context">The context containing the reassignment detaiuls.</param>
        /// <returns>Task</returns>
        Task HandleFailureAsync(ReassignmentContext context);
    }
}
