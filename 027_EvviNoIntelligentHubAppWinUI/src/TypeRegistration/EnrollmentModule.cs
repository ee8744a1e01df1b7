/*
 * Registers the enrollment services with the dependency injection container, then, once a provider
 * is built, creates the enrollment page experiences and registers each one with the experience
 * manager. RegisterEnrollmentModuleType runs during container setup and only adds two transient
 * service mappings. RegisterServiceBehaviors runs later against the built provider. It first fills
 * the static HubExperiences slots with Experience objects bound to the navigation or dialog
 * service, then registers each slot under its Name with metadata keyed by enrollment step names.
 * The slots are shared static state, so every assignment must happen before the registration that
 * reads that slot's Name.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
    /// <summary>
    /// Contains extension method for service provider for new enrollment UI types.
    /// </summary>
    public static class EnrollmentModule
    {
        /// <summary>
        /// Sets up dependencies in service provider for new Enrollment UI.
        /// </summary>
        /// <param name="serviceCollection">Container for all required service dependencies which are registered in the provider.</param>
        public static void RegisterEnrollmentModuleType(this IServiceCollection serviceCollection)
        {
            // Only service mappings are added here; the page experiences are wired by
            // RegisterServiceBehaviors, which needs a built provider to resolve the navigation,
            // dialog and experience manager services.
            RegisterTypes(serviceCollection);
        }

        /// <summary>
        /// Registers the New Enrollment UI Types in the service collection.
        /// </summary>
        /// <param name="serviceCollection">Container for all required service dependencies which are registered in the provider</param>
        private static void RegisterTypes(IServiceCollection serviceCollection)
        {
            // Enrollment module services
            serviceCollection.AddTransient<IWebAccountService, WebAccountService>();
            // Transient lifetime means each resolution creates a new instance, so neither service
            // shares state between the consumers that receive it.
            serviceCollection.AddTransient<IDeviceUidService, DeviceUidService>();
        }

        /// <summary>
        /// Registers the enrollment experiences with the experience manager of the provider.
        /// </summary>
        /// <param name="provider">Auto injection provider in which experiences will be registered</param>
        public static void RegisterServiceBehaviors(IServiceProvider provider)
        {
            // GetService<T> returns null when the type is not registered, and neither result is
            // checked here, so both services must already be registered before this method runs.
            var hubNavigationService = provider.GetService<IHubNavigationService>();
            // Only the AdvancedSettingsPage experience uses this service; every other slot is
            // bound to the navigation service.
            var hubDialogService = provider.GetService<IModalDialogService>();

            // Each two-argument construction wraps its own page type, so these slots pass no slot
            // name; reused page types further down pass one through nameof.
            HubExperiences.ServerDetailsPage = new Experience(typeof(ServerDetailsPage), hubNavigationService);
            HubExperiences.NativeLoginPage = new Experience(typeof(NativeLoginPage), hubNavigationService);
            HubExperiences.WelcomePage = new Experience(typeof(WelcomePage), hubNavigationService);
            HubExperiences.EnrollmentOwnershipPage = new Experience(typeof(EnrollmentOwnershipPage), hubNavigationService);
            HubExperiences.TermsAndConditionsPage = new Experience(typeof(TermsAndConditionsPage), hubNavigationService);
            // This reuses TermsAndConditionsPage, so it passes its own slot name to keep its Name
            // apart from the TermsAndConditionsPage entry; the third constructor argument is what the
            // entries below use to keep shared page types apart.
            HubExperiences.TermsAndConditionsStagingPage = new Experience(typeof(TermsAndConditionsPage), hubNavigationService, nameof(HubExperiences.TermsAndConditionsStagingPage));
            HubExperiences.EnrollmentCompletePage = new Experience(typeof(EnrollmentCompletePage), hubNavigationService);
            HubExperiences.MultipleGroupIdSelectionPage = new Experience(typeof(MultipleGroupIdSelectionPage), hubNavigationService);
            HubExperiences.SAMLAuthenticationLoginPage = new Experience(typeof(SAMLAuthenticationLoginPage), hubNavigationService);
            HubExperiences.AuthenticationTokenPage = new Experience(typeof(AuthenticationTokenPage), hubNavigationService);
            HubExperiences.EoboUsernamePage = new Experience(typeof(EoboUsernamePage), hubNavigationService);
            HubExperiences.EoboConfirmUserPage = new Experience(typeof(EoboConfirmUserPage), hubNavigationService);
            HubExperiences.EnrollmentBlockedPage = new Experience(typeof(EnrollmentBlockedPage), hubNavigationService);
            // The AgentErrorPage view is also wrapped by the CheckoutErrorPage slot below, so the
            // two entries share one page type but are registered separately.
            HubExperiences.AgentErrorPage = new Experience(typeof(AgentErrorPage), hubNavigationService);

            // nameof(HubExperiences.CheckoutErrorPage) yields the string "CheckoutErrorPage",
            // which keeps this entry's Name apart from the AgentErrorPage entry that uses the same
            // view.
            HubExperiences.CheckoutErrorPage = new Experience(typeof(AgentErrorPage), hubNavigationService, nameof(HubExperiences.CheckoutErrorPage));
            // These three slots all wrap AuthenticationPage, so at registration their slot name,
            // step key and ViewModelTypeName are what set them apart.
            HubExperiences.HMACAuthenticationPage = new Experience(typeof(AuthenticationPage), hubNavigationService, nameof(HubExperiences.HMACAuthenticationPage));
            HubExperiences.CheckoutPage = new Experience(typeof(AuthenticationPage), hubNavigationService, nameof(HubExperiences.CheckoutPage));
            HubExperiences.ManualCheckoutPage = new Experience(typeof(AuthenticationPage), hubNavigationService, nameof(HubExperiences.ManualCheckoutPage));
            // The only experience bound to the modal dialog service instead of the navigation
            // service.
            HubExperiences.AdvancedSettingsPage = new Experience(typeof(AdvancedSettingsPage), hubDialogService);
            // This is the third slot to reuse TermsAndConditionsPage, after TermsAndConditionsPage
            // and TermsAndConditionsStagingPage.
            HubExperiences.EulaManualPage = new Experience(typeof(TermsAndConditionsPage), hubNavigationService, nameof(HubExperiences.EulaManualPage));

            // The manager is resolved only after all slots are assigned, because each registration
            // below reads a slot's Name and would dereference an unassigned slot otherwise.
            var manager = provider.GetService<IExperienceManager>();
            // Each registration stores the slot's experience under its Name, with a Kvps
            // dictionary of empty-valued keys: the EnrollmentStep member name plus
            // "ENROLLMENT_STEP". For example, EnrollmentStep.ServerDetailsPage.ToString() gives
            // "ServerDetailsPage", so this entry carries the keys "ServerDetailsPage" and
            // "ENROLLMENT_STEP".
            manager.RegisterExperience(HubExperiences.ServerDetailsPage.Name, new ExperienceMetadataKvp()
            {
                Experience = HubExperiences.ServerDetailsPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.ServerDetailsPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // This is the one entry with two step keys, "AuthenticationPage" and
            // "NativeLoginPage", so both step names point at the native login experience rather
            // than at the AuthenticationPage-backed slots.
            manager.RegisterExperience(HubExperiences.NativeLoginPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.NativeLoginPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.AuthenticationPage.ToString(), string.Empty},
                        { Hub.HubApi.Enrollment.EnrollmentStep.NativeLoginPage.ToString(), string.Empty},
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // Step keys come from enum member names through ToString(), so renaming an
            // EnrollmentStep member silently changes the key string stored here.
            manager.RegisterExperience(HubExperiences.WelcomePage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.WelcomePage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.WelcomePage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
            },
            });

            // The step key is "OwnershipPage", which is not the same as the slot name
            // EnrollmentOwnershipPage; the two are paired only by this entry.
            manager.RegisterExperience(HubExperiences.EnrollmentOwnershipPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EnrollmentOwnershipPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.OwnershipPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // Unlike the staging entry that follows, this registration leaves IsDisruptive unset,
            // although both entries show the same page type.
            manager.RegisterExperience(HubExperiences.TermsAndConditionsPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.TermsAndConditionsPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    { 
                        { Hub.HubApi.Enrollment.EnrollmentStep.TermsAndConditionsPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
            },
            });

            // This is the first entry to set IsDisruptive to true; the entries without the setting
            // leave it at whatever ExperienceMetadata defaults to.
            manager.RegisterExperience(HubExperiences.TermsAndConditionsStagingPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.TermsAndConditionsStagingPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.TermsAndConditionsStagingPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                },
            });

            // This entry follows the common pattern: one step key matching the slot name, plus the
            // "ENROLLMENT_STEP" marker.
            manager.RegisterExperience(HubExperiences.EnrollmentCompletePage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EnrollmentCompletePage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.EnrollmentCompletePage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The step key is "GroupIdPage" even though the slot is named
            // MultipleGroupIdSelectionPage.
            manager.RegisterExperience(HubExperiences.MultipleGroupIdSelectionPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.MultipleGroupIdSelectionPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.GroupIdPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The registration order here differs from the slot assignment order above; each call
            // stands alone and reads only its own slot.
            manager.RegisterExperience(HubExperiences.EoboUsernamePage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EoboUsernamePage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.EoboUsernamePage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            manager.RegisterExperience(HubExperiences.EoboConfirmUserPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EoboConfirmUserPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.EoboConfirmUserPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The step key is "SamlAuthentication", which has no "Page" suffix, while the slot is
            // named SAMLAuthenticationLoginPage.
            manager.RegisterExperience(HubExperiences.SAMLAuthenticationLoginPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.SAMLAuthenticationLoginPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.SamlAuthentication.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The step key matches the slot name exactly, so here "AuthenticationTokenPage" is
            // both the step key and the slot name.
            manager.RegisterExperience(HubExperiences.AuthenticationTokenPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AuthenticationTokenPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.AuthenticationTokenPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // The step key is "EnrollmentBlocked", which drops the "Page" suffix carried by the
            // slot name.
            manager.RegisterExperience(HubExperiences.EnrollmentBlockedPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EnrollmentBlockedPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.EnrollmentBlocked.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // This entry is not disruptive, while CheckoutErrorPage, which shows the same view, is
            // registered as disruptive just below.
            manager.RegisterExperience(HubExperiences.AgentErrorPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AgentErrorPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.AgentErrorPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // Here IsDisruptive is listed before Kvps; object initializers assign separate
            // properties, so this order gives the same metadata as in the other entries.
            manager.RegisterExperience(HubExperiences.CheckoutErrorPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.CheckoutErrorPage,
                Metadata = new ExperienceMetadata()
                {
                    IsDisruptive = true,
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.CheckoutErrorPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                },
            });

            // ViewModelTypeName is a plain string literal rather than a nameof expression, so the
            // compiler cannot catch a misspelled or renamed view model here.
            manager.RegisterExperience(HubExperiences.HMACAuthenticationPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.HMACAuthenticationPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.HMACAuthentication.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                    ViewModelTypeName = "HmacAuthPageViewModel",
                },
            });

            // This entry shares the AuthenticationPage view with the HMAC and manual checkout
            // entries, but names its own view model, "CheckoutPageViewModel".
            manager.RegisterExperience(HubExperiences.CheckoutPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.CheckoutPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.CheckoutPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                    ViewModelTypeName = "CheckoutPageViewModel",
                },
            });

            // This is the third AuthenticationPage-backed entry, with its own step key
            // "ManualCheckoutPage" and view model name "ManualCheckoutPageViewModel".
            manager.RegisterExperience(HubExperiences.ManualCheckoutPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.ManualCheckoutPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.ManualCheckoutPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                    ViewModelTypeName = "ManualCheckoutPageViewModel",
                },
            });

            // No Metadata is set here, so this dialog experience carries no step keys, no
            // IsDisruptive flag and no view model name from this registration.
            manager.RegisterExperience(HubExperiences.AdvancedSettingsPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.AdvancedSettingsPage,
            });

            // This entry reuses the TermsAndConditionsStagingPage step key, so two registered
            // experiences, TermsAndConditionsStagingPage and EulaManualPage, carry the same step
            // key and differ only by their registered Name.
            manager.RegisterExperience(HubExperiences.EulaManualPage.Name, new ExperienceMetadataKvp
            {
                Experience = HubExperiences.EulaManualPage,
                Metadata = new ExperienceMetadata()
                {
                    Kvps = new ()
                    {
                        { Hub.HubApi.Enrollment.EnrollmentStep.TermsAndConditionsStagingPage.ToString(), string.Empty },
                        { "ENROLLMENT_STEP", string.Empty },
                    },
                    IsDisruptive = true,
                },
            });
        }
    }
}
