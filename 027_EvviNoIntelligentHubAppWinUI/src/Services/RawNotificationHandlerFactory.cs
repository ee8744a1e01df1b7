using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Notification handler factory implementation.
    /// </summary>
    /// <seealso cref="EvviNo.IntelligentHub.App.Logic.Interfaces.IRawNotificationHandlerFactory" />
    public class RawNotificationHandlerFactory : IRawNotificationHandlerFactory
    {
        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ILogger<RawNotificationHandlerFactory> Logger { get; }

        /// <summary>
        /// Gets the hub toast notification service.
        /// </summary>
        public IHubToastNotificationService HubToastNotificationService { get; }

        /// <summary>
        /// Gets built toast notification.
        /// </summary>
        public IToastNotificationBuilder NotificationBuilder { get; }

        /// <summary>
        /// Gets the logger factory.
        /// This is required here since the logger that is needed an instance is not a singleton
        /// and is recreated with every ProcessNotification.
        /// </summary>
        public ILoggerFactory LoggerFactory { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawNotificationHandlerFactory"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="hubToastNotificationService">The hub toast notification service.</param>
        /// <param name="notificationBuilder">The notification builder.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        public RawNotificationHandlerFactory(ILogger<RawNotificationHandlerFactory> logger,
                                             IHubToastNotificationService hubToastNotificationService,
                                             IToastNotificationBuilder notificationBuilder,
                                             ILoggerFactory loggerFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubToastNotificationService, nameof(hubToastNotificationService));
            Validator.ValidateObject(notificationBuilder, nameof(notificationBuilder));
            Logger = logger;
            HubToastNotificationService = hubToastNotificationService;
            NotificationBuilder = notificationBuilder;
            LoggerFactory = loggerFactory;
        }

        /// <summary>
        /// Gets the notification handler.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <returns>IRawNotificationHandler.</returns>
        public IRawNotificationHandler GetRawNotificationHandler(RawNotification notification)
        {
            // A null notification gives a null handler; the caller uses null-conditional access
            // for that case.
            if (notification is not null)
            {
                // This case-sensitive exact match is the only type given the Greenbox handler;
                // every other value, null included, goes to the console handler.
                if (notification.NotificationType == "ws1notifications")
                {
                    // A new handler and logger are made on each call because the caller disposes
                    // the handler after a single notification.
                    return new GreenBoxRawNotificationHandler(LoggerFactory.CreateLogger<GreenBoxRawNotificationHandler>(),
                        HubToastNotificationService,
                        NotificationBuilder);
                }

                return new ConsoleRawNotificationHandler(LoggerFactory.CreateLogger<ConsoleRawNotificationHandler>());
            }

            return null;
        }
    }
}
