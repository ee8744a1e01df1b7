using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IReassignmentHandler
    {
        /// <summary>
        /// Perform checkout
        /// </summary>
        /// <param name="context">The running context contain required states for checkout</param>
        /// <param name="token">The cancellation token to support cancelling of this operation</param>
        /// <returns>The result indicating if checkout was performed successfully</returns>
        Task<ReassignmentResult> ReassignDeviceAsync(ReassignmentContext context, CancellationToken token);
    }
}
