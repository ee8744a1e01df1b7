/*
 * Registers the enrollment flow's token and group ID validation services and its page and dialog
 * view models with the dependency injection container, through one public extension method that
 * forwards to a private helper. Unlike the app catalog registrations, the services here are
 * transient, so each consumer receives a new instance. Each page view model is registered under a
 * name string equal to its class name with a true flag. Only the post-enrollment onboarding view
 * model is a singleton.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
namespace EvviNo.IntelligentHub.App.Logic.DI;

public static class EnrollmentLogicModule
{
    /// <summary>
    /// A public method to initiate registeration of other module specific methods and dependencies.
    /// </summary>
    /// <param name="serviceCollection">The dependency registrar interface</param>
    public static void RegisterEnrollmentLogicModuleType(this IServiceCollection serviceCollection)
    {
        RegisterTypes(serviceCollection);
    }

    /// <summary>
    /// Registers dependent types with DI container
    /// </summary>
    /// <param name="serviceCollection">The dependency registrar interface</param>
    private static void RegisterTypes(IServiceCollection serviceCollection)
    {
        // Transient services hold no state shared between consumers through the container; each
        // injection point gets its own token and validation objects.
        serviceCollection.AddTransient<ITokenService, TokenService>();
        serviceCollection.AddTransient<IGroupIdValidationService, GroupIdValidationService>();
        serviceCollection.AddTransient<IGroupIdValidationApi, GroupIdValidationApi>();
        serviceCollection.AddTransient<IEnrollmentEulaDialogViewModel, EnrollmentEulaDialogViewModel>();

        // Three registrations share the IAuthContentDialogViewModel service type with different
        // implementations, told apart only by their name strings, so a plain request for the
        // interface cannot pick a specific one of them.
        serviceCollection.AddTransient<IAuthContentDialogViewModel, CheckoutPageViewModel>("CheckoutPageViewModel", true);
        serviceCollection.AddTransient<IAuthContentDialogViewModel, ManualCheckoutPageViewModel>("ManualCheckoutPageViewModel", true);
        serviceCollection.AddTransient<IAuthContentDialogViewModel, HmacAuthPageViewModel>("HmacAuthPageViewModel", true);
        serviceCollection.AddTransient<EnrollmentCompletePageViewModel>("EnrollmentCompletePageViewModel", true);
        serviceCollection.AddTransient<AdvanceSettingsContentDialogViewModel>("AdvanceSettingsContentDialogViewModel", true);
        serviceCollection.AddTransient<AgentErrorPageViewModel>("AgentErrorPageViewModel", true);
        serviceCollection.AddTransient<AuthenticationTokenPageViewModel>("AuthenticationTokenPageViewModel", true);
        serviceCollection.AddTransient<EnrollmentBlockedPageViewModel>("EnrollmentBlockedPageViewModel", true);
        serviceCollection.AddTransient<EnrollmentOwnershipPageViewModel>("EnrollmentOwnershipPageViewModel", true);
        serviceCollection.AddTransient<MultipleGroupIdSelectionPageViewModel>("MultipleGroupIdSelectionPageViewModel", true);
        serviceCollection.AddTransient<EoboConfirmUserPageViewModel>("EoboConfirmUserPageViewModel", true);
        serviceCollection.AddTransient<EoboUsernamePageViewModel>("EoboUsernamePageViewModel", true);
        serviceCollection.AddTransient<NativeLoginPageViewModel>("NativeLoginPageViewModel", true);
        serviceCollection.AddTransient<SamlAuthenticationLoginPageViewModel>("SamlAuthenticationLoginPageViewModel", true);
        serviceCollection.AddTransient<ServerDetailsPageViewModel>("ServerDetailsPageViewModel", true);
        serviceCollection.AddTransient<TermsAndConditionsPageViewModel>("TermsAndConditionsPageViewModel", true);
        serviceCollection.AddTransient<WelcomePageViewModel>("WelcomePageViewModel", true);
        // As a singleton, this view model is built once and its state survives repeated navigation
        // to the onboarding page, unlike the transient pages above.
        serviceCollection.AddSingleton<PostEnrollmentOnboardingPageViewModel>("PostEnrollmentOnboardingPageViewModel", true);
    }
}
