using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.DI
{
    /// <summary>
    /// A class which will register notifications module specific dependencies.
    /// eg. Services, View Models, Silo Ploxies etc.
    /// </summary>
    public static class NotificationsLogicModule
    {
        /// <summary>
        /// A public method to initiate registeration of other module specific methods and dependencies.
        /// </summary>
        /// <param name="serviceCollection">The dependency registrar interface</param>
        public static void RegisterNotificationsLogicModuleTypes(this IServiceCollection serviceCollection)
        {
            RegisterTypes(serviceCollection);
        }

        /// <summary>
        /// Registers dependent types with DI container
        /// </summary>
        /// <param name="serviceCollection">The dependency registrar interface</param>
        private static void RegisterTypes(IServiceCollection serviceCollection)
        {
            //Apis
            serviceCollection.AddSingleton<IBeaconApi, BeaconApi>();

            //Services
            serviceCollection.AddSingleton<IBeaconService, BeaconService>();
            // Notification and beacon APIs and services are singletons, so every consumer shares
            // one instance for the life of the container.
            serviceCollection.AddSingleton<INotificationService,  NotificationService>();
            serviceCollection.AddSingleton<INotificationApi, NotificationApi>();

            //View Models
            serviceCollection.AddTransient<PeoplePageViewModel>("PeoplePageViewModel", true);
            // Page view models are resolved by string key, and a new instance is made on each
            // resolve.
            serviceCollection.AddTransient<NotificationsPageViewModel>("NotificationsPageViewModel",true);

            //Component Based View Models
            serviceCollection.AddTransient<IRawNotificationHandler, ConsoleRawNotificationHandler>();
            // Handlers and dialog view models are transient, so each notification gets its own
            // handler and dialog state.
            serviceCollection.AddTransient<IPriorityNotificationHandler, PriorityNotificationHandler>();
            serviceCollection.AddTransient<IPriorityNotificationContentDialogViewModel, PriorityNotificationContentDialogViewModel>();
            serviceCollection.AddTransient<IAttachmentService, AttachmentService>();
            // Registered under its concrete type with no key, so consumers must ask for
            // NotificationShortCardControlViewModel itself.
            serviceCollection.AddTransient<NotificationShortCardControlViewModel>();
            serviceCollection.AddTransient<INotificationActionHandler, NotificationActionHandler>();

            //Monitors
            serviceCollection.AddTransient<IBackgroundMonitorService, BeaconMonitor>();
            
        }
    }
}
