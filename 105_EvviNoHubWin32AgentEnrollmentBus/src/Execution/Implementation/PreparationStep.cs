/*
 * Runs the first enrollment step for the Windows agent: it collects device identity (UDID, domain
 * computer SID, IMEI, BIOS serial) and decides whether enrollment continues as a side-load flow or
 * an agent-initiated flow. Execute sets the UI language, gathers the identifiers, builds
 * EnrollmentContext and, for silent enrollment, resolves the device services server into
 * ServerStepData. PrepareNextStepAsync then hands EnrollmentContext, ServerStepData and the input
 * handler to the next handler picked by the factory. PublishStepStatus reports the outcome to the
 * enrollment status manager. Execute must run before PrepareNextStepAsync or PublishStepStatus,
 * because both read EnrollmentContext.
 */
using LanvaRen.UEM.DesiredStateManagement;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.Cellular;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Utilities.SID;
using VELVEREN.Win32.Utilities.UDID;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Const;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using Util = EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// First enrollment step; it fills the shared EnrollmentContext and ServerStepData that later
    /// steps read.
    /// </summary>
    public class PreparationStep : EnrollmentStepHandler
    {
        /// <summary>
        /// BIOS object fetched once in the constructor; Execute reads only its serial number from
        /// it.
        /// </summary>
        private readonly IBios bios;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly ILogger<PreparationStep> logger;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IManageMbn mbnManager;
        /// <summary>
        /// Fallback UDID source, used only when the UDID registry value is empty and no DM
        /// enrollment is present.
        /// </summary>
        private readonly IAWDeviceID awDeviceId;
        private readonly IHelper helper;
        private readonly IDeviceSidExtractor deviceSidExtractor;
        /// <summary>
        /// Used for the anonymous beacon request that resolves the device services URL.
        /// </summary>
        private readonly IUemSecureRestClient restClient;

        /// <summary>
        /// The logger, serializer, step factory and status manager go to the base class unchecked
        /// here; every other dependency is null-checked before assignment.
        /// </summary>
        public PreparationStep(
            IDeviceManagementProvider deviceManagementProvider,
            IAgentSettingBusiness agentSettingBusiness,
            IHandleRegistrationStatus registrationStatusHandler,
            IUnifiedHelper unifiedHelper,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IManageMbn mbnManager,
            IEnrollmentStatusManager enrollmentStatusManager,
            IHelper helper, ILogger<PreparationStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IAWDeviceID awDeviceId,
            IDeviceSidExtractor deviceSidExtractor,
            IUemSecureRestClient restClient
            ) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Util.Enforce.NotNull(deviceManagementProvider, nameof(deviceManagementProvider));
            Util.Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Util.Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Util.Enforce.NotNull(registrationStatusHandler, nameof(registrationStatusHandler));
            Util.Enforce.NotNull(dmEnrollmentHandler, nameof(dmEnrollmentHandler));
            Util.Enforce.NotNull(mbnManager, nameof(mbnManager));
            Util.Enforce.NotNull(helper, nameof(helper));
            Util.Enforce.NotNull(awDeviceId, nameof(awDeviceId));
            Util.Enforce.NotNull(deviceSidExtractor, nameof(deviceSidExtractor));
            Util.Enforce.NotNull(restClient, nameof(restClient));

            // The provider is not stored; only the BIOS it returns is kept, so the provider is
            // called exactly once per step instance.
            this.bios = deviceManagementProvider.GetBios();
            this.agentSettingBusiness = agentSettingBusiness;
            this.registrationStatusHandler = registrationStatusHandler;
            this.unifiedHelper = unifiedHelper;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.mbnManager = mbnManager;
            this.helper = helper;
            this.logger = logger;
            this.awDeviceId = awDeviceId;
            this.deviceSidExtractor = deviceSidExtractor;
            this.restClient = restClient;
        }

        /// <summary>
        /// Execute any pre-requisite.
        /// </summary>
        /// <returns>returns a result containing an error or not</returns>
        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.PreparationStep.GetName();

            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            // Runs before the try block, but SetUserLanguageAsync catches its own exceptions, so a
            // language failure never stops the step.
            await SetUserLanguageAsync().ConfigureAwait(false);

            try
            {
                unifiedHelper.HandleShortcuts();

                var deviceUdid = await GetDeviceUdidAsync(agentSettingBusiness).ConfigureAwait(false);

                var computerSid = await this.deviceSidExtractor.GetDomainComputerSidAsync(default(CancellationToken)).ConfigureAwait(false);

                var deviceImei = mbnManager.GetImei();
                // Despite its name, this holds the BIOS serial number and is passed to DeviceData
                // as the serial.
                var displayMode = bios.SerialNumber;

                // An existing DM enrollment selects the side-load flow; SideLoadFlow later drives
                // both the next-step choice and the success status code.
                if (dmEnrollmentHandler.CheckDmEnrollment())
                {
                    logger.LogInformation(
                      "DM client is enrolled with LORDADEX device management. Continuing Agent Side Load Flow with Serial#; {SerialNumber}, IMEI: {IMEI}, ComputerSID: {ComputerSid}",
                      displayMode,
                      deviceImei,
                      computerSid);

                    // Side-load always uses SilentEnrollment and sets no ServerStepData.
                    EnrollmentContext = new EnrollmentContext(WindowsDeviceEnrollmentType.SilentEnrollment, new DeviceData(deviceUdid, displayMode, deviceImei, computerSid))
                    {
                        SideLoadFlow = true
                    };
                }
                else
                {
                    // Only a SilentEnrollmentInputHandler yields SilentEnrollment; any other
                    // handler, or a null one, falls through to WebSite.
                    var enrollmentType =
                        EnrollmentInputHandler is SilentEnrollmentInputHandler ?
                        WindowsDeviceEnrollmentType.SilentEnrollment : WindowsDeviceEnrollmentType.WebSite;

                    logger.LogInformation(
                        "DM client is not enrolled with LORDADEX device management. Continuing Agent initiated enrollment flow with Serial#; {SerialNumber}, IMEI: {IMEI}, ComputerSID: {ComputerSid}",
                        displayMode,
                        deviceImei,
                        computerSid);

                    // Leftover enrollment registry keys are removed before the agent-initiated
                    // flow starts.
                    dmEnrollmentHandler.DeleteEnrollmentRegistryKeys();

                    EnrollmentContext = new EnrollmentContext(
                        enrollmentType,
                        new DeviceData(deviceUdid, displayMode, deviceImei, computerSid))
                    {
                        SideLoadFlow = false
                    };

                    if (enrollmentType == WindowsDeviceEnrollmentType.SilentEnrollment)
                    {
                        // A missing setting or a blank value fails the whole step with
                        // SilentEnrollmentFailed instead of continuing without a server.
                        var serverName = await agentSettingBusiness
                                   .GetSettingsAsync("silentenrollment.server")
                                   .ConfigureAwait(false);

                        if (string.IsNullOrWhiteSpace(serverName?.Value))
                        {
                            return Result.Fail(HubErrorResponse.Create(
                                ErrorCode.SilentEnrollmentFailed.GetVal(),
                                ErrorCode.SilentEnrollmentFailed.GetFriendlyErrMsg(),
                                stepName,
                                $"Server Name not provided",
                                string.Empty));
                        }

                        // An empty result leaves ServerStepData untouched, and the step still
                        // moves on.
                        var deviceServicesUrl = await GetDeviceServicesUrlAsync(serverName.Value).ConfigureAwait(false);

                        if (!string.IsNullOrEmpty(deviceServicesUrl))
                        {
                            // TrimEnd drops the trailing '/' from the base URL, so later steps
                            // receive a ServerUrl ending in the host part. GroupId can be null
                            // when the setting is absent.
                            ServerStepData = new ServerStepData()
                            {
                                ServerUrl = UrlHelper.GetBaseUrl(deviceServicesUrl, true).TrimEnd('/'),
                                GroupId = (await agentSettingBusiness.GetSettingsAsync("silentenrollment.lgname").ConfigureAwait(false))?.Value
                            };
                        }
                    }
                }

                // Move on to next step
                return await PrepareNextStepAsync(string.Empty).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception from the identity lookups or settings is turned into a failed
                // Result instead of being thrown.
                return LogErrorInformation(stepName, ex);
            }
            finally
            {
                // Logged on every exit path, including the early silent-enrollment failure return.
                this.logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }

        /// <summary>
        /// Obtain path of next Step.
        /// </summary>
        /// <param name="stepResponse">response from server ex: mdm script from server</param>
        public override async Task<Result> PrepareNextStepAsync(string stepResponse)
        {
            // Requires EnrollmentContext to be set, so Execute must have built it. A side-load
            // flow goes to EnrollmentSideLoadStep; everything else goes to EnrollmentCheckStep.
            this.NextStepHandler = EnrollmentStepFactory.GetEnrollmentStepHandler(EnrollmentContext.SideLoadFlow ?
                                                                                 EnrollmentStep.EnrollmentSideLoadStep :
                                                                                 EnrollmentStep.EnrollmentCheckStep);

            // The next handler shares the same ServerStepData, context and input handler
            // instances, so later steps see what this step gathered.
            this.NextStepHandler.ServerStepData = ServerStepData;
            this.NextStepHandler.EnrollmentContext = EnrollmentContext;
            this.NextStepHandler.EnrollmentInputHandler = EnrollmentInputHandler;

            // An already initialized agent marks this as the last step, yet the next handler is
            // still built and wired above.
            if (await this.registrationStatusHandler.IsAgentInitializedAsync().ConfigureAwait(false))
            {
                this.IsLastStep = true;
            }

            // Only the Ok path exists here; failures surface as exceptions to the caller.
            return Result.Ok();
        }

        /// <summary>
        /// Reflect Enrollment Status.
        /// </summary>
        /// <param name="result">result containing HubErrorResponse if error</param>
        public override void PublishStepStatus(Result result)
        {
            try
            {
                // A failed Result is expected to carry a HubErrorResponse, whose message is
                // published with code -2 and Failure state.
                if (!result.IsSuccess)
                {
                    var errorResponse = result.Error as HubErrorResponse;

                    this.EnrollmentStatusManager.UpdateEnrollmentStatus(
                        -2,
                        errorResponse.ErrorMessage,
                        EnrollmentState.Failure);
                }
                else
                {
                    // On success the published code depends on the flow: 998 for side-load, 1
                    // otherwise.
                    this.EnrollmentStatusManager.UpdateEnrollmentStatus(
                        EnrollmentContext.SideLoadFlow ? 998 : 1,
                        string.Empty,
                        EnrollmentState.Success);
                }
            }
            catch (Exception exe)
            {
                // Publishing errors are logged and swallowed, so status reporting never changes
                // the step's outcome.
                logger.LogError(exe, "Failed to publish step status");
            }
        }

        /// <summary>
        /// Get device's UDID.
        /// </summary>
        /// <returns>returns UDID else empty.</returns>
        private async Task<string> GetDeviceUdidAsync(IAgentSettingBusiness agentSettingBusiness)
        {
            ////Obtain udid from registry irrespective of WUA enroll or not.
            string udid = dmEnrollmentHandler.GetUdidFromRegistry();
            // A non-blank registry UDID wins in every case. Lookups below run only when it is
            // missing.
            if (!string.IsNullOrWhiteSpace(udid))
            {
                return udid;
            }

            // In case of LORDADEX Desktop Client/Silent enrollment mode the value of UDID should
            //  be retrieved from various locations.
            // In case of Desktop Client with LORDADEX mode the value will be already
            //  programmed as a registry either by Desktop Client batch file
            //  or by device profile
            if (!this.dmEnrollmentHandler.CheckDmEnrollment())
            {
                // Without a DM enrollment, the UDID comes from the device ID provider.
                return await this.awDeviceId.GetUdidAsync(true).ConfigureAwait(false);
            }

            // With a DM enrollment but no registry value, the "Udid" agent setting is used.
            var setting = await agentSettingBusiness
                .GetSettingsAsync("Udid")
                .ConfigureAwait(false);

            // A missing setting yields an empty string, never null.
            return setting is null ? string.Empty : setting.Value;
        }

        /// <summary>
        /// Gets language Code of the user and Set it to App Level Register
        /// </summary>
        /// <returns>Task</returns>
        private async Task SetUserLanguageAsync()
        {
            try
            {
                // The result is stored in the static WinAgentConstants.LanguageCode, which is
                // shared process-wide rather than per step.
                string currentLanguage = await helper.GetCurrentUserLanguageAsync().ConfigureAwait(false);

                this.logger.LogDebug(
                    "Current language: {currentLanguage}",
                    currentLanguage);

                // A blank user language falls back to the current thread's UI culture name, e.g.
                // "en-US".
                WinAgentConstants.LanguageCode =
                    string.IsNullOrWhiteSpace(currentLanguage) ?
                        Thread.CurrentThread.CurrentUICulture.Name :
                        currentLanguage;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get user language");
                // The same UI-culture fallback applies when the lookup throws.
                WinAgentConstants.LanguageCode = Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Gets the Device Service URL from hostname
        /// </summary>
        /// <returns>Task</returns>
        private async Task<string> GetDeviceServicesUrlAsync(string hostname)
        {
            // Fixed headers sent with the anonymous beacon request.
            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "x-aw-sdk-version", "5.9" },
                { "User-Agent", "Lanvaren" }
            };

            this.logger.LogInformation("HostName:{hostname}", hostname);

            // -> Check for UEM redirect from URL
            string url = UrlHelper.GetBaseUrl(hostname, true) + "DeviceServices/LanvaRenBeacon.svc";

            // The beacon call decides which host serves device services. No credentials are sent.
            HttpResponseMessage response = await this.restClient
                .GetAsync(
                    url,
                    null,
                    headers,
                    AuthenticationLevel.Anonymous)
                .ConfigureAwait(false);

            string urlAuthority = string.Empty;

            // A null or non-success response leaves urlAuthority empty, which forces the fallback
            // below.
            if (response != null && response.IsSuccessStatusCode)
            {
                // The authority (host plus any non-default port) comes from the request message
                // attached to the response. When the request was redirected, that URI can name the
                // server that finally answered rather than the one asked.
                urlAuthority = response.RequestMessage?.RequestUri?.Authority;
                this.logger.LogInformation("Authority:{Authority}", urlAuthority);
            }

            string deviceServicesUrl = string.IsNullOrEmpty(urlAuthority)
                ? UrlHelper.GetBaseUrl(hostname, true) ?? ""
                : Uri.UriSchemeHttps + "://" + urlAuthority;

            this.logger.LogInformation("DSServerURL:{DSServerURL}", deviceServicesUrl);
            return deviceServicesUrl;
        }

    }
}
