using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    /// An interface to handle all kind of error codes obtained via the reassignment.
    /// </summary>
    public interface IDeviceReassignmentErrorCodeHandler
    {
        /// <summary>
        /// Perform actions required for the interested error codes.
        /// </summary>
        /// <param name="reassignmentData">Reassignment data containing the data to perform actions.</param>
        /// <returns>Enrollment binding result comprising of necessary details for analytics.</returns>
        Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData);
    }
}
