/*
 * Calls a remote service's per-device HTTP endpoints: reading device details, enabled actions,
 * profiles and security data, and triggering sync, profile put and delete, wipe, lock, device
 * delete, passcode change, find and quick actions. Each method creates a client named
 * "GreenBoxAuth" from the injected factory, sets an Accept header, sends one request and judges
 * the outcome by the status code alone. A URL is either built by the injected endpoint generator
 * from a device UDID (and a profile id), or taken as a ready-made absolute URL from the caller. A
 * non-success status becomes null, false or an empty sequence, while any exception is logged and
 * rethrown unchanged. Beyond the three injected dependencies, no state is kept between calls.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    /// <summary>
    /// Implementation of IDeviceDetailsApi.
    /// </summary>
    public class DeviceDetailsApi : IDeviceDetailsApi
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDetailsApi"/> class.
        /// </summary>
        /// <param name="logger"> Sets the logger instance. </param>
        /// <param name="httpClientFactory"> Sets the httpClient instance. </param>
        /// <param name="greenBoxEndpoints">Sets the instance of GreenBoxEndpoints to generate all endpoints.</param>
        public DeviceDetailsApi(ILogger<DeviceDetailsApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints)
        {
            // The three dependencies are stored once in get-only properties. Every method below
            // only reads them, so an instance holds no per-call state and calls do not depend on
            // one another's order.
            this.Logger = logger;
            this.HttpClientFactory = httpClientFactory;
            this.GreenBoxEndpoints = greenBoxEndpoints;
        }
        /// <inheritdoc/>
        public async Task<DeviceDetails?> GetDeviceDetailsAsync(string deviceUdid)
        {
            try
            {
                // The URL is generated inside the try, so an exception from the endpoint generator
                // is logged and rethrown just like a transport failure.
                var uri = this.GreenBoxEndpoints.GenerateDeviceDetailsUrl(deviceUdid);
                // Every method in this class asks the factory for the same client name, so any
                // handlers or base settings come from that one registration.
                HttpClient httpclient = this.HttpClientFactory.CreateClient("GreenBoxAuth");
                // Plain JSON is requested here. The action calls that use application/hal+json set
                // a different header, so match the header to the endpoint when adding a method.
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");
                // new Uri throws for a relative or malformed string, and that exception also
                // reaches the catch below. The using declaration keeps the response alive until
                // the method returns, after the body has been read. ConfigureAwait(false) lets the
                // continuation run without the caller's synchronization context.
                using var httpresponse = await httpclient.GetAsync(new Uri(uri)).ConfigureAwait(false);
                // Only 2xx statuses count as success. Any other status is not raised as an
                // exception but turned into a null result.
                if (httpresponse != null && httpresponse.IsSuccessStatusCode)
                {
                    var resultString = await httpresponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The raw body is logged at Debug level through a named placeholder, so it is
                    // written only when debug logging is enabled for this category.
                    this.Logger.LogDebug("~!~ GetDeviceDetailsAsync just got the following : {result}", resultString);
                    // Newtonsoft maps the body onto DeviceDetails. A body that is the JSON literal
                    // null also yields null, the same value a failed status returns, so a null
                    // result alone does not say which case happened.
                    return JsonConvert.DeserializeObject<DeviceDetails>(resultString);
                }
                else
                {
                    // The status code is logged as a structured value. The null-conditional keeps
                    // this line from throwing if the response reference is null, in which case the
                    // code is logged as null.
                    this.Logger.LogError("GetDeviceDetailsAsync - status code : {code} ", httpresponse?.StatusCode);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The method name serves as the log message. throw; rethrows the original
                // exception with its stack trace, so callers still receive the transport, URI or
                // JSON error.
                this.Logger.LogCritical(ex, nameof(this.GetDeviceDetailsAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<EnabledActions?> GetEnabledActionsAsync(string deviceUdid)
        {
            try
            {
                // The client and the response are disposed when their using blocks end, which
                // happens only after the body has been read and deserialized.
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    // This endpoint is asked for HAL JSON, but the body is still deserialized into
                    // EnabledActions with default Newtonsoft settings.
                    client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                    var uri = this.GreenBoxEndpoints.GenerateEnabledActionsUrl(deviceUdid);
                    using (var response = await client.GetAsync(new Uri(uri)).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // The ?? fallback logs a visible marker instead of an empty value when
                            // the read result is null.
                            this.Logger.LogDebug("~!~ EnabledActions Api just got the following : {result}", result ?? "It was null!");
                            return JsonConvert.DeserializeObject<EnabledActions>(result);
                        }
                        else
                        {
                            this.Logger.LogError("GetEnabledActionsAsync - status code : {code} ", response?.StatusCode);
                            // A failed status returns null rather than an empty EnabledActions, so
                            // callers must check for null before reading any action.
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in this getter are logged at Critical level, as in the other
                // single-object getters. Most action methods below log failures at Error level.
                this.Logger.LogCritical(ex, "Exception thrown while getting EnabledActions Api details.");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<QuickActionStatus?> ExecuteQuickActionAsync(string installUrl)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                    // The caller's URL is used exactly as given and must be absolute for new Uri
                    // to accept it. The POST carries no body because the content argument is null.
                    using (var response = await client.PostAsync(new Uri(installUrl), null).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            this.Logger.LogDebug("~!~ ExecuteQuickAction Api just got the following : {result}", result ?? "It was null!");
                            // The reply is deserialized into QuickActionStatus. This makes it the
                            // only action method here that returns parsed data instead of a bool.
                            return JsonConvert.DeserializeObject<QuickActionStatus>(result);
                        }
                        else
                        {
                            this.Logger.LogError("ExecuteQuickActionAsync - status code : {code} ", response?.StatusCode);
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged at Error level with the method name as its message, then
                // rethrown unchanged.
                this.Logger.LogError(ex, nameof(this.ExecuteQuickActionAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<DeviceProfile>> GetDeviceProfilesAsync(string deviceUdid)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    // The profile list URL is generated from the UDID, the same way as in the
                    // single-object getters.
                    var uri = this.GreenBoxEndpoints.GenerateGetProfilesUrl(deviceUdid);
                    using (var response = await client.GetAsync(new Uri(uri)).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            this.Logger.LogDebug("~!~ GetProfiles Api just got the following : {result}", result ?? "It was null!");
                            // The body is expected to be a JSON array whose elements each become a
                            // DeviceProfile. For example, a body of [] gives an empty sequence,
                            // and a body of the literal null gives null.
                            return JsonConvert.DeserializeObject<IEnumerable<DeviceProfile>>(result);
                        }
                        else
                        {
                            this.Logger.LogError("GetDeviceProfilesAsync - status code : {code} ", response?.StatusCode);
                            // A failed status yields an empty sequence rather than null, unlike
                            // the single-object getters in this class. Callers can enumerate it
                            // directly, but they cannot tell it apart from a successful reply with
                            // no profiles.
                            return Enumerable.Empty<DeviceProfile>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, "Exception thrown while getting GetProfiles Api details.");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<SecurityDetails?> GetSecurityDetailsAsync(string deviceUdid)
        {
            try
            {
                // The URL, client and Accept header follow the same steps as in
                // GetDeviceDetailsAsync.
                var uri = this.GreenBoxEndpoints.GenerateSecurityDetailsUrl(deviceUdid);
                HttpClient httpclient = this.HttpClientFactory.CreateClient("GreenBoxAuth");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");
                using (var httpresponse = await httpclient.GetAsync(new Uri(uri)).ConfigureAwait(false))
                {
                    if (httpresponse != null && httpresponse.IsSuccessStatusCode)
                    {
                        var resultString = await httpresponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // This body is logged at Information level, one step above the Debug level
                        // the other getters use, so it appears under a less verbose log filter.
                        this.Logger.LogInformation("~!~ GetSecurityDetailsAsync just got the following : {result}", resultString);
                        return JsonConvert.DeserializeObject<SecurityDetails>(resultString);
                    }
                    else
                    {
                        this.Logger.LogError("GetSecurityDetailsAsync - status code : {code}", httpresponse?.StatusCode);
                        // As in the other single-object getters, a failed status returns null
                        // after the code is logged.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "GetSecurityDetailsAsync");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> PostSyncDeviceAsync(string deviceUdid)
        {
            try
            {
                var uri = this.GreenBoxEndpoints.GenerateSyncDeviceUrl(deviceUdid);
                HttpClient httpclient = this.HttpClientFactory.CreateClient("GreenBoxAuth");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");
                // An empty JSON object is sent with a UTF-8 application/json content type. The
                // quick-action POST, by contrast, sends no body at all.
                var content = new StringContent("{}", Encoding.UTF8, "application/json");
                using (var httpresponse = await httpclient.PostAsync(new Uri(uri), content).ConfigureAwait(false))
                {
                    if (httpresponse != null && httpresponse.IsSuccessStatusCode)
                    {
                        this.Logger.LogDebug("PostSyncDeviceAsync - status code : {code}", httpresponse.StatusCode);
                        // Only the status matters here: the response body is never read, and true
                        // means a 2xx reply.
                        return true;
                    }
                    else
                    {
                        this.Logger.LogError("PostSyncDeviceAsync - status code : {code}", httpresponse?.StatusCode);
                        // A non-2xx status returns false, while transport and URI errors still
                        // throw after being logged.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.PostSyncDeviceAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> PutProfileActionAsync(string deviceUdid, string profileId)
        {
            try
            {
                // Put and delete share the URL produced by GenerateProfileActionUrl, so only the
                // HTTP verb tells the service which operation to perform.
                var uri = this.GreenBoxEndpoints.GenerateProfileActionUrl(deviceUdid, profileId);
                HttpClient httpclient = this.HttpClientFactory.CreateClient("GreenBoxAuth");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");
                // The PUT carries no body because the content argument is null. Success is judged
                // by the status alone.
                using (var httpresponse = await httpclient.PutAsync(new Uri(uri), null).ConfigureAwait(false))
                {
                    if (httpresponse != null && httpresponse.IsSuccessStatusCode)
                    {
                        this.Logger.LogDebug("PutProfileActionAsync - status code : {code}", httpresponse.StatusCode);
                        return true;
                    }
                    else
                    {
                        this.Logger.LogError("PutProfileActionAsync - status code : {code}", httpresponse?.StatusCode);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.PutProfileActionAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteProfileActionAsync(string deviceUdid, string profileId)
        {
            try
            {
                // This is the same generated URL as the put above, used here with DELETE.
                var uri = this.GreenBoxEndpoints.GenerateProfileActionUrl(deviceUdid, profileId);
                HttpClient httpclient = this.HttpClientFactory.CreateClient("GreenBoxAuth");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");
                // The DELETE sends no body, and its reply body is ignored.
                using (var httpresponse = await httpclient.DeleteAsync(new Uri(uri)).ConfigureAwait(false))
                {
                    if (httpresponse != null && httpresponse.IsSuccessStatusCode)
                    {
                        this.Logger.LogDebug("DeleteProfileActionAsync - status code : {code}", httpresponse.StatusCode);
                        return true;
                    }
                    else
                    {
                        this.Logger.LogError("DeleteProfileActionAsync - status code : {code}", httpresponse?.StatusCode);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.DeleteProfileActionAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> WipeDeviceActionAsync(string installUrl)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                    // {} is sent as the body while the client asks for HAL JSON. Success depends
                    // on the status alone, and the reply body is never read.
                    var content = new StringContent("{}", Encoding.UTF8, "application/json");
                    // The caller's URL is posted to as given. A relative or malformed string makes
                    // new Uri throw, and that exception is logged and rethrown.
                    using (var response = await client.PostAsync(new Uri(installUrl), content).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            this.Logger.LogDebug("WipeDeviceActionAsync - status code : {code}", response.StatusCode);
                            return true;
                        }
                        else
                        {
                            this.Logger.LogError("WipeDeviceActionAsync - status code : {code}", response?.StatusCode);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.WipeDeviceActionAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> LockDeviceActionAsync(string installUrl, string unlockPin)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                    // content is assigned on both branches, so the POST below always carries a
                    // body with a JSON content type.
                    HttpContent content;
                    // Null and empty PINs are treated alike and both take the else branch.
                    if (!string.IsNullOrEmpty(unlockPin))
                    {
                        var pinDictionary = new Dictionary<string, string>();
                        pinDictionary.Add("unlock_pin", unlockPin);
                        // Serializing the one-entry dictionary gives an object with a single
                        // unlock_pin member. For example, a PIN of 1234 becomes
                        // {"unlock_pin":"1234"}.
                        content = new StringContent(JsonConvert.SerializeObject(pinDictionary), Encoding.UTF8, "application/json");
                    }
                    else
                    {
                        // Without a PIN the body is an empty string rather than {}, even though
                        // the content type still says application/json.
                        content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                    }

                    using (var response = await client.PostAsync(new Uri(installUrl), content).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            this.Logger.LogDebug("LockDeviceActionAsync - status code : {code}", response.StatusCode);
                            return true;
                        }
                        else
                        {
                            this.Logger.LogError("LockDeviceActionAsync - status code : {code}", response?.StatusCode);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, "An error occurred in LockDeviceActionAsync");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteDeviceActionAsync(string installUrl)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    // The DELETE goes to the caller's URL. Unlike the profile delete, this URL is
                    // not generated from a UDID.
                    using (var response = await client.DeleteAsync(new Uri(installUrl)).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            this.Logger.LogDebug("DeleteDeviceActionAsync - status code : status code : {code} ", response.StatusCode);
                            return true;
                        }
                        else
                        {
                            this.Logger.LogError("DeleteDeviceActionAsync - status code : status code : {code} ", response?.StatusCode);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.DeleteDeviceActionAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> ChangeDevicePasscodeAsync(string installUrl, string passcode)
        {
            try
            {
                // The dictionary is filled before the client is created. When passcode is null or
                // empty, no key is added, and the body serializes to {}.
                var passcodeDictionary = new Dictionary<string, string>();

                if (!string.IsNullOrEmpty(passcode))
                {
                    // The indexer sets the single member, so a passcode of 2468 is sent as
                    // {"passcode":"2468"}.
                    passcodeDictionary["passcode"] = passcode;
                }

                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    var content = new StringContent(JsonConvert.SerializeObject(passcodeDictionary), Encoding.UTF8, "application/json");

                    // The passcode goes out with PUT, whereas the lock PIN above is sent with
                    // POST.
                    using (var response = await client.PutAsync(new Uri(installUrl), content).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            this.Logger.LogDebug("ChangeDevicePasscodeAsync - status code : {code}", response.StatusCode);
                            return true;
                        }
                        else
                        {
                            this.Logger.LogError("ChangeDevicePasscodeAsync - status code : {code}", response?.StatusCode);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(this.ChangeDevicePasscodeAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> FindDeviceActionAsync(string installUrl, FindDevice findDeviceData)
        {
            try
            {
                using (var client = this.HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                    // findDeviceData is serialized with default Newtonsoft settings, so the member
                    // names on the wire follow the FindDevice properties and any attributes they
                    // carry.
                    var content = new StringContent(JsonConvert.SerializeObject(findDeviceData), Encoding.UTF8, "application/json");
                    // The POST goes to the caller's URL, and only the reply status decides the
                    // result.
                    using (var response = await client.PostAsync(new Uri(installUrl), content).ConfigureAwait(false))
                    {
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            this.Logger.LogDebug("FindDeviceActionAsync - status code : {code}", response.StatusCode);
                            return true;
                        }
                        else
                        {
                            this.Logger.LogError("FindDeviceActionAsync - status code : {code}", response?.StatusCode);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged at Error level under the method name, then rethrown so the
                // caller sees the original exception.
                this.Logger.LogError(ex, nameof(this.FindDeviceActionAsync));
                throw;
            }
        }

        /// <summary>
        /// Gets the log for making Api calls to the server.
        /// </summary>
        public ILogger<DeviceDetailsApi> Logger { get; }

        /// <summary>
        /// Gets the httpclientfactory instance.
        /// </summary>
        internal IHttpClientFactory HttpClientFactory { get; }

        /// <summary>
        /// Gets the greenBoxEndpoints instance.
        /// </summary>
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }
    }
}
