/*
 * Collects a username and a password for the HmacAuth enrollment step inside an authentication
 * dialog. Each setter stores its value through UiDispatcher.SafeAction and then raises a change
 * notification for EnableSubmit, so a bound submit control re-reads the condition after every
 * update. Submit shows the progress ring and sends an Ok response with Username and Password data
 * fields. Cancel sends a Cancel response with no fields. The constructor sets PromptUser to true
 * by default and registers the page for the HMACAuthenticationPage navigation experience.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    /// Manages the HmacAuthPage state
    /// </summary>
    public class HmacAuthPageViewModel : AuthContentDialogViewModelBase
    {
        #region Internal Fields
        /// <summary>
        /// Backing stores for Password and Username; the getters read an empty string in either one
        /// back as null.
        /// </summary>
        internal string PasswordValue;
        internal string UsernameValue;
        #endregion Internal Fields

        public HmacAuthPageViewModel(
            ILogger<HmacAuthPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IDeviceStatusService deviceStatusService,
            IResourceLoader resourceLoader)
            : base(logger, uiDispatcher, hubMessageQueue, messenger, deviceStatusService, resourceLoader)
        {
            // Set the default LogInPromptBehavior for this page to PromptUser. it will be overridden by the host if needed.
            PromptUser = true;
            RegisterForPageNavigationAwareExperience(HubExperiences.HMACAuthenticationPage);
        }

        public override bool EnableSubmit
        {
            get
            {
                // Worked out on each read with no stored state. For example, Username "a" with
                // Password "" gives false; it is true only when both are non-empty.
                return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
            }
        }

        public string Username
        {
            get => !string.IsNullOrEmpty(UsernameValue) ? UsernameValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref UsernameValue, value);
                    // EnableSubmit has no setter, so raising its change notification here is the
                    // only way bindings learn that the submit condition may have changed.
                    OnPropertyChanged(nameof(EnableSubmit));
                });
            }
        }

        public string Password
        {
            get => !string.IsNullOrEmpty(PasswordValue) ? PasswordValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref PasswordValue, value);
                    OnPropertyChanged(nameof(EnableSubmit));
                });
            }
        }

        protected override void OnSubmitClicked()
        {
            IsProgressRingVisible = true;
            EnrollmentResponse response = new EnrollmentResponse
            {
                Step = EnrollmentStep.HmacAuth,
                Action = StepAction.Ok
            };

            // Both fields are always added, Username first. Because the getters turn "" into null,
            // neither value is ever sent as an empty string.
            response.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.Username,
                FieldValue = Username
            });

            response.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.Password,
                FieldValue = Password
            });

            SendResponse(response);
        }

        /// <summary>
        /// The Cancel response carries no credentials, only the step and the Cancel action.
        /// </summary>
        protected override void Cancel()
        {
            IsProgressRingVisible = true;
            EnrollmentResponse response = new EnrollmentResponse
            {
                Step = EnrollmentStep.HmacAuth,
                Action = StepAction.Cancel
            };

            SendResponse(response);
        }
    }
}
