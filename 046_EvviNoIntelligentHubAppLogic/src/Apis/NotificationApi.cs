namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using EvviNo.IntelligentHub.Modules.Infra.Contract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    /// <summary>Notification API class</summary>
    public class NotificationApi : INotificationApi
    {
        /// <summary>
        /// Notification accept header
        /// </summary>
        private const string NotificationAcceptHeader = "application/vnd.evteto.catalog.notifications.v2+json";

        /// <summary>Initializes a new instance of the <see cref="NotificationApi" /> class.</summary>
        /// <param name="logger">Gets the Logger object.</param>
        /// <param name="httpClientFactory">The HTTP client factory object.</param>
        /// <param name="greenBoxEndpoints">The greenBoxEndpoints parameter contains the GreenBox endpoints.</param>
        /// <param name="appSettings">Gets the app settings object.</param>
        public NotificationApi(ILogger<NotificationApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints, IAppSettings appSettings)
        {
            // No argument checks are done here, unlike EntitlementApi and HubLandingApi.
            Logger = logger;
            HttpClientFactory = httpClientFactory;
            GreenBoxEndpoints = greenBoxEndpoints;
            AppSettings = appSettings;
        }

        /// <summary>
        /// Gets the greenBoxEndpoints.
        /// </summary>
        /// <value>The GreenBoxEndpoints parameter contains the GreenBox endpoints.</value>
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        /// <summary>
        /// Gets the HTTP client factory.
        /// </summary>
        /// <value>
        /// The http client factory object.
        /// </value>
        private IHttpClientFactory HttpClientFactory { get; }

        /// <summary>
        /// Gets the app settings.
        /// </summary>
        /// <value>
        /// The app settings.
        /// </value>
        private IAppSettings AppSettings { get; }

        /// <summary>
        /// Gets the Logger.
        /// </summary>
        /// <value>
        /// The logger object.
        /// </value>
        private ILogger<NotificationApi> Logger { get; }

        /// <summary>Gets the device notification beacon API asynchronous.</summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>HttpResponseMessage.</returns>
        public async Task<HttpResponseMessage> GetDeviceNotificationBeaconApiAsync(string deviceId)
        {
            // This method rethrows after logging, while the other methods here swallow errors and
            // return null.
            try
            {
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                string url = GreenBoxEndpoints.GenerateDeviceNotificationBeaconsUrl(deviceId);

                return await client.GetAsync(new Uri(url)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Gets the unacted priority notifications - V2.3.
        /// </summary>
        /// <returns>The notifications.</returns>
        public async Task<HttpResponseMessage> GetUnActionedPriorityNotifications()
        {
            HttpResponseMessage responseContent = null;

            try
            {
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                // When the standard media type setting is on, any type is accepted; otherwise the
                // vendor-specific v2 type is requested.
                string mediaType = AppSettings.StandardMediaTypeSupported ? "*/*" : NotificationAcceptHeader;
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", mediaType);

                var url = GreenBoxEndpoints.UnactionedPriorityNotificationUrl;

                responseContent = await client.GetAsync(new Uri(url)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            // Null means an exception was thrown; a non-success status still comes back as a
            // response.
            return responseContent;
        }

        /// <summary>
        /// Gets the unacted priority notifications - V3.
        /// </summary>
        /// <returns>Unacted priority notifications JSON.</returns>
        public async Task<HttpResponseMessage> GetUnActionedPriorityNotificationsV3()
        {
            HttpResponseMessage responseContent = null;

            try
            {
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");

                var url = GreenBoxEndpoints.UnactionedPriorityNotificationUrlV3;

                responseContent = await client.GetAsync(new Uri(url)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            return responseContent;
        }

        /// <summary>
        /// Gets the actioned notifications - V3.
        /// </summary>
        /// <returns>Actioned notifications JSON.</returns>
        public async Task<HttpResponseMessage> GetActionedNotificationsV3Async()
        {
            try
            {
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
                var response = await client.GetAsync(new Uri(GreenBoxEndpoints.ActionedNotificationsUrlV3)).ConfigureAwait(false);
                return response;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(GetActionedNotificationsV3Async));
            }

            return null;
        }

        /// <summary>Handles the user action.</summary>
        /// <param name="type">The type.</param>
        /// <param name="url">The URL.</param>
        /// <param name="postParams">The post parameters.</param>
        /// <returns>HttpResponse</returns>
        public async Task<HttpResponseMessage> HandleUserAction(string type, string url, Dictionary<string, string> postParams = null)
        {
            HttpResponseMessage response = null;

            try
            {
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                // The method name comes from the caller unchecked; an invalid token makes
                // HttpMethod throw, which is caught and returns null.
                using (var request = new HttpRequestMessage(new HttpMethod(type), new Uri(url)))
                {
                    if (postParams != null)
                    {
                        var jsonPayload = JsonConvert.SerializeObject(postParams);
                        // The body is sent with a Content-Type of application/json.
                        request.Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    }

                    response = await client.SendAsync(request).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            return response;
        }

        /// <summary>Marks the notification as read.</summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="actionId">The action identifier.</param>
        /// <returns>HttpResponse</returns>
        public async Task<HttpResponseMessage> MarkNotificationAsRead(string notificationId, bool status, string actionId = null)
        {
            HttpResponseMessage response = null;

            try
            {
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json");
                // This header is added to the client, not to a request body; the PATCH below
                // carries no content, so the status and action travel in the URL.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                var url = GreenBoxEndpoints.GenerateMarkNotificationUrl(notificationId, status, actionId);

                using (var request = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(url)))
                {
                    response = await client.SendAsync(request).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            return response;
        }

        /// <summary>Marks the notification as read v3.</summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="actionId">The action identifier.</param>
        /// <returns>HttpResponse</returns>
        public async Task<HttpResponseMessage> MarkNotificationAsReadV3(string notificationId, bool status, string actionId = null)
        {
            HttpResponseMessage response = null;

            try
            {
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json;charset=UTF-8");
                var url = GreenBoxEndpoints.GenerateMarkNotificationUrlV3(notificationId, status, actionId);

                using (var request = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(url)))
                {
                    response = await client.SendAsync(request).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            return response;
        }

        /// <summary>Sends the WNS channel asynchronous.</summary>
        /// <param name="uri">The URI.</param>
        /// <param name="stringContent">Content of the string</param>
        /// <returns>HttpResponse</returns>
        public async Task<HttpResponseMessage> SendWnsChannelAsync(Uri uri, HttpContent stringContent)
        {
            HttpResponseMessage response = null;

            try
            {
                // This uses a different named client, "GreenBoxAuthHeader", from every other call
                // in this class.
                var client = this.HttpClientFactory.CreateClient("GreenBoxAuthHeader");

                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
                client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");

                // This is the only call here without ConfigureAwait(false), so its continuation
                // resumes on the captured context.
                response = await client.PostAsync(uri, stringContent);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }

            return response;
        }

        /// <summary>Handles the user action.</summary>
        /// <param name="type">The type.</param>
        /// <param name="url">The URL.</param>
        /// <param name="surveyPayload">JSON survey string payload.</param>
        /// <returns>HttpResponse</returns>
        public async Task<HttpResponseMessage> HandleSurveyUserActionAsync(string type, string url, string surveyPayload)
        {
            HttpResponseMessage response = null;

            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                using var request = new HttpRequestMessage(new HttpMethod(type), new Uri(url));
                // A null payload sends the request with no body at all.
                if (surveyPayload != null)
                {
                    request.Content = new StringContent(surveyPayload, Encoding.UTF8, "application/json");
                }

                response = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Failed to send survey request to {Url} using HTTP {Method}.", url, type);
            }

            return response;
        }

        /// <summary>
        /// Sends notification analytics data to the server over HTTP POST.
        /// </summary>
        public async Task<HttpResponseMessage> SendNotificationAnalyticsAsync(string url, string analyticsPayload)
        {
            HttpResponseMessage response = null;

            try
            {
                using var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url));
                // A null payload is sent as an empty JSON-typed body rather than as a request with
                // no content.
                request.Content = new StringContent(analyticsPayload ?? string.Empty, Encoding.UTF8, "application/json");
                response = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception, "Failed to send notification analytics payload to {Url}.", url);
            }

            return response;
        }

        /// <summary>
        /// Mark the notification as read without any actions.
        /// </summary>
        /// <param name="notificationId">Notification that needs to be marked as read.</param>
        public async Task<HttpResponseMessage> MarkNotificationAsReadWithoutActionsV3Async(string notificationId)
        {
            HttpResponseMessage response = default;

            try
            {
                // The clear-all URL form is used even for one notification; the body's JSON array
                // picks which one, for example ["abc"].
                var url = GreenBoxEndpoints.GenerateMarkReadNotificationUrlV3(status: true);

                // Creating request payload
                string strResult = JsonConvert.SerializeObject(new string[] { notificationId });

                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");

                // Create content with payload
                using var httpContent = new StringContent(strResult, Encoding.UTF8, "application/json");

                response = await client.PatchAsync(new Uri(url), httpContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Failed to mark the notification as Read, NotificationId {Id}", notificationId);
            }

            return response;
        }
    }
}
