/*
 * Carries out what a user chose on a notification: opening a link, triggering a server-side action
 * or marking it read, plus error dialogs and engagement analytics. Both action handlers first show
 * a localized confirmation dialog through GetConfirmationAsync and stop unless the user picks the
 * primary button. After acting, they call MarkNotificationAsReadAsync, which reports the read
 * state to the notification service and deletes the notification's stored images. The
 * mark-as-read, URL and analytics paths return false or a UserActionResult instead of throwing;
 * the confirmation dialog and the launch in HandleOpenInActionAsync are not wrapped in a try
 * block.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.Services;

public class NotificationActionHandler : INotificationActionHandler
{
    private readonly ILogger<NotificationActionHandler> logger;
    private readonly ILauncherService launcherService;
    private readonly INotificationService notificationService;
    private readonly IAppSettings appSettings;
    private readonly IDownloadService downloadService;
    private readonly IContentMessageDialogService contentMessageDialogService;
    private readonly IResourceLoader resourceLoader;

    public NotificationActionHandler(ILauncherService launcherService, ILogger<NotificationActionHandler> logger, INotificationService notificationService,
        IAppSettings appSettings,
        IDownloadService downloadService,
        IContentMessageDialogService contentMessageDialogService,
        IResourceLoader resourceLoader)
    {
        this.launcherService = launcherService;
        this.logger = logger;
        this.notificationService = notificationService;
        this.appSettings = appSettings;
        this.downloadService = downloadService;
        this.contentMessageDialogService = contentMessageDialogService;
        this.resourceLoader = resourceLoader;
    }

    public async Task<bool> HandleOpenInActionAsync(string notificationId, ButtonActions buttonAction)
    {
        if (!await GetConfirmationAsync().ConfigureAwait(false))
        {
            return false;
        }

        // Only absolute URIs launch. A relative or missing href is logged as critical, but the
        // notification is still marked read, so the result reflects the read call, not the launch.
        if (Uri.TryCreate(buttonAction.Url?.Href, UriKind.Absolute, out var launchUri))
        {
            await launcherService.LaunchUriAsync(launchUri).ConfigureAwait(false);
        }
        else
        {
            logger.LogCritical("Unable to create Uri to launch {Href}.", buttonAction.Url?.Href ?? "missing href");
        }

        return await MarkNotificationAsReadAsync(notificationId, buttonAction.Id).ConfigureAwait(false);
    }

    public async Task<UserActionResult> HandleDirectUserActionAsync(string notificationId, ButtonActions? buttonAction)
    {
        // Confirmation comes before the null checks, so cancelling yields Cancelled even for an
        // incomplete action, while a confirmed incomplete action yields Failed.
        if (!await GetConfirmationAsync().ConfigureAwait(false))
        {
            return UserActionResult.Cancelled;
        }

        if (buttonAction == null || buttonAction.HttpType == null || buttonAction.Url == null)
        {
            logger.LogError("Button action or its properties are null for Notification {NotificationId}", notificationId);
            return UserActionResult.Failed;
        }

        // The server action's boolean decides the outcome; the notification is marked read only
        // when it is true.
        bool actionResult = await notificationService.HandleNotificationUserActionAsync(buttonAction.HttpType, buttonAction.Url.Href, null).ConfigureAwait(false);

        if (actionResult)
        {
            // The read result is ignored, so Success is returned even if marking the notification
            // read fails.
            await MarkNotificationAsReadAsync(notificationId, buttonAction.Id).ConfigureAwait(false);
            return UserActionResult.Success;
        }

        return UserActionResult.Failed;
    }

    public async Task<bool> MarkNotificationAsReadAsync(string notificationId, string actionId)
    {
        try
        {
            var isMarkedRead = await notificationService.MarkNotificationAsReadAsync(notificationId, true, actionId).ConfigureAwait(false);
            if (!isMarkedRead)
            {
                logger.LogInformation("Failed to send notification read message, NotificationId: {Id}", notificationId);
            }

            // Delete the notification middle and small images on Mark as read.
            await downloadService.DeleteAsync(appSettings.NotificationImageDir, notificationId).ConfigureAwait(false);
            // The images are deleted whether or not the read call succeeded; an exception from
            // either call makes the method return false, even if the read had already gone
            // through.
            return isMarkedRead;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while marking notification as read or deleting files. NotificationId: {Id}", notificationId);
            return false;
        }
    }

    public async Task<bool> LaunchUrlAsync(string url)
    {
        try
        {
            // A relative string such as docs/page fails TryCreate and returns false without a log
            // entry; only exceptions from the launcher are logged.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                await launcherService.LaunchUriAsync(uri).ConfigureAwait(false);
                return true;
            }
        }
        catch (Exception e)
        {
            this.logger.LogError(e, "Failed to launch URL: {Url}", url);
        }

        return false;
    }

    public async Task<bool> MarkNotificationAsReadWithoutActionsAsync(string notificationId)
    {
        try
        {
            // Unlike MarkNotificationAsReadAsync, this path deletes no images.
            var isMarkedRead = await notificationService.MarkNotificationAsReadWithoutActionsAsync(notificationId).ConfigureAwait(false);
            if (!isMarkedRead)
            {
                logger.LogError("Failed to send notification read message, NotificationId: {Id}", notificationId);
            }

            return isMarkedRead;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while marking notification as read or deleting files. NotificationId:{Id}", notificationId);
            return false;
        }
    }

    public async Task<bool> ShowActionErrorMessageInModalAsync()
    {
        var result = await contentMessageDialogService.ShowAsync(
            new ContentMessageModel()
            {
                PrimaryButtonText = resourceLoader.GetString("Close/Content"),
                Title = resourceLoader.GetString("NotificationActionErrorHeader/Text"),
                Content = resourceLoader.GetString("NotificationActionErrorContent/Text")
            })
            .ConfigureAwait(false);

        // The dialog has only a primary button, so true means the user closed it with Close; any
        // other dismissal gives false.
        return result == ContentMessageDialogResult.Primary;
    }

    public async Task<bool> SendNotificationEngagementAnalyticsAsync(Notification? notificationModel, string actionType, string? actionLabel = null, string? elementType = null, string? elementId = null)
    {
        // A null model returns false without calling the service, and a failed send is logged only
        // at debug level.
        if (notificationModel == null)
        {
            return false;
        }

        var isSuccess = await notificationService.SendNotificationEngagementAnalyticsAsync(notificationModel, actionType, actionLabel, elementType, elementId).ConfigureAwait(false);
        if (!isSuccess)
        {
            logger.LogDebug("{ActionType} analytics was not sent for notification {NotificationId}.", actionType, notificationModel.NotificationId);
        }

        return isSuccess;
    }

    private async Task<bool> GetConfirmationAsync()
    {
        var result = await this.contentMessageDialogService.ShowAsync(
            new ContentMessageModel()
            {
                PrimaryButtonText = resourceLoader.GetString("Confirm/Text"),
                SecondaryButtonText = resourceLoader.GetString("Cancel/Content"),
                Title = resourceLoader.GetLocalizedString("Notification/ConfirmationTitle/Text", null),
                Content = resourceLoader.GetLocalizedString("Notification/ConfirmationContent/Text", null),
            })
            .ConfigureAwait(false);

        // Only the primary Confirm button counts as consent; Cancel or any other dismissal returns
        // false.
        return result == ContentMessageDialogResult.Primary;
    }
}
