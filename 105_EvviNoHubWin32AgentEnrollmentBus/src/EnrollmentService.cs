/*
 * Runs a device enrollment as a chain of steps, starting from the preparation step supplied by the
 * step factory. Each step is executed, its status is published, and on success the chain follows
 * NextStepHandler. On failure, HandleEnrollmentFailureAsync either stops the chain by marking the
 * current step last, or tells the UI and restarts from a new preparation step; two error codes
 * also uninstall the agent. The input handler passed in is carried onto every restarted
 * preparation step, so silent or UI behaviour persists across retries.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    using VELVEREN.Win32.Utilities.GenericHelper;
    using ClientCommunication;
    using Common.FuncResult;
    using Common.Util;
    using DataFeeder.Abstract;
    using Entity;
    using Execution.Abstract;
    using HubApi.Enrollment;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Handles enrollment service.
    /// </summary>
    public class EnrollmentService
    {
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IHelper helper;
        private readonly ILogger<EnrollmentService> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentService" /> class.
        /// </summary>
        public EnrollmentService(IHandlePostEnrollmentUi handlePostEnrollmentUi, IEnrollmentStepFactory enrollmentStepFactory, IHelper helper, ILogger<EnrollmentService> logger)
        {
            handlePostEnrollmentUi.NotNull(nameof(handlePostEnrollmentUi));
            enrollmentStepFactory.NotNull(nameof(enrollmentStepFactory));
            helper.NotNull(nameof(helper));
            logger.NotNull(nameof(logger));
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.EnrollmentStepFactory = enrollmentStepFactory;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the enrollmentStepFactory instance.
        /// </summary>
        public IEnrollmentStepFactory EnrollmentStepFactory { get; }

        /// <summary>
        /// Handles Device enrollment.
        /// </summary>
        /// <param name="enrollmentInputHandler">Enrollment input format as per enrollment type.</param>
        /// <returns>Result Indicating success or failure.</returns>
        public async Task<Common.FuncResult.Result> EnrollDeviceAsync(IHandleEnrollmentInput enrollmentInputHandler)
        {
            enrollmentInputHandler.NotNull("EnrollmentInputHandler");
            // Only this first step is given the input handler here; restarted preparation steps
            // get it in HandleEnrollmentFailureAsync.
            IHandleEnrollmentStep currentEnrollmentStep = this.EnrollmentStepFactory.GetEnrollmentStepHandler(Entity.EnrollmentStep.PreparationStep);
            currentEnrollmentStep.EnrollmentInputHandler = enrollmentInputHandler;
            Common.FuncResult.Result stepResult = Common.FuncResult.Result.Ok();
            Common.FuncResult.Result result;
            do
            {
                // The initial Ok is always overwritten because a do-while body runs at least once,
                // so the method returns the result of the last step it executed.
                result = await currentEnrollmentStep.Execute().ConfigureAwait(false);
                stepResult = result;

                // Update user about enrollment status.
                currentEnrollmentStep.PublishStepStatus(stepResult);

                // Success moves to NextStepHandler. Failure replaces the current step with what
                // HandleEnrollmentFailureAsync returns: either the same step flagged last or a
                // fresh preparation step.
                await stepResult.OnSuccess(() =>
                {
                    // Move to next step.
                    currentEnrollmentStep = currentEnrollmentStep.NextStepHandler;

                }).OnFailureAsync(async () =>
                {
                    currentEnrollmentStep = await this.HandleEnrollmentFailureAsync(stepResult, currentEnrollmentStep).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            while (!currentEnrollmentStep.IsLastStep);

            // The loop tests IsLastStep after moving, so a step that is already flagged last when
            // reached is never executed. For example, if A succeeds and its NextStepHandler B has
            // IsLastStep true, the method returns A's result. Restarts from preparation have no
            // retry limit.
            return stepResult;
        }

        private async Task<IHandleEnrollmentStep> HandleEnrollmentFailureAsync(Common.FuncResult.Result stepResult, IHandleEnrollmentStep enrollmentStepHandler)
        {
            try
            {
                Common.Error.HubErrorResponse errorRes = stepResult.Error as Common.Error.HubErrorResponse;
                // Falls back to ENROLLMENT_FAILED when the error is not a HubErrorResponse; for
                // example, a null error gives that code and an empty message to the UI.
                int errorCode = errorRes?.ErrorCode ?? (int)Common.Error.ErrorCode.ENROLLMENT_FAILED;

                if (errorRes != null)
                {
                    if (errorRes.ErrorMessage == Common.Error.ErrorCode.TENANT_LICENSE_MISSING.ToString())
                    {
                        // errorCode was read above, so the checks below in this call still use the
                        // original code; only the error object changes.
                        errorRes.ErrorCode = (int)Common.Error.ErrorCode.TENANT_LICENSE_MISSING;
                    }
                }

                // These error codes are fatal failures: the agent is uninstalled.
                if (errorCode == 2024 || errorCode == 2025)
                {
                    // Codes 2024 and 2025 uninstall the agent and end the loop by flagging the
                    // current step as last, without sending a failure message to the UI.
                    this.UninstallWindowsAgent();
                    enrollmentStepHandler.IsLastStep = true;
                    return enrollmentStepHandler;
                }
                else if ((enrollmentStepHandler.EnrollmentInputHandler is DataFeeder.Implementation.SilentEnrollmentInputHandler)|| errorCode == (int)Common.Error.ErrorCode.APP_INSTALL_API_UNAVAILABLE || errorCode == (int)Common.Error.ErrorCode.HUB_AGENT_DOWNLOAD_FAILED)
                {
                    // Exit enrollment if silent mode enrollment.
                    enrollmentStepHandler.IsLastStep = true;
                    // Silent enrollments, plus APP_INSTALL_API_UNAVAILABLE and
                    // HUB_AGENT_DOWNLOAD_FAILED in any mode, stop without a UI message, and
                    // EnrollDeviceAsync returns the failing step's result.
                    return enrollmentStepHandler;
                }

                if (errorRes == null)
                {
                    this.logger.LogWarning(message: "Error Response received is null.");
                }

                // Only UI-mode failures with other codes reach this point: the UI is told
                // enrollment failed, and the method then falls through to the restart.
                await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", new HubApi.Enrollment.EnrollmentRequest { Step = HubApi.Enrollment.EnrollmentStep.Failed, CachedData = new EnrollmentData { ErrorMessage = errorRes != null ? errorRes.ErrorMessage : string.Empty, ErrorCode = errorCode } }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception in HandleEnrollmentFailureAsync.");
            }

            // Also reached after any exception above, so an exception in the uninstall or stop
            // branches leads to a restart rather than a stop. Copying the input handler keeps the
            // restarted chain in the same mode.
            IHandleEnrollmentStep enrollmentStep = this.EnrollmentStepFactory.GetEnrollmentStepHandler(Entity.EnrollmentStep.PreparationStep);
            enrollmentStep.EnrollmentInputHandler = enrollmentStepHandler.EnrollmentInputHandler;
            return enrollmentStep;
        }

        /// <summary>
        /// Uninstalls windows agent.
        /// </summary>
        private void UninstallWindowsAgent()
        {
            this.logger.LogWarning(message: "Hub is being uninstalled because Server mode enrollment is not possible due to license missing or Feature Flag missing on UEM.");
            // The uninstall is requested through the helper by the program's display name.
            this.helper.UninstallProgram("EvviNo Intelligent Hub Installer");
        }
    }
}
