/*
 * Runs a two-step user switch against the device gateway. AuthorizeAsync sends one identity of the
 * incoming user and gets back a EULA content id and a one-time token, which CheckoutAsync then
 * needs, so the calls must run in that order. CheckoutAsync sends that token along with a device
 * state it builds: the state provider is read for the application and profile segments, appx
 * packages the user installed outside management are removed, the result is mapped to the wire
 * model, and string profile versions become integers. Each request is posted as JSON and
 * debug-logged with identities and tokens masked. Success bodies are mapped to domain results,
 * other bodies become ApiErrorResponse failures, and any exception becomes a failed result rather
 * than escaping to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceState;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{
    /// <summary>
    /// Keeps no mutable state beyond its injected dependencies, so one instance can serve both
    /// steps of the flow.
    /// </summary>
    public class DeviceCheckoutApiClient : IDeviceCheckoutApiClient
    {
        /// <summary>
        /// Replaces identity values, the one-time token and the HMAC token in debug log output
        /// only; the values actually sent are not changed.
        /// </summary>
        private const string RedactedString = "*******";
        private readonly IUemSecureRestClient restClient;
        private readonly IMapper mapper;
        private readonly IReadDeviceStateProvider deviceStateProvider;
        private readonly IAppxPackageProvider appxPackageProvider;
        private readonly ILogger<DeviceCheckoutApiClient> logger;

        public DeviceCheckoutApiClient(IUemSecureRestClient restClient, IMapper mapper, IReadDeviceStateProvider deviceStateProvider, IAppxPackageProvider appxPackageProvider, ILogger<DeviceCheckoutApiClient> logger)
        {
            // Each dependency is checked before any is stored, so a half-built client cannot
            // exist.
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(mapper, nameof(mapper));
            Enforce.NotNull(deviceStateProvider, nameof(deviceStateProvider));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(appxPackageProvider, nameof(appxPackageProvider));

            this.restClient = restClient;
            this.mapper = mapper;
            this.deviceStateProvider = deviceStateProvider;
            this.appxPackageProvider = appxPackageProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Authorize the checkout request to the server
        /// </summary>
        /// <param name="context">Current flow context</param>
        /// <param name="userAttributeData">Attributes of the user being checked out</param>
        /// <returns>Authorization information for the checkout request, Access VIDM token and EUNA to be used</returns>
        public async Task<Result<UserSwitchAuthorizationResponse>> AuthorizeAsync(ReassignmentContext context, UserAttributeData userAttributeData, CancellationToken token)
        {
            Result<UserSwitchAuthorizationResponse> response;
            try
            {
                // Cancellation is honoured only at these checks; PostAndLogResponseAsync gets no
                // token, so a post already under way runs to completion.
                token.ThrowIfCancellationRequested();
                // Enum.IsDefined rejects numbers cast into UserAttribute outside its members, and
                // None is rejected by name because it is defined. Both cases return a failure
                // holding an empty ApiErrorResponse, with no network call.
                if (!Enum.IsDefined(typeof(UserAttribute), userAttributeData.Attribute) || userAttributeData.Attribute == UserAttribute.None)
                {
                    logger.LogError("Invalid User Attribute passed {attribute}", userAttributeData.Attribute);
                    return Result.Fail<UserSwitchAuthorizationResponse>(new ApiErrorResponse());
                }
                var url = "https://" + context.UemHostName + $"/devicesgateway/devices/{context.DeviceUuid}/userswitch/authorize";
                var request = GetUserAuthRequest(context, userAttributeData);
                token.ThrowIfCancellationRequested();
                var httpResponse = await PostAndLogResponseAsync(url, request).ConfigureAwait(false);
                // T2 is the wire model read from the body, and T1 is the domain type the mapper
                // turns it into.
                response = await ParseApiResponseAsync<UserSwitchAuthorizationResponse, UserSwitchAuthorizationV1ResponseModel>(httpResponse).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // OperationCanceledException from the checks above lands here as well, so callers
                // see a cancellation as a plain failed result and not as a thrown exception.
                logger.LogError(e, "Failed to call Authorize Api");
                response = Result.Fail<UserSwitchAuthorizationResponse>(new ApiErrorResponse());
            }
            return response;
        }

        /// <summary>
        /// Builds the authorization request for the given user attribute
        /// </summary>
        /// <param name="context">Current flow context</param>
        /// <param name="userData">Attributes of the user being checked out</param>
        private UserSwitchAuthorizationV1RequestModel GetUserAuthRequest(ReassignmentContext context, UserAttributeData userData)
        {
            var request = new UserSwitchAuthorizationV1RequestModel
            {
                OrganizationGroup = context.GroupId
            };
            // The four directory attributes share NONCREDENTIAL. Any other value leaves
            // AuthenticationType at whatever the model defaults to.
            request.AuthenticationType = userData.Attribute switch
            {
                UserAttribute.ObjectGuid => AuthenticationTypeV1Model.NONCREDENTIAL,
                UserAttribute.SamAccountName => AuthenticationTypeV1Model.NONCREDENTIAL,
                UserAttribute.Sid => AuthenticationTypeV1Model.NONCREDENTIAL,
                UserAttribute.Upn => AuthenticationTypeV1Model.NONCREDENTIAL,
                UserAttribute.Credentials => AuthenticationTypeV1Model.CREDENTIAL,
                UserAttribute.AccessAuth => AuthenticationTypeV1Model.VIDM,
                _ => request.AuthenticationType
            };
            // Each case adds its own distinct keys, so Add cannot hit a duplicate. Credentials and
            // AccessAuth add two entries each; the rest add one. Values are copied as they are,
            // null included.
            var identities = new Dictionary<UserIdentityName, string>();
            switch (userData.Attribute)
            {
                case UserAttribute.ObjectGuid:
                    identities.Add(UserIdentityName.ObjectGUID, userData.ObjectGuid);
                    break;
                case UserAttribute.Sid:
                    identities.Add(UserIdentityName.SID, userData.Sid);
                    break;
                case UserAttribute.Upn:
                    identities.Add(UserIdentityName.UPN, userData.Upn);
                    break;
                case UserAttribute.SamAccountName:
                    identities.Add(UserIdentityName.SamAccountName, userData.SamAccountName);
                    break;
                case UserAttribute.Credentials:
                    identities.Add(UserIdentityName.UserName, userData.UserName);
                    identities.Add(UserIdentityName.Password, userData.UserPassword);
                    break;
                case UserAttribute.AccessAuth:
                    identities.Add(UserIdentityName.AccessToken, userData.AccessToken);
                    identities.Add(UserIdentityName.ExternalId, userData.ExternalId);
                    break;
                // Adds no identity, which would send an empty map; AuthorizeAsync has already
                // turned away None and undefined values before calling here.
                default:
                    break;
            }
            request.Identities = identities;
            return request;
        }

        /// <summary>
        /// Checkout device from the existing user
        /// </summary>
        /// <param name="context">Current flow context</param>
        /// <param name="authorizationResponse">Authorization response obtained from the 1st API</param>
        public async Task<Result<DeviceCheckoutResponse>> CheckoutAsync(ReassignmentContext context, UserSwitchAuthorizationResponse authorizationResponse, CancellationToken token)
        {
            Result<DeviceCheckoutResponse> response;
            try
            {
                token.ThrowIfCancellationRequested();
                var url = "https://" + context.UemHostName + $"/devicesgateway/devices/{context.DeviceUuid}/userswitch/checkout";
                // Guid.Parse throws if the token from the authorization step is missing or not a
                // GUID, and the catch below turns that into a failed result. Collecting the device
                // state also happens inside the try, so its failures are caught in the same way.
                var request = new DeviceUserCheckoutV1RequestModel
                {
                    EulaContentId = authorizationResponse.EulaContentId,
                    OneTimeToken = Guid.Parse(authorizationResponse.AwOneTimeToken),
                    DeviceState = await GetDeviceStateAsync(context).ConfigureAwait(false)
                };

                token.ThrowIfCancellationRequested();
                var httpResponse = await PostAndLogResponseAsync(url, request).ConfigureAwait(false);
                response = await ParseApiResponseAsync<DeviceCheckoutResponse, DeviceUserCheckoutV1ResponseModel>(httpResponse).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to call Checkout Api");
                response = Result.Fail<DeviceCheckoutResponse>(new ApiErrorResponse());
            }
            return response;
        }

        /// <summary>
        /// Asks the provider for this single device, with only the application and profile
        /// segments, in the context of the user's SID. The false argument is passed through as
        /// given.
        /// </summary>
        private async Task<DeviceStateV1Model> GetDeviceStateAsync(ReassignmentContext context)
        {
            var deviceModels = await deviceStateProvider.GetManyDevicesAsync(new List<Guid>()
            {
                Guid.Parse(context.DeviceUuid)
            }, new DeviceSettings()
            {
                UserSid = context.UserSid
            }, false, new[]
            {
                "application",
                "profile",
            }).ConfigureAwait(false);
            // Takes the first entry, since exactly one UUID was requested; an empty result makes
            // the indexing throw, and CheckoutAsync reports that as a failure.
            var deviceState = FilterUnmanagedAppx(deviceModels[0], context);

            // The version fix runs on the mapped V1 model, because it rewrites the JSON form of
            // the profiles attribute in that model's segments.
            var deviceStateModel = mapper.Map<DeviceStateV1Model>(deviceState);
            UpdateProfileSegment(deviceStateModel);
            return deviceStateModel;
        }

        /// <summary>
        /// Updates the profile segment to convert the version to int from string format.
        /// </summary>
        /// <param name="deviceStateV1Model">Device state model to be updated</param>
        private void UpdateProfileSegment(DeviceStateV1Model deviceStateV1Model)
        {
            // Leaves the model untouched when there is no profile segment or no profiles
            // attribute.
            if (deviceStateV1Model.Segments is null || !deviceStateV1Model.Segments.TryGetValue("profile", out var segment)
                || segment.Attributes is null || !segment.Attributes.TryGetValue("profiles", out var profilesObj))
            {
                return;
            }

            // Only "version" is converted. For example, the string "3" becomes the integer 3,
            // while "3.1", "abc" or a token that is already a number come back as the original
            // token.
            var propertyConverters = new Dictionary<string, Func<JToken, object>>
            {
                { "version", token =>
                    {
                        if (token.Type == JTokenType.String && int.TryParse(token.ToString(), out var intValue))
                        {
                            return intValue;
                        }
                        // If conversion fails, return original value
                        return token;
                    }
                }
            };

            var updatedProfiles = UpdateProfileSegmentProperties(profilesObj, propertyConverters);
            // After this the profiles attribute is always a JArray, whatever type it held before.
            segment.Attributes["profiles"] = updatedProfiles;
        }

        /// <summary>
        /// Updates specific properties in profiles using a dictionary of property names and converter functions.
        /// </summary>
        /// <param name="profilesObj">The profiles object to update</param>
        /// <param name="propertyConverters">Dictionary of property names and their corresponding converter functions</param>
        /// <returns>JArray with updated properties</returns>
        private JArray UpdateProfileSegmentProperties(object profilesObj, Dictionary<string, Func<JToken, object>> propertyConverters)
        {
            // Serializes the profiles object into a new JArray, and the edits below go into that
            // array, which the caller stores back.
            var profilesArray = JArray.FromObject(profilesObj);
            if (profilesArray is null || !profilesArray.Any())
            {
                return profilesArray;
            }

            // Each element is cast to JObject, so an element that is not a JSON object would throw
            // InvalidCastException here.
            foreach (JObject profile in profilesArray)
            {
                foreach (var property in propertyConverters)
                {
                    if (profile.TryGetValue(property.Key, out var token))
                    {
                        var convertedValue = property.Value(token);
                        // An int result is wrapped back into a JToken; when the converter hands
                        // back the original token, that token is written back in place.
                        if (convertedValue != null)
                        {
                            profile[property.Key] = JToken.FromObject(convertedValue);
                        }
                    }
                }
            }

            return profilesArray;
        }

        /// <summary>
        /// Drops any reported app whose bundle identifier matches an appx package installed for the
        /// user, unless managed_apps also lists that identifier. For example, with apps A and B and
        /// appx packages B and C, only A stays; if managed_apps holds B, both A and B stay.
        /// </summary>
        private DeviceStateEntity FilterUnmanagedAppx(DeviceStateEntity deviceState, ReassignmentContext context)
        {
            if (deviceState.Segments is not null && deviceState.Segments.Keys.Any(k => k == "application"))
            {
                var userApplications = deviceState.GetAttributeValue<List<ApplicationData>>("application", new List<ApplicationData>(), "apps");
                var managedApps = deviceState.GetAttributeValue<List<SafeNameValueMap<object>>>("application", new List<SafeNameValueMap<object>>(), "managed_apps");
                // Reads the user's appx packages by SID and uses the provider result's Value
                // directly.
                var appxPackages = appxPackageProvider.GetAppxPackages(context.UserSid).Value;
                var originalAppCount = userApplications.Count;
                userApplications = userApplications.Where(x => !appxPackages.Any(app => app.Identifier == x.BundleIdentifier) ||
                                                               managedApps.Any(ma => (string)ma["bundle_identifier"] == x.BundleIdentifier)).ToList();
                // The segment is rebuilt when any app or managed app remains or when filtering
                // removed something. If both lists are empty and nothing was removed, the original
                // segment is kept. The rebuilt segment holds only the apps and managed_apps
                // attributes.
                if (userApplications.Any() || managedApps.Any() || userApplications.Count != originalAppCount)
                {
                    deviceState.Segments["application"] = new DeviceSegmentEntity()
                    {
                        Attributes = new SafeNameValueMap<object>()
                        {
                            {"apps", userApplications},
                            {"managed_apps", managedApps}
                        }
                    };
                }
            }
            return deviceState;
        }

        /// <summary>
        /// Reads the response body as a string only so it can be logged, then returns the response
        /// itself so ParseApiResponseAsync can deserialize it.
        /// </summary>
        private async Task<HttpResponseMessage> PostAndLogResponseAsync(string url, object request)
        {
            logger.LogDebug("Posting to Url {url} {content}", url, FilterSensitiveData(request));
            var response = await restClient.PostAsJsonAsync(url, request).ConfigureAwait(false);
            var responseContentTask = response?.Content?.ReadAsStringAsync();
            string deserilizedResponseContentString = null;
            if (null != responseContentTask)
            {
                deserilizedResponseContentString = await responseContentTask.ConfigureAwait(false);
            }
            // Masking is applied only to bodies with a success status; error bodies are logged
            // exactly as received.
            if (deserilizedResponseContentString != null && response.IsSuccessStatusCode)
            {
                // The authorization body goes through its model so the token can be overwritten.
                // The logged text is therefore the model's re-serialization, not the raw body.
                if (deserilizedResponseContentString.Contains("aw_one_time_token"))
                {
                    var userSwitchObject = JsonConvert.DeserializeObject<UserSwitchAuthorizationV1ResponseModel>(deserilizedResponseContentString);
                    userSwitchObject.AwOneTimeToken = RedactedString;
                    deserilizedResponseContentString = JsonConvert.SerializeObject(userSwitchObject);
                }
                if (deserilizedResponseContentString.Contains("aw_hmac_token"))
                {
                    var userCheckoutObject = JsonConvert.DeserializeObject<DeviceUserCheckoutV1ResponseModel>(deserilizedResponseContentString);
                    // AwHmacToken is a Guid and cannot hold asterisks, so it is set to Guid.Empty,
                    // and that value's text form is then swapped for RedactedString in the
                    // serialized string.
                    userCheckoutObject.AwHmacToken = Guid.Empty;
                    deserilizedResponseContentString = JsonConvert.SerializeObject(userCheckoutObject);
                    deserilizedResponseContentString = deserilizedResponseContentString.Replace(Guid.Empty.ToString(), RedactedString);
                }
            }
            logger.LogDebug("Got response from url {url}, Status {status}, content {content}", url, response?.StatusCode, deserilizedResponseContentString);
            return response;
        }

        /// <summary>
        /// A null response fails without reading anything. A success status reads the body as T2
        /// and maps it to T1. Any other status reads the body as ApiErrorResponse and returns it as
        /// the failure.
        /// </summary>
        private async Task<Result<T1>> ParseApiResponseAsync<T1, T2>(HttpResponseMessage response)
        {
            if (response is null)
            {
                logger.LogError("no response obtained from Api");
                return Result.Fail<T1>(default(T1));
            }
            if (response.IsSuccessStatusCode)
            {
                var successResponse = await response.ReadAsJsonAsync<T2>().ConfigureAwait(false);
                return Result.Ok<T1>(mapper.Map<T1>(successResponse));
            }
            var errorResponse = await response.ReadAsJsonAsync<ApiErrorResponse>().ConfigureAwait(false);
            return Result.Fail<T1>(errorResponse);
        }

        /// <summary>
        /// Filter the sensitive data present in the Api requests and responses.
        /// </summary>
        /// <param name="request">Request for which logs has to be filtered</param>
        /// <returns></returns>
        private string FilterSensitiveData(object request)
        {
            // Builds a separate object for logging so the request being posted is not altered. Any
            // other request type leaves this null, which JsonConvert serializes as the text
            // "null".
            object filteredRequest = null;

            switch(request)
            {
                case UserSwitchAuthorizationV1RequestModel:
                    var userSwitchRequest = request as UserSwitchAuthorizationV1RequestModel;
                    var requestCopy = new UserSwitchAuthorizationV1RequestModel
                    {
                        AuthenticationType = userSwitchRequest.AuthenticationType,
                        Identities = new Dictionary<UserIdentityName, string>(userSwitchRequest.Identities),
                        OrganizationGroup = userSwitchRequest.OrganizationGroup
                    };
                    // The keys are copied to a list first, because assigning values while
                    // enumerating Keys directly would throw.
                    foreach (var key in requestCopy.Identities.Keys.ToList())
                    {
                        // Keys stay visible in the log, so the identity type can still be seen
                        // while every value is masked.
                        requestCopy.Identities[key] = RedactedString;
                    }
                    filteredRequest = requestCopy;
                    break;

                case DeviceUserCheckoutV1RequestModel:
                    var deviceUserCheckoutV1Request = request as DeviceUserCheckoutV1RequestModel;
                    // The one-time token is replaced with Guid.Empty. The device state and EULA id
                    // are logged as they are, and the device state is the same instance, not a
                    // copy.
                    filteredRequest = new DeviceUserCheckoutV1RequestModel
                    {
                        OneTimeToken = Guid.Empty,
                        DeviceState = deviceUserCheckoutV1Request.DeviceState,
                        EulaContentId = deviceUserCheckoutV1Request.EulaContentId
                    };
                    break;
                default:
                    break;
            }

            return JsonConvert.SerializeObject(filteredRequest);
        }
    }
}
