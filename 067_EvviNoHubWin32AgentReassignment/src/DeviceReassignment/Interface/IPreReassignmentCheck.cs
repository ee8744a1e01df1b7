using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    /// <summary>
    /// An interface to represent a pre reassignment task.
    /// </summary>
    public interface IPreReassignmentCheck
    {
        /// <summary>
        /// Runs the task asynchronously.
        /// </summary>
        /// <param name="context">The context containing details of this reassignment execution.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The result of the pre reassignment task.</returns>
        Task<ReassignmentResult> RunAsync(ReassignmentContext context,CancellationToken token);
    }
}
