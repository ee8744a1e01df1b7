/*
 * Shows the message the server sends when enrollment is blocked and lets the user leave. When
 * request data arrives, SetRequestData copies the EnrollmentBlockedMessage field into a
 * dispatcher-bound property and then raises PageLoaded. The OK command answers the
 * StepEnrollmentBlocked step with a Cancel action, which is the only response this page sends.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Extensions.Logging;
    using System;
    using EvviNo.Hub.HubApi.Enrollment;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

    public class EnrollmentBlockedPageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Holds the server text. It stays null until a request carrying a non-empty message has
        /// been applied.
        /// </summary>
        private string enrollmentBlockedMessage;

        public EnrollmentBlockedPageViewModel(ILogger<EnrollmentBlockedPageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IResourceLoader resourceLoader) : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            // OkClicked is created once here and never replaced; its setter is private.
            OkClicked = new RelayCommand(OnOkClicked);
        }

        public RelayCommand OkClicked { get; private set; }

        /// <summary>
        /// Enrollment blocked message
        /// </summary>
        public string EnrollmentBlockedMessage
        {
            get
            {
                return this.enrollmentBlockedMessage;
            }
            set
            {
                // The value is stored through SafeAction, so the property change is raised on the
                // UI dispatcher.
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.enrollmentBlockedMessage, value);
                });
            }
        }

        /// <summary>
        /// Raised when the blocked message has been set.
        /// </summary>
        public event EventHandler PageLoaded;

        /// <summary>
        /// Overrides <see cref="SetRequestData"/>.
        /// </summary>
        protected override void SetRequestData()
        {
            // TryGetFieldValue fails for a missing request, a missing field and an empty value
            // alike. In each of those cases the message keeps its old value and PageLoaded is not
            // raised.
            if (TryGetFieldValue(EnrollmentField.EnrollmentBlockedMessage, out string enrollmentBlockedMessage))
            {
                this.EnrollmentBlockedMessage = enrollmentBlockedMessage;

                // The handler is copied to a local before the null check, so an unsubscribe in
                // between cannot lead to invoking null.
                EventHandler handler = this.PageLoaded;
                handler?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// On Ok(Quit) click button.
        /// </summary>
        private void OnOkClicked()
        {
            this.IsProgressRingVisible = true;
            // Quitting from this page is reported as Cancel on the blocked step; the page has no
            // Next action.
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepEnrollmentBlocked,
                Action = StepAction.Cancel
            };
            SendResponse(enrollmentResponse);
        }
    }
}
