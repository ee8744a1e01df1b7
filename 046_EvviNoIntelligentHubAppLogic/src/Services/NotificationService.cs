/*
 * Connects the app to the notification backend over REST and a realtime websocket, and keeps
 * unread badge counts and the lists of unactioned notifications up to date. REST calls go through
 * NotificationApi, and every public call catches and logs exceptions, then returns false, null or
 * an empty collection. InitializeNotificationServiceAsync starts a 5-minute timer that creates or
 * repairs the socket through ConfigureNotificationsCount, which a semaphore serializes. Incoming
 * frames and the initial REST count both end in HandleMessage, which is keyed by subscription id.
 * That method updates the badge through the messenger and the hub cache, or files new
 * notifications into UnActionedNotifications.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using Windows.Foundation;
using Windows.Networking.Sockets;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Service for the interaction with the notification api
    /// </summary>
    public class NotificationService : INotificationService, IDisposable
    {
        private const string JsonContentType = "application/json";
        /// <summary>
        /// A STOMP CONNECT frame wrapped as a one-element JSON string array, offering protocol 1.1
        /// or 1.0 and a 10000 ms heart-beat in both directions, terminated by a NUL character.
        /// </summary>
        private const string CONNECT = "[\"CONNECT\\naccept-version:1.1,1.0\\nheart-beat:10000,10000\\n\\n\\u0000\"]";
        /// <summary>
        /// Subscribes with id sub-0, which is the subscription value that HandleMessage matches to
        /// treat a frame as a badge-count update.
        /// </summary>
        private const string SUBSCRIBE_BADGE_COUNT = "[\"SUBSCRIBE\\nid:sub-0\\ndestination:/user/queue/devicebeacons\\n\\n\\u0000\"]";
        /// <summary>
        /// Path prefix of the realtime endpoint; Connect appends a random three-digit segment, the
        /// first seven characters of the device Udid and "websocket".
        /// </summary>
        private const string WEBSOCKET_PATH = "/ws1notifications/api/v1/notifications/realtime";
        /// <summary>
        /// One of only two CreatedSource values for which engagement analytics are sent; the
        /// comparison ignores case.
        /// </summary>
        private const string CreatedSourceHubServicesAdminConsole = "Hub Services Admin Console";
        private const string CreatedSourceIntelligence = "Intelligence";
        /// <summary>
        /// Platform value written into every engagement analytics payload.
        /// </summary>
        private const string WindowsPlatform = "windows";

        private ILogger<NotificationService> logger { get; set; }

        private IAppSettings AppSettings { get; set; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; set; }

        private INotificationApi NotificationApi { get; set; }

        private ITokenService TokenService { get; }

        private IMessenger Messenger { get; set; }

        private IPriorityNotificationHandler PriorityNotificationHandler { get; }

        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunicationOperations { get; }   

        /// <summary>
        /// Recreated when ConfigureNotificationsCount reconnects, and set to null when Connect
        /// fails, so the next timer tick builds a fresh socket.
        /// </summary>
        private MessageWebSocket WebSocketClient { get; set; }

        /// <summary>
        /// Live notification lists that HandleNewNotification prepends to, that
        /// MarkNotificationAsReadAsync removes from, and whose three collections
        /// InitializeUnactionedNotificationsAsync replaces with new instances.
        /// </summary>
        public NotificationCollections UnActionedNotifications { get; private set; } = new NotificationCollections();

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationService"/> class.
        /// </summary>
        /// <param name="logger">The logger factory object.</param>
        /// <param name="appSettings">app settings object</param>
        /// <param name="greenBoxEndpoints">greenBox endpoints object</param>
        /// <param name="notificationApi">Notification api object</param>
        /// <param name="tokenService">Token service interface</param>
        /// <param name="messenger">The messenger</param>
        /// <param name="hubClientPlatformCommunicationOperations">hub client platform communication operations</param>
        public NotificationService(
            ILogger<NotificationService> logger,
            IAppSettings appSettings,
            IGreenBoxEndpoints greenBoxEndpoints,
            INotificationApi notificationApi,
            ITokenService tokenService,
            IMessenger messenger,
            IPriorityNotificationHandler priorityNotificationHandler,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations)
        {
            // Each dependency is checked before any state is assigned or the messenger
            // registration is made.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            Validator.ValidateObject(notificationApi, nameof(notificationApi));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(priorityNotificationHandler, nameof(priorityNotificationHandler));
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, nameof(hubClientPlatformCommunicationOperations));

            this.AppSettings = appSettings;
            this.GreenBoxEndpoints = greenBoxEndpoints;
            this.NotificationApi = notificationApi;
            this.logger = logger;
            TokenService = tokenService;
            Messenger = messenger;
            PriorityNotificationHandler = priorityNotificationHandler;
            HubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;

            // A ReloadViewEvent forces a full reconnect: the current socket is disposed and a new
            // one is connected. The registered handler is async, so the messenger does not wait
            // for it.
            Messenger.Register<NotificationService, ReloadViewEvent>(this,
                    async (NotificationService that, ReloadViewEvent reloadViewEvent) =>
                    {
                        await ConfigureNotificationsCount(true).ConfigureAwait(false);
                    });
        }
        #endregion Constructor

        #region public methods

        /// <summary>
        /// Sends the generated wns channel url to the notification api
        /// </summary>
        public async Task SendWnsChannelAsync()
        {
            try
            {
                // Silently skipped when no GreenBox URL is configured or notifications are
                // disabled for the tenant.
                if (string.IsNullOrEmpty(GreenBoxEndpoints.GreenBoxUrl) || !AppSettings.TenantCustomizationResponse.NotificationsEnabled)
                {
                    return;
                }
                // The payload pairs this app's bundle id and device Udid with the current WNS
                // channel URL, so the server can push to this device.
                var notificationData = new NotificationPayload
                {
                    ApplicationName = AppSettings.BundleId,
                    DeviceUdid = AppSettings.Udid,
                    PushToken = AppSettings.WnsChannelUrl
                };

                Validator.ValidateString(notificationData.ApplicationName, nameof(notificationData.ApplicationName));
                Validator.ValidateString(notificationData.DeviceUdid, nameof(notificationData.DeviceUdid));
                Validator.ValidateString(notificationData.PushToken, nameof(notificationData.PushToken));

                var serializeData = JsonConvert.SerializeObject(notificationData);
                using (var content = new StringContent(serializeData, Encoding.UTF8, JsonContentType))
                {
                    var uri = new Uri(GreenBoxEndpoints.NotificationServiceUrl);
                    var response = await NotificationApi.SendWnsChannelAsync(uri, content);
                    // The response body is read and discarded; the status code is never inspected,
                    // so only exceptions reach the log.
                    _ = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendWnsChannelAsync));
            }
        }

        /// <summary>
        /// Mark notification as Read V3
        /// </summary>
        /// <param name="notificationId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task<bool> MarkNotificationAsReadAsync(string notificationId, bool status, string actionId = null)
        {
            try
            {
                // actionId is passed through unchanged and may be null when the user took no
                // specific action.
                var response = await NotificationApi
                    .MarkNotificationAsReadV3(notificationId, status, actionId)
                    .ConfigureAwait(false);

                var isSuccess = response != null && response.IsSuccessStatusCode;
                // The local copy is removed only after the server confirms the change; a failed or
                // null response leaves UnActionedNotifications as it was.
                if (isSuccess)
                {
                    UnActionedNotifications.RemoveNotificationById(notificationId);
                }

                return isSuccess;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(MarkNotificationAsReadAsync));
            }
            return false;
        }

        public virtual async Task<string> GetUnActionedPriorityNotificationsAsync()
        {
            try
            {
                var response = await NotificationApi
                    .GetUnActionedPriorityNotificationsV3()
                    .ConfigureAwait(false);
                // Returns the raw JSON body on success; a non-success status or null response
                // falls through to null without logging, unlike GetActionedNotificationsAsync.
                if (response != null && response.IsSuccessStatusCode)
                {
                    var rsponseBody = await response
                        .Content
                        .ReadAsStringAsync()
                        .ConfigureAwait(false);

                    return rsponseBody;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetUnActionedPriorityNotificationsAsync));
            }
            return null;
        }

        public async Task<string> GetActionedNotificationsAsync()
        {
            try
            {
                var response = await NotificationApi
                    .GetActionedNotificationsV3Async()
                    .ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var rsponseBody = await response
                        .Content
                        .ReadAsStringAsync()
                        .ConfigureAwait(false);

                    return rsponseBody;
                }
                else
                {
                    // response may be null here, so the null-conditional logs an empty status
                    // rather than throwing.
                    logger.LogCritical("Error invoking notification api, {StatusCode}", response?.StatusCode);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetActionedNotificationsAsync));
            }
            return null;
        }

        public async Task<bool> HandleNotificationUserActionAsync(string type, string url, Dictionary<string, string> postParams = null)
        {
            try
            {
                var response = await NotificationApi
                    .HandleUserAction(type, url, postParams)
                    .ConfigureAwait(false);

                // Only the transport outcome is reported; the response body is ignored.
                var isSuccess = response != null && response.IsSuccessStatusCode;

                return isSuccess;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleNotificationUserActionAsync));
            }

            return false;
        }

        public async Task<bool> HandleSurveyUserActionAsync(string type, string url, string postParams)
        {
            try
            {
                // The response is disposed as soon as its status has been read, because no content
                // is needed.
                using var response = await NotificationApi.HandleSurveyUserActionAsync(type, url, postParams)
                    .ConfigureAwait(false);
                return response != null && response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleSurveyUserActionAsync));
            }

            return false;
        }

        private async Task<bool> SendNotificationAnalyticsAsync(string analyticsUrl, string analyticsPayload)
        {
            try
            {
                // Shared sender for engagement analytics; it reports only whether the HTTP call
                // succeeded.
                using var response = await NotificationApi.SendNotificationAnalyticsAsync(analyticsUrl, analyticsPayload).ConfigureAwait(false);
                return response != null && response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendNotificationAnalyticsAsync));
            }

            return false;
        }

        public async Task<bool> SendNotificationEngagementAnalyticsAsync(Notification notificationModel, string actionType, string actionLabel = null, string elementType = null, string elementId = null)
        {
            try
            {
                // The three guard clauses return false without calling the API, and each logs at
                // debug level why the event was skipped.
                if (notificationModel == null)
                {
                    logger.LogDebug("Skipping {ActionType} analytics: notification model is null.", actionType);
                    return false;
                }

                if (string.IsNullOrEmpty(AppSettings?.NotificationEngagementAnalyticsUrl))
                {
                    logger.LogDebug("Skipping {ActionType} analytics for notification {NotificationId}: analytics URL is not configured.", actionType, notificationModel.NotificationId);
                    return false;
                }

                // Only notifications created by the admin console or by Intelligence are reported.
                // Any other source, including null, is skipped.
                if (!string.Equals(notificationModel.CreatedSource, CreatedSourceHubServicesAdminConsole, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(notificationModel.CreatedSource, CreatedSourceIntelligence, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug("Skipping {ActionType} analytics for notification {NotificationId}: created source '{CreatedSource}' is not eligible.", actionType, notificationModel.NotificationId, notificationModel.CreatedSource);
                    return false;
                }

                // Timestamp is Unix epoch milliseconds in UTC, taken when the payload is built
                // rather than when the user acted.
                var payload = new NotificationEngagementAnalyticsPayload
                {
                    ActionType = actionType,
                    Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    NotificationCorrelationId = notificationModel.NotificationCorrelationId,
                    NotificationName = notificationModel.NotificationName,
                    CreatedSource = notificationModel.CreatedSource,
                    Platform = WindowsPlatform
                };

                // Action detail is attached only for "actioned" with a label or for "opened" with
                // an element type. For example, "opened" with elementType "button" and elementId
                // null still gets an Opened block, while any other actionType is sent with no
                // Action.
                if (actionType == "actioned" && !string.IsNullOrEmpty(actionLabel))
                {
                    payload.Action = new NotificationEngagementAnalyticsAction
                    {
                        Actioned = new NotificationEngagementIntelligenceActioned
                        {
                            ActionLabel = actionLabel
                        }
                    };
                }
                else if (actionType == "opened" && !string.IsNullOrEmpty(elementType))
                {
                    payload.Action = new NotificationEngagementAnalyticsAction
                    {
                        Opened = new NotificationEngagementAnalyticsOpened
                        {
                            ElementType = elementType,
                            ElementId = elementId
                        }
                    };
                }

                // The endpoint receives a JSON array, so a single event is wrapped in a
                // one-element list.
                var analyticsPayload = JsonConvert.SerializeObject(new List<NotificationEngagementAnalyticsPayload> { payload });
                return await SendNotificationAnalyticsAsync(AppSettings.NotificationEngagementAnalyticsUrl, analyticsPayload).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error sending {ActionType} analytics for notification {NotificationId}.", actionType, notificationModel?.NotificationId);
                return false;
            }
        }

        /// <summary>
        /// Update badge count in the HubCache db.
        /// </summary>
        /// <param name="badgeCount">Badge Count.</param>
        /// <returns></returns>
        public async Task UpdateBadgeCountAsync(string badgeCount)
        {
            // Non-numeric input is dropped with no log, no event and no cache write. For example,
            // "12" publishes a count of 12 and stores 12 under HubConfigurations/BadgeCount, while
            // "12a" does nothing.
            if (int.TryParse(badgeCount, out var count))
            {
                // The UI event is sent before the cache write, so the displayed badge updates even
                // if the write later fails.
                Messenger.Send(new UpdateNotificationBadgeCountEvent(count));

                logger.LogInformation("Setting badge count {badgeCount} in the HubCache db.", badgeCount);
                await HubClientPlatformCommunicationOperations.SetDataAsync("HubConfigurations", "BadgeCount", count).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Init Notification Websocket Connection.
        /// </summary>
        /// <returns></returns>
        public async Task InitializeNotificationServiceAsync()
        {
            // WebSocketHandler doubles as the "already initialized" flag, so repeated calls do
            // nothing once the timer exists.
            if (WebSocketHandler == null)
            {
                // With a due time of zero the first tick runs right away on the task pool, so the
                // socket connect runs alongside the REST calls below. The async lambda is not
                // awaited by the timer.
                WebSocketHandler = Observable.Timer(TimeSpan.Zero, TimeSpan.FromMinutes(5), TaskPoolScheduler.Default)
                                             .Subscribe(async x => await ConfigureNotificationsCount(false).ConfigureAwait(false));

                // The initial badge comes from REST, so a count exists before the websocket
                // delivers any update.
                await GetInitialNotificationCount().ConfigureAwait(false);

                await InitializeUnactionedNotificationsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Get history notifications
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Notification>> GetHistoryNotificationsAsync()
        {
            try
            {
                var response = await GetActionedNotificationsAsync().ConfigureAwait(false);

                // An empty or whitespace body, including the null returned on any API failure,
                // yields an empty collection instead of throwing.
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ObservableCollection<Notification>();
                }

                // The informational, actionable and priority lists are merged, then sorted
                // newest-read first by ReadOn.
                var actionedNotificationItems = GetAllNotifications(JsonConvert.DeserializeObject<NotificationType>(response))
                    .OrderByDescending(n => n.ReadOn);

                return actionedNotificationItems;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "{MethodName}: Failed to initialize actioned notifications.", nameof(GetHistoryNotificationsAsync));
                return new ObservableCollection<Notification>();
            }
        }

        /// <summary>
        /// This API is used to mark a Notification as Read without taking any user action.
        /// </summary>
        /// <param name="notificationId"></param>
        /// <returns></returns>
        public async Task<bool> MarkNotificationAsReadWithoutActionsAsync(string notificationId)
        {
            // Rejected before any network call, and logged as an error rather than thrown.
            if (string.IsNullOrEmpty(notificationId))
            {
                logger.LogError(message: "NotificationId is null or empty.");
                return false;
            }

            try
            {
                var response = await NotificationApi
                    .MarkNotificationAsReadWithoutActionsV3Async(notificationId)
                    .ConfigureAwait(false);

                return response != null && response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to mark the notification as Read, Notification {NotificationId}", notificationId);
            }

            return false;
        }

        /// <summary>
        /// Handles a new notification received
        /// </summary>
        /// <param name="newNotification">The new notification</param>
        internal void HandleNewNotification(Notification newNotification)
        {
            // Don't have notification object or card object
            if (newNotification != null && newNotification.NotificationCard != null)
            {
                // Has priority property -> priority notification
                if (newNotification.NotificationCard.Priority.HasValue)
                {
                    // Inserting at index 0 keeps each list newest first.
                    UnActionedNotifications.PriorityNotifications.Insert(0, newNotification);
                    return;
                }

                // There are actions -> actionable notification
                if (newNotification.NotificationCard.Actions?.Count > 0)
                {
                    UnActionedNotifications.ActionableNotifications.Insert(0, newNotification);
                    return;
                }

                // No actions -> informational notification
                UnActionedNotifications.InformationalNotifications.Insert(0, newNotification);
                return;
            }
        }

        /// <summary>
        /// Each section is optional, and a null argument or null section yields an empty list. The
        /// result keeps the order informational, actionable, priority.
        /// </summary>
        private static List<Notification> GetAllNotifications(NotificationType notifications)
        {
            var allNotifications = new List<Notification>();
            if (notifications?.NotificationsByType?.Informational != null)
            {
                allNotifications.AddRange(notifications.NotificationsByType.Informational);
            }
            if (notifications?.NotificationsByType?.Actionable != null)
            {
                allNotifications.AddRange(notifications.NotificationsByType.Actionable);
            }
            if (notifications?.NotificationsByType?.Priority != null)
            {
                allNotifications.AddRange(notifications.NotificationsByType.Priority);
            }

            return allNotifications;
        }

        #endregion public methods

        #region initialization
        #region Notifications

        /// <summary>
        /// Loads the current unactioned notifications from the server and replaces the three local
        /// collections with them, then shows any blocking priority items.
        /// </summary>
        public async Task InitializeUnactionedNotificationsAsync()
        {
            try
            {
                var response = await GetUnActionedPriorityNotificationsAsync().ConfigureAwait(false);
                // A failed fetch returns early and keeps whatever the collections held before.
                if (string.IsNullOrEmpty(response))
                {
                    return;
                }

                var deserializeNotificationObjects = JsonConvert.DeserializeObject<NotificationType>(response);

                // New collection instances replace the old ones rather than being cleared and
                // refilled; a missing section becomes an empty collection.
                UnActionedNotifications.InformationalNotifications = new ObservableCollection<Notification>(deserializeNotificationObjects?.NotificationsByType?.Informational ?? new List<Notification>());
                UnActionedNotifications.ActionableNotifications = new ObservableCollection<Notification>(deserializeNotificationObjects?.NotificationsByType?.Actionable ?? new List<Notification>());
                UnActionedNotifications.PriorityNotifications = new ObservableCollection<Notification>(deserializeNotificationObjects?.NotificationsByType?.Priority ?? new List<Notification>());

                await HandleBlockingNotificationAsync(UnActionedNotifications).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(InitializeUnactionedNotificationsAsync));
            }
        }

        /// <summary>
        /// Blocking notifications are handed to the priority handler one at a time, oldest
        /// CreatedOn first, and each call is awaited before the next starts.
        /// </summary>
        private async Task HandleBlockingNotificationAsync(NotificationCollections unActionedNotifications)
        {
            if (unActionedNotifications.PriorityNotifications.Any())
            {
                foreach (var priorityNotification in unActionedNotifications.PriorityNotifications
                                                             .Where(x => x.NotificationCard.Priority == Priority.Blocking)
                                                             .OrderBy(x => x.CreatedOn))
                {
                    await PriorityNotificationHandler.HandlePriorityNotificationAsync(priorityNotification, false).ConfigureAwait(false);
                }
            }
        }
        #endregion
        #region WS
        /// <summary>
        /// The semaphore admits one caller at a time, so the 5-minute timer, ReloadViewEvent,
        /// message errors and close events cannot create or connect sockets concurrently. With
        /// reconnect false an existing socket is kept and Connect runs on it again only if it has
        /// not connected yet. With reconnect true it is disposed and replaced first.
        /// </summary>
        private async Task ConfigureNotificationsCount(bool reconnect = false)
        {
            // Every path out of the try, including the early return for an already connected
            // socket, reaches the finally block that releases the semaphore.
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                // First call: a socket is created and Connect runs whatever the value of
                // reconnect.
                if (WebSocketClient == null)
                {
                    WebSocketClient = new MessageWebSocket();
                }
                else
                {
                    if (reconnect)
                    {
                            // The old socket is disposed and the connected flag is cleared before
                            // the replacement is built, so Connect below always starts on a fresh
                            // socket.
                            WebSocketClient.Dispose();
                            WebSocketClient = null;
                            webSocketConnected = false;

                            WebSocketClient = new MessageWebSocket();

                    }
                    else if (webSocketConnected)
                    {
                        return;
                    }
                }

                await Connect().ConfigureAwait(false);
            }


            catch (Exception ex)
            {
                logger.LogError(ex, nameof(ConfigureNotificationsCount));
            }
            finally
            {
                semaphoreSlim?.Release();
            }
        }

        /// <summary>
        /// Fetches the device's beacon over REST and sends it through HandleMessage's initialCount
        /// branch, so the REST and websocket counts share one update path.
        /// </summary>
        internal async Task GetInitialNotificationCount()
        {
            try
            {
                var response = await NotificationApi
                    .GetDeviceNotificationBeaconApiAsync(AppSettings.Udid)
                    .ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    await HandleMessage("initialCount", body).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetInitialNotificationCount));
            }
        }
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the realtime URL, checks the token, opens the socket with a bearer header and
        /// sends the STOMP CONNECT frame. Subscriptions follow only after the server's CONNECTED
        /// reply arrives in OnMessageReceived.
        /// </summary>
        private async Task Connect()
        {
            try
            {
                logger.LogInformation("Initiate websocket connect.");

                // The path needs a Udid of at least seven characters; a shorter one throws here
                // and lands in the catch, which discards the socket.
                var uriBuilder = new UriBuilder
                {
                    Scheme = "wss",
                    Host = new Uri(GreenBoxEndpoints.GreenBoxUrl).Host,
                    Path = string.Format("{0}/{1}/{2}/{3}", WEBSOCKET_PATH,
                    RandomNumberGenerator.GetInt32(100, 999),
                    AppSettings.Udid.Substring(0, 7), "websocket")
                };

                // An expired token stops the connect without marking the socket connected and
                // broadcasts TokenRefreshFailedEvent(false); the next timer tick tries again.
                if (await TokenService.IsTokenExpiredAsync().ConfigureAwait(false))
                {
                    Messenger.Send(new TokenRefreshFailedEvent(false));
                    return;
                }
                IdmToken idmToken = await TokenService.GetIdmTokenAsync().ConfigureAwait(false);

                // A null token produces the header "bearer " with no credential instead of
                // throwing.
                WebSocketClient.SetRequestHeader("Authorization", "bearer " + idmToken?.AccessToken);
                WebSocketClient.Control.MessageType = SocketMessageType.Utf8;

                // The handlers are attached before ConnectAsync, so the first frames and an early
                // close are not missed.
                WebSocketClient.MessageReceived += OnMessageReceived;
                WebSocketClient.Closed += OnClosed;

                await WebSocketClient.ConnectAsync(uriBuilder.Uri).AsTask().ConfigureAwait(false);
                // The flag is set once the handshake finishes and before the CONNECT frame is
                // sent, so a send failure below still resets it in the catch.
                webSocketConnected = true;

                logger.LogInformation("Websocket client handshake completed. Sending websocket connect message.");

                using (var messageWriter = new Windows.Storage.Streams.DataWriter())
                {
                    messageWriter.WriteString(CONNECT);
                    await WebSocketClient.SendFinalFrameAsync(messageWriter.DetachBuffer()).AsTask().ConfigureAwait(false);

                    logger.LogInformation("Websocket connect message sent.");
                }
            }

            catch (Exception ex)
            {
                logger.LogError(ex, nameof(Connect));

                // Any failure leaves no socket and a cleared flag, so the next
                // ConfigureNotificationsCount call creates a new socket.
                WebSocketClient?.Dispose();
                WebSocketClient = null;
                webSocketConnected = false;
            }
        }

        /// <summary>
        /// Runs as async void because it is a socket event handler, so every exception must be
        /// caught here; a failure triggers a full reconnect.
        /// </summary>
        private async void OnMessageReceived(MessageWebSocket sender, MessageWebSocketMessageReceivedEventArgs args)
        {
            try
            {
                using (var reader = args.GetDataReader())
                {
                    reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                    var message = reader.ReadString(reader.UnconsumedBufferLength);

                    logger.LogInformation("Received websocket message: {msg}.", message);

                    // A plain substring check decides the frame type, and CONNECTED is tested
                    // first, so any message containing that word takes the subscribe path.
                    if (message.Contains("CONNECTED"))
                    {
                        logger.LogInformation("Websocket Connected Message Received.");
                        await SubscribeToRealTimeDeviceBadgeCount().ConfigureAwait(false);
                        // Badge-count and per-device notification subscriptions are sent only
                        // after the server acknowledges the connection.
                        await SubscribeToPriorityNotifications().ConfigureAwait(false);
                    }
                    else
                    if (message.Contains("MESSAGE"))
                    {
                        // The first character is dropped and the rest parsed as a JSON array; for
                        // example, a frame "a[...]" becomes "[...]".
                        await HandleMessageFromWebSocket(message[1..^0]).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred processing websocket message.");
                await ConfigureNotificationsCount(true).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Closes the current socket with the server's code and reason, then always reconnects,
        /// even when the close itself threw.
        /// </summary>
        private async void OnClosed(IWebSocket sender, WebSocketClosedEventArgs args)
        {
            try
            {
                logger.LogInformation("Received websocket CLOSE message. Trying to close connection and reconnect.");

                WebSocketClient?.Close(args.Code, args.Reason);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while closing websocket.");
            }
            await ConfigureNotificationsCount(true).ConfigureAwait(false);
        }


        private async Task SubscribeToRealTimeDeviceBadgeCount()
        {
            await Subscribe(SUBSCRIBE_BADGE_COUNT).ConfigureAwait(false);
        }

        private async Task SubscribeToPriorityNotifications()
        {
            // Subscription id sub-1 is built per device from the Udid; HandleMessage uses that id
            // to route new notification frames.
            var SUBSCRIBE_NOTIFICATIONS = "[\"SUBSCRIBE\\nid:sub-1\\ndestination:/user/queue/devices/" + AppSettings.Udid + "/notifications\\n\\n\\u0000\"]";
            await Subscribe(SUBSCRIBE_NOTIFICATIONS).ConfigureAwait(false);
        }

        /// <summary>
        /// Handle messages from websocket.
        /// </summary>
        private async Task HandleMessageFromWebSocket(string message)
        {
            // The first array element holds the STOMP frame, which is split into lines. For
            // example, a line "subscription:sub-1" gives "sub-1" as the last colon-separated part,
            // and the body is the first line beginning with '{'. A frame without either line
            // throws from First.
            var data = JArray.Parse(message).First().ToString().Split('\n');
            var subscriptionType = data.First(x => x.StartsWith("subscription:")).Split(':').Last();
            var messageBody = data.First(x => x.StartsWith('{'));

            await HandleMessage(subscriptionType, messageBody).ConfigureAwait(false);
        }

        private async Task Subscribe(string subscriber)
        {
            // The frame is written even when there is no socket, but it is sent only if one
            // exists. The log line runs in both cases.
            using (var messageWriter = new Windows.Storage.Streams.DataWriter())
            {
                messageWriter.WriteString(subscriber);
                if (WebSocketClient != null)
                {
                    await WebSocketClient.SendFinalFrameAsync(messageWriter.DetachBuffer()).AsTask().ConfigureAwait(false);
                }
            }
            logger.LogInformation("Subscribed {subscriber} to websocket.", subscriber);
        }

        /// <summary>
        /// Routes by subscription id. Unknown ids are ignored, and parse errors go to the caller's
        /// catch.
        /// </summary>
        private async Task HandleMessage(string subscriptionType, string messageBody)
        {
            logger.LogDebug("Subscription Type {subscriptionType} {messageBody}", subscriptionType, messageBody);
            switch (subscriptionType)
            {
                case "sub-0":
                    {
                        // Prefers the entry for this device's Udid and falls back to the "*"
                        // entry. For example, {"device_unread_counts":{"*":3}} updates the badge
                        // to 3. If neither key is present, ToString is called on null and throws.
                        var notificationCountData = JObject.Parse(messageBody)["device_unread_counts"];
                        var countMessage = notificationCountData[AppSettings.Udid] ?? notificationCountData["*"];

                        await UpdateBadgeCountAsync(countMessage.ToString()).ConfigureAwait(false);
                    }
                    break;

                case "sub-1":
                {
                    var notification = JsonConvert.DeserializeObject<Notification>(messageBody);
                    HandleNewNotification(notification);
                    // A blocking notification is filed like any other, then any account dialog is
                    // closed and the notification is passed to the priority handler.
                    if (notification?.NotificationCard?.Priority == Priority.Blocking)
                    {
                        Messenger.Send(new CloseAccountDialogEvent());

                        await PriorityNotificationHandler.HandlePriorityNotificationAsync(notification, false).ConfigureAwait(false);
                    }
                }
                break;

                case "initialCount":
                    {
                        // The REST beacon reports its total under unread_count, unlike the
                        // per-device map of realtime frames.
                        var initialNotificationCountToken = JObject.Parse(messageBody)["unread_count"];

                        await UpdateBadgeCountAsync(initialNotificationCountToken.ToString()).ConfigureAwait(false);
                    }
                    break;
            }
        }
        #endregion Private Methods

        #region Dispose
        /// <summary>
        /// Safe to call more than once: disposedValue makes cleanup run only the first time, and
        /// only when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unregisters from the messenger first so a late ReloadViewEvent cannot start
                    // a reconnect while the socket and semaphore are being torn down.
                    Messenger.Unregister<ReloadViewEvent>(this);

                    WebSocketHandler?.Dispose();
                    semaphoreSlim.Dispose();

                    // The handlers are detached before disposal, so a last close event does not
                    // call back into this service.
                    if (WebSocketClient != null)
                    {
                        WebSocketClient.MessageReceived -= OnMessageReceived;
                        WebSocketClient.Closed -= OnClosed;
                        WebSocketClient.Dispose();
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        #region Private fields 
        /// <summary>
        /// Timer subscription from InitializeNotificationServiceAsync; null until the first
        /// initialization, and the marker that initialization has happened.
        /// </summary>
        private IDisposable WebSocketHandler { get; set; }
        private bool disposedValue;
        /// <summary>
        /// True between a finished handshake and the next reconnect or connect failure, which tells
        /// timer ticks to leave the socket alone.
        /// </summary>
        private bool webSocketConnected;
        /// <summary>
        /// Capacity one, so only one ConfigureNotificationsCount call at a time can create or
        /// connect a socket.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        #endregion Private fields
    }
}
