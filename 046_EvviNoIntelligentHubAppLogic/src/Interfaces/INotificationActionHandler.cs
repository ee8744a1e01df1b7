using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Notification action handler
    /// <para>Service to abstract all the complex operations to handle notification actions</para>
    /// </summary>
    public interface INotificationActionHandler
    {
        /// <summary>
        /// Handles Open in action for priority notification 
        /// <para>This method will handle logic from launching url, marking notification as read and sending analytics</para>
        /// </summary>
        /// <param name="notificationId">Notification UID</param>
        /// <param name="buttonAction">Button action data</param>
        /// <returns>True for success and False for failure</returns>
        Task<bool> HandleOpenInActionAsync(string notificationId, ButtonActions buttonAction);

        /// <summary>
        /// Handles direct user action for priority notification
        /// This method handles direct user action with user inputs (UserPrompt, OpenImage, OpenVideo, ReportFeedback)
        /// </summary>
        /// <param name="notificationId">Notification UID</param>
        /// <param name="buttonAction">Button action data</param>
        /// <returns>User action result for UX</returns>
        Task<UserActionResult> HandleDirectUserActionAsync(string notificationId, ButtonActions buttonAction);

        /// <summary>
        /// This method will mark the notification as read and sends the analytics by passing the actionId
        /// </summary>
        /// <param name="notificationId"></param>
        /// <param name="actionId"></param>
        /// <returns>True for success and False for failure</returns>
        Task<bool> MarkNotificationAsReadAsync(string notificationId, string actionId);

        /// <summary>
        /// This method is used to launch url
        /// </summary>
        /// <param name="url">HTTP URL to be launched</param>
        /// <returns>True for success and False for failure</returns>
        Task<bool> LaunchUrlAsync(string url);

        /// <summary>
        /// Mark Notification As Read Without Actions
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <returns>True for success and False for failure</returns>
        Task<bool> MarkNotificationAsReadWithoutActionsAsync(string notificationId);

        /// <summary>
        /// Show error content message dialog for Notification action failures
        /// </summary>
        /// <returns>True for success and False for failure</returns>
        Task<bool> ShowActionErrorMessageInModalAsync();

        /// <summary>
        /// Send Notification Engagement Analytics
        /// </summary>
        /// <param name="notificationModel">Notification Model</param>
        /// <param name="actionType">ActionType</param>
        /// <param name="actionLabel">Action maybe nullable</param>
        /// <param name="elementType">ElementType maybe nullable</param>
        /// <param name="elementId">ElementId maybe nullable</param>
        /// <returns>True for success and False for failure</returns>
        Task<bool> SendNotificationEngagementAnalyticsAsync(Notification notificationModel, string actionType, string actionLabel = default, string elementType = default, string elementId = default);
    }
}
