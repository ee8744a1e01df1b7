/*
 * Declares two OTA overloads: one takes UDID, bundle ID and device type and returns the raw HTTP
 * response, and the other returns a typed result.
 */
using System.Net.Http;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;

namespace EvviNo.Hub.Sdk.Console.Apis;

public interface IDeviceService
{
    Task<HttpResponseMessage> GetDeviceOtaAsync(string udid, string bundleId, string deviceType);

    Task<DeviceOtaResponse> GetDeviceOtaAsync();
}
