/*
 * Produces the input for the confirm-on-behalf-of-username step in two ways. The database path
 * reads the staged user name from agent settings and fails when it is missing or blank. The UI
 * path shows the server's account, username and email in the enrollment UI and takes the user name
 * from the reply. Both return a StagedUserInput with the same step name and the device family name
 * from the helper.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    using System.Threading.Tasks;
    using Core.Provider;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using EvviNo.Hub.HubApi.Enrollment;
    using EvviNo.Hub.Win32Agent.ClientCommunication;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

    /// <summary>
    /// Input handler for enrollment step Confirm On Behalf Of Username
    /// </summary>
    public class ConfirmBehalfOfUsernameInputHandler : IHandleStepInput
    {
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmBehalfOfUsernameInputHandler"/> class.
        /// </summary>
        /// <param name="agentSettingsProvider">Agent Settings Provider.</param>
        /// <param name="handlePostEnrollmentUi">Handle Post Enrollment Ui.</param>
        /// <param name="helper">IHelper.</param>
        public ConfirmBehalfOfUsernameInputHandler(IAgentSettingsProvider agentSettingsProvider, IHandlePostEnrollmentUi handlePostEnrollmentUi, IHelper helper)
        {
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            Enforce.NotNull(helper, nameof(helper));
            this.agentSettingsProvider = agentSettingsProvider;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.helper = helper;
        }

        /// <inheritdoc/>
        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // The lookup may yield null when the setting is absent, and the next check handles
            // that case.
            var stagedUserName = await this.agentSettingsProvider.GetSettingsAsync("silentenrollment.stageusername").ConfigureAwait(false);

            // A null setting and a blank value (empty or whitespace only) are treated alike.
            // Silent enrollment stops here with SilentParameterAbsentException instead of sending
            // an empty name.
            if (stagedUserName == null || string.IsNullOrWhiteSpace(stagedUserName.Value))
            {
                // SILENTPARAMETERABSENT
                throw new SilentParameterAbsentException("STAGEUSERNAME not provided");
            }

            return new StagedUserInput
            {
                StepName = Entity.EnrollmentStep.ConfirmOnBehalfOfUsername.GetName(),
                StageUserName = stagedUserName.Value,
                DeviceModel = this.helper.GetDeviceFamilyName(),
            };
        }

        /// <inheritdoc/>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            // ServerResponse must be non-null, because the three display values below are read
            // from its NextStep.
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            var request = new EnrollmentRequest
            {
                Step = HubApi.Enrollment.EnrollmentStep.ShowContent,
            };

            // The server's values are mapped onto generic display fields: the account goes to the
            // title, the username to the main data and the email address to the extended data.
            request.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.HtmlTitle, FieldValue = serverStepData.ServerResponse.NextStep.EmailUserAccount });
            request.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.HtmlData, FieldValue = serverStepData.ServerResponse.NextStep.Username });
            request.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.HtmlDataExtended, FieldValue = serverStepData.ServerResponse.NextStep.EmailAddress });

            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", request).ConfigureAwait(false);

            // The staged user name comes from the HtmlData field of the UI reply, the same field
            // that carried the server's Username out, not from the server response itself.
            return new StagedUserInput
            {
                StepName = Entity.EnrollmentStep.ConfirmOnBehalfOfUsername.GetName(),
                StageUserName = response.GetDataFromResponse(EnrollmentField.HtmlData),
                DeviceModel = this.helper.GetDeviceFamilyName(),
            };
        }
    }
}
