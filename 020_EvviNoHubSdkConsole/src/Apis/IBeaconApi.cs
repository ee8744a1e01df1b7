/*
 * Declares sending a beacon with a WNS channel and GPS data, which returns agent settings, and
 * checking a device-service URL, which returns the raw HTTP response.
 */
using System.Net.Http;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.Console.DataContracts;

namespace EvviNo.Hub.Sdk.Console.Apis;

public interface IBeaconApi
{
    Task<BeaconAgentSettingPayload> SendBeaconAsync(string wnsChannel, BeaconGps gps);

    Task<HttpResponseMessage> ValidateDeviceServiceUrl(string deviceServiceUrl);
}
