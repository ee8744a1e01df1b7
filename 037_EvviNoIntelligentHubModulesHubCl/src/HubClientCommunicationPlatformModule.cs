/*
 * Builds the module's dependency-injection setup through one public extension method that hands
 * off to a private registration routine. Message handlers are registered under string keys.
 * HubMessageHandlerFactory later resolves a handler by key from the built provider and caches it
 * per key. Some services need extra arguments or adapted loggers, so they are built in factory
 * lambdas that run on first resolution. Services registered with AddSingleton are shared by every
 * consumer, while the two transient ones are created anew on each resolution.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Common;
using EvviNo.Hub.HubApi.Common.Logger;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using HubApp = EvviNo.Hub.HubApi.Apps;


using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Constants;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;
using HubApps = EvviNo.Hub.HubApi.Apps;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.DI
{
    /// <summary>
    /// Hub client communication service
    /// </summary>
    public static class HubClientCommunicationPlatformModule
    {
        /// <summary>
        /// Register dependency to Di container.
        /// </summary>
        /// <param name="serviceCollection">service collection</param>

        public static void RegisterHubClientCommunicationPlatformModuleType(this IServiceCollection serviceCollection)
        {
            // Call this on the host's collection before the provider is built; registrations added
            // afterwards are invisible to resolution.
            RegisterTypes(serviceCollection);
        }

        /// <summary>
        /// Register individual dependencies.
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        private static void RegisterTypes(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IHubMessageQueue, HubMessageQueue>();
            serviceCollection.AddSingleton<IHubMessageService, HubMessageService>();

            // The factory receives the provider itself rather than a fixed handler list. Handlers
            // are therefore looked up by key only when a message first needs them.
            serviceCollection.AddSingleton<IHubMessageHandlerFactory, HubMessageHandlerFactory>(provider => new HubMessageHandlerFactory(provider));
            // The string is the key that HubMessageHandlerFactory.GetHandler passes to the
            // provider. A handler is reachable only if the incoming handler type matches one of
            // these keys exactly.
            serviceCollection.AddSingleton<IHubMessageHandler, HubEnrollmentRequestHandler>("Evteto.Hub.Enrollment", true);
            serviceCollection.AddSingleton<IHubMessageHandler, BitLockerPromptHandler>("Evteto.Hub.Bitlocker", true);
            serviceCollection.AddSingleton<IHubMessageHandler, SuccessValidationHandler>("Evteto.Hub.ValidationSuccess", true);
            serviceCollection.AddSingleton<IHubMessageHandler, AppSyncHandler>("Evteto.Hub.Sync", true);
            serviceCollection.AddSingleton<IHubMessageHandler, CheckoutCompleteHandler>("Evteto.Hub.CheckoutComplete", true);
            serviceCollection.AddSingleton<IHubMessageHandler, CloseAppHandler>("Evteto.Hub.CloseApp", true);
            // This key comes from CommunicationConstants, unlike the literal keys around it, so it
            // must stay in step with that constant.
            serviceCollection.AddSingleton<IHubMessageHandler, DownloadProgressHandler>(CommunicationConstants.DownloadProgress, true);
            serviceCollection.AddSingleton<IHubMessageHandler, ResourceEventHandler>("LORDADEX.Hub.Audit", true);
          
            serviceCollection.AddSingleton<IHubDataHandler<HubApp.DeploymentOperation>, DeploymentOperationHandler>();
            serviceCollection.AddSingleton<IHubDataHandler<HubApps.ApplicationData>, ApplicationDataHandler>();
            serviceCollection.AddSingleton<IHubClientPlatformCommunicationOperations, HubClientPlatformCommunicationOperations>();
            serviceCollection.AddSingleton<IApplicationHelperService, ApplicationHelperService>();
            serviceCollection.AddSingleton<IApplicationInstallationService, ApplicationInstallationService>();
            serviceCollection.AddSingleton<IHubConfigurationsService, HubConfigurationsService>();
            // Transient, so every resolution yields a fresh instance with no state carried over
            // between uses.
            serviceCollection.AddTransient<IPostEnrollmentSettingsService, PostEnrollmentSettingsService>();
            serviceCollection.AddTransient<IFocusedEnrollmentLockdownService, FocusedEnrollmentLockdownService>();
            serviceCollection.AddSingleton<IClientCommunicationPreRequisite, ClientCommunicationPreRequisite>();
            serviceCollection.AddSingleton<IHubWinUi, HubWinUi>();

            // Created eagerly at registration time and added as a ready instance, so all consumers
            // get this same resolver object.
            var microsoftPluginResolver = new PluginResolver();
            // IHubWinUi is registered just above, before the collection is given to the resolver
            // under that interface's name.
            microsoftPluginResolver.AddServiceCollection(nameof(IHubWinUi), serviceCollection);
            serviceCollection.AddSingleton<IPluginResolver>(microsoftPluginResolver);
            serviceCollection.AddSingleton<ICommonLogger, CommonHubLogger>();
            serviceCollection.AddSingleton<IProtectedDataWrapper, ProtectedDataWrapper>();

            serviceCollection.AddSingleton<IIpcHelperLite>(sp =>
            {
                // Both dependencies are registered above. Resolution happens when the provider is
                // used, so their position in the collection does not matter.
                IProtectedDataWrapper protectedDataWrapper = sp.GetService<IProtectedDataWrapper>(); 
                ICommonLogger hubLogger = sp.GetService<ICommonLogger>();

                // ToILogger adapts the common logger to ILogger<IpcHelperLite>, so IPC logging
                // flows through CommonHubLogger into Utils.Logger.
                return new IpcHelperLite(protectedDataWrapper, hubLogger.ToILogger<IpcHelperLite>());
            });

            // Built by hand because the constructor also takes the string "AppOperations", which
            // the container cannot supply on its own.
            serviceCollection.AddSingleton<IHubDataService<HubApp.DeploymentOperation>>(provider =>
            {
                var loggerFactory = provider.GetService<ILoggerFactory>();
                var hubMessageQueue = provider.GetService<IHubClientPlatformCommunicationOperations>();

#pragma warning disable CS8604 // Possible null reference argument.
                // ILoggerFactory is not registered here and must come from elsewhere in the
                // container. If it is absent, CreateLogger is called on null and the first
                // resolution throws.
                return new HubDataService<HubApp.DeploymentOperation>(loggerFactory.CreateLogger<HubDataService<HubApp.DeploymentOperation>>(), hubMessageQueue, "AppOperations");
#pragma warning restore CS8604 // Possible null reference argument.
            });
        }

    }
}
