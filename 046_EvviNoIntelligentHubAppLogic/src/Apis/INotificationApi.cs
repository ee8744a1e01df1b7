using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Notification API to hit WNS.
/// </summary>
public interface INotificationApi
{
    /// <summary>
    /// Sends WNS channel async.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <param name="stringContent">Content of the string.</param>
    /// <returns>HTTP response.</returns>
    Task<HttpResponseMessage> SendWnsChannelAsync(System.Uri uri, HttpContent stringContent);

    /// <summary>
    /// Handles the device call back to server through Notification API.
    /// </summary>
    /// <param name="deviceId">Device UDID.</param>
    /// <returns>HTTP response.</returns>
    Task<HttpResponseMessage> GetDeviceNotificationBeaconApiAsync(string deviceId);

    /// <summary>
    /// Gets the un actioned priority notifications.
    /// </summary>
    /// <returns>HTTP response.</returns>
    Task<HttpResponseMessage> GetUnActionedPriorityNotifications();

    /// <summary>
    /// Checks if any priority notifications available for user.
    /// </summary>
    /// <returns>HTTP response.</returns>
    Task<HttpResponseMessage> GetUnActionedPriorityNotificationsV3();

    /// <summary>
    /// Gets the actioned notifications.
    /// </summary>
    /// <returns>HTTP response.</returns>
    Task<HttpResponseMessage> GetActionedNotificationsV3Async();

    /// <summary>
    /// Marks the notification as read.
    /// </summary>
    /// <param name="notificationId">Notification id.</param>
    /// <param name="status">Status.</param>
    /// <param name="actionId">Action id.</param>
    Task<HttpResponseMessage> MarkNotificationAsRead(string notificationId, bool status, string actionId = null);

    /// <summary>
    /// Marks the notification as read.
    /// </summary>
    /// <param name="notificationId">Notification id.</param>
    /// <param name="status">Status.</param>
    Task<HttpResponseMessage> MarkNotificationAsReadV3(string notificationId, bool status, string actionId = null);

    /// <summary>
    /// Executes notification action.
    /// </summary>
    /// <param name="type">Action Type.</param>
    /// <param name="url">Url.</param>
    Task<HttpResponseMessage> HandleUserAction(string type, string url, Dictionary<string,string> postParams = null);

    /// <summary>
    /// Handles survey action asynchronous.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="url">The URL.</param>
    /// <param name="surveyPayload">The survey payload.</param>
    /// <returns>Http response.</returns>
    Task<HttpResponseMessage> HandleSurveyUserActionAsync(string type, string url, string surveyPayload);

    /// <summary>
    /// Notifications process analytics async.
    /// </summary>
    /// <param name="url">The URL.</param>
    /// <param name="analyticsPayload">The analytics payload.</param>
    /// <returns>Http response.</returns>
    Task<HttpResponseMessage> SendNotificationAnalyticsAsync(string url, string analyticsPayload);

    /// <summary>
    /// Mark the notification as read post actions v3 async.
    /// </summary>
    /// <param name="notificationId">The notification identifier.</param>
    /// <returns>Http response.</returns>
    Task<HttpResponseMessage> MarkNotificationAsReadWithoutActionsV3Async(string notificationId);
}
