/*
 * Turns an incoming Notification into a PriorityNotificationModel and hands it to the priority
 * notification dialog service for display. When the card has a non-empty image link, the image is
 * downloaded first as NotificationId plus ".png" into the configured notification image directory,
 * using the handler's shared cancellation token. The creation date is rendered as relative text
 * when it parses. The primary, secondary and tertiary buttons are then picked from the card's
 * actions. Failures while building or showing the model are logged and swallowed. The download
 * runs before the try block, so its exceptions reach the caller.
 */
namespace EvviNo.IntelligentHub.App.Logic.Services
{
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.App.Logic.Utils;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

    public class PriorityNotificationHandler : IPriorityNotificationHandler
    {
        public PriorityNotificationHandler(
            ILogger<PriorityNotificationHandler> logger,
            IAppSettings appSettings,
            IPriorityNotificationDialogService priorityNotificationDialogService,
            IDownloadService downloadService,
            IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(logger, "logger");
            Validator.ValidateObject(appSettings, "appSettings");
            Validator.ValidateObject(priorityNotificationDialogService, "priorityNotificationDialogService");
            Validator.ValidateObject(downloadService, "downloadService");
            Validator.ValidateObject(resourceLoader, "resourceLoader");
            this.logger = logger;
            AppSettings = appSettings;
            PriorityNotificationDialogService = priorityNotificationDialogService;
            DownloadService = downloadService;
            ResourceLoader = resourceLoader;
        }

        private ILogger<PriorityNotificationHandler> logger { get; }

        private IAppSettings AppSettings { get; }

        private IPriorityNotificationDialogService PriorityNotificationDialogService { get; }

        private IDownloadService DownloadService { get; }

        private IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Created once per handler instance and passed to every download. A
        /// CancellationTokenSource stays cancelled once cancelled, so after that every later
        /// download receives an already-cancelled token.
        /// </summary>
        internal CancellationTokenSource DownloadToken { get; } = new CancellationTokenSource();

        /// <summary>
        /// isHistoryNotification is only forwarded to ShowAsync.
        /// </summary>
        public virtual async Task HandlePriorityNotificationAsync(Notification priorityNotification, bool isHistoryNotification = false)
        {
            // Stays null when the card has no image link, so the model's Image is null in that
            // case.
            string? imagePath = null;
            if (!string.IsNullOrEmpty(priorityNotification.NotificationCard.NotificationImageUrl?.Href))
            {
                imagePath = await DownloadService
                    .DownloadAsync(priorityNotification.NotificationId + ".png", priorityNotification.NotificationCard.NotificationImageUrl!.Href, AppSettings.NotificationImageDir, DownloadToken.Token).ConfigureAwait(false);
            }

            try
            {
                var relativeTime = string.Empty;
                // DateTime.TryParse uses the current culture. When parsing fails, CreatedOn stays
                // an empty string instead of throwing.
                if (DateTime.TryParse(priorityNotification.CreatedOn, out var createdOnDate))
                {
                    relativeTime = Helper.GetRelativeTime(createdOnDate, ResourceLoader);
                }

                // The subtitle is the first subtitle entry, or empty when the list is null or
                // empty. Fields and Links are copied into new lists, and a null source becomes an
                // empty list, so the model never shares or lacks these lists.
                var priorityNotificationModel = new PriorityNotificationModel
                {
                    CreatedOn = relativeTime,
                    Id = priorityNotification.NotificationId,
                    NotificationCorrelationId = priorityNotification.NotificationCorrelationId,
                    NotificationName = priorityNotification.NotificationName,
                    CreatedSource = priorityNotification.CreatedSource,
                    Image = imagePath,
                    Title = priorityNotification.NotificationCard.Header.Title,
                    SubTitle = priorityNotification.NotificationCard.Header.Subtitle?.FirstOrDefault() ?? string.Empty,
                    Description = priorityNotification.NotificationCard.Body.Description,
                    DescriptionFields = priorityNotification.NotificationCard.Body.Fields != null ? new List<DescriptionField>(priorityNotification.NotificationCard.Body.Fields).ToList() : new List<DescriptionField>(),
                    PrimaryButton = priorityNotification.NotificationCard.Actions?.FirstOrDefault(b => b.IsPrimaryKey) ?? priorityNotification.NotificationCard.Actions?.FirstOrDefault(),
                    Links = priorityNotification.NotificationCard.Links != null ? new List<Link>(priorityNotification.NotificationCard.Links).ToList() : new List<Link>(),
                    Priority = priorityNotification.NotificationCard.Priority,
                    Banner = priorityNotification.NotificationCard.Banner,
                    LastActionId = priorityNotification.LastActionId,
                    DueDate = priorityNotification.NotificationCard.DueDate,
                };

                // The secondary button is the first action whose Id differs from the primary's,
                // and the tertiary button is the first whose Id differs from both. For example,
                // with actions A, B (IsPrimaryKey) and C, the primary is B, the secondary A and
                // the tertiary C. With no primary-flagged action, the primary is A, the secondary
                // B and the tertiary C. Actions that share an Id with an earlier pick are skipped,
                // and any pick is null when no action qualifies.
                priorityNotificationModel.SecondaryButton = priorityNotification.NotificationCard.Actions?.FirstOrDefault(b => b.Id != priorityNotificationModel.PrimaryButton?.Id);
                priorityNotificationModel.TertiaryButton = priorityNotification.NotificationCard.Actions?.FirstOrDefault(b => b.Id != priorityNotificationModel.PrimaryButton?.Id && b.Id != priorityNotificationModel.SecondaryButton?.Id);
                // Awaited inside the try block, so failures from the dialog are logged as well.
                await PriorityNotificationDialogService.ShowAsync(priorityNotificationModel, isHistoryNotification);
            }
            catch (Exception exception)
            {
                // The exception is not rethrown, so the caller sees normal completion.
                this.logger.LogError(exception, "HandlePriorityNotificationAsync");
            }
        }
    }
}
