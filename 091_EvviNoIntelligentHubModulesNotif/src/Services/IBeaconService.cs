using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.DataContracts;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Services
{
    /// <summary>
    /// Contract for the device check-in. ValidateDeviceServiceUrl returns a pair: whether the
    /// device must re-enroll, and a new device service URL.
    /// </summary>
    public interface IBeaconService
    {
        /// <summary>
        /// Gets the beacon payload from the server.
        /// </summary>
        /// <returns>The Beacon payload.</returns>
        Task<BeaconAgentSettingPayload> SendBeaconAsync();

        /// <summary>
        /// Validates the device service URL.
        /// </summary>
        /// <param name="deviceServiceUrl">The device service url.</param>
        /// <returns>Returns value, indicating if url requires re-enrollment, new device service url.</returns>
        Task<(bool requiresReEnrollment, string newDeviceServiceUrl)> ValidateDeviceServiceUrl(string deviceServiceUrl);
    }
}
