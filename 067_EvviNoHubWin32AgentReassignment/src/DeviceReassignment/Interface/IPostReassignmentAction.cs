using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    /// <summary>
    /// An interface to represent a task which needs to be performed after successfully reassigning the user.
    /// </summary>
    public interface IPostReassignmentAction
    {
        /// <summary>
        /// Runs the task asynchronously.
        /// </summary>
        /// <param name="context">The context containing the details of the reassignment done.</param>
        /// <param name="checkoutResponse">The checkout response details from the reassignment api call.</param>
        /// <param name="alreadyReassigned">Indicates whether the user was already reassigned.</param>
        /// <param name="token">the cancellation token</param>
        /// <returns>True if the task performed successfully; otherwise False.</returns>
        Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token);
    }
}
