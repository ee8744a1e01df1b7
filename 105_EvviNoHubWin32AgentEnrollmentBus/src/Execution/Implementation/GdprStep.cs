/*
 * Collects the user's privacy and analytics consent and then moves to EnrollmentComplete. Execute
 * builds its own ServerStepData from local agent settings (ShowPrivacyScreen, CollectAnalytics and
 * PrivacyLink) instead of using data from the server. Staging users, and a configuration where
 * both pages are off, go straight to EnrollmentComplete. Otherwise the input handler gathers the
 * answers, and any answer that was given is saved under a key tied to the active user's SID. On an
 * exception the step logs, ends the flow as its own last step and returns Ok, and
 * PublishStepStatus is left empty.
 */
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    ///     Class handles Gdpr Step Methods
    /// </summary>
    public class GdprStep : EnrollmentStepHandler
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHandleRegistrationStatus registrationStatus;
        private readonly IUserMapProvider userMapProvider;
        private readonly ILogger<GdprStep> logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GdprStep" /> class.
        /// </summary>
        public GdprStep(IAgentSettingBusiness agentSettingBusiness, ISerializer serializer, IHandleRegistrationStatus registrationStatus, IUserMapProvider userMapProvider,
            ILogger<GdprStep> logger, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(registrationStatus, nameof(registrationStatus));

            this.agentSettingBusiness = agentSettingBusiness;
            this.registrationStatus = registrationStatus;
            this.userMapProvider = userMapProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Executes the step handled by this handler
        /// </summary>
        /// <returns>
        /// Returns the result of execution.
        /// </returns>
        public override async Task<Result> Execute()
        {
            var stepName = EnumExtensions.GetName(EnrollmentStep.GDPRStep);
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                var userSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
                logger.LogDebug("Current user sid: {userSid}", userSid);

                // Combining each name with the SID makes the consent keys per user, so different
                // users get separate IsPrivacyAccepted and IsCollectAnalyticsAllowed entries.
                var isPivacyDataAcceptedData = "IsPrivacyAccepted".GetConcatenateCompositeKey(userSid);
                var isCollectAnalyticsAllowedData = "IsCollectAnalyticsAllowed".GetConcatenateCompositeKey(userSid);

                // This replaces the inherited ServerStepData, so the input handler below receives
                // only the step name and the locally built response.
                ServerStepData = new ServerStepData
                {
                    StepName = EnrollmentStep.GDPRStep.GetName(),
                };

                // Checked before any setting is read, so staging users see neither page and no
                // consent is stored for them.
                if (await this.registrationStatus.IsStagingUserAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("GDPR Pages skipped for Staging User");
                    return await MoveToEnrollmentCompleteAsync().ConfigureAwait(false);
                }

                var privacyLink = await this.agentSettingBusiness.GetSettingsAsync("PrivacyLink").ConfigureAwait(false);
                // Both flags are read with false as the fallback, and PrivacyLink stays null when
                // GetSettingsAsync returns null.
                var nextStep = new EnrollmentNextStep()
                {
                    ShowPrivacyPage = await this.agentSettingBusiness.GetSettingAsync("ShowPrivacyScreen", false).ConfigureAwait(false),
                    CollectAnalytics = await this.agentSettingBusiness.GetSettingAsync("CollectAnalytics", false).ConfigureAwait(false),
                    PrivacyLink = privacyLink?.Value
                };

                ServerStepData.ServerResponse = new EnrollmentResponse
                {
                    NextStep = nextStep
                };

                // The input handler is skipped only when both flags are false. With
                // ShowPrivacyScreen true and CollectAnalytics false, for example, the GDPR input
                // is still requested.
                if (!nextStep.ShowPrivacyPage && !nextStep.CollectAnalytics)
                {
                    logger.LogInformation("No Page for user configured in GDPR Settings");
                    return await MoveToEnrollmentCompleteAsync().ConfigureAwait(false);
                }
                var gdprInput = await this.EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.GDPRStep, this.ServerStepData).ConfigureAwait(false) as GdprInput;

                var usageDataList = new System.Collections.Generic.List<AgentSettingModel>();
                // A null answer is left out rather than saved, and each non-null answer is stored
                // as its ToString text.
                if (gdprInput.IsAnalyticsAccepted != null)
                {
                    usageDataList.Add(new AgentSettingModel { Key = isCollectAnalyticsAllowedData, Value = gdprInput.IsAnalyticsAccepted.ToString() });
                }

                if (gdprInput.IsPrivacyAccepted != null)
                {
                    usageDataList.Add(new AgentSettingModel { Key = isPivacyDataAcceptedData, Value = gdprInput.IsPrivacyAccepted.ToString() });
                }
                // Neither answer present means an empty list, and then no save call is made.
                if (usageDataList.Count > 0)
                {
                    await this.agentSettingBusiness.SaveAgentSettingAsync(usageDataList).ConfigureAwait(false);
                }

                return await MoveToEnrollmentCompleteAsync().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                var error = HubErrorResponse.Wrap(e, stepName);
                logger.LogError(e, "Error Response:{Response}", error.ToString());
                // Errors do not fail enrollment. The handler becomes its own next step and is
                // marked last, and the failure shows only in the log because the result is Ok.
                this.NextStepHandler = this;
                this.IsLastStep = true;
                return Result.Ok();
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }

        /// <inheritdoc />
        public override void PublishStepStatus(Result result)
        {
            /*Intentionally left blank*/
        }

        /// <summary>
        /// To move the flow to Enrollment Complete Step
        /// </summary>
        /// <returns>Result</returns>
        private System.Threading.Tasks.Task<Result> MoveToEnrollmentCompleteAsync()
        {
            // A success response built here with an empty session id and EnrollmentComplete as the
            // next step. Its serialized form goes to the base PrepareNextStepAsync, and that task
            // is returned directly.
            var enrollmentResponse = new EnrollmentResponse
            {
                Header = new EnrollmentHeader
                {
                    SessionId = string.Empty
                },
                Status = new EnrollmentStatus()
                {
                    Code = EnrollmentStepStatus.Success
                },
                NextStep = new EnrollmentNextStep
                {
                    Type = EnrollmentStep.EnrollmentComplete
                }
            };

            return PrepareNextStepAsync(Serializer.Serialize(enrollmentResponse));
        }
    }
}
