/*
 * Gets a Windows push notification channel, keeps it refreshed on a timer, and routes the pushes
 * that arrive on it. InitializeNotification starts a timer that fires at once and then
 * periodically. Each tick calls RegisterPushNotificationChannelAsync, which gets a channel from
 * SetupNotificationChannelAsync and attaches OnPushNotificationReceived. On success,
 * SetupNotificationChannelAsync saves the channel URI and expiry ticks in app settings, and the
 * timer period is later derived from those ticks. Raw pushes are deserialized and passed to a
 * factory-chosen handler before the badge count is updated. The shared token source is cancelled
 * and replaced after a failed creation; Dispose stops the timer and detaches the event.
 */
using System.Threading;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using Windows.Networking.PushNotifications;
using Microsoft.Extensions.Logging;
using NotificationServices = EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System.Reactive.Concurrency;
using System;
using Newtonsoft.Json;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using RawNotification = EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.RawNotification;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Class NotificationHandler
    /// </summary>
    /// <seealso cref="EvviNo.IntelligentHub.Modules.Notifications.Contract.Services.INotificationHandler" />
    public class NotificationHandler : Modules.Notifications.Contract.Services.INotificationHandler, IDisposable
    {
        /// <summary>
        /// Token for the channel-creation call; after a failure that is not retried it is cancelled
        /// and replaced, so the next setup attempt starts with an uncancelled token.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// Gets or sets the WNS channel expires handler.
        /// </summary>
        /// <value>The WNS channel expires handler.</value>
        private IDisposable WnsChannelExpiresHandler { get; set; }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        private PushNotificationChannel Channel { get; set; }

        /// <summary>
        /// Number of retries after the first failed creation, so at most four attempts: the fourth
        /// failure makes currentRetry 4, which exceeds 3 and ends the loop.
        /// </summary>
        private readonly int retryCount = 3;

        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call releases nothing again.
        /// </summary>
        private bool isDisposed;
        private readonly IAppSettings appSettings;
        private readonly NotificationServices.IBeaconService beaconService;
        private readonly ILogger<NotificationHandler> logger;
        private readonly NotificationServices.INotificationService notificationService;
        private readonly IToastNotificationHandler toastNotificationHandler;
        private readonly IRawNotificationHandlerFactory notificationHandlerFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="beaconService">The beacon service.</param>
        /// <param name="appSettings">The application settings.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="toastNotificationHandler">The toast Notification Handler</param>
        public NotificationHandler(ILogger<NotificationHandler> logger,
                                          NotificationServices.IBeaconService beaconService,
                                          IAppSettings appSettings,
                                          NotificationServices.INotificationService notificationService,
                                          IToastNotificationHandler toastNotificationHandler,
                                          IRawNotificationHandlerFactory notificationHandlerFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;

            Validator.ValidateObject(beaconService, nameof(beaconService));
            this.beaconService = beaconService;

            Validator.ValidateObject(appSettings, nameof(appSettings));
            this.appSettings = appSettings;

            Validator.ValidateObject(notificationService, nameof(notificationService));
            this.notificationService = notificationService;

            Validator.ValidateObject(toastNotificationHandler, nameof(toastNotificationHandler));
            this.toastNotificationHandler = toastNotificationHandler;

            Validator.ValidateObject(notificationHandlerFactory, nameof(notificationHandlerFactory));
            this.notificationHandlerFactory = notificationHandlerFactory;

            // Created here so the first SetupNotificationChannelAsync call finds a usable,
            // uncancelled token.
            cancelTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Passing true releases the timer subscription, the token source and the event
            // handler.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The timer starts before the settings check, so channel registration happens even when
        /// Greenbox or tenant notifications are off; only the service initialization depends on
        /// both flags.
        /// </summary>
        public void InitializeNotification()
        {
            WnsPushSubscriptionTimer();

            if (appSettings.IsGreenboxEnabled &&
                appSettings.TenantCustomizationResponse.NotificationsEnabled)
            {
                // The returned task is not awaited, so this method returns before the notification
                // service finishes initializing.
                notificationService?.InitializeNotificationServiceAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Any exception from the handler, the factory or the badge update is logged here and not
        /// rethrown.
        /// </summary>
        public async Task HandleRawNotificationAsync(RawNotification rawNotification)
        {
            try
            {
                logger?.LogInformation("Raw notification received {notification}", rawNotification?.Message);

                // The factory returns null for a null notification. A null handler is skipped by
                // ?. and is allowed by using; any handler returned is disposed right after it
                // processes the notification.
                using (var notificationHandler = notificationHandlerFactory.GetRawNotificationHandler(rawNotification))
                {
                    notificationHandler?.ProcessNotification(rawNotification);
                }

                // This check reads only the tenant flag, unlike InitializeNotification, which also
                // requires IsGreenboxEnabled.
                if (appSettings.TenantCustomizationResponse.NotificationsEnabled)
                {
                    await notificationService.UpdateBadgeCountAsync(rawNotification?.Badge.ToString()).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, nameof(HandleRawNotificationAsync));
            }
        }

        public void WnsPushSubscriptionTimer()
        {
            long wnsChannelExpire = appSettings.WnsChannelExpire;

            // Default period of ten days. Example: expiry 30 days ahead gives 30 − 5 = 25 days;
            // expiry 3 days ahead gives −2 days, so ten days is kept; a stored value of 0 also
            // keeps ten days.
            TimeSpan interval = TimeSpan.FromDays(10d);
            if (wnsChannelExpire > 0)
            {
                // The stored value is the expiry date in ticks, so the period is the time left
                // until expiry less five days; when that is not positive the default is kept.
                TimeSpan remaining = new TimeSpan(wnsChannelExpire - DateTimeOffset.Now.Ticks).Add(TimeSpan.FromDays(-5d));
                if (remaining > TimeSpan.Zero)
                {
                    interval = remaining;
                }
            }

            // Only the first call creates the timer: due time zero fires a registration at once,
            // then every interval on the task pool. Later calls keep the existing timer's period
            // and register once right away.
            if (WnsChannelExpiresHandler == null)
            {
                WnsChannelExpiresHandler = Observable.Timer(TimeSpan.Zero, interval, TaskPoolScheduler.Default)
                                                      .Subscribe(async x =>
                                                                 {
                                                                     // Subscribe takes the async lambda as a
                                                                     // fire-and-forget callback;
                                                                     // RegisterPushNotificationChannelAsync catches and
                                                                     // logs its own exceptions.
                                                                     await RegisterPushNotificationChannelAsync().ConfigureAwait(false);
                                                                 });
            }
            else
            {
                // Not awaited, so this call returns before the registration completes.
                RegisterPushNotificationChannelAsync();
            }
        }

        /// <summary>
        /// Returns null when offline, when the token is already cancelled, or when every attempt
        /// fails; otherwise it saves the URI and expiry and returns the new channel.
        /// </summary>
        private async Task<PushNotificationChannel> SetupNotificationChannelAsync()
        {
            PushNotificationChannel channel = null;
            try
            {
                // When offline, the method returns early and leaves the stored URL, the expiry and
                // the token untouched.
                if (!appSettings.IsConnectedToInternet)
                {
                    return null;
                }

                var currentRetry = 0;
                while (true)
                {
                    try
                    {
                        // If the token is already cancelled, creation is skipped and the loop
                        // breaks with a null channel.
                        if (!cancelTokenSource.IsCancellationRequested)
                        {
                            // AsTask with the token lets a cancellation abort the pending WinRT
                            // operation.
                            channel = await PushNotificationChannelManager.CreatePushNotificationChannelForApplicationAsync()
                                                                          .AsTask(cancelTokenSource.Token)
                                                                          .ConfigureAwait(false);
                        }

                        break;
                    }
                    catch (Exception ex)
                    {
                        currentRetry++;
                        const uint platformError = 0x880403E9U;
                        const uint waitTimeout = 0x80070102U;
                        const uint operationTimeout = 0x800705B4U;
                        // HResult failure codes are negative ints, so an unchecked cast is needed
                        // to compare them with the uint constants.
                        uint hResult = unchecked((uint)ex.HResult);
                        // && binds tighter than ||, so the attempt gives up when retries are used
                        // up or when the code is none of the three listed ones. Example: three
                        // timeouts wait 5, 10 and 15 seconds, and a fourth failure gives up.
                        if (currentRetry > retryCount
                            || (hResult != platformError)
                            && (hResult != operationTimeout)
                            && (hResult != waitTimeout))
                        {
                            logger?.LogError(ex, nameof(SetupNotificationChannelAsync));
                            // Cancelling trips any operation still bound to the old token; the
                            // fresh source lets the next timer tick try again.
                            cancelTokenSource.Cancel(false);
                            cancelTokenSource = new CancellationTokenSource();
                            break;
                        }
                        else
                        {
                            // The delay grows linearly with the attempt number: 5000 ms times
                            // currentRetry.
                            await Task.Delay(5000 * currentRetry).ConfigureAwait(false);
                        }
                    }
                }

                // A null channel here means the attempts were cancelled or given up, because the
                // offline case has already returned.
                if (channel != null)
                {
                    logger?.LogInformation("Wns Channel Uri: {uri}", channel.Uri);
                    // The expiry date is stored in ticks; WnsPushSubscriptionTimer builds its
                    // period from the time left until it.
                    appSettings.WnsChannelUrl = channel.Uri;
                    appSettings.WnsChannelExpire = channel.ExpirationTime.Ticks;
                    // Both sends start after the URI and expiry are saved, and neither is awaited.
                    beaconService.SendBeaconAsync();
                    notificationService.SendWnsChannelAsync();
                }
                else
                {
                    logger?.LogInformation("WNS Channel is null");
                }
            }
            catch (Exception ex)
            {
                // If the exception came after creation, for example from the settings writes or
                // the sends, the URL is cleared but the channel is still returned.
                appSettings.WnsChannelUrl = string.Empty;
                logger?.LogError(ex, nameof(SetupNotificationChannelAsync));
            }

            return channel;
        }

        /// <summary>
        /// Channel is overwritten on every run, with null when setup fails.
        /// </summary>
        public async Task RegisterPushNotificationChannelAsync()
        {
            try
            {
                Channel = await SetupNotificationChannelAsync().ConfigureAwait(false);

                if (Channel != null)
                {
                    // Removing the handler before adding it means repeated registrations on the
                    // same channel object leave exactly one subscription.
                    Channel.PushNotificationReceived -= OnPushNotificationReceived;
                    Channel.PushNotificationReceived += OnPushNotificationReceived;
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, nameof(RegisterPushNotificationChannelAsync));
            }
        }

        /// <summary>
        /// Toast and raw pushes set args.Cancel so Windows skips its default handling, because the
        /// app handles them itself. Tile, tile-flyout and badge pushes are only logged, so default
        /// handling still applies to them.
        /// </summary>
        private void OnPushNotificationReceived(PushNotificationChannel sender,
                                                           PushNotificationReceivedEventArgs args)
        {
            var content = string.Empty;

            switch (args.NotificationType)
            {
                case PushNotificationType.Toast:
                    {
                        content = args.ToastNotification.Content.GetXml();
                        logger?.LogInformation("Toast Notification {content}", content);
                        toastNotificationHandler.ProcessNotification(content);
                        args.Cancel = true;
                        break;
                    }

                case PushNotificationType.Tile:
                case PushNotificationType.TileFlyout:
                    {
                        content = args.TileNotification.Content.GetXml();
                        logger?.LogInformation("Tile Notification {content}", content);
                        break;
                    }

                case PushNotificationType.Badge:
                    {
                        var content1 = args.BadgeNotification.Content.GetXml();
                        logger?.LogInformation("Badge {count}", content1);
                        break;
                    }

                case PushNotificationType.Raw:
                    {
                        content = args.RawNotification?.Content;
                        logger?.LogInformation("Raw Notification {content}", content);
                        // The raw payload is parsed as JSON into the contract RawNotification,
                        // whose NotificationType picks the handler in the factory.
                        RawNotification notification = JsonConvert.DeserializeObject<RawNotification>(content);
                        // Not awaited, so the event callback returns while handling continues; the
                        // method logs its own failures.
                        HandleRawNotificationAsync(notification).ConfigureAwait(false);
                        args.Cancel = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Disposing the subscription stops further timer ticks, and detaching the
                    // event stops the channel calling back into this object.
                    WnsChannelExpiresHandler?.Dispose();
                    cancelTokenSource?.Dispose();
                    if (Channel != null)
                    {
                        Channel.PushNotificationReceived -= OnPushNotificationReceived;
                    }
                }

                isDisposed = true;
            }
        }
    }
}
