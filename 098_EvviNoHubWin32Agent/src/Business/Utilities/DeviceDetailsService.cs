/*
 * Collects device facts into a DeviceDetailData: serial number, internet reachability, BitLocker
 * state, enrolled server, machine and friendly names, and enrollment. When the internet is
 * reachable it also checks server connectivity and, if connected, posts to the device's compliance
 * endpoint and folds the returned policy array into one status string. An exception stops the
 * filling, and the partly filled object is still returned.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using Core.Business;
using Core.Provider;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public class DeviceDetailsService : IDeviceDetailsService
    {
        /// <summary>
        /// Shown as the compliance status whenever it cannot be worked out: no internet, no server
        /// connection, or a failed or unparsable compliance call.
        /// </summary>
        private const string UnableToLoad = "Unable to Load Data";

        private readonly IHelper helper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly INetworkHelper networkHelper;
        private readonly IServiceProvider serviceProvider;
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly ILogger<DeviceDetailsService> logger;
        private readonly ILookUpValueProvider lookUpValueProvider;

        public DeviceDetailsService(IHelper helper, IDeviceManagementProvider deviceManagementProvider,
            INetworkHelper networkHelper, IServiceProvider serviceProvider,
            IHandleRegistrationStatus registrationStatusHandler, IUnifiedHelper unifiedHelper,
            IDiskEncryptionSample diskEncryptionSample, ILookUpValueProvider lookUpValueProvider,
            ILogger<DeviceDetailsService> logger)
        {
            // Each dependency is passed to Enforce.NotNull before any field is assigned.
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(deviceManagementProvider, nameof(deviceManagementProvider));
            Enforce.NotNull(networkHelper, nameof(networkHelper));
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            Enforce.NotNull(registrationStatusHandler, nameof(registrationStatusHandler));
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(diskEncryptionSample, nameof(diskEncryptionSample));
            Enforce.NotNull(lookUpValueProvider, nameof(lookUpValueProvider));

            this.helper = helper;
            this.deviceManagementProvider = deviceManagementProvider;
            this.networkHelper = networkHelper;
            this.serviceProvider = serviceProvider;
            this.registrationStatusHandler = registrationStatusHandler;
            this.unifiedHelper = unifiedHelper;
            this.diskEncryptionSample = diskEncryptionSample;
            this.lookUpValueProvider = lookUpValueProvider;
            this.logger = logger;
        }

        public async Task<DeviceDetailData> GetDeviceDetailDataAsync()
        {
            // Created before the try block so a partly filled object is returned even if a later
            // step throws.
            DeviceDetailData deviceDetailData = new DeviceDetailData();
            try
            {
                IBios bios = deviceManagementProvider.GetBios();
                // The server name is read once and reused for EnrolledServer and as the host of
                // the compliance URL.
                string serverName = helper.GetServerName();
                //Serial number
                deviceDetailData.SerialNumber = bios?.SerialNumber ?? string.Empty;

                //InternetAvailability
                deviceDetailData.IsInternetAccessible = networkHelper.IsInternetConnectivityAvailable();

                //BitLocker status
                deviceDetailData.IsEncrypted = diskEncryptionSample.CheckFoBitLockerEncryption();

                //enrolled server
                deviceDetailData.EnrolledServer = serverName ?? string.Empty;

                //device name
                deviceDetailData.Name = Environment.MachineName;

                // The braced token is passed as the lookup key; a null result becomes an empty
                // string.
                deviceDetailData.DeviceFriendlyName = await lookUpValueProvider.GetLookUpValueAsync("{DeviceFriendlyName}").ConfigureAwait(false) ?? string.Empty;

                deviceDetailData.IsEnrolled = await registrationStatusHandler.IsAgentInitializedAsync().ConfigureAwait(false);

                // Without internet the server is never contacted and both server-related fields
                // get fixed offline values.
                if (deviceDetailData.IsInternetAccessible)
                {
                    bool isServerConnectionAvailable = await unifiedHelper.CheckServerConnectivityAsync().ConfigureAwait(false);
                    deviceDetailData.IsAwserverConnected = isServerConnectionAvailable;

                    //Construct a uri to check if any compliance polices are set on device
                    string hostname = "https://" + serverName;
                    int platformType = 12;
                    string udid = await unifiedHelper.GetDeviceUdidAsync();

                    string complianceApiUrl = hostname +
                                              string.Format("/deviceservices/awmdmsdk/v6/platform/{0}/uid/{1}/compliance", platformType.ToString(),
                                                  udid);
                    // The compliance request is sent only after a successful connectivity check;
                    // otherwise the status stays UnableToLoad.
                    deviceDetailData.ComplianceStatus = deviceDetailData.IsAwserverConnected
                        ? GetComplianceStatus(await GetCompliancePoliciesAsync(complianceApiUrl).ConfigureAwait(false))
                        : UnableToLoad;
                }
                else
                {
                    deviceDetailData.IsAwserverConnected = false;
                    deviceDetailData.ComplianceStatus = UnableToLoad;
                }
            }
            catch(Exception e)
            {
                logger.LogError(e, "Failed to fetch DeviceDetailData");
            }

            return deviceDetailData;
        }

        /// <summary>
        /// Sends an empty-body POST with JWT and mutual authentication and parses the reply as a
        /// JSON array; any failure, including a body that is not an array, is logged and gives
        /// null, which GetComplianceStatus maps to UnableToLoad.
        /// </summary>
        private async Task<JArray> GetCompliancePoliciesAsync(string endpointUrl)
        {
            try
            {
                // A rest client is resolved per call and disposed by the using block when the
                // request finishes.
                using (IUemSecureRestClient restClient = serviceProvider.GetService<IUemSecureRestClient>())
                {
                    var httpResponse = await restClient.PostAsByteArrayAsync(endpointUrl, new byte[] { }, null, null,
                            AuthenticationLevel.JwtAndMutualAuth)
                        .ConfigureAwait(false);
                    return JArray.Parse(await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to fetch Compliance Policies");
            }

            return null;
        }

        /// <summary>
        /// Checks if any of the policy if in non-compliance state then return Non-compliant
        /// also if his policy is in pending state and none of the policy is in non-compliant then return Pending
        /// also if those policies are in compliant then return compliant
        /// </summary>
        private string GetComplianceStatus(JArray policies)
        {
            // Null means the fetch failed, as opposed to an empty array, which means no policies
            // are set.
            if (policies == null)
            {
                return UnableToLoad;
            }

            if (!policies.Any())
            {
                return "No-compliance-set";
            }

            // Check order sets precedence: statuses Pending and Non-compliant together yield
            // Non-compliant, and Compliant with Pending yields Pending.
            if (policies.Any(x => x.SelectToken("PolicyStatus").ToString() == "Non-compliant"))
            {
                return "Non-compliant";
            }

            if (policies.Any(x => x.SelectToken("PolicyStatus").ToString() == "Pending"))
            {
                return "Pending";
            }

            // Any remaining mix, including status strings other than the three checked, reports
            // Compliant.
            return "Compliant";
        }
    }
}
