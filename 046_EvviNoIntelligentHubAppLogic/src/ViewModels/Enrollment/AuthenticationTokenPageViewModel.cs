using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EnrollmentField = EvviNo.Hub.HubApi.Enrollment.EnrollmentField;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    /// View model for authentication page used in token-based enrollment flow.
    /// </summary>
    public class AuthenticationTokenPageViewModel : EnrollmentViewModelBase
    {
        internal string CaptchaTextValue;
        internal string TokenValue;
        private string captchaImage;
        private bool captchaTextVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationTokenPageViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="uiDispatcher">The UI dispatcher instance.</param>
        /// <param name="hubMessageQueue">The hub message queue instance.</param>
        /// <param name="resourceLoader">The resource loader instance.</param>
        /// <param name="wsEndpoints">The web service endpoints instance.</param>
        /// <param name="brandingService">The branding service instance.</param>
        public AuthenticationTokenPageViewModel(
            ILogger<AuthenticationTokenPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IResourceLoader resourceLoader,
            IWsEndpoints wsEndpoints,
            IBrandingService brandingService)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(brandingService, nameof(brandingService));

            this.WsEndpoints = wsEndpoints;
            this.BrandingService = brandingService;

            this.NextCommand = new RelayCommand(this.OnClickOfNext);
            this.CancelCommand = new RelayCommand(this.OnClickOfCancel);
        }

        /// <summary>
        /// Gets the cancel command of authentication token page.
        /// </summary>
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets the captcha image of authentication page.
        /// </summary>
        public string CaptchaImage
        {
            get
            {
                // An empty image string is reported as null, so the bound image shows nothing
                // rather than an empty source.
                return !string.IsNullOrEmpty(this.captchaImage) ? this.captchaImage : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.captchaImage, value); });
            }
        }

        /// <summary>
        /// Gets or sets the captcha text of authentication page.
        /// </summary>
        public string CaptchaText
        {
            get
            {
                return !string.IsNullOrEmpty(this.CaptchaTextValue) ? this.CaptchaTextValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.CaptchaTextValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether captcha textbox is visible or not.
        /// </summary>
        public bool CaptchaTextVisible
        {
            get { return this.captchaTextVisible; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.captchaTextVisible, value); });
            }
        }

        /// <summary>
        /// Gets the next command of authentication token page.
        /// </summary>
        public RelayCommand NextCommand { get; }

        /// <summary>
        /// Gets or sets the token text of authentication page.
        /// </summary>
        public string Token
        {
            get
            {
                return !string.IsNullOrEmpty(this.TokenValue) ? this.TokenValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.TokenValue, value); });
            }
        }

        private IWsEndpoints WsEndpoints { get; }

        private IBrandingService BrandingService { get; }

        protected override void SetRequestData()
        {
            /// For token based flow, the device context already has branding downloaded after token validation.
            /// Hence, we need to check if branding has already been applied.
            if (!this.BrandingService.IsBrandingApplied && this.TryGetFieldValue(EnrollmentField.GreenBoxUrl, out var greenBoxUrl))
            {
                // The endpoint is updated before branding is fetched, so the fetch can use the new
                // URL.
                this.WsEndpoints.GreenBoxUrl = greenBoxUrl;
                this.ApplyBranding();
            }

            // Captcha entry is shown only when the request carries a captcha; it is never hidden
            // again here.
            if (this.TryGetFieldValue(EnrollmentField.Captcha, out var imageString))
            {
                this.CaptchaImage = imageString;
                this.CaptchaTextVisible = true;
            }
        }

        private void ApplyBranding()
        {
#pragma warning disable 4014
            // Runs without awaiting so the page is not blocked on branding; failures in the fetch
            // are not seen here.
            Task.Run(() => this.BrandingService.GetBrandingAsync());
#pragma warning restore 4014
        }

        private void OnClickOfCancel()
        {
            this.IsProgressRingVisible = true;
            var enrollmentResponse = new EnrollmentResponse()
            {
                Step = EnrollmentStep.TokenAuth,
                Action = StepAction.Cancel,
            };

            this.SendResponse(enrollmentResponse);
        }

        private void OnClickOfNext()
        {
            this.IsProgressRingVisible = true;
            var enrollmentResponse = new EnrollmentResponse()
            {
                Step = EnrollmentStep.TokenAuth,
                Action = StepAction.Next,
            };
            // The token is always sent and may be null when the box is empty.
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            {
                Field = EnrollmentField.DcLRTokenResponse,
                FieldValue = this.Token,
            });

            // The captcha answer is added only when one was typed.
            if (!string.IsNullOrEmpty(this.CaptchaText))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.Captcha,
                    FieldValue = this.CaptchaText,
                });
            }

            this.SendResponse(enrollmentResponse);
        }
    }
}
