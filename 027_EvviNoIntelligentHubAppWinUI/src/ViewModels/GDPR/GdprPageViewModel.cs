/*
 * Hosts the GDPR page frame and drives navigation between its child pages. Its constructor
 * subscribes to the five show-page messages, each mapped to one page type. HandleNavigatedTo
 * copies the launch configuration into the static GdprModuleConfig, which the child view models
 * later read, and then opens the first enabled page. Every navigation goes through CurrentFrame
 * with the configured transition. HandleNavigatingFrom removes all five subscriptions.
 */
using System;

using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.WinUI.Views.GDPR;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Events;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    public class GdprPageViewModel : ObservableObject
    {
        private ILogger<GdprPageViewModel> Logger
        {
            get;
        }
        private IMessenger Messenger
        {
            get;
        }

        /// <summary>
        /// The view must assign CurrentFrame before any message arrives or HandleNavigatedTo runs,
        /// because Navigate dereferences it without a check.
        /// </summary>
        private Frame currentFrame;
        private Page pageToNavigate;

        public GdprPageViewModel(ILogger<GdprPageViewModel> logger, IMessenger messenger)
        {
            Validator.ValidateObject(logger, "logger");
            Logger = logger;
            Validator.ValidateObject(messenger, "messenger");
            Messenger = messenger;
            // The info and URL messages are forwarded as the navigation parameter itself, which is
            // how InformationPageViewModel later reads InfoPageType back out. The toolkit
            // messenger throws on a second registration of the same recipient and message type.
            Messenger.Register<GdprPageViewModel, ShowCoverPageEvent>(this, (r, m) =>
                  {
                      Navigate(typeof(CoverPage));
                  });
            Messenger.Register<GdprPageViewModel, ShowDataAnalyticsPageEvent>(this, (r, m) =>
            {
                Navigate(typeof(DataAnalyticsPage));
            });
            Messenger.Register<GdprPageViewModel, ShowInfoPageEvent>(this, (r, m) =>
            {
                Navigate(typeof(InformationPage), m);
            });
            Messenger.Register<GdprPageViewModel, ShowPrivacyPageEvent>(this, (r, m) =>
            {
                Navigate(typeof(PrivacyDetailsPage));
            });
            Messenger.Register<GdprPageViewModel, ShowUrlPageEvent>(this, (r, m) =>
            {
                Navigate(typeof(UrlPage), m);
            });
        }

        internal Frame CurrentFrame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                _ = SetProperty(ref currentFrame, value);
            }
        }

        internal Page PageToNavigate
        {
            get
            {
                return pageToNavigate;
            }
            set
            {
                _ = SetProperty(ref pageToNavigate, value);
            }
        }

        /// <summary>
        /// When the parameter is not a GdprViewConfig, all three pages are enabled, but
        /// NavigationTransitionMode keeps whatever value it already had. The first enabled page
        /// wins, in the order cover, privacy details, data analytics. If all three flags are false,
        /// no navigation happens.
        /// </summary>
        public void HandleNavigatedTo(NavigationEventArgs e)
        {
            if (e?.Parameter is GdprViewConfig config)
            {
                GdprModuleConfig.ShowCoverPage = config.ShowCoverPage;
                GdprModuleConfig.ShowDataAnalyticsPage = config.ShowDataAnalyticsPage;
                GdprModuleConfig.ShowPrivacyDetailsPage = config.ShowPrivacyDetailsPage;
                GdprModuleConfig.NavigationTransitionMode = config.NavigationTransitionMode;
            }
            else
            {
                GdprModuleConfig.ShowCoverPage = true;
                GdprModuleConfig.ShowDataAnalyticsPage = true;
                GdprModuleConfig.ShowPrivacyDetailsPage = true;
            }
            if (GdprModuleConfig.ShowCoverPage)
            {
                Navigate(typeof(CoverPage));
            }
            else if (GdprModuleConfig.ShowPrivacyDetailsPage)
            {
                Navigate(typeof(PrivacyDetailsPage));
            }
            else if (GdprModuleConfig.ShowDataAnalyticsPage)
            {
                Navigate(typeof(DataAnalyticsPage));
            }
        }

        /// <summary>
        /// The transition is looked up on every call, so a mode set by HandleNavigatedTo applies to
        /// all later page changes too.
        /// </summary>
        private void Navigate(Type pageType, object param = null)
        {
            Logger.LogDebug("Inside GDPR Navigate");
            Logger.LogDebug("Navigation to {pageType}", pageType.ToString());
            CurrentFrame.Navigate(pageType, param,
                NavigationTransitionInfoFactory.GetTransitionInfo(GdprModuleConfig.NavigationTransitionMode));
        }

        /// <summary>
        /// Unsubscribes by message type for this recipient, so messages sent after leaving no
        /// longer move this frame.
        /// </summary>
        public void HandleNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Messenger.Unregister<ShowCoverPageEvent>(this);
            Messenger.Unregister<ShowDataAnalyticsPageEvent>(this);
            Messenger.Unregister<ShowInfoPageEvent>(this);
            Messenger.Unregister<ShowPrivacyPageEvent>(this);
            Messenger.Unregister<ShowUrlPageEvent>(this);
        }
    }
}
