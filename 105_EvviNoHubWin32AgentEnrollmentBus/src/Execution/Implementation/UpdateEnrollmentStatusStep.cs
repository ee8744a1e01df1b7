/*
 * Completes enrollment on the agent side and chooses what follows. Execute refreshes the
 * enrollment user and Vidm configuration, and records from the server version whether
 * profile-status migration is needed. It then marks the agent initialized and enrolled, replaces
 * the native enrollment shortcut and deletes silent-enrollment settings. Finally it hands
 * PrepareNextStepAsync a serialized response naming CheckoutStart or Finish. Any exception along
 * the way returns a failure coded UserDetailsFetchFailed. PublishStepStatus reports Enrolled or
 * NotEnrolled to the enrollment status manager according to the result.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    using System;
    using System.Threading.Tasks;
    using Core.Business;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Common.Enums;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
    using EvviNo.Hub.Win32Agent.Common.Error;
    using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
    using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RegistrationStatus;
    using VELVEREN.Win32.Utilities.SilentEnrollmentHelper;
    using VELVEREN.Win32.Utilities.UserInfo;
    using EvviNo.Hub.Win32Agent.Common.Serializer;
    using VELVEREN.Win32.Utilities.RegistryManager;

    /// <summary>
    /// Implementation of the Enrollment mode step with the Common Agent.
    /// </summary>
    public class UpdateEnrollmentStatusStep : EnrollmentStepHandler
    {
        private readonly IFetchUserInfo fetchUserInfo;
        private readonly IHandleEnrollmentMode enrollmentModeHandler;
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly ISilentEnrollmentHelper silentEnrollmentHelper;
        private readonly ILogger<UpdateEnrollmentStatusStep> logger;
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateEnrollmentStatusStep" /> class.
        /// </summary>
        /// <param name="helper">The Helper.</param>
        /// <param name="agentSettingsBusiness">The Agent Settings Business.</param>
        /// <param name="registrationStatusHandler">The Registration Status Handler.</param>
        /// <param name="silentEnrollmentHelper">The instance of <see cref="ISilentEnrollmentHelper"/></param>
        /// <param name="fetchUserInfo">The instance of <see cref="IFetchUserInfo"/></param>
        /// <param name="enrollmentModeHandler">The instance of <see cref="IHandleEnrollmentMode"/></param>
        /// <param name="logger">log interface</param>
        /// <param name="serializer">instance of serializer</param>
        /// <param name="enrollmentStepFactory">step factory</param>
        /// <param name="enrollmentStatusManager">The instance of <see cref="IEnrollmentStatusManager"/></param>
        /// <param name="registryManager">Registry Manager</param>
        public UpdateEnrollmentStatusStep(
            IHelper helper,
            IAgentSettingBusiness agentSettingsBusiness,
            IHandleRegistrationStatus registrationStatusHandler,
            ISilentEnrollmentHelper silentEnrollmentHelper,
            IFetchUserInfo fetchUserInfo,
            IHandleEnrollmentMode enrollmentModeHandler,
            ILogger<UpdateEnrollmentStatusStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager,
            IRegistryManager registryManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            // Each injected dependency except the logger and those passed to the base handler is
            // checked with Enforce.NotNull before being stored.
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(agentSettingsBusiness, nameof(agentSettingsBusiness));
            Enforce.NotNull(registrationStatusHandler, nameof(registrationStatusHandler));
            Enforce.NotNull(silentEnrollmentHelper, nameof(silentEnrollmentHelper));
            Enforce.NotNull(fetchUserInfo, nameof(fetchUserInfo));
            Enforce.NotNull(enrollmentModeHandler, nameof(enrollmentModeHandler));
            Enforce.NotNull(registryManager, nameof(registryManager));
            this.helper = helper;
            this.agentSettingsBusiness = agentSettingsBusiness;
            this.registrationStatusHandler = registrationStatusHandler;
            this.silentEnrollmentHelper = silentEnrollmentHelper;
            this.fetchUserInfo = fetchUserInfo;
            this.enrollmentModeHandler = enrollmentModeHandler;
            this.logger = logger;
            this.registryManager = registryManager;
        }

        /// <summary>
        /// Executes the Step.
        /// </summary>
        /// <returns>Returns success/failure result after executing the step.</returns>
        public override async Task<EvviNo.Hub.Win32Agent.Common.FuncResult.Result> Execute()
        {
            string step = EnrollmentStep.UpdateEnrollmentStatusStep.GetName();
            this.logger.LogInformation("{stepName}: STARTED Executing", step);

            try
            {
                // These calls run strictly in sequence. An exception in any of them skips
                // everything after it, so the agent is then neither marked initialized nor
                // reported enrolled.
                await this.fetchUserInfo.UpdateEnrollmentUserAsync().ConfigureAwait(false);

                await this.enrollmentModeHandler.RefreshVidmConfigurationAsync().ConfigureAwait(false);

                // The boolean returned by TryParse is discarded, so an unparseable server version
                // leaves serverVersion null instead of stopping the step.
                Version.TryParse(await this.helper.GetServerVersionAsync().ConfigureAwait(false), out Version serverVersion);

                await this.agentSettingsBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "IsProfileStatusMigrationRequired",
                    Value = serverVersion < Version.Parse("20.09.0.0") ? bool.TrueString : bool.FalseString,
                }).ConfigureAwait(false);

                this.logger.LogInformation("Setting agent initialized (enrolled) to true");
                // The agent is marked initialized before the status manager is told the device is
                // enrolled.
                await this.registrationStatusHandler.SetAgentInitializedAsync(true).ConfigureAwait(false);

                // Enrolled is published here with no error code and an empty message.
                // PublishStepStatus publishes it again on success.
                this.EnrollmentStatusManager.UpdateEnrollmentStatus(null, string.Empty, EnrollmentState.Enrolled);

                // The shortcut replacement and the silent-enrollment cleanup happen only after the
                // enrolled state has been recorded.
                this.helper.ReplaceNativeEnrollmentShortcut();

                // Agent is enrolled.
                await this.silentEnrollmentHelper.DeleteSilentEnrollmentSettingsAsync().ConfigureAwait(false);

                // When the AllowCheckoutToLoggedInUser setting reads true, the flow continues to
                // CheckoutStart; otherwise it goes to Finish.
                EnrollmentStep step1 = (await this.agentSettingsBusiness.GetSettingAsync("AllowCheckoutToLoggedInUser", false).ConfigureAwait(false))
                    ? EnrollmentStep.CheckoutStart
                    : EnrollmentStep.Finish;

                // Only the session id, a Success status and the chosen next step are set, and no
                // enroll URL is carried forward.
                var enrollmentResponse = new EnrollmentResponse
                {
                    Header = new EnrollmentHeader { SessionId = this.ServerStepData.SessionId },
                    Status = new EnrollmentStatus { Code = EnrollmentStepStatus.Success },
                    NextStep = new EnrollmentNextStep { Type = step1 },
                };

                return await this.PrepareNextStepAsync(this.Serializer.Serialize(enrollmentResponse)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The base handler's error result is used only for logging and is then discarded.
                this.LogErrorInformation(EnrollmentStep.UpdateEnrollmentStatusStep.GetName(), ex);
                // Whatever the exception, the step returns UserDetailsFetchFailed with the
                // exception text attached.
                return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(
                        HubErrorResponse.Create(
                        ErrorCode.UserDetailsFetchFailed.GetVal(),
                        ErrorCode.UserDetailsFetchFailed.GetFriendlyErrMsg(),
                        EnrollmentStep.UpdateEnrollmentStatusStep.GetName(),
                        ex.ToString()));
            }
            finally
            {
                this.logger.LogInformation("{stepName}: ENDED Executing", step);
            }
        }

        /// <inheritdoc/>
        public override void PublishStepStatus(EvviNo.Hub.Win32Agent.Common.FuncResult.Result result)
        {
            try
            {
                // On success Enrolled is published again. On failure NotEnrolled is published,
                // with UserDetailsFetchFailed as the code and the error's message.
                if (result.IsSuccess)
                {
                    this.EnrollmentStatusManager.UpdateEnrollmentStatus(null, string.Empty, EnrollmentState.Enrolled);
                }
                else
                {
                    // The result's error is read as a HubErrorResponse to take its ErrorMessage.
                    var error = result.Error as HubErrorResponse;
                    this.EnrollmentStatusManager.UpdateEnrollmentStatus((int)ErrorCode.UserDetailsFetchFailed, error.ErrorMessage, EnrollmentState.NotEnrolled);
                }
            }
            catch (Exception ex)
            {
                // Publishing problems are logged and never rethrown, so they do not change the
                // step's result.
                this.logger.LogError(ex, "Failed to publish step status");
            }
        }
    }
}
