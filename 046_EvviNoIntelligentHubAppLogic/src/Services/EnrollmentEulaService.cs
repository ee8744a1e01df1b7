/*
 * Wraps IEnrollmentEulaApi for the app layer. Every method except one returns the API call's task
 * unchanged. HasPendingEnrollmentEulasAsync is the only one with logic of its own: it reduces the
 * pending-EULA response to a single flag that is true only when some pending EULA names at least
 * one device.
 */
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Enrollment EULA Service Class.
    /// </summary>
    public class EnrollmentEulaService : IEnrollmentEulaService
    {
        /// <summary>
        /// Enrollment EULA API instance
        /// </summary>
        private readonly IEnrollmentEulaApi enrollmentEulaApi;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentEulaService"/> class.
        /// </summary>
        /// <param name="enrollmentEulaApi">Enrollment EULA API instance.</param>
        public EnrollmentEulaService(IEnrollmentEulaApi enrollmentEulaApi)
        {
            this.enrollmentEulaApi = enrollmentEulaApi;
        }

        /// <inheritdoc />
        public Task<PendingEnrollmentEulaRootResponse?> GetPendingEnrollmentEulaAsync()
        {
            // Returns the full pending-EULA response; HasPendingEnrollmentEulasAsync uses the same
            // API call but keeps only a bool.
            return enrollmentEulaApi.GetPendingEnrollmentEulaAsync();
        }

        /// <inheritdoc />
        public Task<EnrollmentEulaContent?> GetEnrollmentEulaContentAsync(string deviceUdid, string eulaUuid)
        {
            // Fetches content by EULA id without a revision number.
            return enrollmentEulaApi.GetEnrollmentEulaContentAsync(deviceUdid, eulaUuid);
        }

        /// <inheritdoc />
        public Task<EnrollmentEulaContent?> GetEnrollmentEulaContentWithRevisionAsync(string deviceUdid, string eulaUuid, int revisionNumber)
        {
            // Same as the call above, but for one given revision, so an older accepted text can be
            // shown.
            return enrollmentEulaApi.GetEnrollmentEulaContentWithRevisionAsync(deviceUdid, eulaUuid, revisionNumber);
        }

        /// <inheritdoc />
        public Task<bool> AcceptEnrollmentEulaAsync(string deviceUdid, string eulaUuid)
        {
            return enrollmentEulaApi.AcceptEnrollmentEulaAsync(deviceUdid, eulaUuid);
        }

        /// <inheritdoc />
        public Task<bool> DeclineEnrollmentEulaAsync(string deviceUdid, string eulaUuid)
        {
            return enrollmentEulaApi.DeclineEnrollmentEulaAsync(deviceUdid, eulaUuid);
        }

        /// <inheritdoc />
        public Task<bool> UnenrollDeviceAsync(string deviceUdid, string eulaUuid)
        {
            // The EULA id is sent along with the device id when unenrolling.
            return enrollmentEulaApi.UnenrollDeviceAsync(deviceUdid, eulaUuid);
        }

        /// <inheritdoc />
        public Task<EnrollmentEulasResponse?> GetEnrollmentEulasListAsync(string deviceUdid)
        {
            // The per-device list that the orchestration service uses for both the status and the
            // picker.
            return enrollmentEulaApi.GetEnrollmentEulasListAsync(deviceUdid);
        }

        /// <inheritdoc />
        public async Task<bool> HasPendingEnrollmentEulasAsync()
        {
            // Awaited here because the result is inspected; exceptions from the API still reach
            // the caller.
            var response = await enrollmentEulaApi.GetPendingEnrollmentEulaAsync().ConfigureAwait(false);
            // A null response and a null list both count as no pending EULAs.
            if (response?.Eulas == null)
            {
                return false;
            }

            // True only if at least one EULA has a non-null, non-empty Devices list. For example,
            // two EULAs whose Devices are null and empty give false, and an empty Eulas list gives
            // false.
            return response.Eulas.Any(eula => eula.Devices != null && eula.Devices.Any());
        }
    }
}
