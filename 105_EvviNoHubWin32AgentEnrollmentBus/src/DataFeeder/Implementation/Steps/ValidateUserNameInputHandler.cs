/*
 * Supplies the username for the ValidateUserName enrollment step, either from stored settings
 * during silent enrollment or from the enrollment UI. The database path reads the
 * "silentenrollment.username" setting and throws SilentParameterAbsentException when it is missing
 * or empty, so silent enrollment cannot continue without a name. The interface path sends a
 * wait-screen request carrying any failure notice and the tenant URL, then takes the username from
 * the UI's reply. Both paths return a ValidateUserNameInput tagged with the same step name.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    using Core.Business;
    using Core.Model;
    using Core.Provider;
    using global::EvviNo.Hub.HubApi.Enrollment;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication;
    using global::EvviNo.Hub.Win32Agent.Common.Error.CustomException;
    using global::EvviNo.Hub.Win32Agent.Common.Util;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
    using System.Threading.Tasks;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
    using EnrollmentStep = global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.EnrollmentStep;
    using HubEnrollmentStep = global::EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

    /// <summary>
    /// Class for Validate UserName handling.
    /// </summary>
    public class ValidateUserNameInputHandler : IHandleStepInput
    {
        /// <summary>
        /// The agentSettingBusiness instance.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The handlePostEnrollmentUi instance.
        /// </summary>
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateUserNameInputHandler" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agentSettingBusiness instance.</param>
        /// <param name="handlePostEnrollmentUi">The handlePostEnrollmentUi instance.</param>
        public ValidateUserNameInputHandler(IAgentSettingBusiness agentSettingBusiness, IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            // Both collaborators are checked before assignment, since each public method depends
            // on one of them.
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));

            this.agentSettingBusiness = agentSettingBusiness;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        /// <summary>
        /// Gets data for Validation username from the DB.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // Only this one key is read. The server step data is not used on the database path.
            var usernameFromInput = await this.agentSettingBusiness.GetSettingsAsync("silentenrollment." + "username").ConfigureAwait(false);

            // A missing setting and an empty value both count as absent. A whitespace-only value
            // such as " " passes, because IsNullOrEmpty does not trim.
            if (usernameFromInput == null || string.IsNullOrEmpty(usernameFromInput.Value))
            {
                throw new SilentParameterAbsentException("Username not provided");
            }

            // At this point usernameFromInput is known to be non-null, with a non-empty Value.
            return new ValidateUserNameInput()
            {
                StepName = EnrollmentStep.ValidateUserName.GetName(),
                Username = usernameFromInput.Value
            };
        }

        /// <summary>
        /// Gets data for Validation username.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            // Only ServerResponse is checked. Status and NextStep are then read without their own
            // checks.
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));

            var errorMessage = string.Empty;
            // A failed previous round passes its notification to the UI. A successful round sends
            // an empty message.
            if (serverStepData.ServerResponse.Status.Code != EnrollmentStepStatus.Success)
            {
                errorMessage = serverStepData.ServerResponse.Status.Notification;
            }

            // The request names the ShowWaitScreen hub step, yet the reply is still read for a
            // UserName field.
            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = HubEnrollmentStep.ShowWaitScreen,
                CachedData = new EnrollmentData() { ErrorMessage = errorMessage }
            };

            // AddTenantUrl reads NextStep and must run before SendMessageAsync, because the
            // request object is what gets sent.
            enrollmentRequest.AddTenantUrl(serverStepData.ServerResponse.NextStep);
            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(false);

            // The username is taken directly from the reply's UserName field, with no emptiness
            // check, unlike the database path.
            return new ValidateUserNameInput()
            {
                StepName = EnrollmentStep.ValidateUserName.GetName(),
                Username = response.GetDataFromResponse(EnrollmentField.UserName)
            };
        }
    }
}
