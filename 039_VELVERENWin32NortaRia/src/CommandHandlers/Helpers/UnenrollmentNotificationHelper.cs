/*
 * Reports this device's unenrollment to the management server and then forces a DM check-in. The
 * device UDID is fetched first and is used both to look up the enrollment status and to build the
 * unenroll endpoint path. If the status already reads Unenrollment, no request is sent, and a
 * check-in is forced only when helper.OmadmEnrolled is true. Otherwise the endpoint is called with
 * system-level authentication, its body and status are logged, and the check-in follows.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.NortaRia.CommandHandlers.Helpers
{
    public class UnenrollmentNotificationHelper : IUnenrollmentNotificationHelper
    {
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IFetchEnrollmentStatus enrollmentStatusHelper;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<UnenrollmentNotificationHelper> logger;

        public UnenrollmentNotificationHelper(
        IHelper helper,
        IUnifiedHandler unifiedHandler,
        IFetchEnrollmentStatus enrollmentStatusHelper,
        IUemSecureRestClient restClient,
        ILogger<UnenrollmentNotificationHelper> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(enrollmentStatusHelper, nameof(enrollmentStatusHelper));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));

            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.enrollmentStatusHelper = enrollmentStatusHelper;
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task NotifyUnenrollmentToServerAsync()
        {
            try
            {
                string udid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);

                // Skips the server call when the status lookup for this UDID already reports
                // Unenrollment.
                if (await enrollmentStatusHelper.GetEnrollmentStatusAsync(udid).ConfigureAwait(false) == AwEnrollmentStatus.Unenrollment)
                {
                    if (helper.OmadmEnrolled)
                    {
                        await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                    }

                    return;
                }

                logger.LogInformation("Notifying Unenrollment to server.");

                string uri = $"https://{helper.GetServerName()}" + string.Format("/deviceservices/awmdmsdk/v1/platform/{0}/uid/{1}/command/unenroll",
                        (int)unifiedHandler.GetPlatformType(), udid);

                logger.LogInformation("Unenrollment endpoint: {uri} ", uri);

                // The response status is only logged and never checked, so the check-in below runs
                // for any response the client returns without throwing.
                using (HttpResponseMessage response = await restClient.GetAsync(uri, authenticationLevel: AuthenticationLevel.System).ConfigureAwait(false))
                {
                    string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    logger.LogInformation("Response from the unenrollment endpoint: {responseContent}", responseContent);

                    logger.LogInformation("Unenrollment Endpoint response status code:{StatusCode} ", response.StatusCode);
                }

                await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any exception from the UDID fetch, status lookup, request or check-in is logged
                // and swallowed here, so callers never see a failure.
                logger.LogError(e, "Failed to notify Unenrollment to server");
            }
        }
    }
}
