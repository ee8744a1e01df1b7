/*
 * Declares group identifier lookups keyed by id, device type and group id.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IGroupIdValidationService
    {
        Task<GroupIdValidationResponse> GetGroupIdentifierResponse(string id, int deviceType, string groupId);

        /// <summary>
        /// The device service URL is optional and defaults to null.
        /// </summary>
        Task<bool> ValidateDeviceServiceUrl(string id, int deviceType, string groupId, string deviceServiceUrl = default);
    }
}
