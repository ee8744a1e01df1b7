/*
 * Registers the app catalog's dialog, toast and connection status services with the dependency
 * injection container, then, from the built provider, creates a navigation Experience for each
 * catalog page and registers it with the experience manager under its Name.
 * RegisterAppCatalogModuleType works on the service collection before the provider is built, while
 * RegisterServiceBehaviors needs the finished provider to resolve IHubNavigationService and
 * IExperienceManager. The page experiences are kept in static HubExperiences fields, so every
 * later reader shares the instances created here.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.App.WinUI.Views.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using System;
using EvviNo.IntelligentHub.App.WinUI.Views.WebViews;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders;
using EvviNo.IntelligentHub.App.WinUI.Views.Pages;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
    /// <summary>
    /// Defines the <see cref="AppCatalogModule" />.
    /// </summary>
    public static class AppCatalogModule
    {
        /// <summary>
        /// The RegisterAppCatalogModuleType.
        /// </summary>
        /// <param name="serviceCollection">The <see cref="IServiceCollection"/>.</param>
        public static void RegisterAppCatalogModuleType(this IServiceCollection serviceCollection)
        {
            // Transient registrations give each resolution its own new instance, so these status
            // and dialog services keep no state between consumers.
            serviceCollection.AddTransient<IConnectionStatusService, ConnectionStatusService>();
            // The toast notification service and its builder are singletons, so every consumer of
            // this provider shares one instance of each for the provider's lifetime.
            serviceCollection.AddSingleton<IHubToastNotificationService, HubToastNotificationService>();
            serviceCollection.AddSingleton<IToastNotificationBuilder, ToastNotificationBuilder>();
            serviceCollection.AddTransient<IAppActionDialogService, AppActionDialogService>();
            serviceCollection.AddTransient<IAppApprovalDialogService, AppApprovalDialogService>();
            serviceCollection.AddTransient<IWebLinkBookmarkDialogService, WebLinkBookmarkDialogService>();
            serviceCollection.AddTransient<IDeviceAttributesDialogService, DeviceAttributesDialogService>();
        }

        /// <summary>
        /// Runs after the provider is built; calling it again creates new Experience objects,
        /// replaces the static HubExperiences fields and registers them again.
        /// </summary>
        public static void RegisterServiceBehaviors(IServiceProvider provider)
        {
            // GetService returns null when the type is not registered, and that null is then
            // passed into every Experience below.
            var navigationService = provider.GetService<IHubNavigationService>();
            
            // All experiences are created before any registration because each RegisterExperience
            // call below reads the Name from these static fields, and a field read before it is
            // assigned would fail.
            HubExperiences.AppCatalogPage = new Experience(typeof(AppCatalogPage), navigationService);
            HubExperiences.AppDetailPage = new Experience(typeof(AppDetailPage), navigationService);
            HubExperiences.AppCategoryPage = new Experience(typeof(AppCategoryPage), navigationService);
            HubExperiences.ViewActivity = new Experience(typeof(ViewActivity), navigationService);
            HubExperiences.GbAppCatalogPage = new Experience(typeof(GbAppCatalogPage), navigationService);
            HubExperiences.AppSearchPage = new Experience(typeof(AppSearchPage), navigationService);
            HubExperiences.FavoritesPage = new Experience(typeof(FavoritesPage), navigationService);
            HubExperiences.GbFavoritesPage = new Experience(typeof(GbFavoritesPage), navigationService);
            HubExperiences.SupportPage = new Experience(typeof(SupportPage), navigationService);
            HubExperiences.DeviceDetailPage = new Experience(typeof(DeviceDetailPage), navigationService);
            HubExperiences.PostEnrollmentOnboardingPage = new Experience(typeof(PostEnrollmentOnboardingPage), navigationService);

            // A null result here, when IExperienceManager is not registered, makes the first
            // RegisterExperience call throw a NullReferenceException.
            var navigationManager = provider.GetService<IExperienceManager>();

            // Metadata is left unset for onboarding, so this page keeps whatever default
            // ExperienceMetadataKvp gives instead of the menu and back settings the other pages
            // get.
            navigationManager.RegisterExperience(HubExperiences.PostEnrollmentOnboardingPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.PostEnrollmentOnboardingPage
            });

            // Only ShowMenu is set for this top-level catalog page, so CanGoBack keeps the
            // ExperienceMetadata default.
            navigationManager.RegisterExperience(HubExperiences.AppCatalogPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AppCatalogPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true
                }
            });
            
            // Pages reached from another page, namely detail, category, search, activity and
            // device detail, set CanGoBack as well as ShowMenu.
            navigationManager.RegisterExperience(HubExperiences.AppDetailPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AppDetailPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                    CanGoBack = true
                }
            });

            navigationManager.RegisterExperience(HubExperiences.AppCategoryPage.Name, new ExperienceMetadataKvp()
            {
                Experience = HubExperiences.AppCategoryPage,
                Metadata = new ExperienceMetadata()
                {
                    ShowMenu = true,
                    CanGoBack = true
                }
            });

            navigationManager.RegisterExperience(HubExperiences.AppSearchPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AppSearchPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                    CanGoBack = true
                }
            });

            navigationManager.RegisterExperience(HubExperiences.ViewActivity.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.ViewActivity,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                    CanGoBack = true
                }
            });

            // Like the standard catalog page, this one sets only ShowMenu.
            navigationManager.RegisterExperience(HubExperiences.GbAppCatalogPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.GbAppCatalogPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                }
            });

            // Like FavoritesPage below, only ShowMenu is set.
            navigationManager.RegisterExperience(HubExperiences.GbFavoritesPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.GbFavoritesPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                }
            });

            navigationManager.RegisterExperience(HubExperiences.FavoritesPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.FavoritesPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                }
            });

            navigationManager.RegisterExperience(HubExperiences.SupportPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.SupportPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                }
            });

            // The last registration; device detail is a drill-down page, so it sets CanGoBack
            // along with ShowMenu.
            navigationManager.RegisterExperience(HubExperiences.DeviceDetailPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.DeviceDetailPage,
                Metadata = new ExperienceMetadata
                {
                    ShowMenu = true,
                    CanGoBack = true
                }
            });
        }
    }
}
