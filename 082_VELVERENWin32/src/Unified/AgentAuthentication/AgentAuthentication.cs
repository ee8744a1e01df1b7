/*
 * Sends a shared-device checkout authentication request to the server and turns the reply into a
 * result object. AuthenticateUserAsync checks that the fields for the chosen checkout mode are
 * present. It then gathers the device UDID, bundle id and HMAC key from the unified handler. It
 * builds the endpoint and JSON body with the two private builders, posts them through the API
 * wrapper's HMAC post, and passes the raw response string to the static parser. The parser turns
 * text markers or a JSON status code into a success flag plus a description. Parsing failures
 * become a failed result rather than an exception.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.AgentAuthentication;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Unified.AgentAuthentication
{
    /// <summary>
    /// Check out user authentication tasks
    /// </summary>
    public class AgentAuthentication : IAgentAuthentication
    {
        private readonly IHelper helper;

        private readonly IApiWrapper apiWrapper;

        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// Initializes new instance of the <see cref="AgentAuthentication"/> class.
        /// </summary>
        /// <param name="helper">Generic Helper</param>
        /// <param name="apiWrapper">Api Wrapper</param>
        /// <param name="unifiedHandler">Unified Handler</param>
        public AgentAuthentication(IHelper helper, IApiWrapper apiWrapper, IUnifiedHandler unifiedHandler)
        {
            this.helper = helper;
            this.apiWrapper = apiWrapper;
            this.unifiedHandler = unifiedHandler;
        }

        /// <summary>
        /// Performs user Authentication
        /// </summary>
        /// <param name="requestType">Authentication Type</param>
        /// <param name="mode">checkout mode - pin/username-password</param>
        /// <param name="username">user name</param>
        /// <param name="password">password</param>
        /// <param name="userGuid">user guid</param>
        /// <param name="userSid">user sid</param>
        /// <param name="groupCode">groupcode</param>
        /// <param name="accessToken">Platform accesstoken</param>
        /// <param name="externalId">Platform externalId</param>
        /// <returns>Result</returns>
        public async Task<ValneRiaAuthenticationResult> AuthenticateUserAsync(
            AuthenticationRequestType requestType,
            CheckOutAuthenticationMode mode,
            string username,
            string password,
            string userGuid,
            string userSid,
            string groupCode,
            string accessToken,
            string externalId)
        {
            // Validation runs only for DeviceCheckout requests. Within the switch, each mode
            // checks only the fields that mode later puts in the body, and a mode outside the
            // three cases passes without any check.
            if (requestType == AuthenticationRequestType.DeviceCheckout)
            {
                switch (mode)
                {
                    case CheckOutAuthenticationMode.UsernameAndPassword:
                        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
                        {
                            throw new ArgumentException("Invalid credentials");
                        }

                        break;
                    case CheckOutAuthenticationMode.Pin:
                        if (string.IsNullOrWhiteSpace(userGuid))
                        {
                            throw new ArgumentException("Invalid user Guid");
                        }

                        break;
                    case CheckOutAuthenticationMode.AccessTokenAndExternalID:
                        if (string.IsNullOrWhiteSpace(accessToken) || string.IsNullOrWhiteSpace(externalId))
                        {
                            throw new ArgumentException("Invalid accessToken or externalId");
                        }

                        break;
                }
            }

            // The UDID is used twice: as DeviceIdentifier inside the JSON body and as its own
            // argument to HmacPostAsync, next to the bundle id and HMAC key fetched here.
            var deviceUdid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);

            var bundleId = this.unifiedHandler.GetBundleId();
            var hmacKey = await this.unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);

            // For any request type other than DeviceCheckout, both the endpoint and the body come
            // back as empty strings, and the post is still attempted with them.
            var endpoint = this.GetAuthenticationEndpoint(requestType);
            // The trailing 4 is passed in as appType, but GetRequest writes it only into the
            // access-token body.
            var request = this.GetRequest(
                requestType,
                mode,
                username,
                password,
                userGuid,
                userSid,
                deviceUdid,
                groupCode,
                accessToken,
                externalId,
                4);

            // The response string is handed unchanged to the parser, which turns error markers and
            // status codes into a result instead of throwing.
            return GetAuthenticationResultForDeviceCheckout((await this.apiWrapper.HmacPostAsync(endpoint, deviceUdid, request, hmacKey, bundleId, string.Empty, true, false).ConfigureAwait(false)));
        }

        /// <summary>
        /// Returns results
        /// </summary>
        /// <param name="responseString">response String from server</param>
        /// <returns>Success and Failure Results</returns>
        private static ValneRiaAuthenticationResult GetAuthenticationResultForDeviceCheckout(string responseString)
        {
            // Success starts false and becomes true only on a Success status, so every other path
            // produces a failed result.
            var result = new ValneRiaAuthenticationResult();

            try
            {
                result.Response = responseString;
                result.Success = false;

                // These are plain substring checks that run in this order before any JSON parsing,
                // and the first match wins. A body containing both "Unauthorized" and "Forbidden"
                // is reported as Unauthorized. HttpStatusCode.BadRequest.ToString() yields
                // "BadRequest". A null responseString throws at the first Contains and is handled
                // by the catch.
                if (responseString.Contains("Unauthorized"))
                {
                    result.Description = "Device Reassignment Failed. Unauthorized Error.";
                }
                else if (responseString.Contains("Forbidden"))
                {
                    result.Description = "Device Reassignment Failed. Forbidden Error.";
                }
                else if (responseString.Contains(HttpStatusCode.BadRequest.ToString()))
                {
                    result.Description = "Device Reassignment Failed. Invalid Data.";
                }
                else if (responseString.Contains("HttpError"))
                {
                    result.Description = "Device Reassignment Failed. Unknown Server Error.";
                }
                else
                {
                    // Invalid JSON, a missing Status token (SelectToken returns null, so ToString
                    // throws) or a non-integer Status all throw here and end in the catch, which
                    // reports the exception message.
                    var jsonResponse = JObject.Parse(responseString);
                    SharedDeviceErrorCodes status = (SharedDeviceErrorCodes)int.Parse(jsonResponse.SelectToken("Status").ToString());

                    switch (status)
                    {
                        case SharedDeviceErrorCodes.AdLoginFailed:
                            // If the Message token is missing, concatenating null adds nothing, so
                            // the description ends right after the colon.
                            result.Description = "Credentials of the user could not be validated on the server. Message from the server: " + jsonResponse.SelectToken("Message");

                            break;

                        case SharedDeviceErrorCodes.Success:
                            result.Success = true;

                            break;

                        default:
                            // Every status other than AdLoginFailed and Success reaches this
                            // branch. Only DeviceCheckedOut gets its own wording, and all the rest
                            // share the generic checkout-failed text.
                            if (status == SharedDeviceErrorCodes.DeviceCheckedOut)
                            {
                                result.Description = "Device Already checked out. Message from the server: " + jsonResponse.SelectToken("Message");
                            }
                            else
                            {
                                result.Description = "Device Checkout Failed. Message from the server: " + jsonResponse.SelectToken("Message");
                            }

                            break;
                    }
                }

                // Failures are logged together with the full raw response, which makes it possible
                // to trace which server status produced the description.
                if (!result.Success)
                {
                    Log.Logger.LogError("{description}, Detailed log: {response}", result.Description, result.Response);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
                // The exception text goes into Description, so callers see, for example, a JSON
                // reader error message instead of a server message.
                result.Description = "Authentication failed with reason: " + ex.Message;
                result.Success = false;
            }

            // This makes sure any failed result carries a non-blank Description, whichever path
            // set Success to false.
            if (!result.Success && string.IsNullOrWhiteSpace(result.Description))
            {
                result.Description = "Device Reassignment Failed. Unknown Error";
            }

            return result;
        }

        /// <summary>
        /// Returns api request
        /// </summary>
        /// <param name="requestType">Authentication Type</param>
        /// <param name="mode">checkout mode - pin/username-password</param>
        /// <param name="username">user name</param>
        /// <param name="password">password</param>
        /// <param name="userGuid">userGuid</param>
        /// <param name="userSid">userSid</param>
        /// <param name="deviceUdid">device udid</param>
        /// <param name="groupCode">groupCode</param>
        /// <param name="accessToken">Platform accesstoken</param>
        /// <param name="externalId">Platform externalId</param>
        /// <param name="appType">app Type</param>
        /// <returns>request</returns>
        private string GetRequest(AuthenticationRequestType requestType, CheckOutAuthenticationMode mode, string username, string password, string userGuid, string userSid, string deviceUdid, string groupCode, string accessToken, string externalId, int appType)
        {
            if (requestType == AuthenticationRequestType.DeviceCheckout)
            {
                // The access-token body carries AccessToken, ExternalId and AppType but no
                // username or password. The other branch carries username and password but no
                // token. Both send the bundle id as both AuthenticationGroup and BundleId.
                if (mode == CheckOutAuthenticationMode.AccessTokenAndExternalID)
                {
                    return JsonConvert.SerializeObject(
                        new DeviceCheckoutRequest()
                        {
                            DeviceIdentifier = deviceUdid,
                            DeviceType = this.unifiedHandler.GetDeviceType(),
                            Groupcode = groupCode,
                            AuthenticationGroup = this.unifiedHandler.GetBundleId(),
                            BundleId = this.unifiedHandler.GetBundleId(),
                            UserSid = userSid,
                            UserGuid = userGuid,
                            CheckOutAuthMode = mode,
                            AccessToken = accessToken,
                            ExternalId = externalId,
                            AppType = appType,
                        },
                        Formatting.Indented);
                }
                else
                {
                    return JsonConvert.SerializeObject(
                        new DeviceCheckoutRequest()
                        {
                            DeviceIdentifier = deviceUdid,
                            DeviceType = this.unifiedHandler.GetDeviceType(),
                            Username = username,
                            Password = password,
                            Groupcode = groupCode,
                            AuthenticationGroup = this.unifiedHandler.GetBundleId(),
                            BundleId = this.unifiedHandler.GetBundleId(),
                            UserSid = userSid,
                            UserGuid = userGuid,
                            CheckOutAuthMode = mode,
                        },
                        Formatting.Indented);
                }
            }

            // Non-checkout request types get an empty body.
            return string.Empty;
        }

        /// <summary>
        /// Returns url
        /// </summary>
        /// <param name="requestType">Authentication Type</param>
        /// <returns>url</returns>
        private string GetAuthenticationEndpoint(AuthenticationRequestType requestType)
        {
            if (requestType == AuthenticationRequestType.DeviceCheckout)
            {
                // The URL is rebuilt on every call from the helper's current server name, so a
                // changed server name applies to the next request.
                return "https://" + this.helper.GetServerName() + "/deviceservices/awmdmsdk/v3/shareddevice/checkout/authenticate";
            }

            return string.Empty;
        }
    }
}
