using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EnrollmentStep = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    /// <summary>
    /// Shows the server's welcome message on the Hub's welcome page and waits until the user goes on.
    /// </summary>
    public class WelcomeMessageInputHandler : IHandleStepInput
    {
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        public WelcomeMessageInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            return Task.FromResult<StepInput>(new WelcomeMessageInput { StepName = Entity.EnrollmentStep.DisplayWelcomeMessage.GetName() });
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, "Server Response");

            var nextStep = serverStepData.ServerResponse.NextStep;
            var request = new EnrollmentRequest { Step = EnrollmentStep.WelcomePage };
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.WelcomeText, FieldValue = nextStep.WelcomeMessage ?? string.Empty });
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.WelcomeGroupName, FieldValue = nextStep.WelcomeMessageHeader ?? string.Empty });
            await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", request).ConfigureAwait(false);

            return new WelcomeMessageInput { StepName = Entity.EnrollmentStep.DisplayWelcomeMessage.GetName() };
        }
    }
}
