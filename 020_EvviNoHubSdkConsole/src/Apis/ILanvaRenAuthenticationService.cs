/*
 * Declares an asynchronous credential check that also takes device UDID, group id, device type and
 * bundle id. The alias binds AuthenticatorValidationResponse to the DataContracts type rather than
 * the Authentication class of the same name.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
    using AuthenticatorValidationResponse = EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService.AuthenticatorValidationResponse;

    public interface ILanvaRenAuthenticationService
    {
        Task<AuthenticatorValidationResponse> ValidateLanvaRenUserCredential(string userName, string password, string udid, string groupId, string deviceType, string bundleId);
    }
}
