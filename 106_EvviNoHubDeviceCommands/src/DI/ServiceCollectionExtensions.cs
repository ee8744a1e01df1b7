using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Handlers;
using EvviNo.Hub.DeviceCommands.Implementations;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Validations;

namespace EvviNo.Hub.DeviceCommands.DI
{
    /// <summary>
    /// Centralizes command handler, dispatcher and registry registration for all agent types.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers system-level command infrastructure, including dispatcher, registry, handlers and validators.
        /// </summary>
        /// <param name="services">The dependency injection service collection.</param>
        /// <returns>The updated service collection.</returns>
        public static IServiceCollection AddDeviceCommandRegistrations(this IServiceCollection services)
        {
            services.AddSingleton<ICommandDispatcher, CommandDispatcher>();
            services.AddSingleton<ICommandRegistry>(serviceProvider =>
            {
                var registry = new CommandRegistry(serviceProvider);

                RegisterSystemCommands(registry);

                return registry;
            });

            // Handler
            services.AddTransient<RebootCommandHandler>();
            services.AddTransient<ServicesCommandHandler>();

            // Services
            services.AddTransient<IServiceController, ServiceController>();

            // Validator
            services.AddTransient<IValidationHelper<RebootCommand>, RebootValidator>();
            services.AddTransient<IValidationHelper<ServicesCommand>, ServicesValidator>();

            return services;
        }

        /// <summary>
        /// Registers user-process command infrastructure, including command registration for notifications.
        /// </summary>
        /// <param name="services">The dependency injection service collection.</param>
        /// <returns>The updated service collection.</returns>
        public static IServiceCollection AddUserProcessDeviceCommandRegistrations(this IServiceCollection services)
        {
            services.AddTransient<NotificationCommandHandler>();
            services.AddTransient<IValidationHelper<NotificationCommand>, NotificationValidator>();

            services.AddSingleton<ICommandRegistry>(serviceProvider =>
            {
                var registry = new CommandRegistry(serviceProvider);

                RegisterSystemCommands(registry);
                RegisterUserProcessCommands(registry);

                return registry;
            });

            return services;
        }

        /// <summary>
        /// Registers system-level commands with their corresponding command type handlers.
        /// </summary>
        /// <param name="registry">Command registry used to map handlers.</param>
        private static void RegisterSystemCommands(ICommandRegistry registry)
        {
            registry.Register(sp => sp.GetRequiredService<RebootCommandHandler>(), "urn:device:reboot");
            registry.Register(sp => sp.GetRequiredService<ServicesCommandHandler>(),
                "urn:device:services.start",
                "urn:device:services.stop",
                "urn:device:services.restart",
                "urn:device:services.pause",
                "urn:device:services.resume");
        }

        /// <summary>
        /// Registers user-process commands with their corresponding handlers.
        /// </summary>
        /// <param name="registry">Command registry used to map handlers.</param>
        private static void RegisterUserProcessCommands(ICommandRegistry registry)
        {
            registry.Register(sp => sp.GetRequiredService<NotificationCommandHandler>(), "urn:device:notification.toast");
        }
    }
}
