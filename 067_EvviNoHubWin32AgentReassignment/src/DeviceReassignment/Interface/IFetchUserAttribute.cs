using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IFetchUserAttribute
    {
        /// <summary>
        /// Fetches the user attribute
        /// </summary>
        /// <param name="context">The reassignment context instance.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The user attribute reusult.</returns>
        Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token);
    }
}
