/*
 * Declares group-identifier validation that returns the raw HTTP response instead of a parsed
 * result.
 */
using System.Net.Http;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;

namespace EvviNo.Hub.Sdk.Console.Apis;

public interface IGroupIdValidationApi
{
    /// <summary>
    /// The device service URI is optional and defaults to null when omitted.
    /// </summary>
    Task<HttpResponseMessage> ValidateGroupIdentifierAsync(
        GroupIdValidationRequest request,
        string deviceServiceUri = null);
}
