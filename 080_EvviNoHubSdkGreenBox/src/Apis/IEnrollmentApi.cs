using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Device enrollment calls. Each one returns the raw HTTP response, so the caller checks the
    /// status and parses the body.
    /// </summary>
    public interface IEnrollmentApi
    {
        /// <summary>
        /// Method used to create the device management and device registration record in the backend.
        /// </summary>
        /// <param name="request">Contains the detail of create device request</param>
        Task<HttpResponseMessage> CreateContainerDeviceRecordAsync(CreateDeviceRequest request);

        /// <summary>
        /// Method used to get the registration and LanvaRen management details of a device.
        /// This includes authentication configuration. This wont require authentication to call
        /// </summary>
        /// <param name="udid">Identifies a unique device instance (required).</param>
        /// <param name="deviceType">The device platform/os type. eg. Android (required).</param>
        Task<HttpResponseMessage> GetDeviceManagementAndRegistrationDetailsAsync(string udid, string deviceType);

        /// <summary>
        /// Method used to get the registration details of a device. 
        /// This wont require authentication to call
        /// </summary>
        /// <param name="udid">Identifies a unique device instance (required).</param>
        Task<HttpResponseMessage> GetDeviceRegistrationDetailsAsync(string udid);

        /// <summary>
        /// Method used to un-enroll a device.
        /// </summary>
        /// <param name="udid">Identifies a unique device instance (required).</param>
        Task<HttpResponseMessage> UnenrollDeviceAsync(string udid);

        /// <summary>
        /// Retrieves EvviNo UEM Child Organization group list based on the parentGroupId.
        /// </summary>
        /// <param name="parentGroupId">Contains the parent id of the organization group</param>
        Task<HttpResponseMessage> GetChildOrganizationListAsync(string? parentGroupId = null);
    }
}
