/*
 * Drives the SAML sign-in page of enrollment. SetRequestData copies the redirect and completed
 * URLs from the incoming request into bindable properties. The page is then answered through one
 * of three responses, all naming the PageEnterBasicAUth step: the public success method and the
 * public error method add an InputSamlAuth field of "true" or "false", and the cancel command
 * sends a back-or-cancel action. SetError ties the cancel button's visibility to the error text's
 * visibility.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EnrollmentField = EvviNo.Hub.HubApi.Enrollment.EnrollmentField;
using EnrollmentStep = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    public class SamlAuthenticationLoginPageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Backing field for IsCancelButtonVisible; it is written only through the dispatcher in
        /// that property's setter.
        /// </summary>
        private bool isCancelButtonVisible;
        public RelayCommand CancelClicked { get; set; }
        /// <summary>
        /// Set to true when cancel runs; nothing in this class resets it.
        /// </summary>
        public bool isCancelClicked { get; set; }

        private IResourceLoader ResourceLoader { get; }
        /// <summary>
        /// Starts as an empty string, so a binding never reads null when the request carries no
        /// URL.
        /// </summary>
        public string SamlRedirectUrl { get; set; } = string.Empty;

        public string SamlCompletedUrl { get; set; } = string.Empty;

        public SamlAuthenticationLoginPageViewModel(
            ILogger<SamlAuthenticationLoginPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IResourceLoader  resourceLoader
            )
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            CancelClicked = new RelayCommand(OnCancelClickedCommand);
            ResourceLoader = resourceLoader;
        }

        protected override void SetRequestData()
        {
            // A field missing from the request leaves the property unchanged, so the empty default
            // or an earlier value stays.
            if (TryGetFieldValue(EnrollmentField.SamlRedirectUrl, out string samlRedirectUrl))
            {
                SamlRedirectUrl = samlRedirectUrl;
            }

            if (TryGetFieldValue(EnrollmentField.SamlCompletedUrl, out string samlCompltedUrl))
            {
                SamlCompletedUrl = samlCompltedUrl;
            }
        }

        private void OnCancelClickedCommand()
        {
            // The flag is set before the cancel response goes out.
            isCancelClicked = true;
            SendResponse(new EnrollmentResponse
            {
                Step = EnrollmentStep.PageEnterBasicAUth,
                Action = StepAction.BackOrCancel
            });
        }

        public bool IsCancelButtonVisible
        {
            get => isCancelButtonVisible;
            // Marshals the change onto the UI thread through SafeAction before SetProperty updates
            // the field and raises the change notice.
            set => UiDispatcher.SafeAction(() => SetProperty
                (ref isCancelButtonVisible, value, nameof(IsCancelButtonVisible)));
        }

        public void SendSAMLAuthenticationResponse()
        {
            SendResponse(CreateSAMLAuthenticationLoginResponse());
        }

        public void SendSAMLErrorResponse()
        {
            SendResponse(CreateSAMLErrorResponse());
        }

        private EnrollmentResponse CreateSAMLAuthenticationLoginResponse()
        {
            var enrollmentResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.PageEnterBasicAUth,
                Action = StepAction.Next
            };
            
            // The value is the text "true", not a boolean; the error response sends "false" in the
            // same field.
            enrollmentResponse.DataField.Add(new EnrollmentDataField() 
                { Field = EnrollmentField.InputSamlAuth, FieldValue = "true" });

            return enrollmentResponse;
        }

        private EnrollmentResponse CreateSAMLErrorResponse()
        {
            EnrollmentResponse enrollmentResponse = new EnrollmentResponse()
            {
                Step = EnrollmentStep.PageEnterBasicAUth,
                Action = StepAction.Error,
                ErrorMessage = ResourceLoader.GetString("SAMLError")
            };

            enrollmentResponse.DataField.Add(new EnrollmentDataField() 
                { Field = EnrollmentField.InputSamlAuth, FieldValue = "false" });

            return enrollmentResponse;
        }

        internal protected override void SetError()
        {
            base.SetError();
            // base.SetError runs first, so ErrorTextVisible already holds its new value and the
            // cancel button shows only while an error is shown.
            IsCancelButtonVisible = ErrorTextVisible;
        }
    }
}
