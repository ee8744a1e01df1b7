/*
 * Queries the management server for a device's enrollment status and enrollment group code,
 * addressing the device by UDID. Both calls build an https URL from the configured server name and
 * send an authenticated GET at user level. Neither call lets an error escape. Status failures
 * collapse to RegistrationRESTEndpointStatusPending, and group code failures return null.
 */
namespace VELVEREN.Win32.Unified.Helper
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json.Linq;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using static EvviNo.Hub.Win32Agent.Common.Rest.HttpResponseExtensions;

    public class EnrollmentStatusHelper : IFetchEnrollmentStatus
    {
        private readonly IHelper helper;
        private readonly IRestClient restClient;
        private readonly ILogger<EnrollmentStatusHelper> logger;

        /// <summary>
        /// Convenience constructor that supplies a logger from Log.CreateLogger.
        /// </summary>
        public EnrollmentStatusHelper(IRestClient restClient, IHelper helper)
            : this(restClient, helper, Log.CreateLogger<EnrollmentStatusHelper>())
        {
        }

        /// <summary>
        /// restClient and helper are checked for null, but the logger is stored unchecked.
        /// </summary>
        public EnrollmentStatusHelper(IRestClient restClient, IHelper helper, ILogger<EnrollmentStatusHelper> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(helper, nameof(helper));
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Every failure path returns RegistrationRESTEndpointStatusPending: an HTTP error, an
        /// empty body, an unexpected setting name, or any exception.
        /// </summary>
        public async Task<AwEnrollmentStatus> GetEnrollmentStatusAsync(string udid)
        {
            try
            {
                var serverName = this.helper.GetServerName();

                var enrollmentstatus =
                    $"/deviceservices/awmdmsdk/v6/platform/{Platform.PlatformWindowsRugged}/uid/{udid}/status/enrollmentstatus";

                var fullStatusUrl = $"https://{serverName}{enrollmentstatus}";

                string response = string.Empty;

                // A non-success status leaves response empty, which leads to the pending result
                // below.
                var windowsResponse = await this.restClient.GetAsync(fullStatusUrl, null, null, AuthenticationLevel.User).ConfigureAwait(false);

                if (windowsResponse.IsSuccessStatusCode)
                {
                    response = await windowsResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                }

                this.logger.LogDebug("{Response}", response);

                if (string.IsNullOrWhiteSpace(response))
                {
                    return AwEnrollmentStatus.RegistrationRESTEndpointStatusPending;
                }

                // A missing "DeviceSetting" or "SettingValue" token, or a non-integer value,
                // throws here and is caught as pending.
                JObject obj = JObject.Parse(response);

                string ds = obj.SelectToken("DeviceSetting").ToString();
                int statusInt = int.Parse(obj.SelectToken("SettingValue").ToString());

                // The match is exact and case-sensitive. The integer is cast with no range check,
                // so {"DeviceSetting":"enrollmentstatus","SettingValue":"5"} returns
                // (AwEnrollmentStatus)5 even if no member has that value.
                if (ds.Equals("enrollmentstatus"))
                {
                    return (AwEnrollmentStatus)statusInt;
                }
                else
                {
                    return AwEnrollmentStatus.RegistrationRESTEndpointStatusPending;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");

                return AwEnrollmentStatus.RegistrationRESTEndpointStatusPending;
            }
        }

        /// <summary>
        /// Returns SettingValue only when the request succeeds and DeviceSetting is exactly
        /// "groupcode". Otherwise it returns null, including after a logged exception.
        /// </summary>
        public async Task<string> GetEnrollmentGroupIdAsync(string udid)
        {
            string groupId = null;
            try
            {
                var serverName = this.helper.GetServerName();

                var enrollmentstatus =
                    $"/deviceservices/awmdmsdk/v6/platform/{Platform.PlatformWindowsRugged}/uid/{udid}/status/groupcode";

                var fullStatusUrl = $"https://{serverName}{enrollmentstatus}";

                var windowsResponse = await this.restClient.GetAsync(fullStatusUrl, null, null, AuthenticationLevel.User).ConfigureAwait(false);

                if (windowsResponse.IsSuccessStatusCode)
                {
                    var statusResponse = await windowsResponse.ReadAsJsonAsync<EnrollmentStatus.StatusResponse>().ConfigureAwait(false);
                    // A null DeviceSetting throws here, and the catch turns it into a null result.
                    if (statusResponse.DeviceSetting.Equals("groupcode"))
                    {
                        groupId = statusResponse.SettingValue;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
            }

            return groupId;
        }
    }
}
