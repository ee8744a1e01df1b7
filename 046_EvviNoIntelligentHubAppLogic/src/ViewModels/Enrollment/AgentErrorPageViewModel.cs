using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    public class AgentErrorPageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Action for the OK button on the agent error page.
        /// </summary>
        public RelayCommand OkClicked { get; private set; }

        public AgentErrorPageViewModel(ILogger<AgentErrorPageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IResourceLoader resourceLoader)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            this.OkClicked = new RelayCommand(this.OnOkClicked);
        }

        /// <summary>
        /// On clicked of ok button in error page, we need to respond agent to exit the app.
        /// </summary>
        private void OnOkClicked()
        {
            // Keeps the current error text so it can be written back after sending; the send path
            // may clear or change ErrorText.
            var error = this.ErrorText;
            this.IsProgressRingVisible = true;

            var enrollmentResponse = new EnrollmentResponse()
            {
                Step = EnrollmentStep.AgentErrorStep,
                Action = StepAction.Cancel,
            };

            // Cancel on the agent error step asks the agent to end the app.
            this.SendResponse(enrollmentResponse);
            // Shows the saved error again after sending, so the page still explains the failure
            // while the agent shuts down.
            this.ErrorTextVisible = true;
            this.ErrorText = error;
        }

        /// <summary>
        /// The action to be performed if response processing fails.
        /// </summary>
        protected internal override void SetError()
        {
            // Adds a visible error on top of the base handling, so a failed response also leaves
            // the message on screen.
            base.SetError();

            /// In case of error, show error text.
            this.ErrorTextVisible = true;
        }
    }
}
