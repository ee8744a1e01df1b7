using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    /// <summary>
    /// Wraps the device, MFA, support and registration calls. Every method creates its own named
    /// "GreenBoxAuth" client, so headers added to it never leak into another call. Failures that
    /// get a response are logged and turned into an empty or null result, while exceptions are
    /// logged and rethrown.
    /// </summary>
    public class DeviceSupportApi : IDeviceSupportApi
    {
        private ILogger<DeviceSupportApi> Logger { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        public DeviceSupportApi(ILogger<DeviceSupportApi> logger, IGreenBoxEndpoints greenBoxEndpoints, IHttpClientFactory httpClientFactory)
        {
            Logger = logger;
            GreenBoxEndpoints = greenBoxEndpoints;
            HttpClientFactory= httpClientFactory;
        }

        /// <summary>
        /// A non-success status gives an empty sequence rather than null, so callers can enumerate
        /// the result without a null check. A success body of "null" still deserializes to null.
        /// </summary>
        public async Task<IEnumerable<MyDevice>> GetMyDevicesAsync()
        {
            try
            {
                // The client is disposed with the method. IHttpClientFactory owns the pooled
                // handler, so disposing the client here does not tear down connections.
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                // Add appends instead of replacing, which is only harmless because each call gets
                // a fresh client from the factory.
                client.DefaultRequestHeaders.Add("Accept", "application/json"); 

                var apiPath = GreenBoxEndpoints.MyDevicesUrl;

                using (var response = await client.GetAsync(apiPath).ConfigureAwait(false))
                {
                    // With reference to the above use of using statements https://github.com/dotnet/roslyn/issues/3691
                    // handle success conditions.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ MyDevices Api just got the following : {resultString}", resultString ?? "It was null!");
                        // A malformed body throws from DeserializeObject, and the catch below logs
                        // it and rethrows it.
                        return JsonConvert.DeserializeObject<IEnumerable<MyDevice>>(resultString);
                    }
                    Logger.LogError("MyDevices Api - status code : {code} ", response?.StatusCode);
                    return Enumerable.Empty<MyDevice>();
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting MyDevices Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        /// <summary>
        /// This endpoint is asked for HAL JSON, unlike the others. Returns null on a non-success
        /// status, so callers must check for it.
        /// </summary>
        public async Task<ResourcesLinks> GetResourcesLinksAsync()
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                // The header asks for HAL JSON, so a server that answers only plain JSON may
                // reject the request or send another shape.
                client.DefaultRequestHeaders.Add("Accept", "application/hal+json"); 

                var apiPath = GreenBoxEndpoints.ResourcesLinksUrl;

                using (var response = await client.GetAsync(apiPath).ConfigureAwait(false))
                {
                    // With reference to the above use of using statements https://github.com/dotnet/roslyn/issues/3691
                    // handle success conditions.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ ResourcesLinks Api just got the following : {result}", resultString ?? "It was null!");
                        return JsonConvert.DeserializeObject<ResourcesLinks>(resultString);
                    }
                    Logger.LogError("GetResourcesLinksAsync - status code : {code} ", response?.StatusCode);
                    return null;
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting ResourcesLinks Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        /// <summary>
        /// Returns null on a non-success status. Exceptions are logged at Error level here rather
        /// than Critical, and are still rethrown.
        /// </summary>
        public async Task<ContactInfo> GetContactInfoAsync()
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json"); 

                var apiPath = GreenBoxEndpoints.ContactInfoUrl;

                using (var response = await client.GetAsync(apiPath).ConfigureAwait(false))
                {
                    // With reference to the above use of using statements https://github.com/dotnet/roslyn/issues/3691
                    // handle success conditions.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ ContactInfo Api just got the following : {resultString}", resultString ?? "It was null!");
                        return JsonConvert.DeserializeObject<ContactInfo>(resultString);
                    }
                    Logger.LogError("Contact Info Api - status code : {code} ", response?.StatusCode);
                    return null;
                }      
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Exception thrown while getting Contact Info Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        /// <summary>
        /// Returns null on a non-success status, so callers must handle a missing ownership list.
        /// </summary>
        public async Task<AllowedOwnershipTypes> GetAllowedOwnershipTypesAsync()
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json"); 

                var apiPath = GreenBoxEndpoints.AllowedOwnershipTypesUrl;

                using (var response = await client.GetAsync(apiPath).ConfigureAwait(false))
                {
                    // With reference to the above use of using statements https://github.com/dotnet/roslyn/issues/3691
                    // The using statements will dispose the client and the response.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ AllowedOwnershipTypes Api just got the following : {result}", resultString ?? "It was null!");
                        return JsonConvert.DeserializeObject<AllowedOwnershipTypes>(resultString);
                    }
                    Logger.LogError("GetAllowedOwnershipTypesAsync - status code : {code} ", response?.StatusCode);
                    return null;
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting AllowedOwnershipTypes Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        /// <summary>
        /// Registers a device and returns the QR code data from the response. It shares
        /// RegisterDeviceUrl with the email or text message variant, and only this one reads the
        /// response body.
        /// </summary>
        public async Task<QRCodeData> PostQRCodeRegisterDeviceAsync(RegisterDevice newDeviceInfo)
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json");

                // Serialize the newDeviceInfo object to JSON
                var jsonString = JsonConvert.SerializeObject(newDeviceInfo);
                
                // The full registration payload goes to the debug log, so any device details in it
                // appear there when debug logging is on.
                Logger.LogDebug("Payload Data: {payload}", jsonString);

                // Create HttpContent from the JSON string
                var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                // Send a POST request with the JSON content
                using (var response = await client.PostAsync(new Uri(GreenBoxEndpoints.RegisterDeviceUrl), content).ConfigureAwait(false))
                {
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ RegisterDevice Api just got the following : {result}", resultString ?? "It was null!");
                        return JsonConvert.DeserializeObject<QRCodeData>(resultString);
                    }

                    Logger.LogError("Register device via QRCode - status code : {code} ", response?.StatusCode);
                    return null;
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting RegisterDevice Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        
        /// <summary>
        /// Same contract as GetMyDevicesAsync: an empty sequence on a non-success status, and a
        /// rethrow on exceptions.
        /// </summary>
        public async Task<IEnumerable<MyMfaDevice>> GetMyMfaDevicesAsync()
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json"); 

                var apiPath = GreenBoxEndpoints.MyMfaDevicesUrl;

                using (var response = await client.GetAsync(apiPath).ConfigureAwait(false))
                {
                    // With reference to the above use of using statements https://github.com/dotnet/roslyn/issues/3691
                    // handle success conditions.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.LogDebug("~!~ GetMyMfaDevicesAsync Api just got the following : {resultString}", resultString ?? "It was null!");
                        return JsonConvert.DeserializeObject<IEnumerable<MyMfaDevice>>(resultString);
                    }
                    Logger.LogError("~~GetMyMfaDevicesAsync - status code : {code} ", response?.StatusCode);
                    return Enumerable.Empty<MyMfaDevice>();
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting GetMyMfaDevicesAsync Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        
        /// <summary>
        /// Returns true only on a success status. A failed status gives false, while a transport or
        /// URL error is rethrown.
        /// </summary>
        public async Task<bool> ChangePreferredMfaDeviceAsync(string deviceUdid)
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json");

                // Build the url to call the API
                var apiPath = GreenBoxEndpoints.GenerateChangePreferredMfaDeviceUrl(deviceUdid);

                // A PUT with no body; the target device is identified by the URL alone.
                using var response = await client.PutAsync(new Uri(apiPath), null).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    Logger.LogDebug("ChangePreferredMfaDeviceAsync - status code : {code}", response.StatusCode);
                    return true;
                }
                else
                {
                    Logger.LogError("ChangePreferredMfaDeviceAsync - status code : {code}", response?.StatusCode);
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting ChangePreferredMfaDeviceAsync Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }

        /// <summary>
        /// Registers a device and reports only success or failure; any response body is ignored.
        /// </summary>
        public async Task<bool> PostEmailOrTextMessageRegisterDeviceAsync(RegisterDevice newDeviceInfo)
        {
            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "application/json"); 

                var content = new StringContent(JsonConvert.SerializeObject(newDeviceInfo), Encoding.UTF8,
                    "application/json");

                // The response is disposed with the method, like the QR code variant. Only its status
                // code is read.
                using var response = await client.PostAsync(new Uri(GreenBoxEndpoints.RegisterDeviceUrl), content).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    Logger.LogDebug("Register device request succeeded with status code: {code}", response.StatusCode);
                    return true;
                }
                else
                {
                    Logger.LogError("Register device request failed with status code: {code}", response?.StatusCode);
                    return false;
                }
            }

            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception thrown while getting RegisterDevice Api details.");
                // Rethrow for the non-design feedback to the user.
                // Let someone above handle the error.
                throw;
            }
        }
    }
}
