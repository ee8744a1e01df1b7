/*
 * Backs the privacy details page. Section visibility comes from the privacy-details configuration,
 * and button visibility from the static GdprModuleConfig.ShowCoverPage flag. Every action is a
 * message on the injected messenger, which it calls EventAggregator. Understand marks the details
 * as accepted and moves on to data analytics or out of GDPR, and the detail links open the
 * information page or the employer policy URL through GdprPageViewModel.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Enums;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    internal class PrivacyDetailsPageViewModel : ObservableObject
    {
        private ILogger<PrivacyDetailsPageViewModel> Logger
        {
            get;
        }
        /// <summary>
        /// This is an IMessenger like Messenger in the sibling view models; messages sent here
        /// reach the same GdprPageViewModel registrations.
        /// </summary>
        private IMessenger EventAggregator
        {
            get;
        }
        private readonly IPrivacyDetailsPageConfig privacyDetailsPageConfig;

        internal IPrivacySettings UserPrivacySettings
        {
            get;
        }

        public IPageProperties PageProperties
        {
            get;
        }

        public RelayCommand UnderstandCommand
        {
            get;
        }

        public RelayCommand BackCommand
        {
            get;
        }

        public RelayCommand ShowDataCollDetailsCommand
        {
            get;
        }

        public RelayCommand ShowAppPermissionsCommand
        {
            get;
        }

        public RelayCommand ShowPrivacyPolicyCommand
        {
            get;
        }

        protected IUIDispatcher UiDispatcher
        {
            get;
        }

        public IResourceLoader ResourceLoader
        {
            get;
        }

        /// <summary>
        /// These are computed on each read from the configuration. A null list gives null &gt; 0,
        /// which is false, so a missing list and an empty list both hide their section. For
        /// example, 3 items give true and 0 give false. A null or empty URL hides the related
        /// section.
        /// </summary>
        public bool ShowDeviceManagementSection => !string.IsNullOrEmpty(privacyDetailsPageConfig.MdmDataUrl);
        public bool ShowDataCollectionSection => privacyDetailsPageConfig.DataCollectionSummary?.Count > 0;
        public bool ShowAppPermissions => privacyDetailsPageConfig.AppPermissions?.Count > 0;
        public bool ShowEmployerPrivacyPolicy => !string.IsNullOrEmpty(privacyDetailsPageConfig.EmployerPrivacyPolicyUrl);


        /// <summary>
        /// Backing field that is written only inside the dispatcher action below.
        /// </summary>
        private bool isProgressRingVisible;

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            // As on the analytics page, the value and PropertyChanged are set through
            // UiDispatcher.SafeAction rather than directly.
            set =>
                UiDispatcher.SafeAction(() =>
                {
                    _ = SetProperty(ref isProgressRingVisible, value);
                });
        }

        public PrivacyDetailsPageViewModel(ILogger<PrivacyDetailsPageViewModel> logger, IMessenger eventAggregator, IPrivacyDetailsPageConfig privacyDetailsPageConfig, IPrivacySettings privacySettings, IPageProperties pageProperties, IUIDispatcher uiDispatcher, IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(logger, "logger");
            Logger = logger;
            Validator.ValidateObject(eventAggregator, "eventAggregator");
            EventAggregator = eventAggregator;
            Validator.ValidateObject(privacyDetailsPageConfig, "privacyDetailsPageConfig");
            this.privacyDetailsPageConfig = privacyDetailsPageConfig;
            Validator.ValidateObject(privacySettings, "privacySettings");
            UserPrivacySettings = privacySettings;
            Validator.ValidateObject(pageProperties, "pageProperties");
            PageProperties = pageProperties;
            Validator.ValidateObject(uiDispatcher, "uiDispatcher");
            UiDispatcher = uiDispatcher;
            Validator.ValidateObject(resourceLoader, "resourceLoader");
            ResourceLoader = resourceLoader;

            UnderstandCommand = new RelayCommand(OnUnderstandClicked);
            BackCommand = new RelayCommand(OnBackClicked);
            ShowDataCollDetailsCommand = new RelayCommand(OnShowDataCollDetailsClicked);
            ShowAppPermissionsCommand = new RelayCommand(OnShowAppPermissionsClicked);
            ShowPrivacyPolicyCommand = new RelayCommand(OnShowPrivacyPolicyClicked);
            // This runs after the dispatcher is assigned, since the setter needs it.
            this.IsProgressRingVisible = false;
        }

        /// <summary>
        /// This guard makes Back do nothing when there is no cover page, matching the hidden back
        /// button.
        /// </summary>
        private void OnBackClicked()
        {
            if (ShowBackButton)
            {
                EventAggregator.Send(new ShowCoverPageEvent());
            }
        }

        /// <summary>
        /// Acceptance is stored before the message is sent. ShowDataAnalyticsPage decides whether
        /// the next step is the analytics page or leaving GDPR. The ring stays visible because the
        /// page is navigated away.
        /// </summary>
        private void OnUnderstandClicked()
        {
            IsProgressRingVisible = true;
            UserPrivacySettings.PrivacyDetailsAccepted = true;
            if (GdprModuleConfig.ShowDataAnalyticsPage)
            {
                EventAggregator.Send(new ShowDataAnalyticsPageEvent());
            }
            else
            {
                EventAggregator.Send(new NavigateOutOfGdprEvent());
            }
        }

        /// <summary>
        /// InformationPageViewModel turns this type into the DataCollectionSummary list.
        /// </summary>
        private void OnShowDataCollDetailsClicked()
        {
            EventAggregator.Send(new ShowInfoPageEvent(InfoPageType.DataCollected));
        }

        /// <summary>
        /// The URL comes straight from the configuration; the policy section, and so this link, is
        /// shown only when that URL is non-empty.
        /// </summary>
        private void OnShowPrivacyPolicyClicked()
        {
            EventAggregator.Send(new ShowUrlPageEvent(new ShowUrlParameters()
            {
                Url = privacyDetailsPageConfig.EmployerPrivacyPolicyUrl,
                PageSource = PageSource.EmployerPrivacyPolicyPage
            }));
        }

        /// <summary>
        /// The information page shows the configured AppPermissions list for this type.
        /// </summary>
        private void OnShowAppPermissionsClicked()
        {
            EventAggregator.Send(new ShowInfoPageEvent(InfoPageType.AppPermissions));
        }

        /// <summary>
        /// These two values are always opposite: with a cover page only Back shows, and without one
        /// only Understand shows, since the cover page is then the exit point.
        /// </summary>
        public bool ShowBackButton => GdprModuleConfig.ShowCoverPage;
        public bool ShowUnderstandButton => !GdprModuleConfig.ShowCoverPage;
    }
}
