namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.ComponentModel;
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.App.Logic.Utils;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
    using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

    /// <summary>
    /// Notification ShortCard Control ViewModel
    /// </summary>
    public class NotificationShortCardControlViewModel : ObservableObject
    {
        #region Private Fields

        private const string NotificationImageFileExtension = ".png";
        private const string LORDADEX_NEW_ENTITLEMENTS = "LORDADEX_NEW_ENTITLEMENTS";

        private readonly IAppSettings appSettings;
        private readonly IDownloadService downloadService;
        private readonly IResourceLoader resourceLoader;
        private readonly ILogger<NotificationShortCardControlViewModel> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly INotificationActionHandler notificationActionHandler;
        private readonly IPriorityNotificationHandler priorityNotificationHandler;
        private readonly IPriorityNotificationDialogService priorityNotificationDialogService;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Gets or sets a value indicating whether Primary Button is enabled.
        /// </summary>
        public bool IsPrimaryButtonEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether Secondary button is enabled.
        /// </summary>
        public bool IsSecondaryButtonEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether Tertiary button is enabled.
        /// </summary>
        public bool IsTertiaryButtonEnabled { get; set; } = true;

        #endregion Public Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationShortCardControlViewModel" /> class.
        /// </summary>
        public NotificationShortCardControlViewModel(
            IUIDispatcher uiDispatcher,
            IAppSettings appSettings,
            IDownloadService downloadService,
            IResourceLoader resourceLoader,
            INotificationActionHandler notificationActionHandler,
            IPriorityNotificationHandler priorityNotificationHandler,
            IPriorityNotificationDialogService priorityNotificationDialogService,
            ILogger<NotificationShortCardControlViewModel> logger,
            IMessenger messenger)
        {
            this.uiDispatcher = uiDispatcher;
            this.appSettings = appSettings;
            this.downloadService = downloadService;
            this.resourceLoader = resourceLoader;
            this.notificationActionHandler = notificationActionHandler;
            this.priorityNotificationHandler = priorityNotificationHandler;
            this.priorityNotificationDialogService = priorityNotificationDialogService;
            this.logger = logger;
            this.Messenger = messenger;
        }

        #endregion Constructor

        #region Commands

        /// <summary>
        /// Gets CloseCommand
        /// </summary>
        public AsyncRelayCommand CloseCommand => new AsyncRelayCommand(this.OnCloseClickedAsync);

        /// <summary>
        /// Gets ReadInformationNotificationCommand
        /// </summary>
        public AsyncRelayCommand ReadInformationNotificationCommand => new AsyncRelayCommand(this.OnReadInformationNotificationAsync);

        /// <summary>
        /// Gets Command to mark viewed notification to true
        /// </summary>
        public AsyncRelayCommand MarkViewedNotificationCommand => new(this.OnMarkViewedNotificationAsync);

        /// <summary>
        /// Gets CardClickCommand
        /// </summary>
        public ICommand CardClickCommand => new AsyncRelayCommand(this.OnCardClickedAsync);

        /// <summary>
        /// Marks the notification as read and sends the dismissed analytics.
        /// </summary>
        private async Task OnCloseClickedAsync()
        {
            var isMarkedAsRead = await this.notificationActionHandler.MarkNotificationAsReadAsync(this.NotificationId, "read" + this.NotificationId).ConfigureAwait(false);
            if (isMarkedAsRead && this.currentNotification != null)
            {
                await this.notificationActionHandler.SendNotificationEngagementAnalyticsAsync(
                    this.currentNotification,
                    "dismissed").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Mark the informational notification as read.
        /// </summary>
        private async Task OnReadInformationNotificationAsync()
        {
            var response = await this.notificationActionHandler.MarkNotificationAsReadWithoutActionsAsync(this.NotificationId).ConfigureAwait(false);

            if (response)
            {
                this.IsUnreadInformationalNotification = false;
            }
        }
        #endregion

        #region View Properties

        /// <summary>
        /// Gets unique notification id
        /// </summary>
        public string NotificationId { get; private set; }

        /// <summary>
        /// Backing field for notificationDescription
        /// </summary>
        private string notificationDescription;

        /// <summary>
        /// Gets NotificationDescription
        /// </summary>
        public string NotificationDescription
        {
            get => this.notificationDescription;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.notificationDescription, value);
                });
            }
        }

        /// <summary>
        /// Backing field for notificationImage
        /// </summary>
        private string notificationImage;

        /// <summary>
        /// Gets NotificationImage
        /// </summary>
        public string NotificationImage
        {
            get => this.notificationImage;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.notificationImage, value);
                    this.OnPropertyChanged(nameof(this.ShowDefaultImage));
                });
            }
        }

        /// <summary>
        /// Backing field for bannerSourceUrl
        /// </summary>
        private string bannerSourceUrl;

        /// <summary>
        /// Gets BannerSourceUrl
        /// </summary>
        public string BannerSourceUrl
        {
            get => this.bannerSourceUrl;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.bannerSourceUrl, value);
                });
            }
        }

        /// <summary>
        /// Backing field for bannerType
        /// </summary>
        private string bannerType;

        /// <summary>
        /// Gets or Sets Banner Type
        /// </summary>
        public string BannerType
        {
            get => this.bannerType;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.bannerType, value);
                    this.OnPropertyChanged(nameof(this.IsBannerVideo));
                });
            }
        }

        // Gets flag is banner type is video
        public bool IsBannerVideo => string.Equals(this.BannerType, "video", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Backing field for notificationSubtitle
        /// </summary>
        private string notificationSubtitle;

        /// <summary>
        /// Gets NotificationSubtitle
        /// </summary>
        public string NotificationSubtitle
        {
            get => this.notificationSubtitle;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.notificationSubtitle, value);
                });
            }
        }

        /// <summary>
        /// Backing field for notificationTitle
        /// </summary>
        private string notificationTitle;

        /// <summary>
        /// Gets NotificationTitle
        /// </summary>
        public string NotificationTitle
        {
            get => this.notificationTitle;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.notificationTitle, value);
                });
            }
        }

        /// <summary>
        /// Backing field for relativeTime
        /// </summary>
        private string relativeTime;

        /// <summary>
        /// Gets RelativeTime
        /// </summary>
        public string RelativeTime
        {
            get => this.relativeTime;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.relativeTime, value);
                });
            }
        }

        /// <summary>
        /// Backing field for dueDate
        /// </summary>
        private string dueDate;

        /// <summary>
        /// Gets DueDate
        /// </summary>
        public string DueDate
        {
            get => this.dueDate;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.dueDate, value);
                });
            }
        }

        /// <summary>
        /// Backing field for attachmentsCount
        /// </summary>
        private int attachmentsCount;

        /// <summary>
        /// Gets AttachmentsCount
        /// </summary>
        public int AttachmentsCount
        {
            get => this.attachmentsCount;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.attachmentsCount, value);
                });
            }
        }

        /// <summary>
        /// Backing field for isAttachmentAvailable
        /// </summary>
        private bool isAttachmentAvailable;

        /// <summary>
        /// Gets IsAttachmentAvailable
        /// </summary>
        public bool IsAttachmentAvailable
        {
            get => this.isAttachmentAvailable;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.isAttachmentAvailable, value);
                });
            }
        }

        /// <summary>
        /// Gets a value indicating whether to show default image.
        /// </summary>
        public bool ShowDefaultImage => string.IsNullOrEmpty(this.NotificationImage);

        /// <summary>
        /// Backing field for isHistoryNotification
        /// </summary>
        private bool isHistoryNotification;

        /// <summary>
        /// Gets or sets a value indicating whether the notification should be shown in history notification details.
        /// </summary>
        public bool IsHistoryNotification
        {
            get => this.isHistoryNotification;
            set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.isHistoryNotification, value));
        }

        /// <summary>
        /// Backing field for isUnreadInformationalNotification
        /// </summary>
        private bool isUnreadInformationalNotification;

        /// <summary>
        /// Gets or sets a value indicating whether the notification is unread informational notification, 
        /// It will be true when Notificaiton having priority null and actions null or empty
        /// </summary>
        public bool IsUnreadInformationalNotification
        {
            get => this.isUnreadInformationalNotification;
            set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.isUnreadInformationalNotification, value));
        }

        /// <summary>
        /// Backing field for actionMessage
        /// </summary>
        private string actionMessage = string.Empty;

        /// <summary>
        /// Gets or sets the action message
        /// </summary>
        public string ActionMessage
        {
            get => this.actionMessage;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.actionMessage, value);
                });
            }
        }

        /// <summary>
        /// Gets a value indicating whether Show single button or not
        /// </summary>
        public bool ShowSingleButton
        {
            get { return this.GetButtonCount() == 1; }
        }

        /// <summary>
        /// Gets a value indicating whether Show two buttons or not
        /// </summary>
        public bool ShowTwoButtons
        {
            get { return this.GetButtonCount() == 2; }
        }

        /// <summary>
        /// Gets a value indicating whether Show menu flyout or not
        /// </summary>
        public bool ShowMenuFlyout
        {
            get { return this.GetButtonCount() == 3; }
        }

        /// <summary>
        /// Gets a value indicating whether Show notification link or not
        /// </summary>
        public bool ShowNotificationLink => this.NotificationLink != null && !string.IsNullOrEmpty(this.NotificationLink.Text);

        /// <summary>
        /// Backing field for notificationLink
        /// </summary>
        private Link notificationLink;

        /// <summary>
        /// Gets NotificationLink
        /// </summary>
        public Link NotificationLink
        {
            get => this.notificationLink;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.notificationLink, value);
                    this.OnPropertyChanged(nameof(this.ShowNotificationLink));
                });
            }
        }

        // Backing field for newEntitlements
        private readonly ObservableCollection<NewEntitlementContent>? newEntitlements = new ObservableCollection<NewEntitlementContent>();

        public ObservableCollection<NewEntitlementContent>? NewEntitlements
        {
            get
            {
                return this.newEntitlements;
            }
        }

        // Gets flag hasNewEntitlements to validate having new entitlements in notification
        public bool HasNewEntitlements
        {
            get
            {
                ObservableCollection<NewEntitlementContent>? entitlements = this.NewEntitlements;
                if (entitlements == null)
                {
                    return false;
                }

                return entitlements.Any();
            }
        }

        /// <summary>
        /// Backing field for primaryButtonText
        /// </summary>
        private string? primaryButtonText;

        /// <summary>
        /// Gets or sets the primary button text from button actions
        /// </summary>
        public string? PrimaryButtonText
        {
            get => this.primaryButtonText;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.primaryButtonText, value);
                    this.OnPropertyChanged(nameof(this.ShowSingleButton));
                    this.OnPropertyChanged(nameof(this.ShowTwoButtons));
                    this.OnPropertyChanged(nameof(this.ShowMenuFlyout));
                });
            }
        }

        /// <summary>
        /// Backing field for secondaryButtonText
        /// </summary>
        private string? secondaryButtonText;

        /// <summary>
        /// Gets or sets the secondary button text from button actions
        /// </summary>
        public string? SecondaryButtonText
        {
            get => this.secondaryButtonText;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.secondaryButtonText, value);
                    this.OnPropertyChanged(nameof(this.ShowSingleButton));
                    this.OnPropertyChanged(nameof(this.ShowTwoButtons));
                    this.OnPropertyChanged(nameof(this.ShowMenuFlyout));
                });
            }
        }

        /// <summary>
        /// Backing field for tertiaryButtonText
        /// </summary>
        private string? tertiaryButtonText;

        /// <summary>
        /// Gets or sets the tertiary button text from button actions
        /// </summary>
        public string? TertiaryButtonText
        {
            get => this.tertiaryButtonText;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.tertiaryButtonText, value);
                    this.OnPropertyChanged(nameof(this.ShowSingleButton));
                    this.OnPropertyChanged(nameof(this.ShowTwoButtons));
                    this.OnPropertyChanged(nameof(this.ShowMenuFlyout));
                });
            }
        }

        /// <summary>
        /// Backing field for primaryButtonAction action
        /// </summary>
        private ButtonActions primaryButtonAction;

        /// <summary>
        /// Backing field for secondaryButtonAction
        /// </summary>
        private ButtonActions secondaryButtonAction;

        /// <summary>
        /// Backing field for tertiaryButtonAction
        /// </summary>
        private ButtonActions tertiaryButtonAction;

        /// <summary>
        /// Backing field for currentNotification
        /// </summary>
        private Notification currentNotification;

        /// <summary>
        /// Gets PrimaryActionCommand
        /// </summary>
        public ICommand PrimaryActionCommand => new AsyncRelayCommand(this.OnPrimaryButtonClicked);

        /// <summary>
        /// Gets SecondaryActionCommand
        /// </summary>
        public ICommand SecondaryActionCommand => new AsyncRelayCommand(this.OnSecondaryButtonClicked);

        /// <summary>
        /// Gets TertiaryActionCommand
        /// </summary>
        public ICommand TertiaryActionCommand => new AsyncRelayCommand(this.OnTertiaryButtonClicked);

        /// <summary>
        /// Gets LaunchNotificationLinkCommand
        /// </summary>
        public ICommand LaunchNotificationLinkCommand => new AsyncRelayCommand(this.LaunchNotificationLinkAsync);

        /// <summary>
        /// Gets a messenger instance
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// Holds flag to check whether it marked viewed or not 
        /// </summary>
        private bool hasSentViewedAnalytics;

        /// <summary>
        /// Holds flag to check whether viewed analytics send is in progress 
        /// </summary>
        private bool isViewedAnalyticsInProgress;

        /// <summary>
        /// Holds flag to check whether card click operation is in progress 
        /// </summary>
        private bool isCardClickInProgress;

        #endregion

        /// <summary>
        /// Sets the emergency notification properties.
        /// </summary>
        /// <param name="notificationModel">The notification details.</param>
        /// <param name="isHistoryNotification">The indicates whether it is history notification</param>
        public async Task SetNotificationDetailsAsync(Notification notificationModel, bool isHistoryNotification = false)
        {
            if (notificationModel == null)
            {
                this.logger.LogWarning("Notification model is null. Cannot set notification details.");
                return;
            }

            try
            {
                // A different notification resets the viewed-analytics guards so the new one can
                // report "viewed" once; reloading the same id keeps them, so it is not reported
                // twice.
                if (this.currentNotification?.NotificationId != notificationModel.NotificationId)
                {
                    this.hasSentViewedAnalytics = false;
                    this.isViewedAnalyticsInProgress = false;
                }

                this.currentNotification = notificationModel;
                var filePath = string.Empty;
                if (!string.IsNullOrEmpty(notificationModel.NotificationCard.NotificationImageUrl?.Href))
                {
                    // The token source is never cancelled, so the download runs to completion; it
                    // only exists to satisfy the DownloadAsync signature and is disposed when the
                    // block ends.
                    using var cancellationTokenSource = new CancellationTokenSource();
                    // The file is named after the notification id plus ".png", so every card for
                    // the same notification downloads to the same file name in
                    // NotificationImageDir. When there is no image URL, filePath stays empty and
                    // ShowDefaultImage becomes true.
                    filePath = await this.downloadService
                        .DownloadAsync(notificationModel.NotificationId + NotificationImageFileExtension, notificationModel.NotificationCard.NotificationImageUrl.Href, this.appSettings.NotificationImageDir, cancellationTokenSource.Token)
                        .ConfigureAwait(false);
                }

                // Properties are assigned after the awaited download, which continues off the UI
                // thread because of ConfigureAwait(false); each setter therefore routes through
                // uiDispatcher.SafeAction before raising change notifications.
                this.IsHistoryNotification = isHistoryNotification;
                this.NotificationImage = filePath;
                this.SetBannerProperties(notificationModel.NotificationCard);
                // NotificationId is set only here, after the image and banner, and unlike the
                // other view properties it is assigned directly rather than through the
                // dispatcher.
                this.NotificationId = notificationModel.NotificationId;
                this.NotificationTitle = notificationModel.NotificationCard.Header.Title;
                this.NotificationSubtitle = notificationModel.NotificationCard.Header.Subtitle?.FirstOrDefault() ?? string.Empty;
                this.NotificationDescription = notificationModel.NotificationCard.Body.Description;
                this.RelativeTime = this.GetCreatedOnRelativeTime(notificationModel.CreatedOn, this.resourceLoader, notificationModel.NotificationId);
                this.DueDate = notificationModel.NotificationCard?.DueDate ?? string.Empty;
                // A card is an unread informational one only when ReadOn is null or empty, it has
                // no priority, and it has no actions; only these cards offer
                // ReadInformationNotificationCommand as a way to clear the unread state.
                this.IsUnreadInformationalNotification = string.IsNullOrEmpty(notificationModel.ReadOn) 
                    && notificationModel.NotificationCard?.Priority == null 
                    && (notificationModel.NotificationCard.Actions == null || notificationModel.NotificationCard.Actions.Count == 0);

                // Null fields become an empty list, so ProcessNewEntitlements and the SECTION
                // lookup can run without null checks.
                var fields = notificationModel.NotificationCard.Body.Fields?.ToList() ?? new List<DescriptionField>();
                this.ProcessNewEntitlements(fields);

                // The type match ignores case, and only the first SECTION field is used;
                // attachments in any later SECTION fields are ignored.
                var sectionField = fields.FirstOrDefault(x => "SECTION".Equals(x.Type, StringComparison.OrdinalIgnoreCase));
                // Only attachments whose content type is a key of ContentTypeFileMapper are
                // counted. For example, 3 attachments of which 1 has an unmapped type give
                // AttachmentsCount 2.
                var validAttachments = sectionField?.Attachments.Where(x => IsValidContentType(x.ContentType));

                // IsAttachmentAvailable and AttachmentsCount are reset when there are no valid
                // attachments. NotificationLink below is only ever set, never cleared, so reusing
                // the view model for a notification with no links keeps the earlier link.
                if (validAttachments != null && validAttachments.Any())
                {
                    this.IsAttachmentAvailable = true;
                    this.AttachmentsCount = validAttachments.Count();
                }
                else
                {
                    this.IsAttachmentAvailable = false;
                    this.AttachmentsCount = 0;
                }

                if (notificationModel.NotificationCard.Links != null && notificationModel.NotificationCard.Links.Count > 0)
                {
                    // Only the first link is shown, even when the card carries several.
                    this.NotificationLink = notificationModel.NotificationCard.Links[0];
                }

                // Cards that announce new entitlements get no action buttons, even when actions
                // exist. ProcessNewEntitlements must therefore run before this check.
                if (notificationModel.NotificationCard?.Actions != null && !this.HasNewEntitlements)
                {
                    this.SetButtonActions(notificationModel, isHistoryNotification);
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the card partly filled, with whichever properties had been
                // assigned before the exception; it is logged, not rethrown.
                this.logger.LogError(ex, "Failed to set notification details for NotificationId: {NotificationId}", notificationModel.NotificationId);
            }
        }

        #region Mark viewed Notification

        /// <summary>
        /// Marks notificaton as viewed
        /// </summary>
        private async Task OnMarkViewedNotificationAsync()
        {
            // Viewed analytics are never sent for history cards. They are sent at most once per
            // notification, and only when no earlier send is still in flight.
            if (this.isHistoryNotification ||
                this.hasSentViewedAnalytics ||
                this.isViewedAnalyticsInProgress ||
                this.currentNotification == null)
            {
                return;
            }

            try
            {
                // The in-progress flag is set before the await, so a second trigger during the
                // send returns early instead of sending twice.
                this.isViewedAnalyticsInProgress = true;
                var result = await this.notificationActionHandler
                    .SendNotificationEngagementAnalyticsAsync(this.currentNotification, "viewed").ConfigureAwait(false);
                
                // A false result leaves hasSentViewedAnalytics unset, so a later trigger tries
                // again. An exception has the same effect.
                this.hasSentViewedAnalytics = result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send viewed analytics for NotificationId: {NotificationId}", this.currentNotification.NotificationId);
            }
            finally
            {
                this.isViewedAnalyticsInProgress = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets banner related properties if banner exists
        /// </summary>
        private void SetBannerProperties(NotificationCard notificationCard)
        {
            // Only the first banner item is used. With no items, both values are reset to empty,
            // so IsBannerVideo is false.
            if (notificationCard?.Banner?.Items != null && notificationCard.Banner.Items.Count > 0)
            {
                var firstItem = notificationCard.Banner.Items[0];
                this.BannerSourceUrl = firstItem?.Href ?? string.Empty;
                this.BannerType = firstItem?.Type ?? string.Empty;
            }
            else
            {
                this.BannerSourceUrl = string.Empty;
                this.BannerType = string.Empty;
            }
        }

        /// <summary>
        /// Set the actions to buttons.
        /// </summary>
        /// <param name="notification">Notification</param>
        /// <param name="isHistoryNotification">Indicates whether it is history notification or not</param>
        private void SetButtonActions(Notification notification, bool isHistoryNotification = false)
        {
            var actions = notification.NotificationCard.Actions;

            if (actions == null || actions.Count == 0)
            {
                return;
            }

            var isSecondButtonActionAdded = false;

            // A primary-flagged action wins; otherwise the first action becomes primary. Because
            // of the Count check above, actions[0] exists.
            this.primaryButtonAction = actions.FirstOrDefault(a => a.IsPrimaryKey) ?? actions[0];

            if (this.primaryButtonAction != null)
            {
                (this.PrimaryButtonText, isSecondButtonActionAdded) = this.GetButtonText(notification, isHistoryNotification, this.primaryButtonAction);
                // On history cards a button stays enabled only if its action can be repeated.
                this.IsPrimaryButtonEnabled = !isHistoryNotification || this.primaryButtonAction.AllowRepeated;
            }

            // Get the secondary action
            this.secondaryButtonAction = actions.FirstOrDefault(a => !a.IsPrimaryKey && a.Id != this.primaryButtonAction?.Id);
            // Once GetButtonText reports the user action as completed, the later buttons are
            // skipped, so a completed card shows a single "Completed" style button.
            if (this.secondaryButtonAction != null && !isSecondButtonActionAdded)
            {
                (this.SecondaryButtonText, isSecondButtonActionAdded) = this.GetButtonText(notification, isHistoryNotification, this.secondaryButtonAction);
                this.IsSecondaryButtonEnabled = !isHistoryNotification || this.secondaryButtonAction.AllowRepeated;
            }

            // The tertiary button is the first action that is neither primary-flagged nor already
            // used by id. Actions beyond three, and any further primary-flagged ones, never get a
            // button.
            this.tertiaryButtonAction = actions.FirstOrDefault(a => !a.IsPrimaryKey && a.Id != this.primaryButtonAction?.Id && a.Id != this.secondaryButtonAction?.Id);
            if (this.tertiaryButtonAction != null && !isSecondButtonActionAdded)
            {
                (this.TertiaryButtonText, isSecondButtonActionAdded) = this.GetButtonText(notification, isHistoryNotification, this.tertiaryButtonAction);
                this.IsTertiaryButtonEnabled = !isHistoryNotification || this.tertiaryButtonAction.AllowRepeated;
            }
        }

        /// <summary>
        /// Returns the label to show and whether the action counts as done, in which case the
        /// remaining buttons are not added.
        /// </summary>
        private (string Text, bool UserActionCompleted) GetButtonText(Notification notification, bool isHistoryNotification, ButtonActions action)
        {
            var lastButtonAction = notification.NotificationCard.Actions.FirstOrDefault(m => m.Id == notification.LastActionId);
            // The last action is treated as completed when LastActionId contains the notification
            // id but has a different length. For example, with id "N1", a LastActionId of "N1-2"
            // counts, while "N1" alone does not.
            var isLastActionCompleted = notification.LastActionId != null && notification.LastActionId.Length != notification.NotificationId.Length && notification.LastActionId.Contains(notification.NotificationId);
            
            // Outside history cards, the plain Label is always used.
            if (isHistoryNotification)
            {
                // All actions are completed
                if (isLastActionCompleted && !action.AllowRepeated)
                {
                    return (this.resourceLoader.GetString("Completed/Content"), true);
                }

                // If all the actions are one time action then set the text as completed.
                var isAllButtonActionsOneTime = notification.NotificationCard.Actions.All(m => !m.AllowRepeated);
                if (isAllButtonActionsOneTime)
                {
                    // When every action is one-time, the label of the last action taken is shown,
                    // falling back to the "Completed" text if no action matches LastActionId.
                    return (lastButtonAction?.LabelFullName ?? this.resourceLoader.GetString("Completed/Content"), true);
                }

                // if last action is not repeatable
                if (!action.AllowRepeated && notification.LastActionId == action.Id)
                {
                    return (action.LabelFullName, false);
                }
            }

            return (action.Label ?? string.Empty, false);
        }

        /// <summary>
        /// Validates the content type against the supported file types.
        /// </summary>
        /// <param name="contentType">The content type to validate.</param>
        /// <returns>True if the content type is valid, otherwise false.</returns>
        private static bool IsValidContentType(string? contentType)
        {
            // Null or empty content types are rejected before the dictionary lookup, which would
            // throw on a null key.
            return !string.IsNullOrEmpty(contentType) && InfraApplicationConstants.ContentTypeFileMapper.ContainsKey(contentType);
        }

        /// <summary>
        /// Method that will be invoked when the primary button clicked.
        /// </summary>
        private async Task OnPrimaryButtonClicked()
        {
            // Call api here for Primary button action.
            await this.TakeUserActionAsync(this.primaryButtonAction).ConfigureAwait(false);
        }

        /// <summary>
        /// Method that will be invoked when the secondary button clicked.
        /// </summary>
        private async Task OnSecondaryButtonClicked()
        {
            await this.TakeUserActionAsync(this.secondaryButtonAction).ConfigureAwait(false);
        }

        /// <summary>
        /// Method that will be invoked when the tertiart button clicked.
        /// </summary>
        private async Task OnTertiaryButtonClicked()
        {
            await this.TakeUserActionAsync(this.tertiaryButtonAction).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the relative time created on.
        /// </summary>
        /// <param name="createdOnString">Created on date string</param>
        /// <param name="resourceLoader">Resource loader.</param>
        /// <param name="notificationId">Notification Id</param>
        /// <returns>Created on relative time</returns>
        private string GetCreatedOnRelativeTime(string createdOnString, IResourceLoader resourceLoader, string notificationId)
        {
            try
            {
                // With AdjustToUniversal, the parsed time is converted to UTC before the relative
                // text is built. An unparseable or missing value yields an empty time label
                // instead of an error.
                if (DateTime.TryParse(createdOnString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date))
                {
                    var createdOnRelativeTime = Helper.GetRelativeTime(date, resourceLoader);
                    return createdOnRelativeTime;
                }

                this.logger.LogWarning("Failed to parse created on date for notification {NotificationId}. Using empty string.", notificationId);
                return string.Empty;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while getting relative time for notification {NotificationId}. Returning empty string.", notificationId);
                return string.Empty;
            }
        }

        /// <summary>
        /// Take user action.
        /// </summary>
        private async Task TakeUserActionAsync(ButtonActions buttonAction)
        {
            try
            {
                var isSuccess = false;

                // The action key decides which handler runs. Unknown keys are logged and return
                // before analytics are sent or a result is shown, so the user sees neither a
                // success bar nor an error dialog.
                switch (buttonAction.ActionKey)
                {
                    case UserActionKey.OPEN_IN:
                        isSuccess = await this.notificationActionHandler.HandleOpenInActionAsync(this.NotificationId, buttonAction).ConfigureAwait(false);
                        break;
                    case UserActionKey.DIRECT:
                        var isAnyError = await this.notificationActionHandler.HandleDirectUserActionAsync(this.NotificationId, buttonAction).ConfigureAwait(false);
                        // Only UserActionResult.Success counts; every other result shows the error
                        // modal.
                        isSuccess = isAnyError == UserActionResult.Success;
                        break;
                    case UserActionKey.USER_INPUT:
                        isSuccess = await this.priorityNotificationDialogService.ShowUserInputOnlyAsync(this.NotificationId, buttonAction).ConfigureAwait(false);
                        break;
                    default:
                        this.logger.LogWarning("Unknown ActionKey: {ActionKey} for NotificationId: {NotificationId}", buttonAction.ActionKey, this.NotificationId);
                        return;
                }

                if (isSuccess)
                {
                    // Only successful actions send "actioned" analytics, with the button label
                    // attached.
                    await this.notificationActionHandler.SendNotificationEngagementAnalyticsAsync(
                    this.currentNotification,
                    "actioned",
                    buttonAction.Label).ConfigureAwait(false);
                }

                // This call runs on the success and the failure path alike: success shows an info
                // bar, failure shows the modal error.
                await this.NotifyActionResultAsync(isSuccess, this.notificationActionHandler);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to perform action, NotificationId: {NotificationId}", this.NotificationId);
            }
        }

        /// <summary>
        /// Send operation result to ui
        /// </summary>
        private async Task NotifyActionResultAsync(bool isSuccess, INotificationActionHandler notificationActionHandler)
        {
            if (isSuccess)
            {
                // On history cards, success is silent; only non-history cards post the info bar
                // message.
                if (!this.isHistoryNotification)
                {
                    var infoBarMessage = this.resourceLoader.GetString("ActionDoneForNotification/Text") + " - " + this.NotificationTitle;
                    // The flag passed with the message is always false here, because this branch
                    // runs only when isSuccess is true.
                    this.Messenger.Send(new InfoBarNotifyEvent((infoBarMessage, !isSuccess)));
                }
            }
            else
            {
                await notificationActionHandler.ShowActionErrorMessageInModalAsync();
            }
        }

        /// <summary>
        /// Gets button count to display it in UI.
        /// </summary>
        /// <returns>button count</returns>
        private int GetButtonCount()
        {
            // Buttons are counted by their non-empty text. ShowSingleButton, ShowTwoButtons and
            // ShowMenuFlyout depend on this count, with three buttons shown as a menu flyout.
            int baseCount = 0;
            if (!string.IsNullOrEmpty(this.PrimaryButtonText))
            {
                baseCount++;
            }

            if (!string.IsNullOrEmpty(this.SecondaryButtonText))
            {
                baseCount++;
            }

            if (!string.IsNullOrEmpty(this.TertiaryButtonText))
            {
                baseCount++;
            }

            return baseCount;
        }

        #endregion

        /// <summary>
        /// Opens the priority notification details when the card is clicked.
        /// </summary>
        private async Task OnCardClickedAsync()
        {
            if (this.currentNotification == null)
            {
                this.logger.LogWarning("Current notification is null. Cannot open detailed notification dialog.");
                return;
            }

            // Repeated clicks while the dialog handling is still in progress are ignored. The flag
            // is cleared in finally, so a failure does not block later clicks.
            if (this.isCardClickInProgress)
            {
                return;
            }

            try
            {
                this.isCardClickInProgress = true;
                await this.priorityNotificationHandler.HandlePriorityNotificationAsync(this.currentNotification, this.IsHistoryNotification).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to open priority notification dialog for NotificationId: {NotificationId}", this.NotificationId);
            }
            finally
            {
                this.isCardClickInProgress = false;
            }
        }

        /// <summary>
        /// Launches the notification link.
        /// </summary>
        private async Task LaunchNotificationLinkAsync()
        {
            if (this.NotificationLink == null)
            {
                this.logger.LogWarning("NotificationLink is null. Cannot open notification link.");
                return;
            }

            // The link is launched before analytics. A failure in LaunchUrlAsync is not caught
            // here and skips the "opened" analytics, while a failure in the analytics is caught
            // and only logged.
            await this.notificationActionHandler.LaunchUrlAsync(this.NotificationLink.Href).ConfigureAwait(false);

            if (this.currentNotification != null)
            {
                try
                {
                    await this.notificationActionHandler.SendNotificationEngagementAnalyticsAsync(
                        this.currentNotification,
                        "opened",
                        null,
                        "link",
                        this.NotificationLink.Href).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to send link opened analytics for NotificationId: {NotificationId}", this.currentNotification.NotificationId);
                }
            }
        }

        // Processes new entitlements from notification fields 
        private void ProcessNewEntitlements(List<DescriptionField> descriptionFields)
        {
            // Only the first LORDADEX_NEW_ENTITLEMENTS field is read. Null entries are dropped, as are
            // apps whose AppId is already in the collection, so reloading the same notification
            // adds no duplicates.
            var filteredEntitlements = descriptionFields.FirstOrDefault(x => LORDADEX_NEW_ENTITLEMENTS.Equals(x.Type, StringComparison.OrdinalIgnoreCase))
                ?.Content
                ?.Where(ent => ent != null && !this.NewEntitlements.Any(e => e.AppId == ent.AppId))
                .ToList();

            // The change notification is raised only when something was added. The collection is
            // never cleared, so entitlements from an earlier notification stay listed.
            if (filteredEntitlements != null && filteredEntitlements.Any())
            {
                foreach (var entitlement in filteredEntitlements)
                {
                    this.NewEntitlements.Add(entitlement);
                }

                this.OnPropertyChanged(nameof(this.HasNewEntitlements));
            }
        }
    }
}
