/*
 * Produces the staged-user input for the on-behalf-of username step, either from stored agent
 * settings during silent enrollment or by asking the enrollment UI. The database path reads one
 * setting and falls back to an empty name when it is absent, so it does not throw on a missing
 * value. The interface path passes the server's failure notification to the UI, waits for the
 * reply and reads the staged user name from it. Both paths tag the result with the
 * ValidateOnBehalfOfUsername step name.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    using global::EvviNo.Hub.HubApi.Enrollment;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication;
    using global::EvviNo.Hub.Win32Agent.Common.Util;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
    using Core.Provider;
    using System.Threading.Tasks;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
    using EnrollmentStep = global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.EnrollmentStep;
    using HubEnrollmentStep = global::EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

    /// <summary>
    /// Class for Validate on behalf of Username Step handling.
    /// </summary>
    public class ValidateOnBehalfOfUsernameInputHandler : IHandleStepInput
    {
        /// <summary>
        /// The agentSettingsProvider instance.
        /// </summary>
        private readonly IAgentSettingsProvider agentSettingsProvider;

        /// <summary>
        /// The handlePostEnrollmentUi instance.
        /// </summary>
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateOnBehalfOfUsernameInputHandler" /> class.
        /// </summary>
        /// <param name="agentSettingsProvider">The agentSettingsProvider instance.</param>
        /// <param name="handlePostEnrollmentUi">The handlePostEnrollmentUi instance.</param>
        public ValidateOnBehalfOfUsernameInputHandler(IAgentSettingsProvider agentSettingsProvider, IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            // Both dependencies are checked up front because every later call in this class goes
            // through one of them.
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));

            this.agentSettingsProvider = agentSettingsProvider;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        /// <summary>
        /// Gets data for Validate on behalf of Username from the DB.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // The key is built as "silentenrollment.stageusername". It is the only setting read,
            // and the server step data passed in is not used on this path.
            var stageUsernameFromInput = await this.agentSettingsProvider.GetSettingsAsync("silentenrollment." + "stageusername").ConfigureAwait(false);
            // A missing setting gives an empty staged name instead of an exception, so a silent
            // run with no staged user still produces an input.
            var userName = stageUsernameFromInput != null ? stageUsernameFromInput.Value : string.Empty;

            return new StagedUserInput()
            {
                StepName = EnrollmentStep.ValidateOnBehalfOfUsername.GetName(),
                StageUserName = userName
            };
        }
        
        /// <summary>
        /// Gets data for Validate on behalf of Username.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            // Only ServerResponse is checked here. Its Status is then read without a separate
            // check.
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));

            var errorMessage = string.Empty;
            // A non-success status from the previous round carries its notification into the
            // request so the UI can show it. On success the message stays empty.
            if (serverStepData.ServerResponse.Status.Code != EnrollmentStepStatus.Success)
            {
                errorMessage = serverStepData.ServerResponse.Status.Notification;
            }

            // The hub-side step sent is ValidateUserName, not a separate on-behalf value, and no
            // extra data fields are added.
            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = HubEnrollmentStep.ValidateUserName,
                CachedData = new EnrollmentData() { ErrorMessage = errorMessage }
            };

            // The call waits for the UI's reply. The staged name is then read from that reply's
            // StageUserName field, with no emptiness check.
            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(false);

            return new StagedUserInput()
            {
                StepName = EnrollmentStep.ValidateOnBehalfOfUsername.GetName(),
                StageUserName = response.GetDataFromResponse(EnrollmentField.StageUserName)
            };
        }
    }
}
