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
    /// Manages the ManualCheckoutPage state
    /// </summary>
    public class ManualCheckoutPageViewModel : AuthContentDialogViewModelBase
    {
        #region Internal Fields
        internal string GroupIdValue;
        internal string PasswordValue;
        internal string UsernameValue;
        #endregion Internal Fields

        /// <summary>
        /// Initialize a new instance of the <see cref="ManualCheckoutPageViewModel"/> class.
        /// </summary>
        /// <param name="logger">Instance of <see cref="ILogger"/> to log entries.</param>
        /// <param name="uiDispatcher">UI thread dispatcher</param>
        /// <param name="hubMessageQueue">Instance of <see cref="IHubMessageQueue"/> for sending enrollment messages.</param>
        /// <param name="messenger">This enrollment instances' messenger</param>
        /// <param name="deviceStatusService">device status service for tracking duplicate enrollment</param>
        /// <param name="resourceLoader">resource loader for getting string resources</param>
        public ManualCheckoutPageViewModel(
            ILogger<ManualCheckoutPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IDeviceStatusService deviceStatusService,
            IResourceLoader resourceLoader)
            : base(logger, uiDispatcher, hubMessageQueue, messenger, deviceStatusService, resourceLoader)
        {
            // Set the default LogInPromptBehavior for this page to PromptUser. it will be overridden by the host if needed.
            PromptUser = true;
            RegisterForPageNavigationAwareExperience(HubExperiences.ManualCheckoutPage);
        }

        /// <summary>
        /// Whether can submit the page
        /// </summary>
        public override bool EnableSubmit
        {
            get
            {
                // The group id only counts when the host asked for it; otherwise the check falls
                // back to username and password alone.
                return PromptGroupId ? !string.IsNullOrEmpty(GroupId) && !string.IsNullOrEmpty(Username)
                        && !string.IsNullOrEmpty(Password) : !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
            }
        }

        /// <summary>
        ///   Group Id value
        /// </summary>
        public string GroupId
        {
            get => !string.IsNullOrEmpty(GroupIdValue) ? GroupIdValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref GroupIdValue, value);
                    // Raised here too, since a change to the group id can switch EnableSubmit when
                    // PromptGroupId is set.
                    OnPropertyChanged(nameof(EnableSubmit));
                });
            }
        }

        /// <summary>
        ///  User name value
        /// </summary>
        public string Username
        {
            get => !string.IsNullOrEmpty(UsernameValue) ? UsernameValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref UsernameValue, value);
                    OnPropertyChanged(nameof(EnableSubmit));
                });
            }
        }

        /// <summary>
        ///  Password value
        /// </summary>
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

        /// <summary>
        /// Reads the login hint and whether group id should be shown from the host data.
        /// </summary>
        protected override void SetRequestData()
        {
            if (TryGetFieldValue(EnrollmentField.LoginHintVisible, out string loginHintVisibleValue))
            {
                // Any text that is not a valid boolean, such as "yes", leaves the hint hidden.
                LoginHintVisible = bool.TryParse(loginHintVisibleValue, out bool loginHintVisible) && loginHintVisible;
            }

            // The hint is read only when it is shown, so a hidden hint never overwrites LoginHint.
            if (LoginHintVisible && TryGetFieldValue(EnrollmentField.LoginHint, out string loginHintValue))
            {
                LoginHint = loginHintValue;
            }

            // PromptGroupId is always reset here: a missing or unparsable field turns it off, even
            // if an earlier request had turned it on.
            PromptGroupId = TryGetFieldValue(EnrollmentField.PromptGroupId, out string showGroupId) && bool.TryParse(showGroupId, out bool promptGroupId) && promptGroupId;
        }

        /// <summary>
        /// Action for Submit Clicked
        /// </summary>
        protected override void OnSubmitClicked()
        {
            IsProgressRingVisible = true;
            EnrollmentResponse response = new EnrollmentResponse
            {
                Step = EnrollmentStep.ManualCheckOut,
                Action = StepAction.Ok
            };

            // The group id goes into the answer only when the page asked for it, matching the rule
            // in EnableSubmit.
            if (PromptGroupId)
            {
                response.DataField.Add(new EnrollmentDataField
                {
                    Field = EnrollmentField.GroupId,
                    FieldValue = GroupId
                });
            }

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
        /// Action for Pressing Cancel
        /// </summary>
        protected override void Cancel()
        {
            // Cancel sends no fields; the host only needs the step and the action.
            IsProgressRingVisible = true;
            var response = new EnrollmentResponse
            {
                Step = EnrollmentStep.ManualCheckOut,
                Action = StepAction.Cancel
            };

            SendResponse(response);
        }
    }
}
