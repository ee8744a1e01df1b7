#nullable enable
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Notification beacon and push channel calls. Each one returns the raw HTTP response, so
    /// status handling belongs to the caller.
    /// </summary>
    public interface INotificationApi
    {
        /// <summary>
        ///     Method used to send actual user int notification status
        /// </summary>
        Task<HttpResponseMessage> SendWnsChannelAsync(Uri uri, HttpContent stringContent);

        /// <summary>
        ///     Method used to query the Notification Beacon API (HTTP) endpoint to get initial set of notifications based on the
        ///     provided deviceid.
        /// </summary>
        /// <param name="deviceId">The device identifier (required).</param>
        Task<HttpResponseMessage> GetDeviceNotificationBeaconApiAsync(string deviceId);

        /// <summary>
        ///     Method used to call the Notification Beacon API (HTTP) endpoint to get all the unactioned priority notifications.
        /// </summary>
        Task<HttpResponseMessage> GetUnActionedPriorityNotifications();

        /// <summary>
        ///     Method used to call the Notification Beacon API to get all the unactioned priority notifications V3
        /// </summary>
        Task<HttpResponseMessage> GetUnActionedPriorityNotificationsV3();

        /// <summary>
        ///     Method used to call Notification beacon Mark read API.
        /// </summary>
        /// <param name="notificationId">notification Id</param>
        /// <param name="status">true if notification is clicked otherwise false</param>
        Task<HttpResponseMessage> MarkNotificationAsRead(string notificationId, bool status, string? actionId = null);

        /// <summary>
        ///     Method used to call Notification beacon Mark read V3 api.
        /// </summary>
        /// <param name="notificationId">notification Id</param>
        /// <param name="status">true if notification is clicked otherwise false</param>
        Task<HttpResponseMessage> MarkNotificationAsReadV3(string notificationId, bool status, string? actionId = null);

        /// <summary>
        ///     Method used to invoke the action url of notification
        /// </summary>
        Task<HttpResponseMessage> HandleUserAction(string type, string url, Dictionary<string, string>? postParams = null);
    }
}
