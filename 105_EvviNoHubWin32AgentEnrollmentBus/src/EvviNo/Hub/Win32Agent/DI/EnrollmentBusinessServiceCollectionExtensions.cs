/*
 * Registers the enrollment and reassignment business services with the dependency injection
 * container, in two public extension methods that a host calls on its IServiceCollection. Most
 * services go in through TryAdd, so a type registered earlier for the same service wins and
 * calling a method twice leaves those entries unchanged. The enrollment method also registers step
 * handlers and step input handlers under string keys built from EnrollmentStep members, via the
 * keyed AddTransient overload from the referenced extension library. Each public method returns
 * the same collection it received, so calls can be chained.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.AccountDetails;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR;
using EvviNo.Hub.Win32Agent.Enrollment.Business;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps;
using EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh;
using EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment;
using EvviNo.Hub.Win32Agent.Enrollment.Business.VidmAuthServerResponse;
using EvviNo.Hub.Win32Agent.Reassignment;
using EvviNo.Hub.Win32Agent.Reassignment.Builder;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;
using EvviNo.Hub.Win32Agent.Reassignment.UserReassignment;

namespace EvviNo.Hub.Win32Agent.DI
{
    /// <summary>
    ///     A <see cref="IServiceCollection"/> class extension class.
    ///     Provides utility service registration.
    /// </summary>
    public static class EnrollmentBusinessServiceCollectionExtensions
    {
        /// <summary>
        ///     This class is an extension for service collection class.
        ///     This does the registration of dll classes.
        /// </summary>
        /// <param name="serviceCollection">
        ///     The service Collection.
        /// </param>
        /// <returns>
        ///     Returns teh resulting service collection.
        /// </returns>
        public static IServiceCollection AddEnrollmentBusinessToCollection(
            this IServiceCollection serviceCollection)
        {
            // TryAddSingleton registers only when IPcRefresh has no registration yet, and every
            // resolution then shares one PcRefresh instance for the container's lifetime; the
            // singleton entries below follow the same rule.
            serviceCollection.TryAddSingleton<IPcRefresh, PcRefresh>();
            serviceCollection.TryAddSingleton<IPcRefreshHelper, PcRefreshHelper>();
            // Transient here, unlike its neighbours, so each resolution of IFetchVidmAuthResponse
            // creates a new FetchVidmAuthResponse instead of sharing one.
            serviceCollection.TryAddTransient<IFetchVidmAuthResponse, FetchVidmAuthResponse>();
            serviceCollection.TryAddSingleton<IEnrollmentResilienceBusiness, EnrollmentResilienceBusiness>();
            // Registered as its own concrete type with no interface, so consumers must request
            // EnrollmentResilienceBusinessStartup directly; AutoStepUpEnrollmentStartup,
            // EnrollmentService and the two feeders below are registered the same way.
            serviceCollection.TryAddSingleton<EnrollmentResilienceBusinessStartup>();
            serviceCollection.TryAddSingleton<IStepUpEnrollmentHandler, StepUpEnrollmentHandler>();
            serviceCollection.TryAddSingleton<IAutoStepUpEnrollmentHandler, AutoStepUpEnrollmentHandler>();
            serviceCollection.TryAddSingleton<AutoStepUpEnrollmentStartup>();
            serviceCollection.TryAddSingleton<IHandleEnrollment, EnrollmentHandler>();
            serviceCollection.TryAddSingleton<IPasswordResetHandler, PasswordResetHandler>();
            // EnrollmentService is a single shared instance, so any state it holds lives as long
            // as the container and is seen by every consumer.
            serviceCollection.TryAddSingleton<EnrollmentService>();
            //feeders
            serviceCollection.TryAddTransient<SilentEnrollmentInputHandler>();
            serviceCollection.TryAddTransient<UIEnrollmentInputHandler>();

            // execution steps
            AddEnrollmentStepHandlers(serviceCollection);
            // Only IEnrollmentStepFactory is registered at this point; the keyed step handlers it
            // sits beside are registered by AddEnrollmentStepHandlers just above.
            serviceCollection.TryAddTransient<IEnrollmentStepFactory, EnrollmentStepFactory>();

            //Step Handlers
            AddStepInputHandlers(serviceCollection);

            // The request builder and reassignment helper are transient, so each consumer gets its
            // own instance.
            serviceCollection.TryAddTransient<IEnrollmentRequestBuilder, EnrollmentRequestBuilder>();
            serviceCollection.TryAddTransient<IReassignmentHelper, ReassignmentHelper>();

            // Returns the collection passed in, so calls can be chained; the reassignment services
            // are not added here and need a separate call to AddReassignmentBusinessToCollection.
            return serviceCollection;
        }

        /// <summary>
        /// Method add the Reassignment dependencies which is injected into dependency services.
        /// </summary>
        /// <param name="serviceCollection">it is reference of service collection</param>
        /// <returns>it returns service collection with dependency injection</returns>
        public static IServiceCollection AddReassignmentBusinessToCollection(
            this IServiceCollection serviceCollection)
        {
            // Does not call AddEnrollmentBusinessToCollection, so a host that needs both groups
            // must call both methods; like the enrollment method, TryAdd keeps any earlier
            // registration of the same service type.
            serviceCollection.TryAddSingleton<ReassignmentHandlerStartup>();
            serviceCollection.TryAddSingleton<IAccountDetailsHelper, AccountDetailsHelper>();
            // The user reassignment manager is transient while the reassignment handler and UI
            // handler below are singletons, so each resolution of IUserReassignmentManager creates
            // a new manager.
            serviceCollection.TryAddTransient<IUserReassignmentManager, UserReassignmentManager>();
            serviceCollection.TryAddSingleton<IHandleReassignment, ReassignmentHandler>();
            serviceCollection.TryAddSingleton<IHandleReassignmentUi, ReassignmentUiHandler>();
            serviceCollection.TryAddSingleton<IGDPRDataHandler, GDPRDataHandler>();
            serviceCollection.TryAddSingleton<IGDPRUiHandler, GDPRUiHandler>();
            // The EULA and the silent and manual checkout handlers are transient, so each
            // resolution creates a new instance.
            serviceCollection.TryAddTransient<IHandleReassignmentEula, ReassignmentEulaHandler>();
            serviceCollection.TryAddTransient<ISilentCheckoutHandler, SilentCheckoutHandler>();
            serviceCollection.TryAddTransient<IManualCheckoutHandler, ManualCheckoutHandler>();

            // Returns the collection passed in, so calls can be chained.
            return serviceCollection;
        }

        /// <summary>
        /// this method registers the step handler class.
        /// </summary>
        /// <param name="serviceCollection">instance of service collection.</param>
        private static IServiceCollection AddStepInputHandlers(this IServiceCollection serviceCollection)
        {
            // Each input handler is keyed as the type name, ".InputHandler.", then the step
            // member's string form, so the ValidateGroupIdentifier member gives the key
            // EnrollmentStep.InputHandler.ValidateGroupIdentifier. The middle segment keeps these
            // keys apart from the step handler keys, which use the same members. These calls use
            // the library's keyed AddTransient rather than TryAdd, so the TryAdd guard does not
            // cover them; the meaning of the trailing true argument comes from that library.
            serviceCollection.AddTransient<IHandleStepInput, ValidateGroupIdentifierInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateGroupIdentifier}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateGroupIdentifierSelectorInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateGroupIdentifierSelector}", true);
            serviceCollection.AddTransient<IHandleStepInput, DoSamlAuthenticationInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.DoSamlAuthentication}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateLoginCredentialsInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateLoginCredentials}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateOnBehalfOfUsernameInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateOnBehalfOfUsername}", true);
            serviceCollection.AddTransient<IHandleStepInput, ConfirmBehalfOfUsernameInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ConfirmOnBehalfOfUsername}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateAuthenticationTokenInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateAuthenticationToken}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateDeviceDetailsInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateDeviceDetails}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateEulaAcceptanceInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateEulaAcceptance}", true);
            serviceCollection.AddTransient<IHandleStepInput, WelcomeMessageInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.DisplayWelcomeMessage}", true);
            serviceCollection.AddTransient<IHandleStepInput, ValidateUserNameInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.ValidateUserName}", true);
            serviceCollection.AddTransient<IHandleStepInput, GdprStepInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.GDPRStep}", true);
            serviceCollection.AddTransient<IHandleStepInput, EnrollmentCompleteInputHandler>(
                $"{nameof(EnrollmentStep)}.InputHandler.{EnrollmentStep.EnrollmentComplete}", true);

            // Thirteen input handlers are registered, and each one's step member also has a step
            // handler in AddEnrollmentStepHandlers; steps such as CreateNewEnrollmentUser have a
            // step handler but no input handler.
            return serviceCollection;
        }

        /// <summary>
        /// This method registers the EnrollmentStepHandler.
        /// </summary>
        /// <param name="serviceCollection">Instance of the service collection.</param>
        private static IServiceCollection AddEnrollmentStepHandlers(this IServiceCollection serviceCollection)
        {
            // Each step handler is keyed as the type name, a dot, then the step member's string
            // form, so AgentSideLoad gives EnrollmentStep.AgentSideLoad. All twenty-six handlers
            // share the EnrollmentStepHandler service type and differ only by key, and each is
            // transient, so every resolution creates a new handler.
            serviceCollection.AddTransient<EnrollmentStepHandler, AgentSideLoadStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.AgentSideLoad}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, PreparationStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.PreparationStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateGroupIdentifierStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateGroupIdentifier}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateGroupIdentifierSelectorStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateGroupIdentifierSelector}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, DoSamlAuthenticationStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.DoSamlAuthentication}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateLoginCredentialsStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateLoginCredentials}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateOnBehalfOfUsernameStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateOnBehalfOfUsername}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ConfirmBehalfOfUsernameStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ConfirmOnBehalfOfUsername}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, CreateNewEnrollmentUserStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.CreateNewEnrollmentUser}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateAuthenticationTokenStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateAuthenticationToken}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateDeviceDetailsStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateDeviceDetails}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateEulaAcceptanceStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateEulaAcceptance}", true);
            // The install-URL creation and redirect steps are keyed separately, under
            // CreateMdmInstallUrl and RedirectToMdmInstallUrl.
            serviceCollection.AddTransient<EnrollmentStepHandler, CreateMdmInstallUrlStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.CreateMdmInstallUrl}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, RedirectMdmInstallUrlStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.RedirectToMdmInstallUrl}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, EnrollmentBlockedStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.EnrollmentBlocked}", true);

            // Class names and step member names do not always match: here WelcomeMessageStep is
            // keyed by DisplayWelcomeMessage and DmReadCertificateStep by DmReadCertificatePage,
            // so search by key when looking up the handler for a step.
            serviceCollection.AddTransient<EnrollmentStepHandler, WelcomeMessageStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.DisplayWelcomeMessage}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateStagingModeSelectorStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateStagingModeSelector}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateUserNameStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateUserName}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, GdprStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.GDPRStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, DmReadCertificateStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.DmReadCertificatePage}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ChallengeNonChallengeStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ChallengeNonChallengeStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, ValidateServerConnectivityStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.ValidateServerConnectivityStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, FetchAgentAndSharedDeviceSettingsStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, UpdateEnrollmentStatusStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.UpdateEnrollmentStatusStep}", true);
            serviceCollection.AddTransient<EnrollmentStepHandler, CheckoutToLoggedInUserStep>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.CheckoutToLoggedInUser}", true);
            // The EnrollmentComplete class is keyed by the EnrollmentComplete member, the same
            // member that keys EnrollmentCompleteInputHandler under the InputHandler prefix.
            serviceCollection.AddTransient<EnrollmentStepHandler, EnrollmentComplete>(
                $"{nameof(EnrollmentStep)}.{EnrollmentStep.EnrollmentComplete}", true);

            // Returns the collection passed in; the caller in AddEnrollmentBusinessToCollection
            // ignores the result, since every registration changes that same collection.
            return serviceCollection;
        }
    }
}
