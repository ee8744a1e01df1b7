/*
 * Drives the modal dialog for one priority notification. SetNotificationModelAsync (or
 * SetUserInputOnlyMode) copies a PriorityNotificationModel into bindable properties: filtered
 * description fields, attachments, banner, links, new-entitlement tiles and up to three buttons.
 * The button commands go through TakeUserAction, which branches on ActionKey into an open-in
 * handoff, a direct action or a user-input flow; the user-input flow shows either a text box or a
 * survey built from the action's UserInput list. Outcomes raise OnCloseDialog or the confirmation
 * hide/show events and send engagement analytics. HandleCloseDialog completes the TaskCompletion
 * that callers await through ContentDailogTask, and most setters marshal their change
 * notifications through UiDispatcher.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;
using EvviNo.IntelligentHub.Modules.Infra.Contract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification
{
    /// <summary>
    /// ViewModel for the PriorityNotificationContentDialogHandler class.
    /// </summary>
    public class PriorityNotificationContentDialogViewModel : ObservableObject, IPriorityNotificationContentDialogViewModel
    {
        /// <summary>
        /// Compared case-insensitively with BannerType in IsBannerVideo, so "Video" and "VIDEO"
        /// also count as a video banner.
        /// </summary>
        private const string BannerVideo = "video";
        /// <summary>
        /// These four dependencies are stored without the Validator check that the constructor
        /// applies to the first six, so a null here only surfaces when a method that uses it runs.
        /// </summary>
        private readonly IResourceLoader resourceLoader;
        private readonly INotificationActionHandler notificationActionHandler;
        private readonly IEntitlementService entitlementService;
        private readonly IExperienceManager experienceManager;
        /// <summary>
        /// Raised only from Close(), which is the single exit used by every success path, the close
        /// and try-later buttons and the user-input-only cancel.
        /// </summary>
        public event EventHandler? OnCloseDialog;
        /// <summary>
        /// Raised just before an open-in or direct action is handed to notificationActionHandler.
        /// Every non-success outcome of those handlers raises OnConfirmationShowDialog to bring the
        /// dialog back.
        /// </summary>
        public event EventHandler? OnConfirmationHideDialog;
        public event EventHandler? OnConfirmationShowDialog;
        /// <summary>
        /// Holds the localized header for the attachment list. It is assigned only when at least
        /// one attachment in the SECTION field passes IsValidContentType.
        /// </summary>
        public string Attachments
        {
            get => attachmentsTitle;
            set
            {
                // Setters route SetProperty through UiDispatcher.SafeAction because many callers
                // assign properties after ConfigureAwait(false) continuations or inside Task.Run,
                // where the PropertyChanged event would otherwise be raised off the dispatcher
                // thread.
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref attachmentsTitle, value);
                });
            }
        }
        public ObservableCollection<NotificationAttachmentItemModel> NotificationAttachmentItems
        {
            get => notificationAttachmentItems;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref notificationAttachmentItems, value);
                });
            }
        }
        /// <summary>
        /// Each read builds a new RelayCommand, so the command carries no state of its own; all
        /// state lives in this view model, such as CurrentAction.
        /// </summary>
        public ICommand CompletedCommand
        {
            get { return new RelayCommand(OnCompletedClicked); }
        }
        /// <summary>
        /// Awaiters get the task of whichever TaskCompletionSource is current when they read this
        /// property. HandleCloseDialog finishes it with true, or cancels it in user-input-only
        /// mode.
        /// </summary>
        public Task<bool> ContentDailogTask => TaskCompletion.Task;
        public List<DescriptionField> DescriptionFields
        {
            get => descriptionFields;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref descriptionFields, value);
                });
                // HasFields is derived from DescriptionFields, so the change is announced here.
                // The notification is raised after the dispatcher call returns rather than inside
                // it.
                OnPropertyChanged(nameof(HasFields));
            }
        }
        /// <summary>
        /// This setter raises its notifications directly, without the dispatcher.
        /// OnUserInputActionClicked sets it on the thread that runs the command.
        /// </summary>
        public bool DisableUserInputButton
        {
            get { return disableUserInputButton; }
            set
            {
                SetProperty(ref disableUserInputButton, value);
                // EnableUserInputButton reads disableUserInputButton, so the view must re-query it
                // whenever this flag flips.
                OnPropertyChanged("EnableUserInputButton");
            }
        }
        /// <summary>
        /// True while the dialog must not be dismissed by the user. SetNotificationModelAsync sets
        /// it first and clears it for non-blocking or history notifications. Every button handler
        /// clears it before acting.
        /// </summary>
        public bool DoNotClose
        {
            get => doNotClose;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref doNotClose, value);
                });
            }
        }
        /// <summary>
        /// The button turns on once the text reaches the minimum length and the view model has not
        /// locked it. With MinimumLengthAllowed = 5, "abcd" gives false and "abcde" gives true.
        /// With a minimum of 0, any non-empty text is enough.
        /// </summary>
        public bool EnableUserInputButton => !string.IsNullOrEmpty(UserInputText) && UserInputText.Length >= MinimumLengthAllowed && !disableUserInputButton;
        /// <summary>
        /// Any() is called on DescriptionFields directly, so the list must be non-null when this is
        /// read. SetNotificationModelAsync always assigns a list, empty when the model has none.
        /// </summary>
        public bool HasFields => DescriptionFields.Any();
        /// <summary>
        /// The null-conditional form makes a null Links list read as "no links" rather than
        /// throwing.
        /// </summary>
        public bool HasLinks => Links?.Any() == true;
        public bool IsAttachmentAvailable
        {
            get => isAttachmentAvailable;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isAttachmentAvailable, value);
                });
            }
        }
        /// <summary>
        /// These enabled flags are plain auto-properties with no change notification.
        /// SetButtonActions assigns them while the model is being applied, and a later assignment
        /// is not pushed to a view that is already bound.
        /// </summary>
        public bool IsPrimaryButtonEnabled { get; set; } = true;
        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isProgressRingVisible, value);
                });
            }
        }
        public bool IsCloseIconVisible
        {
            get => isCloseIconVisible;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isCloseIconVisible, value);
                });
            }
        }
        public List<EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Link> Links
        {
            get => links;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref links, value);
                    OnPropertyChanged(nameof(HasLinks));
                });
            }
        }
        public bool IsSecondaryButtonEnabled { get; set; } = true;
        public bool IsTertiaryButtonEnabled { get; set; } = true;
        /// <summary>
        /// True when at least one button has non-empty text. A button whose action exists but whose
        /// text was never set, because SetButtonActions stopped early, does not count.
        /// </summary>
        public bool HasActions => !string.IsNullOrEmpty(PrimaryButton) || !string.IsNullOrEmpty(SecondaryButton) || !string.IsNullOrEmpty(TertiaryButton);
        /// <summary>
        /// Shows a "preparing" status, downloads the file, launches it on the dispatcher, and then
        /// shows the downloaded size. An empty path or any exception ends with the localized error
        /// status and turns the progress flag off, so the item never stays stuck in its downloading
        /// state.
        /// </summary>
        public async Task ClickAttachmentItem(NotificationAttachmentItemModel clickedItem)
        {
            try
            {
                SetAttachmentDownloadStatus(clickedItem, resourceLoader.GetLocalizedString("AttachmentPreparingDownload"), true);
                await UiDispatcher.SafeActionAsync(() => { clickedItem.DisplayDownloadStatus = true; });
                // CancellationToken.None makes the download uncancellable from here.
                // ConfigureAwait(false) means the rest of the method may run off the UI thread,
                // which is why each later UI change goes through the dispatcher.
                var filePath = await AttachmentService.DownloadAttachment(clickedItem.Name, clickedItem.Url, CancellationToken.None).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The launch runs on the dispatcher because opening a file from a background
                    // continuation may need the UI thread. The lambda is awaited so the status
                    // update below waits for the launch.
                    await UiDispatcher.SafeActionAsync(async () =>
                    {
                        await AttachmentService.LaunchAttachmentFile(clickedItem.Name);
                    });
                    // The localized format string receives the precomputed ContentSize text, for
                    // example the value built from GetAppSize when the item was created.
                    SetAttachmentDownloadStatus(clickedItem, string.Format(resourceLoader.GetLocalizedString("AttachmentDownloadedStatus"), clickedItem.ContentSize), false);
                    // Analytics for an attachment are sent only after a successful download and
                    // launch, with the attachment URL as the element id.
                    await SendEngagementAnalyticsAsync("opened", null, "attachment", clickedItem?.Url).ConfigureAwait(false);
                }
                else
                {
                    // An empty or null path from the download service is treated as a failure,
                    // just like an exception.
                    logger.LogCritical("Unable to download the attachment file.");
                    SetAttachmentDownloadStatus(clickedItem, resourceLoader.GetLocalizedString("AttachmentDownloadError"), false);
                }
            }
            catch (Exception ex)
            {
                // Catches every exception from the download and the launch, so a failing
                // attachment never propagates out of the click handler.
                logger.LogError(ex, "Error occurred while downloading or launching the attachment.");
                SetAttachmentDownloadStatus(clickedItem, resourceLoader.GetLocalizedString("AttachmentDownloadError"), false);
            }
        }

        /// <summary>
        /// Launches the URL associated with the specified link. If the link is null, logs a warning and does not attempt to open a URL.
        /// </summary>
        /// <param name="link">The link containing the URL to open. If null, no action is taken.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task OnLaunchLinkAsync(Link link)
        {
            if (link == null)
            {
                logger.LogWarning("Link is null. Cannot open link.");
                return;
            }
            // Analytics are sent only after LaunchUrlAsync returns. If the launch throws, the
            // exception propagates to the command and no "opened" event is recorded.
            await notificationActionHandler.LaunchUrlAsync(link.Href).ConfigureAwait(false);
            await SendEngagementAnalyticsAsync("opened", null, "link", link.Href).ConfigureAwait(false);
        }
        /// <summary>
        /// Set by SetUserInputProperties, which caps it at 250 and also uses 250 when the input
        /// definition gives 0.
        /// </summary>
        public int MaximumLengthAllowed
        {
            get => maxLengthAllowed;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref maxLengthAllowed, value);
                });
            }
        }
        /// <summary>
        /// The minimum is part of the EnableUserInputButton condition, so a new minimum announces
        /// that property from inside the same dispatcher call.
        /// </summary>
        public int MinimumLengthAllowed
        {
            get => minLengthAllowed;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref minLengthAllowed, value);
                    OnPropertyChanged("EnableUserInputButton");
                });
            }
        }
        public string NotificationDescription
        {
            get => notificationDescription;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref notificationDescription, value);
                });
            }
        }
        public string NotificationImage
        {
            get => notificationImage;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref notificationImage, value);
                    // ShowDefaultImage is computed from NotificationImage, so both notifications
                    // are raised together to keep the placeholder and the real image in step.
                    OnPropertyChanged("ShowDefaultImage");
                });
            }
        }
        public string NotificationSubtitle
        {
            get => notificationSubtitle;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref notificationSubtitle, value);
                });
            }
        }
        public string NotificationTitle
        {
            get => notificationtitle;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref notificationtitle, value);
                });
            }
        }
        /// <summary>
        /// A new AsyncRelayCommand is built on every read. Each instance tracks only its own
        /// execution, so a binding re-read while an action runs gets a fresh, executable command.
        /// </summary>
        public ICommand PrimaryActionCommand => new AsyncRelayCommand(OnPrimaryButtonClicked);
        public string PrimaryButton
        {
            get => primaryButton;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref primaryButton, value);
                });
            }
        }
        public ICommand SecondaryActionCommand => new AsyncRelayCommand(OnSecondaryButtonClicked);
        public string SecondaryButton
        {
            get => secondaryButton;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref secondaryButton, value);
                });
            }
        }
        /// <summary>
        /// A null or empty image string makes the view show the default image instead.
        /// </summary>
        public bool ShowDefaultImage => string.IsNullOrEmpty(NotificationImage);
        public bool ShowError
        {
            get => showError;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showError, value);
                });
            }
        }
        /// <summary>
        /// ShowNotification, ShowUserInput, ShowSurveyContent and ShowError together select which
        /// pane is visible. Each flow below sets the combination it needs rather than relying on
        /// the previous state.
        /// </summary>
        public bool ShowNotification
        {
            get => showNotification;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showNotification, value);
                });
            }
        }
        public bool ShowUserInput
        {
            get => showUserInput;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showUserInput, value);
                });
            }
        }
        public ICommand TertiaryActionCommand => new AsyncRelayCommand(OnTertiaryButtonClicked);
        public string TertiaryButton
        {
            get => tertiaryButton;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref tertiaryButton, value);
                });
            }
        }
        /// <summary>
        /// Try-later only clears DoNotClose and closes. It does not mark the notification as read,
        /// unlike the close button for blocking notifications.
        /// </summary>
        public ICommand TryLaterCommand
        {
            get { return new RelayCommand(OnTryLaterClicked); }
        }
        public IUIDispatcher UiDispatcher { get; }
        public ICommand UserInputActionCommand => new AsyncRelayCommand(OnUserInputActionClicked);
        public ICommand CloseCommand
        {
            get { return new RelayCommand(OnCloseClicked); }
        }
        public ICommand UserInputCloseCommand
        {
            get { return new RelayCommand(OnUserInputCloseClicked); }
        }
        /// <summary>
        /// The link to open arrives as the command parameter. A null parameter is logged and
        /// ignored by OnLaunchLinkAsync.
        /// </summary>
        public ICommand LaunchLinkCommand => new AsyncRelayCommand<Link>(OnLaunchLinkAsync);

        /// <summary>
        /// Only a blocking notification viewed outside history is marked read when closed. Its
        /// action id is "read" followed by the id, so id "42" gives "read42", and the dismissed
        /// flag requests the "dismissed" analytics event once marking succeeds. Every other
        /// notification just closes.
        /// </summary>
        private void OnCloseClicked()
        {
            DoNotClose = false;
            if (priority == Priority.Blocking && !isHistoryNotification)
            {
                MarkNotificationAsRead("read" + NotificationId, true);
            }
            Close();
        }
        public string UserInputButton
        {
            get => userInputButton;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref userInputButton, value);
                });
            }
        }
        public string UserInputPlaceHolderText
        {
            get => userInputPlaceHolderText;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref userInputPlaceHolderText, value);
                });
            }
        }
        public string UserInputText
        {
            get => userInputText;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref userInputText, value);
                    // Typing changes the length check in EnableUserInputButton, so that property
                    // is announced on every keystroke.
                    OnPropertyChanged("EnableUserInputButton");
                });
            }
        }
        public string RelativeTime
        {
            get => relativeTime;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref relativeTime, value);
                });
            }
        }
        public string DueDate
        {
            get => dueDate;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref dueDate, value);
                });
            }
        }
        public string UserInputTitle
        {
            get => userInputTitle;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref userInputTitle, value);
                });
            }
        }
        public bool ShowSurveyContent
        {
            get => showSurveyContent;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showSurveyContent, value);
                });
            }
        }
        public string BannerSourceUrl
        {
            get => bannerSourceUrl;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref bannerSourceUrl, value);
                });
            }
        }
        public string BannerType
        {
            get => bannerType;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref bannerType, value);
                });
            }
        }
        /// <summary>
        /// Lets the view choose a video player instead of an image for the banner. Any other
        /// BannerType, including an empty one, reads as false.
        /// </summary>
        public bool IsBannerVideo => string.Equals(BannerType, BannerVideo, StringComparison.OrdinalIgnoreCase);
        public ObservableCollection<NewEntitlementContent> NewEntitlements
        {
            get => newEntitlements;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref newEntitlements, value);
                });
            }
        }
        /// <summary>
        /// True only after ExtractNewEntitlementsAsync has found at least one entry. When it is
        /// true, SetNotificationModelAsync skips configuring the buttons.
        /// </summary>
        public bool HasNewEntitlements => NewEntitlements?.Any() == true;
        /// <summary>
        /// The action currently in progress. The button handlers and SetUserInputOnlyMode set it,
        /// and OnUserInputActionClicked and OnCompletedClicked later read its Id, Label and
        /// UserInput.
        /// </summary>
        internal ButtonActions? CurrentAction { get; set; }
        /// <summary>
        /// An empty id makes SendEngagementAnalyticsAsync return without sending anything. It is
        /// also the key for marking the notification read and for deleting its image.
        /// </summary>
        internal string NotificationId { get; set; }
        internal ButtonActions PrimaryButtonAction { get; set; }
        internal ButtonActions SecondaryButtonAction { get; set; }
        internal ButtonActions TertiaryButtonAction { get; set; }
        /// <summary>
        /// The DescriptionField type whose Content supplies the new-entitlement entries, matched
        /// case-insensitively in ExtractNewEntitlementsAsync.
        /// </summary>
        private const string LORDADEX_NEW_ENTITLEMENTS = "LORDADEX_NEW_ENTITLEMENTS";
        private IAppSettings AppSettings { get; }
        private IDownloadService DownloadService { get; }
        private ILauncherService LauncherService { get; }
        private IAttachmentService AttachmentService { get; }
        private List<DescriptionField> descriptionFields;
        private bool disableUserInputButton;
        private bool doNotClose;
        /// <summary>
        /// Set by SetNotificationModelAsync. When true, it stops the dialog from blocking and stops
        /// closing from marking the notification read, and SetButtonActions and GetButtonText use
        /// it to decide which buttons stay active.
        /// </summary>
        private bool isHistoryNotification;
        private bool isProgressRingVisible;
        private int maxLengthAllowed;
        private int minLengthAllowed;
        private string notificationDescription;
        private string notificationImage;
        private string notificationSubtitle;
        private string notificationtitle;
        private string primaryButton;
        private string secondaryButton;
        private bool showError;
        private bool showNotification;
        private bool showUserInput;
        private string tertiaryButton;
        private string userInputButton;
        private string userInputPlaceHolderText;
        private string userInputText;
        private string relativeTime;
        private string userInputTitle;
        private bool isCloseIconVisible;
        private bool isAttachmentAvailable;
        private string attachmentsTitle;
        private bool showSurveyContent;
        private ILogger<PriorityNotificationContentDialogViewModel> logger { get; }
        private ObservableCollection<NotificationAttachmentItemModel> notificationAttachmentItems;
        /// <summary>
        /// Set only by SetUserInputOnlyMode and never cleared here. It makes closing cancel the
        /// dialog task and makes the input pane's close button close the whole dialog.
        /// </summary>
        private bool isUserInputOnlyMode;
        private INotificationService NotificationService { get; }
        public SurveyRequest SurveyPostPayload { get; set; }
        /// <summary>
        /// All() over an empty collection is true, so a survey with no recognized questions can be
        /// submitted at once.
        /// </summary>
        public bool CanSubmit => Questions.All(q => q.IsAnswered);
        public ObservableCollection<QuestionViewModel> Questions { get; } = new ObservableCollection<QuestionViewModel>();
        public ICommand SubmitSurveyCommand { get; }
        /// <summary>
        /// The setter lets a caller swap in a fresh source. ContentDailogTask always reads the
        /// current one.
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();
        private List<EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Link>? links;
        /// <summary>
        /// Nullable, and a null value compares unequal to Blocking, so it behaves as non-blocking
        /// everywhere.
        /// </summary>
        private Priority? priority;
        private string bannerSourceUrl;
        private string bannerType;
        private ObservableCollection<NewEntitlementContent>? newEntitlements;
        private string dueDate;
        /// <summary>
        /// These three values are captured from the model only so they can be copied into the
        /// Notification object built for engagement analytics.
        /// </summary>
        private string notificationCorrelationId;
        private string notificationName;
        private string createdSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriorityNotificationContentDialogViewModel"/> class.
        /// </summary>
        /// <param name="logger">Instance of <see cref="ILogger"/> </param>
        /// <param name="uiDispatcher">Instance of <see cref="IUIDispatcher"/> </param>
        /// <param name="launcherService">Instance of <see cref="ILauncherService"/> </param>
        /// <param name="notificationService">Instance of <see cref="INotificationService"/> </param>
        /// <param name="downloadService">Instance of <see cref="IDownloadService"/> </param>
        /// <param name="appSettings">Instance of <see cref="IAppSettings"/> </param>
        /// <param name="resourceLoader">Instance of <see cref="IResourceLoader"/> </param>
        /// <param name="attachmentService">Instance of <see cref="IAttachmentService"/> </param>
        /// <param name="notificationActionHandler">Instance of <see cref="INotificationActionHandler"/> </param>
        /// <param name="entitlementService">Instance of <see cref="IEntitlementService"/> </param>
        /// <param name="experienceManager">Instance of <see cref="IExperienceManager"/> </param>
        public PriorityNotificationContentDialogViewModel(ILogger<PriorityNotificationContentDialogViewModel> logger, IUIDispatcher uiDispatcher, ILauncherService launcherService, INotificationService notificationService, IDownloadService downloadService, IAppSettings appSettings, IResourceLoader resourceLoader, IAttachmentService attachmentService, INotificationActionHandler notificationActionHandler, IEntitlementService entitlementService, IExperienceManager experienceManager)
        {
            // Only the first six dependencies are checked. The attachment service, resource
            // loader, action handler, entitlement service and experience manager are assigned as
            // given.
            Validator.ValidateObject(logger, "logger");
            Validator.ValidateObject(uiDispatcher, "uiDispatcher");
            Validator.ValidateObject(launcherService, "launcherService");
            Validator.ValidateObject(notificationService, "notificationService");
            Validator.ValidateObject(downloadService, "downloadService");
            Validator.ValidateObject(appSettings, "appSettings");
            this.logger = logger;
            UiDispatcher = uiDispatcher;
            LauncherService = launcherService;
            NotificationService = notificationService;
            DownloadService = downloadService;
            AppSettings = appSettings;
            AttachmentService = attachmentService;
            this.resourceLoader = resourceLoader;
            this.notificationActionHandler = notificationActionHandler;
            this.entitlementService = entitlementService;
            this.experienceManager = experienceManager;

            // The command is created once, and its CanExecute reads CanSubmit. Because of that,
            // SetSurveyQuestionModel and HookAnsweredChanged must call NotifyCanExecuteChanged,
            // and their cast back to AsyncRelayCommand relies on this construction.
            SubmitSurveyCommand = new AsyncRelayCommand(OnSubmitAsync, () => CanSubmit);
        }

        /// <summary>
        /// Maps each supported type to its question view model, which receives the dispatcher.
        /// Unknown is filtered out before this is called, so the default branch only catches enum
        /// values added later.
        /// </summary>
        private QuestionViewModel? CreateQuestionViewModel(SurveyQuestionType type, SurveyQuestionModel model)
        {
            switch (type)
            {
                case SurveyQuestionType.Checkbox: return new CheckboxQuestionViewModel(model, UiDispatcher);
                case SurveyQuestionType.Radio: return new RadioQuestionViewModel(model, UiDispatcher);
                case SurveyQuestionType.Rating: return new RatingQuestionViewModel(model, UiDispatcher);
                case SurveyQuestionType.Text: return new TextQuestionViewModel(model, UiDispatcher);
                default: logger?.LogWarning("Unknown question type: {Type}. Skipping this question.", type); return null;
            }
        }

        /// <summary>
        /// Converts a string value to its corresponding <see cref="SurveyQuestionType"/> enum value, ignoring case.
        /// </summary>
        /// <param name="format">The string representation of the survey question format (e.g., "Radio", "Checkbox", "Text", "Rating").</param>
        /// <returns>The corresponding <see cref="SurveyQuestionType"/> if the string matches a known type; otherwise, <see cref="SurveyQuestionType.Unknown"/>.</returns>
        private SurveyQuestionType ParseType(string format)
        {
            // A null format becomes a null switch value and falls to the default branch, which
            // returns Unknown. SetSurveyQuestionModel then skips that input.
            switch (format?.ToLower())
            {
                case "radio": return SurveyQuestionType.Radio;
                case "checkbox": return SurveyQuestionType.Checkbox;
                case "text": return SurveyQuestionType.Text;
                case "rating": return SurveyQuestionType.Rating;
                default: logger?.LogWarning("Unknown survey question format: '{Format}'. Defaulting to SurveyQuestionType.Unknown.", format); return SurveyQuestionType.Unknown;
            }
        }

        /// <summary>
        /// Handles the close dialog.
        /// </summary>
        public void HandleCloseDialog()
        {
            // In user-input-only mode the awaited task is cancelled, so awaiters see a
            // cancellation rather than a result. Otherwise it completes with true. The Try* calls
            // make a second close a no-op once the task is finished.
            if (isUserInputOnlyMode)
                TaskCompletion.TrySetCanceled();
            else
                TaskCompletion.TrySetResult(true);
            IsProgressRingVisible = false;
        }

        /// <summary>
        /// In user-input-only mode there is no notification pane to go back to, so this closes the
        /// dialog. Otherwise it swaps the input pane back for the notification pane and leaves the
        /// dialog open.
        /// </summary>
        private void OnUserInputCloseClicked()
        {
            if (isUserInputOnlyMode)
            {
                IsProgressRingVisible = false;
                DoNotClose = false;
                Close();
            }
            else
            {
                DoNotClose = false;
                ShowNotification = true;
                ShowUserInput = false;
                IsProgressRingVisible = false;
            }
        }
        /// <summary>
        /// Sets the Notification Details to UI.
        /// </summary>
        /// <param name="priorityNotificationModel">Instance of <see cref="PriorityNotificationModel"/></param>
        /// <param name="isHistoryNotification">isHistoryNotification</param>
        public async Task SetNotificationModelAsync(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false)
        {
            // DoNotClose is set before anything else, so the dialog cannot be dismissed while the
            // remaining fields and the awaited entitlement lookup are applied. It is relaxed below
            // for non-blocking or history notifications.
            DoNotClose = true;
            ShowNotification = true;
            NotificationImage = priorityNotificationModel.Image;
            NotificationId = priorityNotificationModel.Id;
            NotificationTitle = priorityNotificationModel.Title;
            NotificationSubtitle = priorityNotificationModel.SubTitle;
            NotificationDescription = priorityNotificationModel.Description;
            RelativeTime = priorityNotificationModel.CreatedOn;
            DueDate = priorityNotificationModel.DueDate;
            notificationCorrelationId = priorityNotificationModel.NotificationCorrelationId;
            notificationName = priorityNotificationModel.NotificationName;
            createdSource = priorityNotificationModel.CreatedSource;
            // Only GENERAL fields are shown as description rows. The SECTION and new-entitlement
            // fields are read separately below from the unfiltered list.
            DescriptionFields = priorityNotificationModel.DescriptionFields is null
                 ? new List<DescriptionField>()
                 : priorityNotificationModel.DescriptionFields.Where(x => "GENERAL".Equals(x.Type, StringComparison.OrdinalIgnoreCase)).ToList();
            // Awaited before the buttons are configured, because HasNewEntitlements decides
            // whether SetButtonActions runs at all.
            await ExtractNewEntitlementsAsync(priorityNotificationModel.DescriptionFields);
            this.isHistoryNotification = isHistoryNotification;
            priority = priorityNotificationModel.Priority;
            // Non-blocking and history notifications can always be closed. A blocking live
            // notification stays undismissable and shows a close icon only when it has no primary
            // button, so it is never left with no way out, for example a blocking notification
            // with only a secondary button.
            if (priority != Priority.Blocking || isHistoryNotification)
            {
                IsCloseIconVisible = true;
                DoNotClose = false;
            }
            else
            {
                IsCloseIconVisible = (priorityNotificationModel.PrimaryButton is null);
            }
            // Attachments come only from the first SECTION field and are filtered by
            // IsValidContentType. If none pass, the attachment properties are not assigned here
            // and keep their earlier values.
            var section = priorityNotificationModel.DescriptionFields?.FirstOrDefault(x => "SECTION".Equals(x.Type, StringComparison.OrdinalIgnoreCase));
            var attachments = section?.Attachments?.Where(x => IsValidContentType(x.ContentType));
            if (attachments != null && attachments.Any())
            {
                Attachments = resourceLoader.GetLocalizedString("NotificationAttachments");
                IsAttachmentAvailable = true;
                // A new collection is assigned before items are added, so the view binds to it
                // once and then sees each Add through the collection's own change events.
                NotificationAttachmentItems = new ObservableCollection<NotificationAttachmentItemModel>();
                foreach (var item in attachments)
                {
                    NotificationAttachmentItems.Add(new NotificationAttachmentItemModel
                    {
                        Name = item.Name,
                        ContentType = item.ContentType,
                        DownloadProgressStatus = false,
                        DisplayDownloadStatus = false,
                        ContentSize = item.ContentSize.GetAppSize().Item1.ToString("0.00 ") + item.ContentSize.GetAppSize().Item2,
                        Url = item.Url
                    });
                }
            }
            SetBannerProperties(priorityNotificationModel);
            // The links are copied into a new list, so the view model never exposes the model's
            // own collection.
            Links = priorityNotificationModel.Links is null ? new List<Link>() : priorityNotificationModel.Links.ToList();
            var actions = new[]
            {
                priorityNotificationModel.PrimaryButton,
                priorityNotificationModel.SecondaryButton,
                priorityNotificationModel.TertiaryButton,
            };
            // Buttons are set up only when there are no new entitlements and at least one button
            // exists. Otherwise the button texts and actions keep their earlier values.
            if (!HasNewEntitlements && actions.Any(m => m is not null))
            {
                SetButtonActions(priorityNotificationModel, isHistoryNotification);
            }
            // A primary button carrying a survey gets its questions built now, so the survey is
            // ready as soon as the user-input flow opens it.
            if (PrimaryButtonAction?.surveyRequest is not null)
            {
                SetSurveyQuestionModel(priorityNotificationModel.PrimaryButton);
            }
        }
        /// <summary>
        /// Starts the async version without awaiting it. The call returns once the first await in
        /// SetNotificationModelAsync yields, before the entitlement lookup and button setup have
        /// finished.
        /// </summary>
        public void SetNotificationModel(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false)
        {
            SetNotificationModelAsync(priorityNotificationModel, isHistoryNotification);
        }
        /// <summary>
        /// Opens the dialog straight into the input or survey pane for a known action, with no
        /// notification content. Everything runs inside one dispatcher call so the mode flag, id
        /// and action are set before HandleUserInputAction reads them.
        /// </summary>
        public void SetUserInputOnlyMode(string notificationId, ButtonActions buttonAction)
        {
            UiDispatcher.SafeAction(() =>
            {
                isUserInputOnlyMode = true;
                IsCloseIconVisible = true;
                DoNotClose = false;
                NotificationId = notificationId;
                CurrentAction = buttonAction;
                HandleUserInputAction(buttonAction);
            });
        }

        /// <summary>
        /// Handles the user action.
        /// </summary>
        /// <param name="buttonAction">Instance of <see cref="ButtonActions"/></param>
        internal async Task HandleUserActionAsync(ButtonActions buttonAction)
        {
            // Hides the dialog while the action handler runs any confirmation of its own. Each
            // outcome below either closes or shows the dialog again.
            OnConfirmationHideDialog?.Invoke(this, EventArgs.Empty);
            var result = await notificationActionHandler.HandleDirectUserActionAsync(NotificationId, buttonAction).ConfigureAwait(false);

            if (result == UserActionResult.Success)
            {
                // Only a successful action is reported as "actioned", with the button label. The
                // action handler's result decides the outcome; this method does not mark the
                // notification read here.
                await SendEngagementAnalyticsAsync("actioned", buttonAction?.Label).ConfigureAwait(false);
                Close();
            }
            else if (result == UserActionResult.Cancelled)
            {
                // On cancel, the notification pane returns without an error. Each branch
                // recomputes DoNotClose from the priority, because the button handler cleared it
                // before the action ran.
                ShowNotification = true;
                ShowError = false;
                IsProgressRingVisible = false;
                DoNotClose = IsBlockingNotification && !isHistoryNotification;
                OnConfirmationShowDialog?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Any result other than success or cancel swaps the notification pane for the
                // error pane.
                ShowNotification = false;
                ShowError = true;
                IsProgressRingVisible = false;
                DoNotClose = IsBlockingNotification && !isHistoryNotification;
                OnConfirmationShowDialog?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles user input action asynchronously and returns a value indicating whether the operation succeeded.
        /// </summary>
        /// <param name="buttonAction">Instance of <see cref="ButtonActions"/>.</param>
        /// <returns>A task that represents the asynchronous operation. The task result is a Boolean value indicating whether the user input action was successful.</returns>
        internal virtual async Task<bool> HandleUserInputUserAction(ButtonActions buttonAction)
        {
            // The comparison is case-sensitive, so only an exact "POST" sends a form body. Any
            // other HttpType puts the answer in the query string instead.
            if (buttonAction.HttpType == "POST")
            {
                Dictionary<string, string> httpPostData = new Dictionary<string, string>
                {
                    { buttonAction?.UserInput?.FirstOrDefault()?.UserInputId ?? "", UserInputText }
                };
                return await NotificationService.HandleNotificationUserActionAsync(buttonAction.HttpType, buttonAction.Url.Href, httpPostData).ConfigureAwait(false);
            }
            else
            {
                // The existing query parameters are parsed and kept, and the input id is added or
                // overwritten with the text. Serializing the query again encodes the value before
                // the rebuilt URI is sent.
                var builder = new UriBuilder(buttonAction.Url.Href);
                var query = System.Web.HttpUtility.ParseQueryString(builder.Query);
                query[buttonAction?.UserInput?.FirstOrDefault()?.UserInputId] = UserInputText;
                builder.Query = query.ToString();
                return await NotificationService.HandleNotificationUserActionAsync(buttonAction.HttpType, builder.ToString()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Closing only raises the event; the subscriber dismisses the dialog. The dialog task is
        /// finished separately, in HandleCloseDialog.
        /// </summary>
        private void Close()
        {
            OnCloseDialog?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Skips silently when no notification id has been set. Failures are logged and swallowed,
        /// so analytics never break the action that called it.
        /// </summary>
        public async Task SendEngagementAnalyticsAsync(string actionType, string? actionLabel = null, string? elementType = null, string? elementId = null)
        {
            if (string.IsNullOrEmpty(NotificationId))
                return;

            try
            {
                // The Notification sent with the event carries only the id, correlation id, name
                // and created source captured in SetNotificationModelAsync.
                var notification = new EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Notification
                {
                    NotificationId = NotificationId,
                    NotificationCorrelationId = notificationCorrelationId,
                    NotificationName = notificationName,
                    CreatedSource = createdSource
                };

                await notificationActionHandler.SendNotificationEngagementAnalyticsAsync(notification, actionType, actionLabel, elementType, elementId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send {ActionType} analytics for NotificationId: {NotificationId}", actionType, NotificationId);
            }
        }

        /// <summary>
        /// A blocking live notification records "viewed" before "opened". Every other notification
        /// records only "opened".
        /// </summary>
        public async Task SendLoadDialogEngagementAnalyticsAsync()
        {
            if (IsBlockingNotification && !isHistoryNotification)
                await SendEngagementAnalyticsAsync("viewed").ConfigureAwait(false);

            await SendEngagementAnalyticsAsync("opened").ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on the thread pool and is not awaited, so callers close the dialog without waiting
        /// and an exception inside is not observed by them. The cached notification image is
        /// deleted whether or not marking succeeds, and "dismissed" is sent only when marking
        /// succeeds and isDismissed was requested.
        /// </summary>
        private void MarkNotificationAsRead(string actionId, bool isDismissed = false)
        {
            Task.Run(async () =>
            {
                var markreadResult = await NotificationService.MarkNotificationAsReadAsync(NotificationId, true, actionId).ConfigureAwait(false);
                if (!markreadResult)
                {
                    logger.LogInformation("Failed to send notification read message to GB, Notification Id: {id}", NotificationId);
                }
                else if (isDismissed)
                {
                    await SendEngagementAnalyticsAsync("dismissed");
                }
                await DownloadService.DeleteAsync(AppSettings.NotificationImageDir, NotificationId).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Reads CurrentAction.Id directly, so an action must have been chosen before this command
        /// runs. It marks the notification read with that action's id and closes at once.
        /// </summary>
        private void OnCompletedClicked()
        {
            IsProgressRingVisible = true;
            DoNotClose = false;
            MarkNotificationAsRead(CurrentAction.Id);
            Close();
        }

        /// <summary>
        /// Each of the three button handlers shows the progress ring, lifts DoNotClose and records
        /// which action is running before dispatching through TakeUserAction.
        /// </summary>
        private async Task OnPrimaryButtonClicked()
        {
            IsProgressRingVisible = true;
            DoNotClose = false;
            CurrentAction = PrimaryButtonAction;
            await TakeUserAction(PrimaryButtonAction);
        }

        private async Task OnSecondaryButtonClicked()
        {
            IsProgressRingVisible = true;
            DoNotClose = false;
            CurrentAction = SecondaryButtonAction;
            await TakeUserAction(SecondaryButtonAction);
        }

        private async Task OnTertiaryButtonClicked()
        {
            IsProgressRingVisible = true;
            DoNotClose = false;
            CurrentAction = TertiaryButtonAction;
            await TakeUserAction(TertiaryButtonAction);
        }

        private void OnTryLaterClicked()
        {
            DoNotClose = false;
            Close();
        }

        /// <summary>
        /// The input button is locked before the request is sent, so it cannot be pressed again
        /// while a submission is in flight. On failure it stays locked, and the error pane replaces
        /// the input pane.
        /// </summary>
        private async Task OnUserInputActionClicked()
        {
            IsProgressRingVisible = true;
            DoNotClose = false;
            DisableUserInputButton = true;
            // Task.Run keeps the HTTP call off the calling thread. The continuation then updates
            // properties, which go through the dispatcher.
            var result = await Task.Run(() => HandleUserInputUserAction(CurrentAction));
            if (result)
            {
                // On success the "actioned" event is sent and the notification is marked read with
                // the action's id, so history can later recognize which button was used.
                await SendEngagementAnalyticsAsync("actioned", CurrentAction?.Label);
                MarkNotificationAsRead(CurrentAction?.Id);
                Close();
            }
            else
            {
                ShowUserInput = false;
                ShowError = true;
                IsProgressRingVisible = false;
            }
        }

        /// <summary>
        /// Handles an "open in" user action for the specified button action and updates the UI state accordingly.
        /// </summary>
        /// <param name="buttonAction">The button action containing the URI to open in an external application. Cannot be null.</param>
        private async Task HandleOpenInActionAsync(ButtonActions buttonAction)
        {
            // A false result brings the dialog back with no error shown and the ring hidden. An
            // exception brings it back with the error pane. Both cases restore DoNotClose for
            // blocking live notifications.
            try
            {
                OnConfirmationHideDialog?.Invoke(this, EventArgs.Empty);
                var success = await notificationActionHandler.HandleOpenInActionAsync(NotificationId, buttonAction).ConfigureAwait(false);
                if (success)
                {
                    await SendEngagementAnalyticsAsync("actioned", buttonAction?.Label).ConfigureAwait(false);
                    Close();
                }
                else
                {
                    IsProgressRingVisible = false;
                    ShowError = false;
                    DoNotClose = IsBlockingNotification && !isHistoryNotification;
                    OnConfirmationShowDialog?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while handling open in action for notification {NotificationId}", NotificationId);
                ShowError = true;
                IsProgressRingVisible = false;
                DoNotClose = IsBlockingNotification && !isHistoryNotification;
                OnConfirmationShowDialog?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An ActionKey other than the three handled ones matches no case and does nothing. The
        /// progress ring set by the button handler then stays visible.
        /// </summary>
        internal async Task TakeUserAction(ButtonActions buttonAction)
        {
            switch (buttonAction.ActionKey)
            {
                case UserActionKey.OPEN_IN:
                    await HandleOpenInActionAsync(buttonAction).ConfigureAwait(false);
                    break;
                case UserActionKey.DIRECT:
                    // The direct action runs on the thread pool and is awaited through Task.Run,
                    // so its property updates and events also come from a background thread.
                    await Task.Run(() => HandleUserActionAsync(buttonAction));
                    break;
                case UserActionKey.USER_INPUT:
                    HandleUserInputAction(buttonAction);
                    break;
            }
        }

        /// <summary>
        /// Switches from the notification pane to either the survey or the text-input pane. The
        /// button label is reused as the submit button text.
        /// </summary>
        private void HandleUserInputAction(ButtonActions buttonAction)
        {
            if (buttonAction is null)
            {
                logger.LogWarning("Button action is null, cannot handle user input action.");
                return;
            }
            ShowNotification = false;
            IsProgressRingVisible = false;
            UserInputButton = buttonAction.Label;
            if (buttonAction.surveyRequest is not null)
            {
                // The survey action replaces PrimaryButtonAction, because OnSubmitAsync always
                // builds and posts the payload from PrimaryButtonAction.
                PrimaryButtonAction = buttonAction;
                SetSurveyQuestionModel(buttonAction);
                ShowSurveyContent = true;
            }
            else
            {
                ShowUserInput = true;
                // Only the first UserInput entry defines the text box. A missing list or entry
                // falls back to the defaults in SetUserInputProperties.
                var input = buttonAction.UserInput?.FirstOrDefault();
                SetUserInputProperties(input);
            }
        }

        private void SetUserInputProperties(EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.UserInput userInput)
        {
            if (userInput != null)
            {
                // A maximum of 0, or anything above 250, becomes 250. For example, 500 gives 250
                // and 100 stays 100.
                if (userInput.MaxLength == 0 || userInput.MaxLength > 250) { MaximumLengthAllowed = 250; }
                else { MaximumLengthAllowed = userInput.MaxLength; }
                MinimumLengthAllowed = userInput.Minlength;
                // The same label serves as both the title and the placeholder.
                UserInputTitle = UserInputPlaceHolderText = userInput.Label;
            }
            else
            {
                MaximumLengthAllowed = 250;
                MinimumLengthAllowed = 0;
                // Without an input definition, the text box allows up to 250 characters with no
                // minimum, so any non-empty text enables the button.
                UserInputTitle = UserInputPlaceHolderText = string.Empty;
            }
        }

        private void SetAttachmentDownloadStatus(NotificationAttachmentItemModel clickedItem, string downloadStatus, bool downloadProgressStatus)
        {
            // Both fields change inside one dispatcher call, so the view never shows a new status
            // with the old progress state.
            UiDispatcher.SafeAction(() =>
            {
                clickedItem.DownloadStatus = downloadStatus;
                clickedItem.DownloadProgressStatus = downloadProgressStatus;
            });
        }

        /// <summary>
        /// Determines whether the specified content type is supported.
        /// </summary>
        /// <param name="contentType">
        /// The MIME content type to validate (e.g., "application/pdf", "image/png").
        /// </param>
        /// <returns>
        /// <c>true</c> if the content type is a non‑empty value and exists in the
        /// <see cref="InfraApplicationConstants.ContentTypeFileMapper"/>; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidContentType(string contentType)
        {
            // Empty content types are rejected before the lookup. A type must be a key in
            // ContentTypeFileMapper, and the match uses whatever comparer that dictionary was
            // built with.
            return !string.IsNullOrEmpty(contentType) &&
                   InfraApplicationConstants.ContentTypeFileMapper.ContainsKey(contentType);
        }

        /// <summary>
        /// Sets the survey question model based on the provided button actions and user input definitions.
        /// </summary>
        /// <param name="buttonActions">Instance of <see cref="ButtonActions"/> </param>
        public void SetSurveyQuestionModel(ButtonActions buttonActions)
        {
            // Existing questions are cleared first, so calling this again rebuilds the survey
            // rather than appending to it. UserInput must be non-null, because it is enumerated
            // directly.
            Questions.Clear();
            foreach (var input in buttonActions.UserInput)
            {
                var parsedType = ParseType(input.Format);
                // Unknown formats are skipped, so the survey can hold fewer questions than there
                // are inputs.
                if (parsedType == SurveyQuestionType.Unknown) continue;
                var options = BuildOptions(input, parsedType);
                var model = BuildSurveyQuestionModel(input, parsedType, options);
                var vm = CreateQuestionViewModel(parsedType, model);
                if (vm is not null)
                {
                    // The handler is attached before the question is added, so every listed
                    // question keeps CanSubmit up to date.
                    HookAnsweredChanged(vm);
                    Questions.Add(vm);
                }
            }
            // CanSubmit has no backing field, so it is announced by hand, and the command is told
            // to re-query it after the rebuild.
            OnPropertyChanged(nameof(CanSubmit));
            ((AsyncRelayCommand)SubmitSurveyCommand).NotifyCanExecuteChanged();
        }
        private async Task OnSubmitAsync()
        {
            // A fresh payload is built on every submit, so answers from an earlier attempt are not
            // carried into the new request.
            InitializeSurveyPostPayload(PrimaryButtonAction);
            var payloadJsonobj = BuildSurveyPostPayload();
            var result = await NotificationService.HandleSurveyUserActionAsync(PrimaryButtonAction.HttpType, PrimaryButtonAction.Url.Href, payloadJsonobj).ConfigureAwait(false);
            // Success marks the notification read with the survey action's id and closes. Failure
            // hides both the notification and survey panes and shows the error pane.
            if(result == true)
            {
                MarkNotificationAsRead(PrimaryButtonAction.Id);
                Close();
            }
            else
            {
                ShowNotification = false;
                ShowSurveyContent = false;
                ShowError = true;
                IsProgressRingVisible = false;
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Constructs the "answers" dictionary for the current PostPayload based on each survey question's current value.
        /// </summary>
        private string BuildSurveyPostPayload()
        {
            // Build the "answers" dictionary dynamically
            foreach (var vm in Questions)
            {
                object? value = null;
                switch (vm)
                {
                    case RadioQuestionViewModel radio:
                        value = radio.SelectedOption?.Value;
                        break;

                    case RatingQuestionViewModel rating:
                        // A numeric rating is sent as a number and anything else as its text. For
                        // example, "4" becomes 4 and "N/A" stays "N/A".
                        value = int.TryParse(rating.SelectedOption?.Value, out var r) ? r : rating.SelectedOption?.Value;
                        break;

                    case TextQuestionViewModel text:
                        // Only a null answer text is skipped; an empty string is still included in
                        // the payload.
                        value = text.AnswerText;
                        break;

                    case CheckboxQuestionViewModel cb:
                        // Checkbox answers are always a list, which is never null, so a checkbox
                        // question with nothing selected is still sent as an empty list.
                        value = cb.SelectedOptions.Select(opt => opt.Value).ToList();
                        break;
                }
                // Only add to payload if the value is not null
                if (value != null)
                    SurveyPostPayload.Answers[vm.Id] = value;
            }
            // The whole payload object is serialized with Json.NET, and the service receives the
            // JSON text as a string.
            string jsonPayload = JsonConvert.SerializeObject(SurveyPostPayload);
            return jsonPayload;
        }

        /// <summary>
        /// Initializes the survey submission payload using the specified button actions.
        /// </summary>
        /// <param name="buttonActions">Instance of <see cref="ButtonActions"/> </param>
        private void InitializeSurveyPostPayload(ButtonActions buttonActions)
        {
            // Copies the survey descriptors from the action's surveyRequest. The answers are not
            // copied; BuildSurveyPostPayload fills them in afterwards.
            SurveyPostPayload = new SurveyRequest
            {
                SurveyId = buttonActions.surveyRequest.SurveyId,
                SurveyQuestionIdentifiers = buttonActions.surveyRequest.SurveyQuestionIdentifiers,
                SurveyCategory = buttonActions.surveyRequest.SurveyCategory,
                SurveyEntity = buttonActions.surveyRequest.SurveyEntity,
                SurveyAuth = buttonActions.surveyRequest.SurveyAuth,
                SurveyIntegration = buttonActions.surveyRequest.SurveyIntegration,
                SurveyLocale = buttonActions.surveyRequest.SurveyLocale,
                SurveyName = buttonActions.surveyRequest.SurveyName,
            };
        }

        /// <summary>
        /// Builds a list of <see cref="SurveyOptionModel"/> objects from the specified user input and survey question type.
        /// </summary>
        /// <param name="input">The user input containing option data or rating range for the survey question.</param>
        /// <param name="type">The type of survey question for which to build options (e.g., Checkbox, Radio, or Rating).</param>
        /// <returns>A list of <see cref="SurveyOptionModel"/> objects representing the options for the specified question type. For
        /// unsupported types, returns an empty list.</returns>
        private List<SurveyOptionModel> BuildOptions(UserInput input, SurveyQuestionType type)
        {
            // Choice questions take their options from OrderedOptions and rating questions from
            // the numeric range. Text questions get an empty list.
            return type switch
            {
                SurveyQuestionType.Checkbox or SurveyQuestionType.Radio => BuildChoiceOptions(input.OrderedOptions),
                SurveyQuestionType.Rating => BuildRatingOptions(input.MinValue, input.MaxValue),
                _ => new List<SurveyOptionModel>()
            };
        }
        private List<SurveyOptionModel> BuildChoiceOptions(IEnumerable<Dictionary<string, string>>? orderedOptions)
        {
            // Each dictionary can hold several options, and they are flattened in enumeration
            // order. For example, [{a:A},{b:B,c:C}] yields three options a, b and c. A null source
            // gives an empty list.
            return orderedOptions?
                       .SelectMany(dict => dict.Select(kv => new SurveyOptionModel
                       {
                           Key = kv.Key,
                           Value = kv.Value
                       }))
                       .ToList()
                   ?? new List<SurveyOptionModel>();
        }
        private List<SurveyOptionModel> BuildRatingOptions(int min, int max)
        {
            var list = new List<SurveyOptionModel>();
            // The range is inclusive, so min 1 and max 5 give the five options "1" through "5",
            // each with the same key and value. If min is greater than max, the list is empty.
            for (int i = min; i <= max; i++)
            {
                list.Add(new SurveyOptionModel { Key = i.ToString(), Value = i.ToString() });
            }
            return list;
        }

        /// <summary>
        /// Builds a SurveyQuestionModel instance from the specified user input, question type, and available options.
        /// </summary>
        /// <param name="input">The user input containing the survey question data to convert into a model.</param>
        /// <param name="type">The type of survey question to create, such as multiple choice or rating.</param>
        /// <param name="options">A list of SurveyOptionModel objects representing the available answer options for the question. Can be
        /// empty if the question does not include options.</param>
        /// <returns>A SurveyQuestionModel populated with the question's identifier, label, type, options, value range, length
        /// constraints, and required status.</returns>
        private SurveyQuestionModel BuildSurveyQuestionModel(UserInput input, SurveyQuestionType type, List<SurveyOptionModel> options)
        {
            // A question counts as required exactly when its minimum length is above zero. The
            // rest of the fields are copied as given.
            return new SurveyQuestionModel
            {
                Id = input.UserInputId,
                Label = input.Label,
                Type = type,
                Options = options,
                MinValue = input.MinValue,
                MaxValue = input.MaxValue,
                MinLength = input.Minlength,
                MaxLength = input.MaxLength,
                IsRequired = input.Minlength > 0
            };
        }

        private void HookAnsweredChanged(QuestionViewModel vm)
        {
            // Only IsAnswered changes matter. When one arrives, CanSubmit is re-announced and the
            // submit command re-queried on the dispatcher, whichever thread raised the change.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuestionViewModel.IsAnswered))
                    UiDispatcher?.SafeAction(() =>
                    {
                        OnPropertyChanged(nameof(CanSubmit));
                        ((AsyncRelayCommand)SubmitSurveyCommand).NotifyCanExecuteChanged();
                    });
            };
        }

        /// <summary>
        /// Sets the banner-related properties of the current instance based on the provided notification card.
        /// </summary>
        /// <remarks>If the notification card does not contain valid banner items, both BannerSourceUrl and BannerType are set
        /// to an empty string.</remarks>
        /// <param name="notificationCard">Instance of <see cref="PriorityNotificationModel"/> </param>
        private void SetBannerProperties(PriorityNotificationModel notificationCard)
        {
            // Only the first banner item is used. A missing banner, a missing list or an empty
            // list all clear both properties, so a previous notification's banner does not linger.
            if (notificationCard?.Banner?.Items != null &&
                notificationCard.Banner.Items.Count > 0)
            {
                var bannerItem = notificationCard.Banner.Items.FirstOrDefault();
                BannerSourceUrl = bannerItem?.Href ?? string.Empty;
                BannerType = bannerItem?.Type ?? string.Empty;
            }
            else
            {
                BannerSourceUrl = string.Empty;
                BannerType = string.Empty;
            }
        }

        /// <summary>
        /// Sets the primary, secondary, and tertiary button actions for a notification based on its current state and
        /// history.
        /// </summary>
        /// <remarks>This method updates the button actions and their corresponding text properties on the
        /// instance. If isHistoryNotification is true, the method applies additional logic to determine whether
        /// previously acted-upon buttons should remain enabled or be disabled.</remarks>
        /// <param name="notification">The notification model containing the primary, secondary, and tertiary button actions to be configured. Cannot
        /// be null if isHistoryNotification is true.</param>
        /// <param name="isHistoryNotification">A value indicating whether the notification is being configured for historical display. If true, button
        /// properties are set to reflect historical actions and their enabled state.</param>
        private void SetButtonActions(PriorityNotificationModel notification, bool isHistoryNotification = false)
        {
            // Once a button comes back flagged as disabled, the remaining buttons are not
            // prepared. For example, in history with no repeatable actions, the primary button
            // shows the last action's label and the secondary and tertiary texts are never set,
            // leaving one button.
            var isButtonPrepared = false;

            PrimaryButtonAction = notification.PrimaryButton;
            if (PrimaryButtonAction != null)
            {
                (PrimaryButton, isButtonPrepared) = GetButtonText(notification, isHistoryNotification, PrimaryButtonAction);
                // A button stays enabled only outside history or when its action allows repeats,
                // and only while no action is running.
                IsPrimaryButtonEnabled = (!isHistoryNotification || PrimaryButtonAction.AllowRepeated) && !IsProgressRingVisible;
            }
            SecondaryButtonAction = notification.SecondaryButton;
            if (SecondaryButtonAction != null && !isButtonPrepared)
            {
                (SecondaryButton, isButtonPrepared) = GetButtonText(notification, isHistoryNotification, SecondaryButtonAction);
                IsSecondaryButtonEnabled = (!isHistoryNotification || SecondaryButtonAction.AllowRepeated) && !IsProgressRingVisible;
            }
            TertiaryButtonAction = notification.TertiaryButton;
            if (TertiaryButtonAction != null && !isButtonPrepared)
            {
                (TertiaryButton, isButtonPrepared) = GetButtonText(notification, isHistoryNotification, TertiaryButtonAction);
                IsTertiaryButtonEnabled = (!isHistoryNotification || TertiaryButtonAction.AllowRepeated) && !IsProgressRingVisible;
            }
        }

        /// <summary>
        /// Gets the display text and disabled state for a notification button action.
        /// </summary>
        /// <remarks>This method determines the button text and whether it should be disabled based on the
        /// notification's history and available actions. If the notification is not a history item, the button is never
        /// disabled.</remarks>
        /// <param name="notification">The notification containing button actions and history information.</param>
        /// <param name="isHistoryNotification">Indicates whether the notification is being viewed as historical. If true, the button can be disabled if all
        /// actions have already been completed.</param>
        /// <param name="action">The button action for which to determine the display text and enabled state.</param>
        /// <returns>A tuple containing the text to display on the button and a value indicating whether the button should be
        /// disabled.</returns>
        private (string ButtonText, bool IsButtonDisabled) GetButtonText(PriorityNotificationModel notification, bool isHistoryNotification, ButtonActions action)
        {
            // Works on the buttons that actually exist, so the checks below ignore missing
            // secondary or tertiary actions.
            var actions = new[]
            {
                notification.PrimaryButton,
                notification.SecondaryButton,
                notification.TertiaryButton,
            }.Where(m => m is not null).ToArray();
            var lastActionButton = actions.FirstOrDefault(b => b?.Id == notification.LastActionId);
            // Detects a last-action id that wraps the notification id rather than equalling an
            // action id. For example, with id "42", OnCloseClicked stores "read42", which has a
            // different length and contains "42", so this is true.
            var isRepeatedButtonAction = (notification.LastActionId is not null)
                && (notification.LastActionId.Length != notification.Id.Length)
                && (notification.LastActionId.Contains(notification.Id));
            if (isHistoryNotification)
            {
                // In history, a repeated id marks every non-repeatable button as completed and
                // disabled.
                if (isRepeatedButtonAction && !action.AllowRepeated)
                {
                    return (resourceLoader.GetString("Completed/Content"), true);
                }
                // When no action can be repeated, the button shows the label of the last action
                // taken, or the completed text if that action isn't one of the buttons, and is
                // disabled.
                if (actions.All(m => !m.AllowRepeated))
                {
                    return (lastActionButton?.LabelFullName ?? resourceLoader.GetString("Completed/Content"), true);
                }
                // The non-repeatable action that was taken last shows its full label but is still
                // reported as not disabled, so the following buttons keep being prepared.
                if (!action.AllowRepeated && notification.LastActionId == action.Id)
                {
                    return (action.LabelFullName, false);
                }
            }

            // Live notifications and repeatable actions fall through to the short label, and a
            // missing label becomes empty text.
            return (action.Label ?? string.Empty, false);
        }

        /// <summary>
        /// Counts buttons by their text, not their actions, so the layout flags below follow what
        /// SetButtonActions actually labelled.
        /// </summary>
        private int GetButtonCount()
        {
            var count = 0;
            if (!string.IsNullOrEmpty(PrimaryButton))
            {
                count++;
            }
            if (!string.IsNullOrEmpty(SecondaryButton))
            {
                count++;
            }
            if (!string.IsNullOrEmpty(TertiaryButton))
            {
                count++;
            }

            return count;
        }
        public bool ShowSingleButton => GetButtonCount() == 1;
        public bool ShowTwoButtons => GetButtonCount() == 2;
        public bool ShowThreeButtons => GetButtonCount() == 3;
        /// <summary>
        /// Only notifications with Blocking priority block closing. A null priority counts as
        /// non-blocking.
        /// </summary>
        public bool IsBlockingNotification => priority == Priority.Blocking;
        /// <summary>
        /// Reads only the first new-entitlement field. Each entry is checked one after another and
        /// gets IsAvailable set on the existing object itself. When the field is missing or empty,
        /// NewEntitlements is left unchanged.
        /// </summary>
        private async Task ExtractNewEntitlementsAsync(List<DescriptionField> descriptionFields)
        {
            var newEntitlements = descriptionFields?.FirstOrDefault(f =>
                LORDADEX_NEW_ENTITLEMENTS.Equals(f.Type, StringComparison.OrdinalIgnoreCase))?.Content;
            if (newEntitlements?.Any() == true)
            {
                var entitlements = new ObservableCollection<NewEntitlementContent>();
                foreach (var entitlement in newEntitlements)
                {
                    var isAvailable = await IsEntitlementAvailableAsync(entitlement.AppId).ConfigureAwait(false);
                    // An entry is available only if an entitlement exists for its app id and the
                    // entry itself is marked as applicable.
                    entitlement.IsAvailable = isAvailable && entitlement.IsNewAppApplicable;
                    entitlements.Add(entitlement);
                }
                NewEntitlements = entitlements;
                OnPropertyChanged(nameof(HasNewEntitlements));
            }
        }

        /// <summary>
        /// An empty app id, a null result and any exception from the service all count as not
        /// available, so one bad entry cannot stop the list from loading.
        /// </summary>
        private async Task<bool> IsEntitlementAvailableAsync(string appId)
        {
            if (string.IsNullOrEmpty(appId))
            {
                return false;
            }

            try
            {
                var entitlement = await entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);
                return entitlement != null;
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to check entitlement availability for AppId: {AppId}", appId);
                return false;
            }
        }

        /// <summary>
        /// Looks up the entitlement again and maps it to a tile before navigating. A missing id, a
        /// missing entitlement and any exception are logged, and the dialog is left as it is.
        /// </summary>
        public async Task NavigateToAppDetailAsync(string appId)
        {
            if (string.IsNullOrEmpty(appId))
            {
                logger.LogWarning("Cannot navigate to app detail: AppId is null or empty");
                return;
            }

            try
            {
                var entitlement = await entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);
                if (entitlement is not null)
                {
                    var entitlementTile = await EntitlementTileMapper.MapFromAsync(entitlement).ConfigureAwait(false);
                    // The detail page receives the mapped tile under the "DetailApp" navigation
                    // key.
                    var navigationParameters = new NavigationParameters { { "DetailApp", entitlementTile } };
                    experienceManager.Navigate(HubExperiences.AppDetailPage.Name, navigationParameters, false);
                    logger.LogInformation("Navigated to app detail for AppId: {AppId}", appId);
                }
                else
                {
                    logger.LogWarning("Cannot navigate to app detail: No entitlement found for AppId: {AppId}", appId);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to navigate to app detail for AppId: {AppId}", appId);
            }
        }

    }
}
