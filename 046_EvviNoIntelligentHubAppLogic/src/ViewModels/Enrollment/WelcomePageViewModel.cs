/*
 * Shows the welcome step's text and header and sends the welcome step's Next response when the
 * user continues. SetRequestData copies the WelcomeText and WelcomeGroupName fields into bound
 * properties. If branding has not yet been applied and the step supplies a GreenBox URL, it stores
 * that URL in the endpoint settings and starts a branding fetch in the background. Property
 * setters run through the UI dispatcher.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Input;
    using Validator = EvviNo.Hub.Sdk.Validation.Validator;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using HubApi = EvviNo.Hub.HubApi.Enrollment;

    public class WelcomePageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Starts empty so the bound view shows nothing until a WelcomeText field arrives.
        /// </summary>
        private string welcomeText = string.Empty;
        private string welcomeHeaderText = string.Empty;

        public WelcomePageViewModel(ILogger<WelcomePageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IResourceLoader resourceLoader, IWsEndpoints wsEndpoints, IBrandingService brandingService)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(brandingService, nameof(brandingService));

            this.WsEndpoints = wsEndpoints;
            this.BrandingService = brandingService;
            this.NextCommand = new RelayCommand(this.OnClickOfNext);
        }

        public string WelcomeText
        {
            get
            {
                return this.welcomeText;
            }

            set
            {
                // Marshals the update onto the UI dispatcher so the change notification fires on
                // the UI side.
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.welcomeText, value);
                });
            }
        }

        public string WelcomeHeaderText
        {
            get
            {
                return this.welcomeHeaderText;
            }

            set
            {
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.welcomeHeaderText, value);
                });
            }
        }

        public RelayCommand NextCommand { get; }

        private IWsEndpoints WsEndpoints { get; }

        private IBrandingService BrandingService { get; }

        private void OnClickOfNext()
        {
            // The ring is shown before sending and is not hidden in this class.
            this.IsProgressRingVisible = true;
            this.SendResponse(this.CreateWelcomeScreenResponse());
        }

        private HubApi.EnrollmentResponse CreateWelcomeScreenResponse()
        {
            // The step is fixed to WelcomeStep rather than taken from the base class, and the
            // response carries no data fields.
            HubApi.EnrollmentResponse request = new HubApi.EnrollmentResponse()
            {
                Step = HubApi.EnrollmentStep.WelcomeStep,
                Action = HubApi.StepAction.Next,
            };

            return request;
        }

        protected override void SetRequestData()
        {
            // Both conditions must hold: once IsBrandingApplied is true, a new GreenBox URL in the
            // step is ignored.
            if (!this.BrandingService.IsBrandingApplied && TryGetFieldValue(HubApi.EnrollmentField.GreenBoxUrl, out string greenBoxUrl))
            {
                // The URL is stored before ApplyBranding, so it is already set when the background
                // fetch starts.
                this.WsEndpoints.GreenBoxUrl = greenBoxUrl;
                this.ApplyBranding();
            }

            // A missing field leaves the previous text, which is initially empty.
            if (TryGetFieldValue(HubApi.EnrollmentField.WelcomeText, out string welcomeText))
            {
                this.WelcomeText = welcomeText;
            }

            // The WelcomeGroupName field feeds the header text.
            if (TryGetFieldValue(HubApi.EnrollmentField.WelcomeGroupName, out string welcomeHeaderText))
            {
                this.WelcomeHeaderText = welcomeHeaderText;
            }
        }

        private void ApplyBranding()
        {
            // Fire-and-forget: the task is discarded, so SetRequestData does not wait for
            // branding, and exceptions from GetBrandingAsync are not observed here.
            _ = Task.Run(() =>
            {
                return this.BrandingService.GetBrandingAsync();
            });
        }
    }
}
