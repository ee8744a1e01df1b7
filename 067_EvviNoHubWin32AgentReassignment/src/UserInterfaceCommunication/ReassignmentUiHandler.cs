/*
 * Drives the Hub UI during device reassignment. It collects user input through the post-enrollment
 * checkout flow and announces a successful validation. On failure it shows a generic error step
 * and then shuts the UI down. On success, account details are refreshed before checkout-complete
 * is published, the GDPR page is awaited, and then sync and validation-success events go out
 * without being awaited. The failure path reuses the input-gathering method with a navigation
 * request that carries a friendly error message.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.AccountDetails;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using static EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication
{
    public class ReassignmentUiHandler : IHandleReassignmentUi
    {
        private readonly IHandleCommunication handleCommunication;
        private readonly IHandlePostEnrollmentUi postEnrollmentUiHandler;
        private readonly IGDPRDataHandler gdprDataHandler;
        private readonly ILogger<ReassignmentUiHandler> logger;
        private readonly IManageHubUiUwpApp hubUiAppManager;
        private readonly IAccountDetailsHelper accountDetailsHelper;

        public ReassignmentUiHandler(IHandleCommunication handleCommunication, IGDPRDataHandler gdprDataHandler, IHandlePostEnrollmentUi postEnrollmentUiHandler, ILogger<ReassignmentUiHandler> logger, IManageHubUiUwpApp hubUiAppManager, IAccountDetailsHelper accountDetailsHelper)
        {
            this.handleCommunication = handleCommunication;
            this.postEnrollmentUiHandler = postEnrollmentUiHandler;
            this.gdprDataHandler = gdprDataHandler;
            this.logger = logger;
            this.hubUiAppManager = hubUiAppManager;
            this.accountDetailsHelper = accountDetailsHelper;
        }

        public Task<EnrollmentResponse> GetUserInputsForReassignmentAsync(EnrollmentRequest request)
        {
            // Passes the request unchanged to the checkout flow of the post-enrollment UI handler
            // and returns its task directly.
            return postEnrollmentUiHandler.GetCheckoutUserResponseAsync(request);
        }

        public async Task PublishValidationSuccessAsync()
        {
            // The refresh is awaited, so no event is published until it completes.
            await accountDetailsHelper.ForceRefreshAccountDetailsAsync().ConfigureAwait(false);

            // Publishing is not awaited, so the method goes on to the GDPR step without waiting
            // for delivery.
            handleCommunication.PublishEventAsync("Evteto.Hub.CheckoutComplete").Forget();

            await gdprDataHandler.ShowGDPRPageAndUpdateinDBAsync().ConfigureAwait(false);

            // Both events are published only after the GDPR call returns.
            handleCommunication.PublishEventAsync("Evteto.Hub.Sync").Forget();
            handleCommunication.PublishEventAsync("Evteto.Hub.ValidationSuccess").Forget();
        }

        public async Task RedirectToGenericFailureViewAsync()
        {
            // Requests the navigation step with a fixed error code's friendly message in the
            // cached data.
            var genericFailureStepRequest = new EnrollmentRequest
            {
                Step = Navigation,
                CachedData = new EnrollmentData
                {
                    ErrorMessage = ErrorCode.AW_002402003.GetFriendlyErrMsg()
                }
            };
            // The empty catch lets the method finish normally even if the failure view throws.
            // Only an exception from stopping the UI escapes.
            try
            {
                await GetUserInputsForReassignmentAsync(genericFailureStepRequest).ConfigureAwait(false);
            }
            // Suppress initial error(If any) as need to close the hubui process before completing
            catch { }
            finally
            {
                logger.LogDebug("Device Reassignment Failed. Closing HubUi");
                await hubUiAppManager.StopHubUiAsync(false).ConfigureAwait(false);
            }
        }
    }
}
