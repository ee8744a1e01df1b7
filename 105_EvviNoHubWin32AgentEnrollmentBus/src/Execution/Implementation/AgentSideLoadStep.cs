/*
 * Runs the agent side-load enrollment step, which must obtain an HMAC and then hand control to the
 * server connectivity validation step. Execute may first poll the enrollment status in the Windows
 * 8 image scenario. It then tries the HMAC sources in a fixed order: a recovery token in the
 * database, an auto-recovery token fetched with an OTA value, silent enrollment credentials from
 * agent settings, auto-recovery, and finally an interactive UI prompt. The first source that
 * reports success goes to MoveToNextStepAsync. A user cancellation closes the UI app and fails the
 * step, and any other exception goes to the base class error handling.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Core.Business;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInterface;
using Newtonsoft.Json;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.ClientCommunication.Helper.IPCService;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;
using EnrollmentStatus = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentStatus;
using HubEnrollment = EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class AgentSideLoadStep : EnrollmentStepHandler
    {
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly IFetchEnrollmentStatus enrollmentStatusHelper;
        private readonly IFetchAndSaveHmac hmacHelper;
        private readonly IHmacAutoRecoveryHandler hmacAutoRecoveryHandler;
        private readonly ILogger<AgentSideLoadStep> logger;

        /// <summary>
        /// The serializer, step factory and status manager go only to the base class; the remaining
        /// dependencies are kept for this step's HMAC sources and UI.
        /// </summary>
        public AgentSideLoadStep(
            IDmEnrollmentHandler dmEnrollmentHandler,
            IAgentSettingBusiness agentSettingBusiness,
            IHandlePostEnrollmentUi handlePostEnrollmentUi,
            ISerializer serializer,
            IInitializeUserInterface uiInitializationHandler,
            IFetchEnrollmentStatus enrollmentStatusHelper,
            IFetchAndSaveHmac hmacHelper,
            ILogger<AgentSideLoadStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager,
            IHmacAutoRecoveryHandler hmacAutoRecoveryHandler)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.uiInitializationHandler = uiInitializationHandler;
            this.enrollmentStatusHelper = enrollmentStatusHelper;
            this.hmacHelper = hmacHelper;
            this.hmacAutoRecoveryHandler = hmacAutoRecoveryHandler;
            this.logger = logger;
        }

        public override async Task<Common.FuncResult.Result> Execute()
        {
            var agentSideLoadStep = EnrollmentStep.AgentSideLoad.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", agentSideLoadStep);
            try
            {
                // The device identifier is used only to poll the enrollment status below.
                var udid = EnrollmentContext.DeviceData.Identifier;

                // Comparing with true keeps polling off unless the setting actually reads true.
                var isWindows8Image = await agentSettingBusiness.TryGetBoolSettingAsync("isWindows8ImageScenario").ConfigureAwait(false);

                if (isWindows8Image == true)
                {
                    // This is needed to eliminate unexpected end when first enrollment is finished by MDM and second enrollment has not started yet
                    var isValidEnrollmentStatus = false;
                    // This loop has no attempt limit. It rechecks every 60 seconds until the
                    // status is completed or timed out at the language page, so the step can wait
                    // indefinitely here.
                    while (!isValidEnrollmentStatus)
                    {
                        // If status is completed or timed out at language page then execute hmac flow
                        var enrollmentStatus = await enrollmentStatusHelper.GetEnrollmentStatusAsync(udid).ConfigureAwait(false);
                        if (enrollmentStatus == AwEnrollmentStatus.EnrollmentCompleted || enrollmentStatus == AwEnrollmentStatus.EnrollmentTimedOutAtLanguagePage)
                        {
                            isValidEnrollmentStatus = true;
                        }
                        else
                        {
                            logger.LogInformation("{stepName}: Delaying for 60 seconds.", agentSideLoadStep);
                            await Task.Delay(60000).ConfigureAwait(false);
                        }
                    }
                }

                // The step name is passed as the location on every HMAC call in this class.
                if (await hmacHelper.GetHmacFromRecoveryTokenInDbAsync(EnrollmentStep.AgentSideLoad.ToString()).ConfigureAwait(false))
                {
                    return await MoveToNextStepAsync().ConfigureAwait(false);
                }
                
                // The OTA value comes from the enrollment certificate subject and is used only by
                // this auto-recovery-token attempt.
                var otaUrl = dmEnrollmentHandler.GetOTA(dmEnrollmentHandler.GetEnrollmentCertificateSubject());
                // No credentials are passed because this attempt uses the auto-recovery token.
                if (await hmacHelper.GetHmacAsync(username: null, password: null, hmacRetrievalMethod: HmacRetrievalMethod.AutoRecoveryToken, location: EnrollmentStep.AgentSideLoad.ToString(), ota: otaUrl).ConfigureAwait(false))
                {
                    return await MoveToNextStepAsync().ConfigureAwait(false);
                }

                if (await this.GetHmacFromSilentEnrolmentParametersAsync().ConfigureAwait(false))
                {
                    return await MoveToNextStepAsync().ConfigureAwait(false);
                }

                // Runs only when the database token, the OTA-based token and the silent enrollment
                // credentials all report failure.
                if (await this.InitiateHmacAutoRecoveryAsync().ConfigureAwait(false))
                {
                    return await MoveToNextStepAsync().ConfigureAwait(false);
                }

                // attempt to retrieve Hmac from UI as last resort
                await this.GetHmacWithFallbackUserPromptAsync().ConfigureAwait(false);

                // Reached only after the prompt succeeds, because
                // GetHmacWithFallbackUserPromptAsync returns only on success and otherwise keeps
                // retrying or throws.
                return await MoveToNextStepAsync().ConfigureAwait(false);
            }
            catch (UserCanceledException ex)
            {
                var error = HubErrorResponse.Wrap(ex, agentSideLoadStep);
                logger.LogError(ex, "Agent Side Load: {Error}", error.ToString());
                // The close event is not awaited, so the failure result returns without waiting
                // for the UI to close.
                handlePostEnrollmentUi.PublishEventAsync(IPCMessageDefinition.CloseApp).Forget();
                return Common.FuncResult.Result.Fail(error);
            }
            catch (Exception ex)
            {
                return LogErrorInformation(agentSideLoadStep, ex);
            }
            finally
            {
                // Runs on every exit, including the early returns after each successful HMAC
                // source.
                logger.LogInformation("{StepName}: ENDED Executing", agentSideLoadStep);
            }
        }

        /// <summary>
        /// Every success path in Execute ends here. It builds a success response whose next step is
        /// ValidateServerConnectivityStep, serializes it and passes it to the base
        /// PrepareNextStepAsync.
        /// </summary>
        private Task<Common.FuncResult.Result> MoveToNextStepAsync()
        {
            var enrollmentResponse = new EnrollmentResponse
            {
                Header = new EnrollmentHeader(),
                Status = new EnrollmentStatus()
                {
                    Code = EnrollmentStepStatus.Success
                },
                NextStep = new EnrollmentNextStep()
                {
                    Type = EnrollmentStep.ValidateServerConnectivityStep
                }
            };

            return PrepareNextStepAsync(Serializer.Serialize(enrollmentResponse));
        }

        /// <summary>
        /// Silent enrollment allows enrollment without the use of UI. The parameters are stored in the agent settings.
        /// This method checks if silent enrollment is requested and retrieves the credentials from the same settings.
        /// These credentials are then used to fetch HMAC.
        /// </summary>
        /// <returns>If HMAC retrieval is successful returns true.</returns>
        /// <exception cref="Exception">Handled and later converted to user acceptable message using HubErrorCode.</exception>
        private async Task<bool> GetHmacFromSilentEnrolmentParametersAsync()
        {
            // A missing setting gives null through ?. and TryParse then leaves false; an
            // unparsable value such as "yes" also gives false, while "True" or "true" gives true.
            bool.TryParse((await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.issilentenrollment").ConfigureAwait(false))?.Value, out var isSilentEnrollment);
            if (isSilentEnrollment)
            {
                var username = await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.username").ConfigureAwait(false);
                var password = await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.password").ConfigureAwait(false);
                // If either setting is missing, the && short-circuits to false without requesting
                // an HMAC.
                return username != null && password != null && await this.hmacHelper.GetHmacAsync(username: username.Value, password: password.Value, hmacRetrievalMethod: HmacRetrievalMethod.BCAAuthentication, location: EnrollmentStep.AgentSideLoad.ToString(), ota: null).ConfigureAwait(false);
            }

            return false;
        }

        private async Task GetHmacWithFallbackUserPromptAsync()
        {
            // The first request sends error code 0. After a failed attempt it becomes
            // EnrollmentFlowFailureOrCancel, so the next prompt carries the failure back to the
            // UI.
            var errorCode = 0;
            // The UI is launched once, before the loop; retries reuse it.
            await uiInitializationHandler.LaunchHubUiAsync(new LaunchParameters()).ConfigureAwait(false);

            // The stopwatch starts once, outside the loop, so the 20-second limit below covers all
            // attempts together, not each attempt.
            var noResponseTimer = new Stopwatch();
            noResponseTimer.Start();

            while (true)
            {
                logger.LogInformation("Asking UI authenticate user.");
                var waitForUiTask = handlePostEnrollmentUi
                    .SendMessageAsync(
                        IPCMessageDefinition.Enrollment,
                        new HubEnrollment.EnrollmentRequest
                        {
                            Step = HubEnrollment.EnrollmentStep.AgentHMAC,
                            CachedData = new HubEnrollment.EnrollmentData
                            {
                                ErrorCode = errorCode
                            }
                        });
                // The 5-second WhenAny only lets the wait log progress; it neither cancels nor
                // times out the UI request.
                while (!waitForUiTask.IsCompleted)
                {
                    await Task.WhenAny(
                                        waitForUiTask,
                                        Task.Delay(5000))
                                .ConfigureAwait(false);

                    if (!waitForUiTask.IsCompleted)
                    {
                        logger.LogInformation("Still waiting for UI to respond.");
                    }
                }

                // The task has already completed here, so this await only unwraps its result or
                // rethrows its exception.
                var userResponse = await waitForUiTask;
                var username = userResponse?.GetDataFromResponse(HubEnrollment.EnrollmentField.Username);
                var password = userResponse?.GetDataFromResponse(HubEnrollment.EnrollmentField.Password);
                // A null username skips the HMAC request and counts as a failed attempt; the
                // password is passed through as returned, even if null.
                if (username != null && await this.hmacHelper.GetHmacAsync(username: username, password: password, hmacRetrievalMethod: HmacRetrievalMethod.Interactive, location: EnrollmentStep.AgentSideLoad.ToString(), ota: null).ConfigureAwait(false))
                {
                    // Both events are published concurrently, and the method returns only after
                    // both have finished.
                    await Task.WhenAll(
                                    this.handlePostEnrollmentUi.PublishEventAsync(IPCMessageDefinition.Sync),
                                    this.handlePostEnrollmentUi.PublishEventAsync(IPCMessageDefinition.ValidationSuccess))
                                .ConfigureAwait(false);

                    return;
                }

                errorCode = ErrorCode.EnrollmentFlowFailureOrCancel.GetVal();
                // The timeout needs both a null UI response and more than 20000 ms since the first
                // prompt. For example, a null response at 25 s throws, while a null response at 10
                // s retries. A non-null response with credentials that fail keeps retrying however
                // long it takes.
                if (userResponse == null && noResponseTimer.ElapsedMilliseconds > 20000)
                {
                    throw new TimeoutException("Timed out waiting for UI to respond.");
                }

                logger.LogWarning("UI did not respond. Retrying.");
                // Short pause before the UI is asked again with the updated error code.
                await Task.Delay(500).ConfigureAwait(false);
            }
        }

        private async Task<bool> InitiateHmacAutoRecoveryAsync()
        {
            // The HMAC helper is tried first, and the auto-recovery handler runs only when the
            // helper reports that nothing was saved.
            bool isHmacSavedInDb = await this.hmacHelper.InitiateHmacAutoRecoveryAsync().ConfigureAwait(false);
            if (!isHmacSavedInDb)
            {
                isHmacSavedInDb = await this.hmacAutoRecoveryHandler.HmacAutoRecoveryAsync().ConfigureAwait(false);
            }

            return isHmacSavedInDb;
        }
    }
}
