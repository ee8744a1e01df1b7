/*
 * Runs the device-side Step-Up enrollment and reports every outcome. A semaphore with one slot,
 * handed out as a disposable scope, keeps runs from overlapping. HandleStepUpEnrollmentAsync takes
 * the scope itself and checks session, DM and third-party state. ExecuteStepUpWithOtaTokenAsync
 * expects its caller to hold the scope already. Both paths share one core, which resolves the user
 * email, calls the native enrollment client, waits for the enrollment certificate and then records
 * the new agent behaviour. Results leave through SucceedAsync or FailAsync, which publish an event
 * when the feature flag allows it.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Win32.Unified.Diagnostic;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using VELVEREN.Win32.Agent.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    /// <summary>
    /// Device-side Step-Up enrollment: validate session and device state, fetch UPN,
    /// invoke the native client, and verify certificate delivery.
    /// </summary>
    public class StepUpEnrollmentHandler : IStepUpEnrollmentHandler
    {
        private readonly IHelper helper;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly INativeDmEnrollmentService nativeDmEnrollmentService;
        private readonly IFetchUserInfo fetchUserInfo;
        private readonly IDiagnoseDevice diagnosisHandler;
        private readonly IStepUpEnrollmentDeviceEventClient stepUpEventClient;
        private readonly IFeatureHelper featureHelper;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly ILogger<StepUpEnrollmentHandler> logger;

        /// <summary>
        /// Serializes Step-Up work on this agent so manual REST and automatic triggers cannot overlap.
        /// </summary>
        private readonly SemaphoreSlim stepUpEnrollmentSync = new SemaphoreSlim(1, 1);

        public StepUpEnrollmentHandler(
            IHelper helper,
            IDmEnrollmentHandler dmEnrollmentHandler,
            INativeDmEnrollmentService nativeDmEnrollmentService,
            IFetchUserInfo fetchUserInfo,
            IDiagnoseDevice diagnosisHandler,
            IStepUpEnrollmentDeviceEventClient stepUpEventClient,
            IFeatureHelper featureHelper,
            IEnrollmentStatusManager enrollmentStatusManager, 
            ILogger<StepUpEnrollmentHandler> logger)
        {
            this.helper = helper;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.nativeDmEnrollmentService = nativeDmEnrollmentService;
            this.fetchUserInfo = fetchUserInfo;
            this.diagnosisHandler = diagnosisHandler;
            this.stepUpEventClient = stepUpEventClient;
            this.featureHelper = featureHelper;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.logger = logger;
        }

        /// <summary>
        /// Waits for the single slot, taking the count from 1 to 0, and returns a scope whose
        /// disposal puts the slot back. A second caller waits here until then, or throws
        /// OperationCanceledException if its token is cancelled first. SemaphoreSlim is not
        /// re-entrant, so a holder that calls this again, or calls HandleStepUpEnrollmentAsync,
        /// blocks until its token is cancelled.
        /// </summary>
        public async Task<IAsyncDisposable> AcquireExclusiveStepUpScopeAsync(
            CancellationToken cancellationToken = default)
        {
            await stepUpEnrollmentSync.WaitAsync(cancellationToken).ConfigureAwait(false);
            logger.LogInformation("Step-Up enrollment: exclusive scope acquired.");
            return new ExclusiveStepUpScope(stepUpEnrollmentSync);
        }

        /// <summary>
        /// Manual path: holds the exclusive scope and checks user/DM/third-party state once at entry
        /// for a precise failure reason, then runs the shared enrollment core. The caller does not
        /// need to check eligibility before invoking.
        /// </summary>
        public async Task<StepUpEnrollmentResult> HandleStepUpEnrollmentAsync(
            StepUpEnrollmentRequest request,
            CancellationToken cancellationToken = default)
        {
            logger.LogInformation("Step-Up enrollment: STARTED.");

            // A null request or blank token fails before the scope is requested, so such a call
            // never queues behind a running enrollment; the failure event is still published.
            if (request == null || string.IsNullOrWhiteSpace(request.OtaToken))
            {
                logger.LogError("Step-Up enrollment aborted. OTA token is missing in the request payload.");
                return await FailAsync(StepUpEnrollmentFailureReason.MissingOtaToken).ConfigureAwait(false);
            }

            try
            {
                // await using releases the slot whenever the try block is left, by return or by
                // exception, so the catch handlers below run with the slot already free.
                await using var scope =
                    await AcquireExclusiveStepUpScopeAsync(cancellationToken).ConfigureAwait(false);

                // Cancellation may have been requested while this call waited for the slot.
                cancellationToken.ThrowIfCancellationRequested();

                // The order of the checks decides the reported reason when several apply: no user
                // session wins, then already DM enrolled, then third-party managed.
                if (!await helper.IsValidUserSessionAsync().ConfigureAwait(false))
                {
                    logger.LogError("Step-Up enrollment aborted. A valid interactive user session is required.");
                    return await FailAsync(StepUpEnrollmentFailureReason.NoActiveUserSession).ConfigureAwait(false);
                }

                if (dmEnrollmentHandler.CheckDmEnrollment())
                {
                    logger.LogError("Step-Up enrollment aborted. Device is already enrolled with LORDADEX MDM.");
                    return await FailAsync(StepUpEnrollmentFailureReason.AlreadyEnrolledWithLordadex).ConfigureAwait(false);
                }

                string currentEnrollmentId = dmEnrollmentHandler.GetEnrollmentGuid();
                if (dmEnrollmentHandler.IsDeviceThirdPartyManaged(currentEnrollmentId))
                {
                    logger.LogError("Step-Up enrollment aborted. Device is enrolled with a third-party MDM provider.");
                    // Unlike the two checks above, the third-party case also writes a device
                    // status report before failing.
                    diagnosisHandler.GenerateDeviceStatusReport();
                    return await FailAsync(StepUpEnrollmentFailureReason.ThirdPartyMdmEnrolled).ConfigureAwait(false);
                }

                // Returns the core's result directly; the core does its own cancellation and
                // exception handling and publishing.
                return await ExecuteStepUpWithOtaTokenCoreAsync(request.OtaToken, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // The core turns its own cancellations into results, so this catch handles
                // cancellation raised while waiting for the slot or by the check just after it.
                logger.LogWarning(ex, "Step-Up enrollment was cancelled while waiting for exclusive scope.");
                return await FailAsync(StepUpEnrollmentFailureReason.OperationCancelled).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Step-Up enrollment threw an unhandled exception.");
                // Any other exception, including one thrown by the session or DM checks, is
                // reported as UnhandledException along with a status report.
                diagnosisHandler.GenerateDeviceStatusReport();
                return await FailAsync(StepUpEnrollmentFailureReason.UnhandledException).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Automatic path: assumes eligibility was confirmed by the trigger and only resolves the UPN,
        /// runs the native client, and verifies the certificate. Does NOT hold the exclusive scope —
        /// the caller owns it.
        /// </summary>
        public async Task<bool> ExecuteStepUpWithOtaTokenAsync(
            string otaToken,
            CancellationToken cancellationToken = default)
        {
            // The caller must already hold the scope from AcquireExclusiveStepUpScopeAsync. Only
            // the success flag is returned, because the core has already published the failure
            // reason.
            var result = await ExecuteStepUpWithOtaTokenCoreAsync(otaToken, cancellationToken).ConfigureAwait(false);
            return result.Success;
        }

        /// <summary>
        /// Lets a caller that rejects the device before enrolling publish the same failure event
        /// and admin message that the enrollment paths use.
        /// </summary>
        public Task<StepUpEnrollmentResult> ReportFailureAsync(StepUpEnrollmentFailureReason reason)
        {
            return FailAsync(reason);
        }

        /// <summary>
        /// Shared body used by the manual and automatic paths. The user/DM/third-party eligibility checks
        /// have already been performed by the caller. UPN fetch failure is non-fatal (staging email fallback).
        /// </summary>
        private async Task<StepUpEnrollmentResult> ExecuteStepUpWithOtaTokenCoreAsync(
            string otaToken,
            CancellationToken cancellationToken = default)
        {
            // Repeats the token check for callers that reach the core through the public automatic
            // wrapper.
            if (string.IsNullOrWhiteSpace(otaToken))
            {
                logger.LogError("Step-Up enrollment aborted. OTA token is missing.");
                return await FailAsync(StepUpEnrollmentFailureReason.MissingOtaToken).ConfigureAwait(false);
            }

            logger.LogInformation("Step-Up enrollment: processing enrollment request.");

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // When the UPN cannot be fetched, fall back to the staging email so step-up can still proceed.
                string userEmail = (await fetchUserInfo.FetchAsync(cancellationToken).ConfigureAwait(false))
                    ?.UserEmailAddress;
                // A null result from FetchAsync and a blank address both fall back to the fixed
                // staging email, so a missing UPN does not stop the enrollment.
                if (string.IsNullOrWhiteSpace(userEmail))
                {
                    logger.LogWarning("Step-Up enrollment: UPN could not be resolved. Using staging email.");
                    userEmail = "staging@agent.example";
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The discovery URL is rebuilt from the current server name on each call rather
                // than cached.
                string stepUpDiscoveryUrl = $"https://{helper.GetServerName()}" +
                    "/deviceservices/ConnectWindowsMdmDiscovery.svc";

                logger.LogInformation(
                    "Step-Up enrollment: invoking native client against {StepUpDiscoveryUrl}.",
                    stepUpDiscoveryUrl);

                // This native call is synchronous and blocks the current thread until the client
                // returns a code.
                var code = nativeDmEnrollmentService.EnrollNativeClient(
                    userEmail,
                    otaToken,
                    stepUpDiscoveryUrl);

                // Any code other than Success fails the attempt; the code and its description are
                // logged, but the published reason is always NativeEnrollmentFailed.
                if (code != DmEnrollmentCode.Success)
                {
                    logger.LogError(
                        "Step-Up enrollment failed. Native client returned {Code} ({Description}).",
                        code,
                        code.GetDescription());
                    return await FailAsync(StepUpEnrollmentFailureReason.NativeEnrollmentFailed).ConfigureAwait(false);
                }

                // A successful native call is not enough. The certificate must also appear,
                // otherwise the attempt fails with EnrollmentCertificateNotFound and a status
                // report.
                if (!await nativeDmEnrollmentService.WaitForEnrollmentCertificateAsync(cancellationToken)
                        .ConfigureAwait(false))
                {
                    logger.LogError(
                        "Step-Up enrollment failed. Enrollment certificate was not found after registration.");
                    diagnosisHandler.GenerateDeviceStatusReport();
                    return await FailAsync(
                        StepUpEnrollmentFailureReason.EnrollmentCertificateNotFound).ConfigureAwait(false);
                }

                // The agent behaviour switches to CheckoutStepUpEnrolled only after the
                // certificate is found; if this update throws, the catch below reports
                // UnhandledException.
                await enrollmentStatusManager.UpdateAgentBehaviourAsync(
                    AgentBehaviourType.CheckoutStepUpEnrolled).ConfigureAwait(false);

                logger.LogInformation("Step-Up enrollment: COMPLETED successfully.");
                return await SucceedAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                logger.LogWarning(ex, "Step-Up enrollment was cancelled.");
                return await FailAsync(StepUpEnrollmentFailureReason.OperationCancelled).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Step-Up enrollment threw an unhandled exception.");
                diagnosisHandler.GenerateDeviceStatusReport();
                return await FailAsync(StepUpEnrollmentFailureReason.UnhandledException).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A success writes a status report before publishing, then returns the shared succeeded
        /// result.
        /// </summary>
        private async Task<StepUpEnrollmentResult> SucceedAsync()
        {
            diagnosisHandler.GenerateDeviceStatusReport();
            await PublishStepUpEventLogAsync(true, StepUpEnrollmentMessages.SuccessMessage).ConfigureAwait(false);
            return StepUpEnrollmentResult.Succeeded();
        }

        /// <summary>
        /// FailAsync writes no status report itself; the call sites that want one generate it
        /// before calling.
        /// </summary>
        private async Task<StepUpEnrollmentResult> FailAsync(StepUpEnrollmentFailureReason reason)
        {
            await PublishStepUpEventLogAsync(false, StepUpEnrollmentMessages.GetAdminMessage(reason))
                .ConfigureAwait(false);
            return StepUpEnrollmentResult.Failed(reason);
        }

        /// <summary>
        /// The feature flag is read on every publish. Publish errors are logged and swallowed so
        /// they cannot change an enrollment result, while OperationCanceledException is rethrown to
        /// the caller.
        /// </summary>
        private async Task PublishStepUpEventLogAsync(bool succeeded, string message)
        {
            try
            {
                if (!await featureHelper.IsFeatureEnabledAsync("DeviceEventPublishingFeatureFlag")
                        .ConfigureAwait(false))
                {
                    logger.LogDebug(
                        "Step-Up enrollment: skipping event publish — DeviceEventPublishing feature flag is disabled.");
                    return;
                }

                await stepUpEventClient.PublishStepUpEnrollmentAsync(succeeded, message).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to publish Step-Up enrollment event log.");
            }
        }

        /// <summary>
        /// Owns one release of the semaphore. The released field starts at 0 and becomes 1 on the
        /// first disposal.
        /// </summary>
        private sealed class ExclusiveStepUpScope : IAsyncDisposable
        {
            private readonly SemaphoreSlim semaphore;
            private int released;

            public ExclusiveStepUpScope(SemaphoreSlim semaphore)
            {
                this.semaphore = semaphore;
            }

            public ValueTask DisposeAsync()
            {
                // CompareExchange moves released from 0 to 1 only for the first DisposeAsync.
                // Later calls see 1 and skip Release, so a double disposal cannot push the count
                // past its maximum of 1, which SemaphoreSlim would reject with
                // SemaphoreFullException.
                if (Interlocked.CompareExchange(ref released, 1, 0) == 0)
                {
                    semaphore.Release();
                }

                // Release does not wait, so the disposal completes synchronously.
                return default;
            }
        }
    }

    /// <summary>
    /// Shared wording for Step-Up enrollment admin-console event-log / publish messages.
    /// </summary>
    public static class StepUpEnrollmentMessages
    {
        /// <summary>
        /// Published on success by SucceedAsync.
        /// </summary>
        public const string SuccessMessage = "Device is successfully enrolled to OMADM";

        /// <summary>
        /// Used for every failure reason that GetAdminMessage does not map to its own text.
        /// </summary>
        public const string GenericFailureMessage =
            "OMADM Enrollment failed unexpectedly. Please retry by triggering the step-up from the device list view or the device details page.";

        /// <summary>Failure message surfaced to admins.</summary>
        public static string GetAdminMessage(StepUpEnrollmentFailureReason failureReason)
        {
            // Four reasons get specific guidance. All others, such as NativeEnrollmentFailed,
            // MissingOtaToken, OperationCancelled, OtaTokenFetchFailed and UnhandledException,
            // fall to the default and return GenericFailureMessage.
            switch (failureReason)
            {
                case StepUpEnrollmentFailureReason.NoActiveUserSession:
                    return
                            "OMADM Enrollment failed as there is no active user session. Please login to try again.";
                case StepUpEnrollmentFailureReason.AlreadyEnrolledWithLordadex:
                    return "Device is already enrolled to EvviNo";
                case StepUpEnrollmentFailureReason.ThirdPartyMdmEnrolled:
                    return
                            "Device is currently enrolled to a third-party MDM. Unenroll the device from the existing MDM provider (Settings → Accounts → Access work or school) and retry.";
                case StepUpEnrollmentFailureReason.EnrollmentCertificateNotFound:
                        return
                                "OMADM Enrollment failed due to certificate delivery failure. Please retry by triggering the step-up from the device list view or the device details page.";

                default:
                    return GenericFailureMessage;
            }
        }
    }
}
