using Core.Business;
using Core.Provider;
using HubApiEnrollment = EvviNo.Hub.HubApi.Enrollment;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    /// <summary>
    /// This class contains properties and methods which are used to get the details for ValidateGroupIdentifier input.
    /// </summary>
    public class ValidateGroupIdentifierInputHandler : IHandleStepInput
    {
        /// <summary>
        /// The agent setting business
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The handle post enrollment user interface
        /// </summary>
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// Indicates whether the Image scenario was selected in the enrollment user interface.
        /// </summary>
        private bool isImageModeSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateGroupIdentifierInputHandler" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agent setting business.</param>
        /// <param name="handlePostEnrollmentUi">The handle post enrollment user interface.</param>
        /// <exception cref="ArgumentNullException">
        /// Agent Setting business should not be null.
        /// or
        /// Handle post enrollment user interface should not be null.
        /// </exception>
        public ValidateGroupIdentifierInputHandler(IAgentSettingBusiness agentSettingBusiness, IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            this.agentSettingBusiness = agentSettingBusiness;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        /// <summary>
        /// Gets the Step Input from database asynchronous.
        /// </summary>
        /// <param name="serverStepData">The server step data.</param>
        /// <returns>An instance of <see cref="StepInput" /> containing the inputs for ValidateGroupIdentifier step.</returns>
        /// <exception cref="SilentParameterAbsentException">Thrown when the LGName setting is not present.</exception>
        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            var settingModel = await agentSettingBusiness.GetSettingsAsync("silentenrollment.lgname").ConfigureAwait(false);

            if (settingModel is null || string.IsNullOrWhiteSpace(settingModel.Value))
            {
                throw new SilentParameterAbsentException("LGName not provided");
            }

            return new ValidateGroupIdentifierInput
            {
                StepName = EnrollmentStep.ValidateGroupIdentifier.GetName(),
                GroupIdentifier = settingModel.Value,
                Captcha = string.Empty,
                Email = string.Empty,
            };
        }

        /// <summary>
        /// Gets the Step Input from UI.
        /// </summary>
        /// <param name="serverStepData">The server step data.</param>
        /// <returns>An instance of <see cref="StepInput" /> containing the inputs for ValidateGroupIdentifier step.</returns>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            string errorMessage = string.Empty;

            if (serverStepData?.ServerResponse != null && serverStepData.ServerResponse.Status.Code != EnrollmentStepStatus.Success)
            {
                errorMessage = serverStepData.ServerResponse.Status.Notification;
            }

            var hubEnrollment = new HubApiEnrollment.EnrollmentRequest()
            {
                Step = HubApiEnrollment.EnrollmentStep.AutoDiscovery,
                CachedData = new HubApiEnrollment.EnrollmentData()
                {
                    ErrorMessage = errorMessage,
                },
            };

            HubApiEnrollment.EnrollmentResponse hubApiResponse =
                await handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", hubEnrollment).ConfigureAwait(false);

            await SaveAdvancedSettingsAsync(hubApiResponse).ConfigureAwait(false);

            if (isImageModeSelected)
            {
                return new ValidateGroupIdentifierInput
                {
                    IsImageModeSelected = isImageModeSelected,
                };
            }

            if (hubApiResponse.Step == HubApiEnrollment.EnrollmentStep.AutoDiscovery)
            {
                return new ValidateGroupIdentifierInput
                {
                    StepName = EnrollmentStep.AutoDiscovery.GetName(),
                    ServerName = string.Empty,
                    GroupIdentifier = string.Empty,
                    Captcha = string.Empty,
                    Email = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Email),
                };
            }
            else
            {
                return new ValidateGroupIdentifierInput
                {
                    StepName = EnrollmentStep.ValidateGroupIdentifier.GetName(),
                    ServerName = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Server),
                    GroupIdentifier = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Lg),
                    Captcha = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Captcha),
                };
            }
        }

        /// <summary>
        /// Saves advanced settings like proxy and image WIM settings.
        /// </summary>
        /// <param name="response">The hub API enrollment response.</param>
        /// <returns>Awaitable Task.</returns>
        private async Task SaveAdvancedSettingsAsync(HubApiEnrollment.EnrollmentResponse response)
        {
            await response.SaveProxySettingsAsync(agentSettingBusiness).ConfigureAwait(false);

            await SaveImageSettingAsync(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves WIM setting for Image scenario.
        /// </summary>
        /// <param name="response">The hub API enrollment response.</param>
        /// <returns>Awaitable Task.</returns>
        private async Task SaveImageSettingAsync(HubApiEnrollment.EnrollmentResponse response)
        {
            string imageSetting = response.GetDataFromResponse(HubApiEnrollment.EnrollmentField.ImageSetup);

            if (!string.IsNullOrWhiteSpace(imageSetting) && bool.Parse(imageSetting))
            {
                await agentSettingBusiness.SaveAgentSettingAsync(
                    new Core.Model.AgentSettingModel
                    {
                        Key = "isWindows8ImageScenario",
                        Value = "true",
                    })
                .ConfigureAwait(false);

                await handlePostEnrollmentUi.PublishEventAsync("Evteto.Hub.CloseApp").ConfigureAwait(false);

                isImageModeSelected = true;
            }
        }
    }
}
