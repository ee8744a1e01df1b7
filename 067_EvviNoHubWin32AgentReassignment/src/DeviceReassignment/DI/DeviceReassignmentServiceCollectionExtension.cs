/*
 * Registers the device reassignment services with the dependency injection container in one
 * extension call. It adds the pre-reassignment checks, post-reassignment actions and failure
 * actions, then the user-attribute fetchers and error-code handlers through two private helpers.
 * It also adds the singleton clients and handlers, including a checkout API client built by a
 * factory. One AutoMapper configuration is built here and shared by that factory.
 */
using System.Reflection;
using AutoMapper;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceState;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.Mapper;
using EvviNo.Hub.Win32Agent.Reassignment.Workflow;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.DSM.Mapping;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.DI
{
    /// <summary>
    /// Extension class to register all device reassignment services
    /// </summary>
    public static class DeviceReassignmentServiceCollectionExtension
    {
        /// <summary>
        /// Add all DI configuration for registering interface and class
        /// in service collection to cache through DI
        /// for Device Re-Assignment
        /// </summary>
        /// <param name="serviceCollection">service collection to add configuration in</param>
        /// <returns>serviceCollection with added configurations</returns>
        public static IServiceCollection AddDeviceReassignmentBusinessToCollection(this IServiceCollection serviceCollection)
        {
            // The assembly holding this code is passed to both RegisterType calls, so check and
            // failure-action types defined alongside it can be picked up without listing them.
            var execAssembly = Assembly.GetExecutingAssembly();

            serviceCollection.RegisterType(
                typeof(IPreReassignmentCheck),
                new[] { execAssembly },
                ServiceLifetime.Transient);

            // With several registrations of the same interface, resolving
            // IEnumerable<IPostReassignmentAction> returns them in registration order. Reordering
            // these lines therefore changes the order in which the post actions are enumerated.
            serviceCollection.AddTransient<IPostReassignmentAction, AddUserAndHmac>();
            serviceCollection.AddTransient<IPostReassignmentAction, ClearDeviceSensors>();
            serviceCollection.AddTransient<IPostReassignmentAction, DmActions>();
            serviceCollection.AddTransient<IPostReassignmentAction, FetchAgentSettings>();
            serviceCollection.AddTransient<IPostReassignmentAction, IpcDelegatedActions>();
            serviceCollection.AddTransient<IPostReassignmentAction, UpdateUi>();

            serviceCollection.RegisterType(
               typeof(IReassignmentFailureAction),
               new[] { execAssembly },
               ServiceLifetime.Transient);

            // Both helpers return the same collection, so they can be chained. Their registrations
            // are added before the singletons below.
            serviceCollection.AddFetchUserAttributeToCollection()
                .AddErrorCodeHandlerToCollection();

            // Built once at registration time and captured by the DeviceCheckoutApiClient factory
            // below. CreateMapper is only called when that singleton is first resolved.
            // ApplyDefaultMaxDepth runs before the profiles are added.
            var mapperConfig = new MapperConfiguration(cfg =>
            {
                cfg.ApplyDefaultMaxDepth();
                cfg.AddProfile<DeviceUserCheckoutV1ResponseMapper>();
                cfg.AddProfile<UserSwitchAuthorizationV1ResponseMapper>();
                cfg.AddProfile<DeviceStateV1ModelMapper>();
            });

            // The checkout client is built by hand so it gets a mapper from the configuration
            // above. GetService returns null for any missing dependency. An unregistered
            // ILoggerFactory makes the CreateLogger call throw when the client is first resolved.
            serviceCollection
                .AddSingleton<IGetEulaAcceptance, GetEulaAcceptance>()
                .AddSingleton<IGetGroupIdentifier, GetGroupIdentifier>()
                .AddSingleton<IRegistryManager, RegistryManager>()
                .AddSingleton<IDeviceCheckoutApiClient>(sp => new DeviceCheckoutApiClient(
                    sp.GetService<IUemSecureRestClient>(),
                    mapperConfig.CreateMapper(),
                    sp.GetService<IReadDeviceStateProvider>(),
                    sp.GetService<IAppxPackageProvider>(),
                    sp.GetService<ILoggerFactory>().CreateLogger<DeviceCheckoutApiClient>()))
                .AddSingleton<IEvaluateReassignment, EvaluateReassignment>()
                .AddSingleton<IReassignmentHandler, DeviceReassignmentHandler>()
                .AddSingleton<IReassignmentResilienceHandler, DeviceReassignmentResilience>()
                .AddSingleton<IOnboardingSampleReporter, OnboardingSampleReporter>();

            // TryAddSingleton does nothing if an IWorkflowHelper is already registered, so a
            // registration made earlier by the host is kept.
            serviceCollection.TryAddSingleton<IWorkflowHelper, WorkflowHelper>();

            return serviceCollection;
        }

        /// <summary>
        /// Add all DI configuration to fetch User Attribute
        /// in service collection to cache through DI
        /// </summary>
        /// <param name="serviceCollection">service collection to add configuration in</param>
        /// <returns>serviceCollection with added configurations</returns>
        private static IServiceCollection AddFetchUserAttributeToCollection(this IServiceCollection serviceCollection)
        {
            // Each fetcher is registered with the name of its UserAttribute member as the string
            // argument; for example, UserAttribute.Sid.ToString() gives "Sid". A new name here
            // needs a matching enum member. The helper and factory are singletons, while the
            // fetchers themselves are transient.
            serviceCollection
                .AddTransient<IFetchUserAttribute, FetchAccessAuthInfo>(UserAttribute.AccessAuth.ToString())
                .AddTransient<IFetchUserAttribute, FetchCredentials>(UserAttribute.Credentials.ToString())
                .AddTransient<IFetchUserAttribute, FetchObjectGuid>(UserAttribute.ObjectGuid.ToString())
                .AddTransient<IFetchUserAttribute, FetchSamAccountName>(UserAttribute.SamAccountName.ToString())
                .AddTransient<IFetchUserAttribute, FetchSid>(UserAttribute.Sid.ToString())
                .AddTransient<IFetchUserAttribute, FetchUpn>(UserAttribute.Upn.ToString())
                .AddSingleton<IFetchUserAttributeHelper, FetchUserAttributeHelper>()
                .AddSingleton<IFetchUserAttributeFactory, FetchUserAttributeFactory>();

            return serviceCollection;
        }

        /// <summary>
        /// Add all DI configuration for Error Code Handlers
        /// in service collection to cache through DI
        /// </summary>
        /// <param name="serviceCollection">service collection to add configuration in</param>
        /// <returns>serviceCollection with added configurations</returns>
        private static IServiceCollection AddErrorCodeHandlerToCollection(this IServiceCollection serviceCollection)
        {
            // Each handler is registered under its own class name through nameof; for example,
            // NoErrHandler is registered with the string "NoErrHandler". Renaming a handler class
            // therefore also changes the string it is registered with. All handlers and the
            // factory are singletons.
            serviceCollection
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, DefaultErrCodeHandler>(nameof(DefaultErrCodeHandler))
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, DomainUserAttributeMismatchErrorCodeHandler>(nameof(DomainUserAttributeMismatchErrorCodeHandler))
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, ExclusionGroupErrorCodeHandler>(nameof(ExclusionGroupErrorCodeHandler))
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, HmacFailedErrorCodeHandler>(nameof(HmacFailedErrorCodeHandler))
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, NoErrHandler>(nameof(NoErrHandler))
                .AddSingleton<IDeviceReassignmentErrorCodeHandler, DeviceReassignmentPausedErrorCodeHandler>(nameof(DeviceReassignmentPausedErrorCodeHandler))
                .AddSingleton<IErrorCodeHandlerFactory, ErrorCodeHandlerFactory>();

            return serviceCollection;
        }
    }
}
