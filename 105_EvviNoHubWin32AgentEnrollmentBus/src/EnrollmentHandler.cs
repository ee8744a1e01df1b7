/*
 * Decides how a hub enrollment should run and then drives it. Fresh enrollment first checks an
 * image-mode agent setting. Otherwise it picks silent or UI mode, launches the UI when needed, and
 * passes the matching input handler to EnrollmentService. IPC messages from the provider
 * subscribed in the constructor can start a background retry of fresh enrollment or a step-up
 * enrollment run by a separate handler. Every instance in the process shares the static
 * EnrollmentLock, and both the image path and device registration take it with a zero timeout, so
 * a concurrent second attempt returns false at once instead of queuing.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Unified.Helper;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.MDMRegistration;
    using VELVEREN.Win32.Utilities.UserInterface;
    using Core.Business;
    using DataFeeder.Abstract;
    using DataFeeder.Implementation;
    using Entity;
    using JetBrains.Annotations;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using StepUpEnrollment;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;

    /// <summary>
    /// Handles enrollment of Intelligent hub.
    /// </summary>
    public class EnrollmentHandler : IHandleEnrollment
    {
        private readonly IWin32TaskScheduler taskScheduler;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly SilentEnrollmentInputHandler silentEnrollmentInputHandler;
        private readonly UIEnrollmentInputHandler uiEnrollmentInputHandler;
        private readonly EnrollmentService enrollmentService;
        private readonly IFeatureHelper featureHelper;
        private readonly IStepUpEnrollmentHandler stepUpEnrollmentHandler;
        private readonly ILogger<EnrollmentHandler> logger;

        /// <summary>
        /// Handles freshEnrollment lock.
        /// </summary>
        public static readonly SemaphoreSlim EnrollmentLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentHandler" /> class.
        /// </summary>
        public EnrollmentHandler(IWin32TaskScheduler taskScheduler, IIpcMessageProvider messageProvider, IUnifiedHelper unifiedHelper, IAgentSettingBusiness agentSettingBusiness, IDmEnrollmentHandler dmEnrollmentHandler, IInitializeUserInterface uiInitializationHandler, [NotNull] SilentEnrollmentInputHandler silentEnrollmentInputHandler, [NotNull] UIEnrollmentInputHandler uiEnrollmentInputHandler, [NotNull] EnrollmentService enrollmentService, [NotNull] IFeatureHelper featureHelper, [NotNull] IStepUpEnrollmentHandler stepUpEnrollmentHandler, ILogger<EnrollmentHandler> logger)
        {
            this.taskScheduler = taskScheduler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.unifiedHelper = unifiedHelper;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.uiInitializationHandler = uiInitializationHandler;
            this.silentEnrollmentInputHandler = silentEnrollmentInputHandler;
            this.uiEnrollmentInputHandler = uiEnrollmentInputHandler;
            this.enrollmentService = enrollmentService;
            this.featureHelper = featureHelper;
            this.stepUpEnrollmentHandler = stepUpEnrollmentHandler;
            this.logger = logger;
            // Every incoming IPC message is routed through MessageProvider_OnMessageAsync, which
            // answers only the two request types it recognises.
            messageProvider.OnMessageAsync += this.MessageProvider_OnMessageAsync;
        }

        /// <summary>
        /// Gets the enrollment type.
        /// </summary>
        /// <returns>Returns enrollment Type.</returns>
        public async Task<EnrollmentType> GetEnrollmentTypeAsync()
        {
            try
            {
                bool? isSilentEnrollment = Convert.ToString((await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.issilentenrollment").ConfigureAwait(false))?.Value)?.IsSet();
                bool isDmEnrollment = this.dmEnrollmentHandler.CheckDmEnrollment();
                bool isHeadlessUiMode = this.featureHelper.GetFeatureKeyValue("HeadlessUi", defaultValue: false);
                // Any one of the three sources forces silent mode. For example, DM enrollment
                // detected with the setting unset and HeadlessUi off still gives Silent, and only
                // all three false gives UserInterface. A null isSilentEnrollment counts as false.
                return isDmEnrollment || (isSilentEnrollment.HasValue && isSilentEnrollment.Value)|| isHeadlessUiMode ? EnrollmentType.Silent : EnrollmentType.UserInterface;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get enrollment Type.");
            }

            // Reached only when one of the lookups throws, so a failed lookup falls back to UI
            // mode even on a device where a later check would have chosen Silent.
            return EnrollmentType.UserInterface;
        }

        /// <summary>
        /// Handles fresh enrollment of the hub client.
        /// </summary>
        /// <returns>Returns true if fresh enrollment completed successfully.</returns>
        public async Task<bool> HandleFreshEnrollmentAsync(bool handleAgentEnrolledEvent = false)
        {
            try
            {
                // The correlation scope covers the first image check and the normal enrollment
                // attempt; the second image check further down runs outside it.
                using (this.logger.BeginCorrelationIdScope())
                {
                    // If Image case is not set then proceed further
                    if (await this.IsImageModeSetAsync().ConfigureAwait(false))
                    {
                        this.logger.LogInformation("Handling image enrollment.");
                        // Image mode takes over completely: no mode is computed, no UI is
                        // launched, and this path does not set AgentEnrolledEvent even when
                        // handleAgentEnrolledEvent is true.
                        return await this.HandleImageCaseEnrollmentAsync().ConfigureAwait(false);
                    }

                    EnrollmentType enrollmentMode = await this.GetEnrollmentTypeAsync().ConfigureAwait(false);
                    this.logger.LogInformation("Hub Fresh Enrollment started.");

                    // Initialize UI
                    if (enrollmentMode == EnrollmentType.UserInterface)
                    {
                        // The UI is launched before registration starts; in silent mode no UI is
                        // started at all.
                        await this.uiInitializationHandler.LaunchHubUiAsync(new LaunchParameters()).ConfigureAwait(false);
                    }

                    // Launch Enrollment Service
                    if (await this.LaunchHubRegistrationAsync(enrollmentMode).ConfigureAwait(false))
                    {
                        this.logger.LogInformation("Hub Fresh Enrollment Complete.");

                        // Notify other session for successful enrollment if needed.
                        if (handleAgentEnrolledEvent)
                        {
                            this.logger.LogInformation(message: "AgentEnrolledEvent set by fresh enrollment handler.");
                            // Set only when the caller asks for it. LaunchEnrollmentRetryAsync
                            // passes false and sets the event itself, so one successful retry
                            // signals the event once.
                            this.taskScheduler.AgentEnrolledEvent.Set();
                        }

                        return true;
                    }
                }

                // For Image case
                if (await this.IsImageModeSetAsync().ConfigureAwait(false))
                {
                    this.logger.LogInformation("Handling image enrollment. 2");
                    return await this.HandleImageCaseEnrollmentAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed while Handling Fresh Enrollment");
            }

            this.logger.LogError("Enrollment did not complete.");

            // False covers a failed registration, lock contention, and any exception, which is
            // logged above.
            return false;
        }

        /// <summary>
        /// Launches silent enrollment Resilience flow.
        /// </summary>
        /// <returns>status of successful enrollment.</returns>
        public Task<bool> LaunchSilentEnrollmentResilienceAsync()
        {
            try
            {
                this.logger.LogInformation("Hub Silent Enrollment Resilience started.");
                // The task is returned without awaiting it, so this catch only sees exceptions
                // raised while starting the call. LaunchHubRegistrationAsync catches and logs its
                // own errors and resolves to false instead.
                return this.LaunchHubRegistrationAsync(EnrollmentType.Silent);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed while Launching Silent Enrollment Resilience");
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Entry point for IPC messages from other processes.
        /// </summary>
        /// <param name="ipcRequest">Ipc messages from other processes like from Service.</param>
        /// <param name="cancellation">Cancels operation.</param>
        /// <returns>Returns IPC Response.</returns>
        private Task<IpcResponse> MessageProvider_OnMessageAsync(IpcEntity ipcRequest, CancellationToken cancellation)
        {
            switch (ipcRequest?.IpcTypes)
            {
                case IpcTypes.RetryFreshEnrollment:
                    // The retry runs on the thread pool and the reply is sent at once, so
                    // "Success" means the retry was started, not that enrollment succeeded. The
                    // token can only stop the task from starting; it does not cancel a retry
                    // already running.
                    Task.Run(this.LaunchEnrollmentRetryAsync, cancellation).Forget();
                    return Task.FromResult(new IpcResponse { Response = "Success" });

                case IpcTypes.StepUpEnrollment:
                    // Unlike the retry, this reply waits for the step-up handler to finish.
                    return this.HandleStepUpEnrollmentIpcAsync(ipcRequest, cancellation);

                default:
                    // Unknown types get a null response, as does a null request, because
                    // ipcRequest?.IpcTypes is then null.
                    return Task.FromResult((IpcResponse)null);
            }
        }

        /// <summary>
        /// Handles <see cref="IpcTypes.StepUpEnrollment"/> requests. Returns a reply containing
        /// the <see cref="StepUpEnrollmentResult"/>.
        /// </summary>
        private async Task<IpcResponse> HandleStepUpEnrollmentIpcAsync(IpcEntity ipcRequest, CancellationToken cancellation)
        {
            using (this.logger.BeginCorrelationIdScope())
            {
                StepUpEnrollmentRequest request;
                try
                {
                    // A null request object yields a null request, which is passed on to the
                    // step-up handler rather than treated as a parse failure. Only an exception
                    // thrown while parsing takes the InvalidPayload branch.
                    request = ParseStepUpRequest(ipcRequest?.RequestObject);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to parse StepUpEnrollment IPC payload.");
                    StepUpEnrollmentResult invalid = await this.stepUpEnrollmentHandler
                        .ReportFailureAsync(StepUpEnrollmentFailureReason.InvalidPayload)
                        .ConfigureAwait(false);
                    // The flag is true here, just as it is below when result.Success is false, and
                    // the handler's failure result still travels as the payload.
                    return new IpcResponse(true, invalid);
                }

                StepUpEnrollmentResult result = await this.stepUpEnrollmentHandler
                    .HandleStepUpEnrollmentAsync(request, cancellation)
                    .ConfigureAwait(false);

                // The flag is the inverse of success, and the full result goes back to the IPC
                // caller either way.
                return new IpcResponse(!result.Success, result);
            }
        }

        private static StepUpEnrollmentRequest ParseStepUpRequest(object requestObject)
        {
            if (requestObject == null)
            {
                return null;
            }

            if (requestObject is StepUpEnrollmentRequest typed)
            {
                return typed;
            }

            // Any other object is rendered with ToString and parsed as JSON, so it must render as
            // the request's JSON text. Malformed text throws, and the caller turns that into
            // InvalidPayload.
            return JsonConvert.DeserializeObject<StepUpEnrollmentRequest>(requestObject.ToString());
        }

        /// <summary>
        /// Launches the HubAgent to perform the fresh enrollment.
        /// </summary>
        private async Task LaunchEnrollmentRetryAsync()
        {
            // Retries only when the agent is not yet initialized; otherwise the request is
            // accepted but nothing runs.
            if (!await this.unifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false))
            {
                this.logger.LogInformation("Retrying fresh enrollment.");

                // Continue with enrollment
                if (await this.HandleFreshEnrollmentAsync(handleAgentEnrolledEvent: false).ConfigureAwait(false))
                {
                    // Notify other session for successful enrollment if needed.
                    this.logger.LogInformation(message: "AgentEnrolledEvent set by retry handler.");
                    // When the retried enrollment fails, nothing further is signalled or logged
                    // here beyond what HandleFreshEnrollmentAsync already logged.
                    this.taskScheduler.AgentEnrolledEvent.Set();
                }
            }
        }

        /// <summary>
        /// This only valid from Windows Image case
        /// </summary>
        private async Task<bool> HandleImageCaseEnrollmentAsync()
        {
            using (this.logger.BeginCorrelationIdScope())
            {
                try
                {
                    this.logger.LogInformation("Image Case Enrollment Started");

                    // Zero timeout: if any enrollment already holds the lock, this returns false
                    // immediately instead of waiting.
                    if (!await EnrollmentLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
                    {
                        this.logger.LogInformation("Device Registration is already in progress.");
                        return false;
                    }

                    try
                    {
                        this.logger.LogInformation("Checking for Enrollment Certificate");

                        // Keep checking until the MDM enrollment certificate is available.
                        while (string.IsNullOrEmpty(this.dmEnrollmentHandler.GetEnrollmentCertificateSubject()))
                        {
                            this.logger.LogInformation("No enrollment certificate found. Will retry in 10 seconds.");
                            // Polls every 10 seconds with no upper bound while holding
                            // EnrollmentLock. Until a certificate subject appears, every other
                            // registration attempt in the process fails fast with "already in
                            // progress".
                            await Task.Delay(10 * 1000).ConfigureAwait(false);
                        }
                            
                        this.logger.LogInformation("Enrollment Certificate found.");
                    }
                    finally
                    {
                        // Released before registration because LaunchHubRegistrationAsync takes
                        // the same non-reentrant lock; still holding it would make that call
                        // return false.
                        EnrollmentLock.Release();
                    }
                 
                    this.logger.LogInformation("Hub Image Case Enrollment started.");
                    // Image devices always register silently, whatever the silent setting or DM
                    // state. Another caller can take the lock between the release above and this
                    // call, in which case this returns false.
                    if (await this.LaunchHubRegistrationAsync(EnrollmentType.Silent).ConfigureAwait(false))
                    {
                        this.logger.LogInformation("Hub Image Case Enrollment Complete.");

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Image case enrollment failed");
                }

                return false;
            }
        }

        /// <summary>
        /// Launches Hub Registration process at Silent Mode or UI Mode.
        /// </summary>
        /// <param name="enrollmentType">Mode of Enrollment.</param>
        /// <returns>eEnrollment Result.</returns>
        private async Task<bool> LaunchHubRegistrationAsync(EnrollmentType enrollmentType)
        {
            // Stays null when EnrollDeviceAsync throws, which makes the outcome false and leaves
            // the warning's error fields null.
            Common.FuncResult.Result enrollmentResult = null;

            try
            {
                if (!await EnrollmentLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
                {
                    this.logger.LogInformation("Device Registration is already in progress.");
                    return false;
                }

                try
                {
                    using (this.logger.BeginLogFileScope("DeviceEnrollment"))
                    {
                        // UI mode collects input through the UI handler; every other type,
                        // including Silent, uses the silent handler.
                        IHandleEnrollmentInput enrollmentInputHandler = enrollmentType == EnrollmentType.UserInterface ? this.uiEnrollmentInputHandler : this.silentEnrollmentInputHandler;
                        enrollmentResult = await this.enrollmentService.EnrollDeviceAsync(enrollmentInputHandler).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Released in finally so that an enrollment which throws cannot leave the
                    // process reporting registration in progress forever.
                    EnrollmentLock.Release();
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Device Registration Failed.");
            }

            // A null result from a thrown exception counts as failure.
            if (enrollmentResult?.IsSuccess ?? false)
            {
                this.logger.LogInformation(message: "Device Registration Completed Successfully");
            }
            else
            {
                this.logger.LogWarning(
                    "Device Registration Result : {result}, ErrorCode: {ErrorCode}, Reason: {Reason}",
                    enrollmentResult.To<string>(),
                    enrollmentResult?.ErrorInfo?.ErrorCode,
                    enrollmentResult?.ErrorInfo?.Reason);
            }

            return enrollmentResult?.IsSuccess ?? false;
        }

        /// <summary>
        /// Returns true only when IsSet reports the image-scenario setting as set; a null IsSet
        /// outcome or any exception gives false.
        /// </summary>
        private async Task<bool> IsImageModeSetAsync()
        {
            bool isImageMode = false;

            try
            {
                // Check for image case
                bool? isWindowsImageScenario = Convert.ToString((await this.agentSettingBusiness.GetSettingsAsync("isWindows8ImageScenario").ConfigureAwait(false))?.Value)?.IsSet();
                if (isWindowsImageScenario.HasValue && isWindowsImageScenario.Value)
                {
                    this.logger.LogDebug(message: "Image case set. Launching enrollment for Image mode.");
                    isImageMode = true;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to fetch Image case details.");
            }

            return isImageMode;
        }
    }
}
