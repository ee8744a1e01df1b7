/*
 * Drives the checkout step of enrollment, where the user enters a group id and submits it or
 * cancels. The GroupId setter stores the text on the UI dispatcher and re-raises EnableSubmit, so
 * the submit button follows the field as the user types. Submitting and cancelling both show the
 * progress ring and send an EnrollmentResponse tagged StepCheckout. Next carries the group id as
 * its one data field, and Cancel carries no data.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using System;
    using EvviNo.Hub.HubApi.Enrollment;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

    public class CheckoutPageViewModel : AuthContentDialogViewModelBase
    {
        /// <summary>
        /// Backing store for GroupId. It is internal rather than private, so code in the same
        /// assembly can read or set it directly, bypassing the dispatcher and the EnableSubmit
        /// notification.
        /// </summary>
        internal string GroupIdValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"><see cref="ILogger"/></param>
        /// <param name="uiDispatcher"><see cref="IUIDispatcher"/></param>
        /// <param name="hubMessageQueue"><see cref="IHubMessageQueue"/></param>
        /// <param name="messenger"><see cref="IMessenger"/></param>
        /// <param name="deviceStatusService"><see cref="IDeviceStatusService"/></param>
        /// <param name="resourceLoader"><see cref="IResourceLoader"/></param>
        public CheckoutPageViewModel(ILogger<CheckoutPageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IMessenger messenger, IDeviceStatusService deviceStatusService, IResourceLoader resourceLoader) : base(logger, uiDispatcher, hubMessageQueue, messenger, deviceStatusService, resourceLoader)
        {
            // Set in the constructor, so the flag is already true before the page registers for
            // its navigation experience on the next line.
            PromptGroupId = true;
            RegisterForPageNavigationAwareExperience(Modules.Infra.Contract.Navigation.HubExperiences.CheckoutPage);
        }

        /// <summary>
        /// True if group id field contains valid value to enable Signin button.
        /// </summary>
        public override bool EnableSubmit
        {
            get
            {
                // Reads the normalised GroupId, so both null and an empty string give false. For
                // example, clearing the field to "" disables submit.
                return !string.IsNullOrEmpty(this.GroupId);
            }
        }

        /// <summary>
        /// Gets Or Sets Group Id.
        /// </summary>
        public string GroupId
        {
            // Empty input is returned as null, so consumers see one value for "nothing entered"
            // whether the field was cleared or never set.
            get => string.IsNullOrEmpty(GroupIdValue) ? default : this.GroupIdValue;
            // The store runs through UiDispatcher.SafeAction, so binding updates happen on the UI
            // thread. EnableSubmit is raised by hand because it is computed from GroupId and has
            // no setter of its own.
            set => this.UiDispatcher.SafeAction(() =>
            {
                this.SetProperty(ref this.GroupIdValue, value);
                this.OnPropertyChanged(nameof(EnableSubmit));
            });
        }

        /// <summary>
        /// OnSubmit Click button.
        /// </summary>
        protected override void OnSubmitClicked()
        {
            // The ring is turned on before sending and is not turned off here.
            this.IsProgressRingVisible = true;
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepCheckout,
                Action = StepAction.Next
            };

            // The group id is the only payload of the Next response. It is read through the
            // getter, so an empty entry would travel as null.
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            {
                Field = EnrollmentField.GroupId,
                FieldValue = this.GroupId
            });

            SendResponse(enrollmentResponse);
        }

        /// <summary>
        /// On Cancel click button.
        /// </summary>
        protected override void Cancel()
        {
            // Cancel shows the same progress ring, but its response holds only the step and the
            // Cancel action, with no data fields.
            this.IsProgressRingVisible = true;
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepCheckout,
                Action = StepAction.Cancel
            };
            SendResponse(enrollmentResponse);
        }
    }
}
