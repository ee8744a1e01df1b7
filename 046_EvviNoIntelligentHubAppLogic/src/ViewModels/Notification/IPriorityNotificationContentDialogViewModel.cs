using System.Windows.Input;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;

/// <summary>
/// View model of priority notification dialog.
/// </summary>
public interface IPriorityNotificationContentDialogViewModel
{
    /// <summary>
    /// Gets the UI Dispatcher object.
    /// </summary>
    IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// Event emitted when close dialog.
    /// </summary>
    event EventHandler OnCloseDialog;

    /// <summary>
    /// Event emitted when the confirmation view is hidden.
    /// </summary>
    event EventHandler OnConfirmationHideDialog;

    /// <summary>
    /// Event emitted when the confirmation view is shown.
    /// </summary>
    event EventHandler OnConfirmationShowDialog;

    /// <summary>
    /// Opens the attachment link.
    /// </summary>
    /// <param name="clickedItem">Clicked attachment item.</param>
    /// <returns>Task.</returns>
    Task ClickAttachmentItem(NotificationAttachmentItemModel clickedItem);

    /// <summary>
    /// Gets the LaunchLinkCommand.
    /// </summary>
    ICommand LaunchLinkCommand { get; }

    /// <summary>
    /// Provides the Task which will return when the dialog is about to close.
    /// This completes before dialog.Hide() is called. This will like provide the user-selected button.
    /// </summary>
    Task<bool> ContentDailogTask { get; }

    /// <summary>
    /// Gets or sets a value indicating whether DoNotClose.
    /// </summary>
    bool DoNotClose { get; set; }

    /// <summary>
    /// Sets the data to the viewmodel.
    /// </summary>
    /// <param name="priorityNotificationModel">PriorityNotificationModel.</param>
    /// <param name="isHistoryNotification">Flag to indicate whether user is viewing history notification.</param>
    /// <returns>Task.</returns>
    Task SetNotificationModelAsync(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false);

    /// <summary>
    /// Sets the data to the viewmodel.
    /// </summary>
    /// <param name="priorityNotificationModel">PriorityNotificationModel.</param>
    /// <param name="isHistoryNotification">Flag to indicate whether user is viewing history notification.</param>
    void SetNotificationModel(
        PriorityNotificationModel priorityNotificationModel,
        bool isHistoryNotification = false);

    /// <summary>
    /// Navigates to the app detail.
    /// </summary>
    /// <param name="appId">App ID to navigate.</param>
    /// <returns>No return.</returns>
    Task NavigateToAppDetailAsync(string appId);

    /// <summary>
    /// For handle close dialog.
    /// </summary>
    void HandleCloseDialog();

    /// <summary>
    /// Set user input mode to produce command analytics.
    /// </summary>
    /// <param name="notificationId">Notification Id.</param>
    /// <param name="buttonAction">Button action.</param>
    void SetUserInputOnlyMode(string notificationId, ButtonActions buttonAction);

    /// <summary>
    /// Method to send engagement analytics.
    /// </summary>
    /// <param name="actionType">Action Type.</param>
    /// <param name="actionLabel">Action Label.</param>
    /// <param name="elementType">Element Type.</param>
    /// <param name="elementId">Element ID.</param>
    /// <returns>Task.</returns>
    Task SendEngagementAnalyticsAsync(string actionType, string actionLabel = null, string elementType = null, string elementId = null);

    /// <summary>
    /// Method to send engagement analytics of priority notification dialog loading.
    /// </summary>
    Task SendLoadDialogEngagementAnalyticsAsync();
}
