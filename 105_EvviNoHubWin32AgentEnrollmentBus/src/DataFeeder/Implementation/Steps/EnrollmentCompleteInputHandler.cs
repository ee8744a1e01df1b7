/*
 * Supplies the input for the enrollment-complete step, which has no data of its own to send back.
 * On the silent path it returns an empty StepInput at once. On the interactive path it tells the
 * UI to show the completion screen and waits for the reply. It then hands the reply and
 * IAgentSettingBusiness to SaveProxySettingsAsync, and only after that returns an empty StepInput.
 */
using System.Threading.Tasks;

using Core.Business;

using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    public class EnrollmentCompleteInputHandler : IHandleStepInput
    {
        public EnrollmentCompleteInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi, IAgentSettingBusiness agentSettingBusiness)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));

            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.agentSettingBusiness = agentSettingBusiness;
        }

        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // The silent path has nothing to collect, so the UI and proxy-settings work below is
            // skipped entirely.
            return Task.FromResult(new StepInput());
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            // CachedData is set to a fresh EnrollmentData, so the completion request carries an
            // empty cache object rather than none.
            var enrollmentResponse = new EnrollmentRequest
                                     {
                                         Step = EnrollmentStep.ShowEnrollmentComplete,
                                         CachedData = new EnrollmentData()
                                     };

            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentResponse).ConfigureAwait(false);

            // This must run after the awaited UI reply, because the reply is what
            // SaveProxySettingsAsync reads from. A failure there propagates and stops the step
            // before it returns.
            await response.SaveProxySettingsAsync(this.agentSettingBusiness).ConfigureAwait(false);

            // The result carries no step-specific values; the step is finished once the UI has
            // answered and the settings have been saved.
            return new StepInput();
        }
    }
}
