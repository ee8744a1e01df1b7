using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Service to handle enrollment eulas operations
    /// </summary>
    public interface IEnrollmentEulaService
    {
        /// <summary>
        /// Gets the pending enrollment eula information
        /// </summary>
        /// <returns>Pending enrollment eula root response</returns>
        Task<PendingEnrollmentEulaRootResponse> GetPendingEnrollmentEulaAsync();

        /// <summary>
        /// Gets the enrollment eula content for specific device and eula
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <param name="eulaUuid">EULA UUID</param>
        /// <returns>Enrollment eula content</returns>
        Task<EnrollmentEulaContent> GetEnrollmentEulaContentAsync(string deviceUdid, string eulaUuid);

        /// <summary>
        /// Gets the enrollment eula content with specific revision
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <param name="eulaUuid">EULA UUID</param>
        /// <param name="revisionNumber">Revision number</param>
        /// <returns>Enrollment eula content</returns>
        Task<EnrollmentEulaContent> GetEnrollmentEulaContentWithRevisionAsync(string deviceUdid, string eulaUuid, int revisionNumber);

        /// <summary>
        /// Accepts the enrollment eula
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <param name="eulaUuid">EULA UUID</param>
        /// <returns>True if successful, false otherwise</returns>
        Task<bool> AcceptEnrollmentEulaAsync(string deviceUdid, string eulaUuid);

        /// <summary>
        /// Declines the enrollment eula
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <param name="eulaUuid">EULA UUID</param>
        /// <returns>True if successful, false otherwise</returns>
        Task<bool> DeclineEnrollmentEulaAsync(string deviceUdid, string eulaUuid);

        /// <summary>
        /// Unenrolls the device (for unmanaged users when declining eula)
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <param name="eulaUuid">EULA UUID</param>
        /// <returns>True if successful, false otherwise</returns>
        Task<bool> UnenrollDeviceAsync(string deviceUdid, string eulaUuid);

        /// <summary>
        /// Gets the enrollment eulas list for a specific device
        /// </summary>
        /// <param name="deviceUdid">Device UDID</param>
        /// <returns>Enrollment eulas response</returns>
        Task<EnrollmentEulasResponse> GetEnrollmentEulasListAsync(string deviceUdid);

        /// <summary>
        /// Checks if there are any pending enrollment eulas
        /// </summary>
        /// <returns>True if there are pending eulas, false otherwise</returns>
        Task<bool> HasPendingEnrollmentEulasAsync();
    }
}
