using System;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR;
using EvviNo.IntelligentHub.App.WinUI.Views.GDPR;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
    /// <summary>
    /// Contains extension method for service provider for extensions of static ux library controls.
    /// </summary>
    public static class ExtensibilityAdaptersModule
    {
        /// <summary>
        /// Sets up dependencies in service provider for the adapters of static extensibility controls.
        /// </summary>
        /// <param name="serviceCollection">Container for all required service dependencies which are registered in the provider.</param>
        public static void RegisterExtensibilityAdaptersTypes(this IServiceCollection serviceCollection)
        {
            // Only service and view model registration happens here; GDPR experiences are
            // registered later from the built provider.
            RegisterTypes(serviceCollection);
        }

        /// <summary>
        /// Registers the Extensibility Adapters Types in the service collection.
        /// </summary>
        /// <param name="serviceCollection">Container for all required service dependencies which are registered in the provider</param>
        private static void RegisterTypes(IServiceCollection serviceCollection)
        {
            // GDPR Services
            serviceCollection.AddSingleton<IPrivacyDetailsPageConfig, EvviNo.IntelligentHub.GDPR.PrivacyDetailsPageConfig>();
            // Singletons are shared by every GDPR page for the app's lifetime, so these classes
            // must not keep per-page state.
            serviceCollection.AddSingleton<IPageProperties, EvviNo.IntelligentHub.GDPR.GdprStyle>();

            // GDPR ViewModels
            serviceCollection.AddTransient<GdprPageViewModel>();
            // Transient view models give each page visit fresh state.
            serviceCollection.AddTransient<CoverPageViewModel>();
            serviceCollection.AddTransient<DataAnalyticsPageViewModel>();
            serviceCollection.AddTransient<InformationPageViewModel>();
            serviceCollection.AddTransient<PrivacyDetailsPageViewModel>();
            serviceCollection.AddTransient<UrlPageViewModel>();
        }

        /// <summary>
        /// Registers the GDPR experiences with the experience manager of the provider.
        /// </summary>
        /// <param name="provider">Auto injection provider in which experiences will be registered</param>
        public static void RegisterServiceBehaviors(IServiceProvider provider)
        {
            // GDPR experiences are created only if this service is registered.
            var gdprNavigationService = provider.GetService<IGdprNavigationService>();
            if (gdprNavigationService != null)
            {
                // The cast requires the IGdprNavigationService implementation to also implement
                // IHubNavigationService; otherwise it throws InvalidCastException.
                HubExperiences.GdprPage = new Experience(typeof(GdprPage), (IHubNavigationService)gdprNavigationService);
                // All three GDPR experiences show GdprPage; explicit names keep their
                // registrations apart.
                HubExperiences.EnrollmentGdprPage = new Experience(typeof(GdprPage), (IHubNavigationService)gdprNavigationService, nameof(HubExperiences.EnrollmentGdprPage));
                HubExperiences.GdprPendingPage = new Experience(typeof(GdprPage), (IHubNavigationService)gdprNavigationService, nameof(HubExperiences.GdprPendingPage));
            }

            // This check also covers a missing navigation service, since the GdprPage slots then
            // stay unassigned and there is nothing to register.
            var manager = provider.GetService<IExperienceManager>();
            if (manager == null || gdprNavigationService == null)
            {
                // Without a manager, the experiences created above exist but are never registered.
                return;
            }

            // This standalone privacy page has no step keys and is the only one here that allows
            // going back.
            manager.RegisterExperience(HubExperiences.GdprPage.Name, new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
            {
                Experience = HubExperiences.GdprPage,
                Metadata = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
                {
                    CanGoBack = true,
                },
            });

            // This entry maps the GdprPage step, so enrollment navigation opens the page through
            // this experience.
            manager.RegisterExperience(HubExperiences.EnrollmentGdprPage.Name, new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
            {
                Experience = HubExperiences.EnrollmentGdprPage,
                Metadata = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
                {
                    Kvps = new()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.GdprPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The pending page is marked disruptive, while the enrollment GDPR entry is not.
            manager.RegisterExperience(HubExperiences.GdprPendingPage.Name, new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
            {
                Experience = HubExperiences.GdprPendingPage,
                Metadata = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
                {
                    Kvps = new()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.GdprPendingPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                },
            });
        }
    }
}
