namespace EvviNo.IntelligentHub.App.Logic.Apis;

using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

/// <summary>
/// Enrollment EULA apis
/// </summary>
public interface IEnrollmentEulaApi
{
    /// <summary>
    /// Gets pending enrollment EULA asynchronous.
    /// </summary>
    /// <returns>pending enrollment EULA.</returns>
    Task<PendingEnrollmentEulaRootResponse> GetPendingEnrollmentEulaAsync();

    /// <summary>
    /// Gets enrollment EULA content asynchronous.
    /// </summary>
    /// <returns>enrollment EULA content.</returns>
    Task<EnrollmentEulaContent> GetEnrollmentEulaContentAsync(string deviceUdid, string eulaUuid);

    /// <summary>
    /// Gets enrollment EULA content with revision number asynchronous.
    /// </summary>
    /// <returns>enrollment EULA content.</returns>
    Task<EnrollmentEulaContent> GetEnrollmentEulaContentWithRevisionAsync(string deviceUdid, string eulaUuid, int revisionNumber);

    /// <summary>
    /// Accepts enrollment EULA asynchronous.
    /// </summary>
    /// <returns>true/false</returns>
    Task<bool> AcceptEnrollmentEulaAsync(string deviceUdid, string eulaUuid);

    /// <summary>
    /// Declines the enrollment EULA asynchronous.
    /// </summary>
    /// <returns>true/false</returns>
    Task<bool> DeclineEnrollmentEulaAsync(string deviceUdid, string eulaUuid);

    /// <summary>
    /// Un-Enrolls the device asynchronous.
    /// </summary>
    /// <returns>true/false</returns>
    Task<bool> UnenrollDeviceAsync(string deviceUdid, string eulaUuid);

    /// <summary>
    /// Gets the enrollment eulas list result asynchronous.
    /// </summary>
    /// <returns>List of the enrollment eulas list.</returns>
    Task<EnrollmentEulasResponse> GetEnrollmentEulasListAsync(string deviceUdid);
}
