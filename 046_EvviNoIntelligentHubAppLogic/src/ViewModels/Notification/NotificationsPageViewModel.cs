/*
 * Mirrors the notification service's unactioned priority, actionable and informational
 * notifications into collections of card view models, and loads a separate history list when the
 * history view is opened. LoadPageDataAsync sets things up in a fixed order: it initializes the
 * service, subscribes to the service collections so later additions, removals and resets are
 * copied across, subscribes to its own collections so counts are recomputed, then fills the cards
 * and checks the enrollment EULA banner. Counts and the has-items flags are all recomputed
 * together by RefreshCount, which runs on every change to the three unactioned card collections
 * and whenever any card's IsUnreadInformationalNotification changes. Every property setter goes
 * through uiDispatcher.SafeAction, and collection changes go through SafeActionAsync.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification
{
    /// <summary>
    /// ViewModel for managing and displaying notifications within the application.
    /// Provides functionality for filtering notifications by type and toggling the action history view.
    /// </summary>
    public class NotificationsPageViewModel : ObservableObject
    {
        private readonly IResourceLoader               resourceLoader;
        private readonly INotificationService          notificationService;
        /// <summary>
        /// Used to resolve a NotificationShortCardControlViewModel for each notification that is
        /// turned into a card, both on initial load and when the service adds items later.
        /// </summary>
        private readonly IServiceProvider              serviceProvider;
        private readonly ILogger<NotificationsPageViewModel> logger;
        private readonly IUIDispatcher                 uiDispatcher;
        private readonly IEnrollmentEulaService        enrollmentEulaService;
        private readonly IMessenger                    messenger;
 
        /// <summary>
        /// The count handlers are attached to the instances held when LoadPageDataAsync runs, so a
        /// collection assigned later through a setter does not trigger RefreshCount.
        /// </summary>
        private ObservableCollection<NotificationShortCardControlViewModel> informationalNotifications = new ObservableCollection<NotificationShortCardControlViewModel>();
        private ObservableCollection<NotificationShortCardControlViewModel> actionableNotifications    = new ObservableCollection<NotificationShortCardControlViewModel>();
        private ObservableCollection<NotificationShortCardControlViewModel> priorityNotifications      = new ObservableCollection<NotificationShortCardControlViewModel>();
        private ObservableCollection<NotificationShortCardControlViewModel> actionedNotifications      = new ObservableCollection<NotificationShortCardControlViewModel>();
        /// <summary>
        /// Holds only the unread informational cards, unlike the priority and actionable counts,
        /// which are totals.
        /// </summary>
        private int  informationalNotificationsCount;
        private int  actionableNotificationsCount;
        private int  priorityNotificationsCount;
        private bool hasInformationalNotifications;
        private bool hasActionableNotifications;
        private bool hasPriorityNotifications;
        private bool hasActionedNotifications;
        private bool isPreviewScreenVisible;
        /// <summary>
        /// Stored and set explicitly by the history loader, unlike IsEmptyNotificationsState, which
        /// is computed from the three has-items flags.
        /// </summary>
        private bool isEmptyHistoryNotificationsState;
        private bool isHistoryOpen;
        private bool isHistoryLoading;
        private bool isEnrollmentEulaBannerVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsPageViewModel"/> class.
        /// </summary>
        /// <param name="notificationService">Service for loading and filtering notifications.</param>
        /// <param name="resourceLoader">Resource provider for localized strings.</param>
        /// <param name="uiDispatcher">Dispatcher for executing actions on the UI thread.</param>
        /// <param name="serviceProvider">Provider for resolving service dependencies.</param>
        /// <param name="logger">Logger instance for recording errors and events.</param>
        /// <param name="enrollmentEulaService">Service for checking pending enrollment EULAs.</param>
        /// <param name="messenger">Messenger for inter-VM communication.</param>
        public NotificationsPageViewModel(
            INotificationService                 notificationService,
            IResourceLoader                      resourceLoader,
            IUIDispatcher                        uiDispatcher,
            IServiceProvider                     serviceProvider,
            ILogger<NotificationsPageViewModel>  logger,
            IEnrollmentEulaService               enrollmentEulaService,
            IMessenger                           messenger)
        {
            this.notificationService    = notificationService;
            this.resourceLoader         = resourceLoader;
            this.uiDispatcher           = uiDispatcher;
            this.serviceProvider        = serviceProvider;
            this.logger                 = logger;
            this.enrollmentEulaService  = enrollmentEulaService;
            this.messenger              = messenger;
        }

        /// <summary>
        /// Looked up from the resource loader on every read, so it follows the current localized
        /// string.
        /// </summary>
        public string PageTitle => resourceLoader.GetString("NavForYou/Content");

        /// <summary>
        /// Gets or sets the collection of view models representing the informational notifications.
        /// </summary>
        public ObservableCollection<NotificationShortCardControlViewModel> InformationalNotifications
        {
            get => informationalNotifications;
            set => uiDispatcher.SafeAction(() => SetProperty(ref informationalNotifications, value));
        }

        public ObservableCollection<NotificationShortCardControlViewModel> ActionableNotifications
        {
            get => actionableNotifications;
            set => uiDispatcher.SafeAction(() => SetProperty(ref actionableNotifications, value));
        }

        public ObservableCollection<NotificationShortCardControlViewModel> PriorityNotifications
        {
            get => priorityNotifications;
            set => uiDispatcher.SafeAction(() => SetProperty(ref priorityNotifications, value));
        }

        public ObservableCollection<NotificationShortCardControlViewModel> ActionedNotifications
        {
            get => actionedNotifications;
            set => uiDispatcher.SafeAction(() => SetProperty(ref actionedNotifications, value));
        }

        public int InformationalNotificationsCount
        {
            get => informationalNotificationsCount;
            // Written only by RefreshCount, which derives it from the collection contents.
            private set => uiDispatcher.SafeAction(() => SetProperty(ref informationalNotificationsCount, value));
        }

        public int ActionableNotificationsCount
        {
            get => actionableNotificationsCount;
            private set => uiDispatcher.SafeAction(() => SetProperty(ref actionableNotificationsCount, value));
        }

        public int PriorityNotificationsCount
        {
            get => priorityNotificationsCount;
            private set => uiDispatcher.SafeAction(() => SetProperty(ref priorityNotificationsCount, value));
        }
        public bool HasInformationalNotifications
        {
            get => hasInformationalNotifications;
            set => uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref hasInformationalNotifications, value);
                // IsEmptyNotificationsState has no setter of its own, so each of the three flags
                // it depends on raises its change here.
                OnPropertyChanged(nameof(IsEmptyNotificationsState));
            });
        }

        public bool HasActionableNotifications
        {
            get => hasActionableNotifications;
            set => uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref hasActionableNotifications, value);
                OnPropertyChanged(nameof(IsEmptyNotificationsState));
            });
        }

        public bool HasPriorityNotifications
        {
            get => hasPriorityNotifications;
            set => uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref hasPriorityNotifications, value);
                OnPropertyChanged(nameof(IsEmptyNotificationsState));
            });
        }
        /// <summary>
        /// Example: priority false, actionable false, informational false gives true; if any one of
        /// them becomes true, the empty state turns false.
        /// </summary>
        public bool IsEmptyNotificationsState => !HasPriorityNotifications
                                                && !HasActionableNotifications
                                                && !HasInformationalNotifications;

        public bool HasActionedNotifications
        {
            get => hasActionedNotifications;
            set => uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref hasActionedNotifications, value);
                // Raises a change for the history empty state without altering its stored value;
                // that value is only set by the history loader.
                OnPropertyChanged(nameof(IsEmptyHistoryNotificationsState));
            });
        }

        public bool IsEmptyHistoryNotificationsState
        {
            get => isEmptyHistoryNotificationsState;
            set => uiDispatcher.SafeAction(() => SetProperty(ref isEmptyHistoryNotificationsState, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether loading preview screen is visible.
        /// </summary>
        public bool IsPreviewScreenVisible
        {
            get => isPreviewScreenVisible;
            set => uiDispatcher.SafeAction(() => SetProperty(ref isPreviewScreenVisible, value));
        }

        public bool IsHistoryOpen
        {
            get => isHistoryOpen;
            set => uiDispatcher.SafeAction(() => SetProperty(ref isHistoryOpen, value));
        }

        public bool IsHistoryLoading
        {
            get => isHistoryLoading;
            set => uiDispatcher.SafeAction(() => SetProperty(ref isHistoryLoading, value));
        }

        public bool IsEnrollmentEulaBannerVisible
        {
            get => isEnrollmentEulaBannerVisible;
            set => uiDispatcher.SafeAction(() => SetProperty(ref isEnrollmentEulaBannerVisible, value));
        }

        /// <summary>
        /// Command to handle the review enrollment EULA button click.
        /// </summary>
        public System.Windows.Input.ICommand ReviewEnrollmentEulaCommand => new RelayCommand(OnReviewEnrollmentEulaClicked);

        /// <summary>
        /// Command to toggle the action history view.
        /// </summary>
        public System.Windows.Input.ICommand ToggleHistoryCommand => new AsyncRelayCommand(async () =>
        {
            // Closing only flips the flag; the loaded history stays in ActionedNotifications until
            // the next open clears it.
            IsHistoryOpen = !IsHistoryOpen;
            // Opening while a previous load is still running skips the reload, so two loads never
            // append into the same list.
            if (IsHistoryOpen && !IsHistoryLoading)
            {
                IsHistoryLoading = true;
                try
                {
                    ActionedNotifications.Clear(); // set empty view until all history data is loaded
                    // After this await the code may continue off the calling context, which is why
                    // the flag reset below goes through the dispatching setter.
                    await LoadActionedNotificationCollectionAsync().ConfigureAwait(false);
                }
                finally
                {
                    // The loading flag is cleared even when the load throws, so a later open reloads.
                    IsHistoryLoading = false;
                }
            }
        });

        /// <summary>
        /// Initializes the notification collections and sub-view models.
        /// </summary>
        public async Task LoadPageDataAsync()
        {
            // Cleared in the finally block of LoadNotificationCollectionAsync; an exception from
            // the service initialization below is not caught here and propagates to the caller.
            IsPreviewScreenVisible = true;
            // Initialize notification service
            await notificationService.InitializeUnactionedNotificationsAsync().ConfigureAwait(false);

            // Both subscriptions are made before the initial load, so each card added during
            // population fires RefreshCount, and any change the service makes in the meantime is
            // synced as well. Each call to this method attaches another set of handlers, and this
            // class never detaches them.
            SubscribeToNotificationCollections();
            SubscribeToNotificationCountUpdates();

            // Load notification collection
            await LoadNotificationCollectionAsync().ConfigureAwait(false);

            // Load enrollment EULA banner visibility
            await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the notification collection from the notification service and initializes the view models.
        /// </summary>
        private async Task LoadNotificationCollectionAsync()
        {
            // If the service or its unactioned collections are null, the early return skips the
            // finally block, so IsPreviewScreenVisible is not cleared on that path.
            var unActioned = notificationService?.UnActionedNotifications;
            if (unActioned == null) return;

            try
            {
                // Filled in the order priority, actionable, informational; an exception stops the
                // remaining groups, keeps the cards already added and is only logged.
                await PopulateNotificationViewModelsAsync(unActioned.PriorityNotifications, PriorityNotifications, false).ConfigureAwait(false);
                await PopulateNotificationViewModelsAsync(unActioned.ActionableNotifications, ActionableNotifications, false).ConfigureAwait(false);
                await PopulateNotificationViewModelsAsync(unActioned.InformationalNotifications, InformationalNotifications, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to populate notifications");
            }
            finally
            {
                IsPreviewScreenVisible = false;
            }
        }

        private async Task LoadActionedNotificationCollectionAsync()
        {
            // An empty result sets only the empty-history state; HasActionedNotifications is left
            // as it was.
            var history = await notificationService.GetHistoryNotificationsAsync();
            if (!history.Any())
            {
                IsEmptyHistoryNotificationsState = true;
                return;
            }

            try
            {
                // Set before population starts, so the history view switches out of its empty
                // state while cards are still being added.
                HasActionedNotifications = true; // History found to populate
                IsEmptyHistoryNotificationsState = false;
                // The history result is wrapped in an ObservableCollection to fit the shared
                // populate method, and is flagged as history so each card is configured for that
                // view.
                await PopulateNotificationViewModelsAsync(
                    new ObservableCollection<EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Notification>(history), ActionedNotifications, true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to populate notifications");
            }
        }

        /// <summary>
        /// Refreshes all notification counts based on the current view model collections.
        /// </summary>
        private void RefreshCount()
        {
            // Example: 2 priority cards, 1 actionable card, and 4 informational cards of which 1
            // is unread give counts 2, 1 and 1, and all three has-items flags true.
            PriorityNotificationsCount = PriorityNotifications.Count;
            ActionableNotificationsCount = ActionableNotifications.Count;
            InformationalNotificationsCount = InformationalNotifications
                                              .Count(n => n.IsUnreadInformationalNotification);

            // Immediately update state flags here
            HasActionableNotifications = ActionableNotificationsCount > 0;
            // Uses the total informational count rather than the unread count, so read
            // informational cards still keep the page out of its empty state.
            HasInformationalNotifications = InformationalNotifications.Count > 0;
            HasPriorityNotifications = PriorityNotificationsCount > 0;
            // History cards also subscribe to OnNotificationPropertyChanged, so this flag can be
            // refreshed by a history card even though ActionedNotifications itself has no count
            // handler.
            HasActionedNotifications = ActionedNotifications.Count > 0;
        }

        private void SubscribeToNotificationCollections()
        {
            // When the unactioned collections are null, no sync handlers are attached and later
            // service changes are not mirrored.
            if (notificationService?.UnActionedNotifications is { } collections)
            {
                // The handlers are async lambdas on a void-returning event, so the service raising
                // the event does not wait for the sync to finish.
                collections.InformationalNotifications.CollectionChanged += async (s, e) =>
                    await SyncCollectionAsync(InformationalNotifications, e);

                collections.ActionableNotifications.CollectionChanged += async (s, e) =>
                    await SyncCollectionAsync(ActionableNotifications, e);

                collections.PriorityNotifications.CollectionChanged += async (s, e) =>
                    await SyncCollectionAsync(PriorityNotifications, e);
            }
        }

        private void SubscribeToNotificationCountUpdates()
        {
            // Only the three unactioned card collections are watched; the history collection is
            // left out.
            var collections = new[] { PriorityNotifications, ActionableNotifications, InformationalNotifications };
            foreach (var collection in collections)
            {
                // The event arguments are ignored and all counts are recomputed from scratch on
                // each change.
                collection.CollectionChanged += (s, e) => RefreshCount();
            }
        }

        /// <summary>
        /// Synchronizes the view model collection with changes in the underlying service collection.
        /// </summary>
        private async Task SyncCollectionAsync(ObservableCollection<NotificationShortCardControlViewModel> target, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each new card is inserted at the top. Example: items A then B arriving in one
                // event end up as B, A, above the existing cards; the initial population instead
                // appends in source order.
                case NotifyCollectionChangedAction.Add:
                    foreach (EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Notification notification in e.NewItems)
                    {
                        var viewModel = serviceProvider.GetService<NotificationShortCardControlViewModel>();
                        await viewModel.SetNotificationDetailsAsync(notification, false).ConfigureAwait(false);
                        SubscribeToNotificationPropertyChanges(viewModel);
                        await uiDispatcher.SafeActionAsync(() => target.Insert(0, viewModel)).ConfigureAwait(false);
                    }
                    break;
                // Removal matches cards by NotificationId; an id with no card is ignored, and only
                // the first card with a matching id is removed.
                case NotifyCollectionChangedAction.Remove:
                    foreach (EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Notification notification in e.OldItems)
                    {
                        await uiDispatcher.SafeActionAsync(() =>
                        {
                            var objToRemove = target.FirstOrDefault(
                                vm => vm.NotificationId == notification.NotificationId
                            );
                            if (objToRemove != null)
                            {
                                target.Remove(objToRemove);
                            }
                        }).ConfigureAwait(false);
                    }
                    break;
                // Reset clears the card list without re-reading the service collection. Replace
                // and Move actions fall through the switch and change nothing.
                case NotifyCollectionChangedAction.Reset:
                    await uiDispatcher.SafeActionAsync(() => target.Clear()).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Populates notification view model from notification model.
        /// </summary>
        /// <param name="source">Notification Collection to parse.</param>
        /// <param name="target">Collection to bind the UI model.</param>
        /// <param name="isHistoryNotification">Indicates whether source is notification history.</param>
        private async Task PopulateNotificationViewModelsAsync(
            ObservableCollection<EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Notification>                    source,
            ObservableCollection<NotificationShortCardControlViewModel> target,
            bool isHistoryNotification)
        {
            // A null source adds nothing and leaves the target unchanged.
            if (source == null) return;

            // Iterates over a snapshot, so the service collection can change during the awaits
            // below without breaking the enumeration.
            foreach (var notification in source.ToList())
            {
                var viewModel = serviceProvider.GetService<NotificationShortCardControlViewModel>();
                await viewModel.SetNotificationDetailsAsync(notification, isHistoryNotification).ConfigureAwait(false);
                SubscribeToNotificationPropertyChanges(viewModel);

                // Cards are appended one at a time through the dispatcher, so for the unactioned
                // collections each append fires RefreshCount once.
                await uiDispatcher.SafeActionAsync(() => target.Add(viewModel)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Subscribes to property changes of a notification view model.
        /// </summary>
        /// <param name="viewModel">The view model to subscribe to.</param>
        private void SubscribeToNotificationPropertyChanges(NotificationShortCardControlViewModel viewModel)
        {
            // Lets a card's read state update the page counts; this class adds no matching
            // unsubscribe when a card is removed.
            viewModel.PropertyChanged += OnNotificationPropertyChanged;
        }

        /// <summary>
        /// Handles property changes in notification view models to update counts.
        /// </summary>
        private void OnNotificationPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the unread-informational property triggers a recount; every other card property
            // change is ignored.
            if (e.PropertyName == nameof(NotificationShortCardControlViewModel.IsUnreadInformationalNotification))
            {
                RefreshCount();
            }
        }

        /// <summary>
        /// Handles the review enrollment EULA button click by navigating to the Support page.
        /// </summary>
        private void OnReviewEnrollmentEulaClicked()
        {
            try
            {
                // Navigate to Support page using the navigation event
                messenger.Send(new NavigateToPageEvent(ExperienceView.SupportPage.ToString()));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error navigating to Support page from enrollment EULA banner");
            }
        }

        /// <summary>
        /// Checks for pending enrollment EULAs and updates banner visibility.
        /// </summary>
        public async Task CheckAndShowEnrollmentEulaBannerAsync()
        {
            // Public, so the banner can be re-checked after the initial load; any failure hides
            // the banner rather than leaving the previous value in place.
            try
            {
                var hasPendingEulas = await enrollmentEulaService.HasPendingEnrollmentEulasAsync().ConfigureAwait(false);
                IsEnrollmentEulaBannerVisible = hasPendingEulas;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error checking for pending enrollment EULAs");
                IsEnrollmentEulaBannerVisible = false;
            }
        }
    }
}
