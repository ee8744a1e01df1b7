/*
 * Backs the screen where a username is entered for the UsernameStep of enrollment. Next shows the
 * progress ring and sends an Ok response with a single EoboUsername data field that holds the
 * current Username. Cancel sends a Cancel response with no data. Both go through the inherited
 * SendResponse. The Next command has no enable check, so the username can be sent as null or
 * empty.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    ///  View Model for EoboUsernamePage screen
    /// </summary>
    public class EoboUsernamePageViewModel : EnrollmentViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Backing field for Username; it is read back unchanged, so an empty string is sent as
        /// empty rather than as null.
        /// </summary>
        internal string _username;
        #endregion Private Fields

        public EoboUsernamePageViewModel(
            ILogger<EoboUsernamePageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IResourceLoader resourceLoader)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            // Both commands are built without a can-execute delegate, so Next stays clickable
            // whatever Username holds.
            NextCommand = new RelayCommand(OnNextClicked);
            CancelCommand = new RelayCommand(OnCancelClicked);
        }

        #region Properties
        /// <summary>
        /// Username Field
        /// </summary>
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    // The assignment runs inside UiDispatcher.SafeAction, the same way as on the
                    // other enrollment pages.
                    SetProperty(ref _username, value);
                });
            }
        }

        /// <summary>
        /// RelayCommand for Next(click)
        /// </summary>
        public RelayCommand NextCommand { get; set; }

        /// <summary>
        /// RelayCommand for Cancel(Click)
        /// </summary>
        public RelayCommand CancelCommand { get; set; }
        #endregion Properties

        #region Functions
        /// <summary>
        /// Function for Cancel Clicked
        /// </summary>
        private void OnCancelClicked()
        {
            IsProgressRingVisible = true;
            var response = new EnrollmentResponse
            {
                Step = EnrollmentStep.UsernameStep,
                Action = StepAction.Cancel
            };
            SendResponse(response);
        }

        /// <summary>
        /// Function for Next Clicked
        /// </summary>
        private void OnNextClicked()
        {
            IsProgressRingVisible = true;
            var response = new EnrollmentResponse();
            response.Step = EnrollmentStep.UsernameStep;
            response.Action = StepAction.Ok;

            // This is the only data field sent, and it carries Username exactly as held, including
            // null.
            response.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.EoboUsername,
                FieldValue = Username
            });

            SendResponse(response);
        }
        #endregion Functions
    }
}
