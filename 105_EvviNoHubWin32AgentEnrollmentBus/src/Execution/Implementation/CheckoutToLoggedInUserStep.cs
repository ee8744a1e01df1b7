/*
 * Finishes enrollment for staged devices by handing the device over to the logged-on user. When
 * the stored staging mode is Staged and the enrollment user has not yet been identified, Execute
 * starts background reassignment attempts without awaiting them, saves the current user's SID as
 * "stagingUserSid", and asks the reassignment handler to move the device to that user. Whether
 * reassignment succeeds, fails or is skipped, it queues EnrollmentComplete with a Success status;
 * only an exception produces a Checkout_Failed result. No step status is published.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;
using EvviNo.Hub.Win32Agent.Reassignment;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using static LanvaRen.UEM.DesiredStateManagement.Entity.StringExtensions;
using HubErrorResponse = EvviNo.Hub.Win32Agent.Common.Error.HubErrorResponse;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class CheckoutToLoggedInUserStep : EnrollmentStepHandler
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHelper helper;
        private readonly IHandleReassignment reassignmentHandler;
        private readonly ILogger<CheckoutToLoggedInUserStep> logger;
        private readonly IReassignmentResilienceHandler deviceReassignmentHandler;

        public CheckoutToLoggedInUserStep(
            ISerializer serializer,
            IAgentSettingBusiness agentSettingBusiness,
            IHelper helper,
            IHandleReassignment reassignmentHandler,
            IEnrollmentStatusManager enrollmentStatusManager,
            ILogger<CheckoutToLoggedInUserStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory,
            IReassignmentResilienceHandler deviceReassignmentHandler) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            // The serializer passed to the base class is the only dependency that is not checked
            // here.
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(reassignmentHandler, nameof(reassignmentHandler));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(deviceReassignmentHandler, nameof(deviceReassignmentHandler));

            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.reassignmentHandler = reassignmentHandler;
            this.logger = logger;
            this.deviceReassignmentHandler = deviceReassignmentHandler;
        }

        /// <summary>
        /// Reassignment failures and non-staged devices are only logged; both still end in a
        /// successful EnrollmentComplete response.
        /// </summary>
        public override async Task<Result> Execute()
        {
            var step = EnrollmentStep.CheckoutToLoggedInUser.GetName();
            this.logger.LogInformation("{stepName}: STARTED Executing", step);
            try
            {
                // A missing staging mode setting counts as NotStaged.
                var stagingModeString = await agentSettingBusiness.GetSettingsAsync(AgentSettingsConstants.StagingMode)
                    .ConfigureAwait(false);

                // int.Parse throws on a non-numeric stored value, which leads to the catch and a
                // Checkout_Failed result.
                var currentStagingMode =
                    stagingModeString != null ? (EnrollmentStagingMode)int.Parse(stagingModeString.Value)
                    : EnrollmentStagingMode.NotStaged;

                // Only the Staged mode is a candidate for checkout; every other mode goes to the
                // error log branch.
                var isCheckoutMode = currentStagingMode == EnrollmentStagingMode.Staged;

                if (isCheckoutMode)
                {
                    // Checkout is skipped once the enrollment user is identified; a missing flag
                    // defaults to false, which keeps checkout on.
                    isCheckoutMode = !(await agentSettingBusiness.GetSettingAsync("isEnrollmentUserIdentified", false).ConfigureAwait(false));
                }

                // Reassignment attempts start first and are not awaited, so they run alongside the
                // SID save and the direct reassignment below.
                if (isCheckoutMode)
                {
                    // Start the Reassignment Attempts
                    deviceReassignmentHandler.StartReassignmentAttemptsAsync(Trigger.CheckoutUser, CancellationToken.None).Forget();

                    // Override current logged-in user for reassignment
                    await this.agentSettingBusiness.SaveAgentSettingAsync(
                            new AgentSettingModel
                            {
                                Key = "stagingUserSid",
                                Value = await this.helper.GetCurrentUserSidAsync()
                                    .ConfigureAwait(false)
                            })
                        .ConfigureAwait(false);

                    // The staging user SID has been saved by this point, before the reassignment
                    // call.
                    this.logger.LogDebug("Reassigning device to logged-on user.");
                    // A false result is logged but does not fail the step.
                    var hasDeviceBeenReassigned = await this.reassignmentHandler.ReassignDeviceToCurrentUserAsync()
                        .ConfigureAwait(false);

                    if (hasDeviceBeenReassigned)
                    {
                        this.logger.LogDebug("Device reassigned to end user.");
                    }
                    else
                    {
                        this.logger.LogError("Device reassignment failed.");
                    }
                }
                else
                {
                    // Logged as an error, yet the step still completes successfully.
                    this.logger.LogError("Checkout request failed. User should be marked for staging" +
                        " for checkout.");
                }

                // Unlike the challenge step, the header carries the current session id.
                var checkoutUserStepResponse = new EnrollmentResponse
                {
                    Header = new EnrollmentHeader { SessionId = ServerStepData.SessionId },
                    Status = new EnrollmentStatus
                    {
                        Code = EnrollmentStepStatus.Success
                    },
                    NextStep = new EnrollmentNextStep { Type = EnrollmentStep.EnrollmentComplete }
                };

                return await this.PrepareNextStepAsync(this.Serializer.Serialize(checkoutUserStepResponse)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The result of LogErrorInformation is discarded; the caller gets a
                // Checkout_Failed error with the exception text as details.
                this.LogErrorInformation(EnrollmentStep.CheckoutToLoggedInUser.GetName(), e);
                return Result.Fail(HubErrorResponse.Create(ErrorCode.Checkout_Failed.GetVal(),
                    ErrorCode.Checkout_Failed.GetFriendlyErrMsg(),
                    EnrollmentStep.CheckoutToLoggedInUser.GetName(), e.ToString(), ""));
            }
            finally
            {
                // Runs on the success path and the exception path alike.
                this.logger.LogInformation("{stepName}: ENDED Executing", step);
            }
        }

        /// <summary>
        /// Empty override, so this step's result is never published.
        /// </summary>
        public override void PublishStepStatus(Result result)
        {
        }
    }
}
