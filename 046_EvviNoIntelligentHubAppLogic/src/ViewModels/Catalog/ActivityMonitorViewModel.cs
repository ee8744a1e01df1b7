/*
 * Keeps three newest-first lists of app installs (active, completed and failed) and a list of
 * onboarding workflows in step with status messages from the messenger, and exposes flags and text
 * derived from them for binding. Status changes and full reloads from the install monitor service
 * are serialized on DataLoadedSemaphore and either update an active entry or go straight into
 * history. A finished entry is persisted, removed from the active list and added to the completed
 * or failed list according to IsSuccessfulTerminalStatus. While the welcome screen flow runs and
 * an assigned onboarding workflow is neither completed nor failed, apps flagged
 * MdmManagedAutoDeployed are held back and released later by workflow and assignment events. Every
 * change to the three app lists runs through Dispatcher.SafeAction while semaphoreSync is held,
 * and is followed by property-change notifications for the dependent flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Stateless;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.App.Logic.Helpers;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Catalog
{
    /// <summary>
    /// Activity monitor View Model class
    /// Recieves notifications about new workloads from thee Hub.Sdk
    /// and based on that will update this view model which we use to display the content
    /// </summary>
    public class ActivityMonitorViewModel : ObservableObject, IActivityMonitorViewModel, IDisposable
    {
        #region private members
        /// <summary>
        /// Holds the recurring reconcile timer subscription created in SubscribeToEvents; Dispose
        /// disposes every entry and then clears the list.
        /// </summary>
        private readonly List<IDisposable> disposables = new List<IDisposable>();
        private bool isDisposed;
        private bool showAppInstall;
        private int appCount;
        private int profileCount;
        private bool dsmEnabled;
        /// <summary>
        /// Set to the first valid onboarding workflow uuid that HandleWorkflowStatus accepts and
        /// never reset afterwards. Workflow statuses with any other uuid are ignored, and
        /// HandleWorkflowStepStatus passes this value to OnboardingStepStatusHelper to resolve step
        /// events.
        /// </summary>
        private Guid? firstOnboardingWorkflowUuid;
        /// <summary>
        /// Set by the first accepted workflow step event and never cleared. It gates
        /// ShowOnboardingWorkflowDetails, so workflow details stay hidden until at least one step
        /// has arrived, even when a workflow status is already known.
        /// </summary>
        private bool hasReceivedOnboardingStepStatus;
        /// <summary>
        /// Subscription created by GetPostEnrollmentDetails. Each call overwrites it. It is
        /// disposed from the subscription's own error or completion callback, and again in Dispose.
        /// </summary>
        private IDisposable postEnrollmentDispose;
        /// <summary>
        /// Serializes every mutation of the three app lists (the AddOrRemove*Status helpers and
        /// ClearListsAsync). Without it, a clear could interleave with an insert whose position was
        /// computed against the previous contents.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared by MoveCompleteInstalls and HandleActiveAppInstallStatuses. Moving finished
        /// entries to history and applying a new status to the active list therefore never run over
        /// the same entries at the same time.
        /// </summary>
        private readonly SemaphoreSlim moveCompletedSemaphoreSync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Icon used when an incoming status has a null, empty or whitespace IconPath, for both new
        /// and existing active entries.
        /// </summary>
        private readonly string nativeAppDefaultIcon = "ms-appx:///Assets/Native.png";
        /// <summary>
        /// Auto-deployed app statuses withheld during onboarding, keyed by Id, or by Id2 when Id is
        /// blank, and compared case-insensitively. A later status with the same key replaces the
        /// earlier one, so only the latest is released. For example, statuses for "App1" and then
        /// "app1" leave a single entry holding the second status.
        /// </summary>
        private readonly Dictionary<string, ProcessedApplicationStatusDto> heldAutoApps =
            new Dictionary<string, ProcessedApplicationStatusDto>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards every read and write of heldAutoApps, because holding happens on message threads
        /// and release runs on the thread pool.
        /// </summary>
        private readonly object heldAutoAppsLock = new object();
        /// <summary>
        /// Starts as true, so auto apps are held from startup until an
        /// OnboardingWorkflowAssignmentEvent reports that no workflow is assigned.
        /// </summary>
        private bool hasOnboardingWorkflowAssignment = true;
        private ObservableCollection<ProcessedApplicationStatus> activeAppsInstallStatus = new ObservableCollection<ProcessedApplicationStatus>();
        private ObservableCollection<ProcessedApplicationStatus> completedAppsInstallStatus = new ObservableCollection<ProcessedApplicationStatus>();
        private ObservableCollection<ProcessedApplicationStatus> failedAppsInstallStatus = new ObservableCollection<ProcessedApplicationStatus>();
        #endregion



        /// <summary>
        /// Each dependency is validated before any is stored. SubscribeToEvents runs last because
        /// the handlers it registers and the timer it starts use Messenger, AppSettings and the
        /// other services assigned above.
        /// </summary>
        public ActivityMonitorViewModel(ILogger<ActivityMonitorViewModel> logger, IMessenger messenger, IUIDispatcher dispatcher, IAppInstallMonitorService appInstallMonitorService, IPostEnrollmentEntitlementService postEnrollmentEntitlementService, IAppSettings appSettings, IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(dispatcher, nameof(dispatcher));
            Validator.ValidateObject(appInstallMonitorService, nameof(appInstallMonitorService));
            Validator.ValidateObject(postEnrollmentEntitlementService, nameof(postEnrollmentEntitlementService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            this.logger = logger;
            Messenger = messenger;
            Dispatcher = dispatcher;
            AppInstallMonitorService = appInstallMonitorService;
            PostEnrollmentEntitlementService = postEnrollmentEntitlementService;
            AppSettings = appSettings;
            ResourceLoader = resourceLoader;
            SubscribeToEvents();
        }

        #region Properties

        private ILogger<ActivityMonitorViewModel> logger { get; }
        private IMessenger Messenger { get; }
        private IUIDispatcher Dispatcher
        {
            get;
            set;
        }
        private IAppInstallMonitorService AppInstallMonitorService { get; }
        private IPostEnrollmentEntitlementService PostEnrollmentEntitlementService { get; }
        private IAppSettings AppSettings { get; }
        private IResourceLoader ResourceLoader { get; }
        public ObservableCollection<ProcessedResourceStatus> OnboardingWorkflows { get; } = new ObservableCollection<ProcessedResourceStatus>();
        /// <summary>
        /// Task of the most recent release started by QueueReleaseOfHeldAutoApps. Each queued
        /// release replaces it, so only the latest run can be awaited through this property.
        /// </summary>
        internal Task ReleaseHeldAutoAppsTask { get; private set; } = Task.CompletedTask;

        /// <summary>
        /// With a count of one this acts as a mutex. ApplicationStatusChanged and the parameterless
        /// LoadAppInstallDataAsync both wait on it, so an incremental status update never runs
        /// while the lists are being cleared and rebuilt.
        /// </summary>
        public SemaphoreSlim DataLoadedSemaphore { get; } = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Add an observable for the collection ActiveAppsInstallStatus
        /// </summary>
        public ObservableCollection<ProcessedApplicationStatus> ActiveAppsInstallStatus => activeAppsInstallStatus;

        /// <summary>
        /// Add an observable for the collection CompletedAppsInstallStatus
        /// </summary>
        public ObservableCollection<ProcessedApplicationStatus> CompletedAppsInstallStatus => completedAppsInstallStatus;

        /// <summary>
        /// Add an observable for the collection FailedAppsInstallStatus
        /// </summary>
        public ObservableCollection<ProcessedApplicationStatus> FailedAppsInstallStatus => failedAppsInstallStatus;

        /// <summary>
        /// Property that returns true when the list of onboarding workflows contains at least one workflow
        /// </summary>
        public bool HasOnboardingWorkflows => OnboardingWorkflows.Any();

        /// <summary>
        /// Property that returns true when PEO is enabled and onboarding workflows are present.
        /// </summary>
        public bool ShowOnboardingWorkflowDetails => hasReceivedOnboardingStepStatus && HasOnboardingWorkflows;

        /// <summary>
        /// Returns the first onboarding workflow among all the workflows
        /// </summary>
        public ProcessedResourceStatus CurrentWorkflow => OnboardingWorkflows.FirstOrDefault();

        /// <summary>
        /// True only while the welcome screen flow is active, an onboarding workflow is assigned
        /// (or still assumed to be), and the first workflow is neither completed nor failed.
        /// Example: welcome screen on, no assignment event yet, and a workflow status that is not
        /// completed or failed means the app is held. Once that workflow reports completed or
        /// failed, the flag turns false and held apps can be released.
        /// </summary>
        private bool HoldAutoAppsForOnboarding => IsEnrollmentWelcomeScreen && hasOnboardingWorkflowAssignment && !IsOnboardingWorkflowExecutionComplete;

        private bool HasHeldAutoApps
        {
            get
            {
                lock (heldAutoAppsLock)
                {
                    return heldAutoApps.Count > 0;
                }
            }
        }

        /// <summary>
        /// Only the status of the first workflow is checked, because CurrentWorkflow is the first
        /// entry of OnboardingWorkflows and HandleWorkflowStatus admits only one onboarding uuid.
        /// </summary>
        private bool IsOnboardingWorkflowExecutionComplete
        {
            get
            {
                var workflowStatus = CurrentWorkflow?.ResourceStatus;

                return WorkflowStatusDisplayHelper.IsCompleted(workflowStatus) ||
                    WorkflowStatusDisplayHelper.IsFailed(workflowStatus);
            }
        }

        #endregion Properties

        #region Notify properties

        /// <summary>
        /// Concatenates two name arrays and treats a null array as empty. Example: ["AppCount"]
        /// plus ["ActiveAppsInstallStatus", "ShowActiveAppsInstall"] gives all three names in that
        /// order.
        /// </summary>
        private static string[] PropertiesToNotify(string[] propertyNames, params string[] others)
        {
            return (propertyNames ?? Array.Empty<string>()).Concat(others ?? Array.Empty<string>()).ToArray();
        }

        #endregion

        /// <summary>
        /// Utility method for finding out the position where we need to insert an item based on the sorting logic
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="item"></param>
        /// <param name="sortLogic"></param>
        /// <returns></returns>
        private static int GetInsertPosition(IEnumerable<ProcessedApplicationStatus> collection, ProcessedApplicationStatus item, Func<IEnumerable<ProcessedApplicationStatus>, List<ProcessedApplicationStatus>> sortLogic)
        {
            // First get a duplicate list of the real collection.
            var duplicateCollection = collection.ToList();

            // Add the new item to the collection.
            duplicateCollection.Add(item);

            // Then once it's inserted sort it based on our logic and see where it got inserted in the sorted collection.
            return sortLogic(duplicateCollection).IndexOf(item);
        }

        /// <summary>
        /// Statuses counted as success when an entry leaves the active list. Any status not in this
        /// set, including ones added to the enum later, sends the entry to the failed list instead.
        /// For example, DependentApplicationPending goes to the completed list.
        /// </summary>
        private static bool IsSuccessfulTerminalStatus(ApplicationInstallStatus status)
        {
            return status == ApplicationInstallStatus.Completed ||
                status == ApplicationInstallStatus.ReadyToInstall ||
                status == ApplicationInstallStatus.Installed ||
                status == ApplicationInstallStatus.DependentApplicationPending ||
                status == ApplicationInstallStatus.DependentApplicationsDownloading ||
                status == ApplicationInstallStatus.DependentApplicationsDownloadCompleted;
        }

        /// <summary>
        /// Matches when any non-empty identifier of the list entry equals any identifier of the
        /// status. Example: an entry with Id "A" and Id2 null matches a status with Id null and Id2
        /// "A" through the second check.
        /// </summary>
        private static bool IsSameApp(ProcessedApplicationStatus s, ProcessedApplicationStatusDto applicationStatus)
        {
            return IdsMatch(s.Id, applicationStatus.Id) || IdsMatch(s.Id, applicationStatus.Id2) || IdsMatch(s.Id2, applicationStatus.Id) || IdsMatch(s.Id2, applicationStatus.Id2);
        }

        /// <summary>
        /// A null or empty left side never matches, so two records that both lack an identifier are
        /// not treated as the same app.
        /// </summary>
        private static bool IdsMatch(string left, string right)
        {
            return !string.IsNullOrEmpty(left) && left == right;
        }

        /// <summary>
        /// Holds semaphoreSync across the dispatched change. The caller's property names are
        /// extended with ActiveAppsInstallStatus and ShowActiveAppsInstall.
        /// </summary>
        private void AddOrRemoveActiveStatus(ProcessedApplicationStatus status, bool add, params string[] propertiesToNotify)
        {
            semaphoreSync.Wait();
            Dispatcher.SafeAction(() =>
            {
                AddOrRemoveFromCollection(ref activeAppsInstallStatus, status, add, SortByAppStatusLogic, PropertiesToNotify(propertiesToNotify, new string[] { nameof(ActiveAppsInstallStatus), nameof(ShowActiveAppsInstall) }));
            });
            semaphoreSync.Release();
        }

        /// <summary>
        /// Same pattern as the active helper, adding CompletedAppsInstallStatus and
        /// ShowProcessedAppsInstall to the notified names.
        /// </summary>
        private void AddOrRemoveCompletedStatus(ProcessedApplicationStatus status, bool add, params string[] propertiesToNotify)
        {
            semaphoreSync.Wait();
            Dispatcher.SafeAction(() =>
            {
                AddOrRemoveFromCollection(ref completedAppsInstallStatus, status, add, SortByAppStatusLogic, PropertiesToNotify(propertiesToNotify, new string[] { nameof(CompletedAppsInstallStatus), nameof(ShowProcessedAppsInstall) }));
            });
            semaphoreSync.Release();
        }

        /// <summary>
        /// Same pattern as the active helper, adding FailedAppsInstallStatus and
        /// ShowFailedAppsInstall to the notified names.
        /// </summary>
        private void AddOrRemoveFailedStatus(ProcessedApplicationStatus status, bool add, params string[] propertiesToNotify)
        {
            semaphoreSync.Wait();
            Dispatcher.SafeAction(() =>
            {
                AddOrRemoveFromCollection(ref failedAppsInstallStatus, status, add, SortByAppStatusLogic, PropertiesToNotify(propertiesToNotify, new string[] { nameof(FailedAppsInstallStatus), nameof(ShowFailedAppsInstall) }));
            });
            semaphoreSync.Release();
        }

        /// <summary>
        /// Adds by inserting at the index the item would take in a sorted copy of the list, so the
        /// list stays in sortLogic order without being re-sorted. A null status skips the change
        /// but still raises the notifications. Any exception is logged and swallowed, so callers
        /// carry on.
        /// </summary>
        private void AddOrRemoveFromCollection(ref ObservableCollection<ProcessedApplicationStatus> collection, ProcessedApplicationStatus status, bool add, Func<IEnumerable<ProcessedApplicationStatus>, List<ProcessedApplicationStatus>> sortLogic, string[] propertiesToNotify = null)
        {
            try
            {
                if (status != null)
                {
                    if (add)
                    {
                        // Example with newest-first sorting: install dates 10, 8, 5 plus a new 7
                        // give the sorted copy 10, 8, 7, 5, so the position is 2. For equal dates
                        // the stable sort keeps the new item after existing equals, because it was
                        // appended last.
                        var position = GetInsertPosition(collection, status, sortLogic);

                        if (position > collection.Count)
                        {
                            collection.Add(status);
                        }
                        else
                        {
                            collection.Insert(position, status);
                        }
                    }
                    else
                    {
                        collection.Remove(status);
                    }
                }

                // Caller-supplied names are raised first. The fixed set below is raised on every
                // call, because those flags read several lists together.
                if (propertiesToNotify != null)
                {
                    Array.ForEach(propertiesToNotify, OnPropertyChanged);
                }

                OnPropertyChanged(nameof(ShowFailedAppsInstall));
                OnPropertyChanged(nameof(ShowProcessedAppsInstall));
                OnPropertyChanged(nameof(ShowActiveAppsInstall));
                OnPropertyChanged(nameof(ShowEmptyAppInstallPanel));
                OnPropertyChanged(nameof(ShowEmptyStatePanel));
                OnPropertyChanged(nameof(PreparingToInstall));
                OnPropertyChanged(nameof(InstallationText));
                OnPropertyChanged(nameof(ShowFailedAppInstallText));
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(AddOrRemoveFromCollection), Array.Empty<object>());
            }
        }
        /// <summary>
        /// Add an ICommand property for removing all the historical items
        /// </summary>
        public ICommand RemoveAllHistoricalItemsCommand => new AsyncRelayCommand(RemoveAllHistoricalItemsHandler);

        /// <summary>
        /// Add an ICommand property for closing the activity monitor
        /// </summary>
        public ICommand CloseMonitorCommand => new AsyncRelayCommand(CloseMonitorHander);

        /// <summary>
        /// Add a read-only property for showing whether the AppInstallStatus is empty
        /// </summary>
        public bool ShowEmptyAppInstallPanel
        {
            get
            {
                // True only when all three lists are empty; a null list counts as empty.
                if (!(CompletedAppsInstallStatus?.Any() ?? false) && !(ActiveAppsInstallStatus?.Any() ?? false) && !(FailedAppsInstallStatus?.Any() ?? false))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Hidden once onboarding workflow details are shown, so the empty state and the workflow
        /// details never appear together.
        /// </summary>
        public bool ShowEmptyStatePanel => ShowEmptyAppInstallPanel && !ShowOnboardingWorkflowDetails;
        /// <summary>
        /// Add a read-only property for showing whether we have a preparing to install message
        /// </summary>
        public bool PreparingToInstall => IsEnrollmentWelcomeScreen &&
                                          ShowEmptyAppInstallPanel &&
                                          (!DsmEnabled || AppCount > 0) &&
                                          !ShowOnboardingWorkflowDetails;

        /// <summary>
        /// Add a read-only property for showing whether we have processed apps
        /// </summary>
        public bool ShowProcessedAppsInstall => CompletedAppsInstallStatus?.Any() ?? false;

        /// <summary>
        /// Add a property for showing/hiding ShowAppInstall
        /// If we are changing the value, publish a toast message for it.
        /// </summary>
        public bool ShowAppInstall
        {
            get => showAppInstall;
            set
            {
                Dispatcher.SafeAction(() =>
                {
                    SetProperty(ref showAppInstall, value, nameof(ShowAppInstall));
                });
                // The setter sends a visibility event tagged "InstallMonitor" on every assignment,
                // even when the value is unchanged. HandleAppInstallStatusVisibility reacts only
                // to the "GbAppCatalog" tag, so this message does not loop back into this view
                // model.
                Messenger.Send(new ConditionalAppInstallStatusVisibilityEvent((value, "InstallMonitor")));
            }
        }

        /// <summary>
        /// Add a property for showing the installation in progress
        /// </summary>
        public string InstallationText => BuildInstallationText();

        /// <summary>
        /// Reading InstallationText can send NotifyPeoCompletedEvent as a side effect, in the two
        /// cases marked below. Example: 2 active, 3 completed and 1 failed entries give the
        /// "AppInstallationInProgress" format filled with 2 and 6, because TotalAppCount sums all
        /// three lists.
        /// </summary>
        private string BuildInstallationText()
        {
            if (ShowEmptyAppInstallPanel)
            {
                if (IsEnrollmentWelcomeScreen)
                {
                    // On the welcome screen with nothing listed, DsmEnabled together with an
                    // AppCount of zero or less and no held apps counts as having no apps to
                    // install. Onboarding is then signalled complete and the text is blank.
                    if (DsmEnabled && AppCount <= 0 && !HasHeldAutoApps)
                    {
                        Messenger.Send(new NotifyPeoCompletedEvent());
                        return string.Empty;
                    }

                    return ResourceLoader.GetString("PreparingForAppInstall");
                }

                return string.Empty;
            }

            if (ActiveAppsInstallStatus.Any())
            {
                return string.Format(ResourceLoader.GetString("AppInstallationInProgress"), ActiveAppsInstallStatus.Count, TotalAppCount);
            }

            // Reached only when no install is active and history is non-empty. Held auto apps
            // still block the completion signal, so it waits until they have been released.
            if (IsEnrollmentWelcomeScreen && !HasHeldAutoApps)
            {
                Messenger.Send(new NotifyPeoCompletedEvent());
            }

            if (FailedAppsInstallStatus.Any())
            {
                return ResourceLoader.GetString("AppInstallationCompletedWithErrors");
            }

            return ResourceLoader.GetString("AppInstallationCompleted");
        }

        /// <summary>
        /// Add a property for showing the AppCount
        /// </summary>
        public int AppCount
        {
            get => appCount;
            set
            {
                // InstallationText and PreparingToInstall are re-raised here because both read
                // AppCount.
                Dispatcher.SafeAction(() =>
                {
                    SetProperty(ref appCount, value, nameof(AppCount));
                    OnPropertyChanged(nameof(InstallationText));
                    OnPropertyChanged(nameof(PreparingToInstall));
                });
            }
        }

        /// <summary>
        /// Add a property for showing the ProfileCount
        /// </summary>
        /// 
        public int ProfileCount
        {
            get => profileCount;
            set
            {
                Dispatcher.SafeAction(() =>
                {
                    SetProperty(ref profileCount, value, nameof(ProfileCount));
                });
            }
        }

        /// <summary>
        /// Add a property for showing the DsmEnabled
        /// </summary>
        public bool DsmEnabled
        {
            get => dsmEnabled;
            set
            {
                Dispatcher.SafeAction(() =>
                {
                    // No dependent text is raised here. GetPostEnrollmentDetails assigns
                    // DsmEnabled before AppCount, and AppCount's setter then re-raises
                    // InstallationText and PreparingToInstall.
                    SetProperty(ref dsmEnabled, value, nameof(DsmEnabled));
                });
            }
        }

        /// <summary>
        /// Add a property for showing the TotalAppsCount
        /// </summary>
        public int TotalAppCount =>
            (ActiveAppsInstallStatus?.Count ?? 0) +
            (CompletedAppsInstallStatus?.Count ?? 0) +
            (FailedAppsInstallStatus?.Count ?? 0);

        /// <summary>
        /// Add a read-only property for showing whether we have active app installs
        /// </summary>
        public bool ShowActiveAppsInstall => ActiveAppsInstallStatus?.Any() ?? false;

        /// <summary>
        /// Add a read-only property for showing whether we have failed apps
        /// </summary>
        public bool ShowFailedAppsInstall => FailedAppsInstallStatus?.Any() ?? false;
        /// <summary>
        /// Add a read-only property for showing whether there are failed apps inside of collapsed installation progress and active app installs are empty
        /// </summary>
        public bool ShowFailedAppInstallText => !ActiveAppsInstallStatus.Any() && FailedAppsInstallStatus.Any();

        /// <summary>
        /// Add a read-only property to get the App Settings flow status
        /// </summary>
        public bool IsEnrollmentWelcomeScreen => AppSettings.PostEnrollmentOnboardingFlow;

        #region IDisposable

        /// <summary>
        /// Dispose objects
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because all cleanup has already run on this path.
            Dispose(true /* disposing */);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so unregistering and disposing happen only once.
            if (this.isDisposed)
            {
                return;
            }

            // Messenger unregistration and subscription disposal run only on an explicit Dispose;
            // the semaphores below are disposed on both paths.
            if (disposing)
            {
                // Each of the seven message types registered in SubscribeToEvents is unregistered
                // here.
                Messenger.Unregister<NotifyImageDownloadCompletedEvent>(this);
                Messenger.Unregister<ConditionalAppInstallStatusVisibilityEvent>(this);
                Messenger.Unregister<InstalledAppsReconciledEvent>(this);
                Messenger.Unregister<ProcessedApplicationStatusChangedEvent>(this);
                Messenger.Unregister<ProcessedApplicationStatusUpdatedEvent>(this);
                Messenger.Unregister<ResourceStatusCommunicationEvent>(this);
                Messenger.Unregister<OnboardingWorkflowAssignmentEvent>(this);
                disposables?.ForEach(d => { d?.Dispose(); });
                disposables?.Clear();
                postEnrollmentDispose?.Dispose();
            }

            semaphoreSync?.Dispose();
            moveCompletedSemaphoreSync?.Dispose();
            DataLoadedSemaphore?.Dispose();
            this.isDisposed = true;
        }

        #endregion

        #region commands
        /// <summary>
        /// Hides the monitor and then moves finished entries into history, so when it is next
        /// opened they appear in the completed or failed lists instead of the active one.
        /// </summary>
        internal async Task CloseMonitorHander()
        {
            ShowAppInstall = false;
            // config await is false, as we do not need any synchronization context
            await MoveCompleteInstalls().ConfigureAwait(false);
        }

        /// <summary>
        /// Newest InstallDate first. This is the ordering used for all three app lists.
        /// </summary>
        private List<ProcessedApplicationStatus> SortByAppStatusLogic(IEnumerable<ProcessedApplicationStatus> collection)
        {
            return collection.OrderByDescending(x => x.InstallDate).ToList();
        }

        /// <summary>
        /// Removes only completed entries with InstallCompleted set. It works on a snapshot, walked
        /// backwards, because AddOrRemoveCompletedStatus changes the live list. The Contains check
        /// skips entries already removed elsewhere, but the service is still asked to remove the
        /// stored record.
        /// </summary>
        internal async Task RemoveAllHistoricalItemsHandler()
        {
            var tempList = CompletedAppsInstallStatus.Where(x => x.InstallCompleted).ToList();
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                var processedAppStatus = tempList[i];
                if (CompletedAppsInstallStatus.Contains(processedAppStatus))
                {
                    AddOrRemoveCompletedStatus(processedAppStatus, false);
                }

                // config await is false, as we do not need any synchronization context
                await AppInstallMonitorService.RemoveProcessedApplicationStatusAsync(processedAppStatus).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The finished entries are snapshotted with ToList because UpdateCompletedInstallsAsync
        /// removes each one from ActiveAppsInstallStatus while the loop runs. The history flags are
        /// flipped on the dispatcher before each move.
        /// </summary>
        internal virtual async Task MoveCompleteInstalls()
        {
            await moveCompletedSemaphoreSync.WaitAsync().ConfigureAwait(false);
            try
            {
                var activeAppsCompleted = ActiveAppsInstallStatus.Where(x => x.InstallCompleted || x.IsInstallationCompleted()).ToList();
                foreach (var original in activeAppsCompleted)
                {
                    logger.LogInformation("Moving the app to corresponding {state}",  original.ToString());

                    Dispatcher.SafeAction(() =>
                    {
                        original.ActiveInstall = false;
                        original.ShowInHistory = true;
                    });

                    // config await is false, as we do not need any synchronization context
                    await UpdateCompletedInstallsAsync(original).ConfigureAwait(false);
                }
            }
            finally
            {
                moveCompletedSemaphoreSync.Release();
            }
        }

        /// <summary>
        /// The stored update carries only Id, the two history flags and InstallDate. The in-memory
        /// entry then leaves the active list and joins the completed or failed list. Example:
        /// status Installed goes to completed; any status outside IsSuccessfulTerminalStatus goes
        /// to failed.
        /// </summary>
        internal async Task UpdateCompletedInstallsAsync(ProcessedApplicationStatus processedApplicationStatus)
        {
            var updatedProcessedApplicationStatus=new ProcessedApplicationStatus()
            {
                Id=processedApplicationStatus.Id,
                ActiveInstall=false,
                ShowInHistory=true,
                InstallDate=processedApplicationStatus.InstallDate
            };
            // config await is false, as we do not need any synchronization context
            await AppInstallMonitorService.UpdateProcessedApplicationStatusAsync(updatedProcessedApplicationStatus).ConfigureAwait(false);

            var isSuccessStatus = IsSuccessfulTerminalStatus(processedApplicationStatus.Status);

            // Add to a success list if status is success
            AddOrRemoveActiveStatus(processedApplicationStatus, false);

            if (isSuccessStatus)
            {
                AddOrRemoveCompletedStatus(processedApplicationStatus, true);
            }
            else
            {
                // Add to a error list if status is error
                AddOrRemoveFailedStatus(processedApplicationStatus, true);
            }
        }

        /// <summary>
        /// Flow: wait for any running reload, then hold the status if it is an auto app during
        /// onboarding. Otherwise drop a matching completed or failed entry so the app can re-enter,
        /// apply the status to the active list, and publish it. Errors are logged rather than
        /// rethrown, and the semaphore is always released.
        /// </summary>
        internal async Task ApplicationStatusChanged(ProcessedApplicationStatusDto applicationStatus)
        {
            logger.LogInformation("Processed App Status : {Status}", applicationStatus); // log the message
            await DataLoadedSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // A held status is still published through SendAppStatusToGb, but it does not
                // reach any list until it is released.
                if (TryHoldAutoApp(applicationStatus))
                {
                    SendAppStatusToGb(applicationStatus);
                    return;
                }

                // Entries match when either identifier of either side is set and equal, so an app known by
                // Id on one side and by Id2 on the other is still found.
                var existingCompletedStatus = CompletedAppsInstallStatus.FirstOrDefault(s => IsSameApp(s, applicationStatus));
                // If the app was in a completed status and now it goes into any other state, remove it from the completed list
                if (existingCompletedStatus != null)
                {
                    // Only one history list is cleared: the failed list is searched only when no
                    // completed entry matches.
                    AddOrRemoveCompletedStatus(existingCompletedStatus, false);
                }
                else
                {
                    var existingFailedStatus = FailedAppsInstallStatus.FirstOrDefault(s => IsSameApp(s, applicationStatus));
                    // If the app was in a failed status and now it goes into any other state, remove it from the failed list
                    if (existingFailedStatus != null)
                    {
                        AddOrRemoveFailedStatus(existingFailedStatus, false);
                    }
                }

                // Handle active app install statuses
                await HandleActiveAppInstallStatuses(applicationStatus).ConfigureAwait(false);
                SendAppStatusToGb(applicationStatus);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(ApplicationStatusChanged), Array.Empty<object>());
            }
            finally
            {
                DataLoadedSemaphore.Release();
            }
        }

        /// <summary>
        /// The synchronous Wait means the calling thread blocks while MoveCompleteInstalls holds
        /// the same semaphore. The release path in ReleaseHeldAutoAppsAsync also enters here,
        /// without taking DataLoadedSemaphore.
        /// </summary>
        private async Task HandleActiveAppInstallStatuses(ProcessedApplicationStatusDto applicationStatus)
        {
            moveCompletedSemaphoreSync.Wait();
            try
            {
                var existingActiveStatus = ActiveAppsInstallStatus.FirstOrDefault(s => IsSameApp(s, applicationStatus));

                // Status exists, so we need modify the active app int the collection
                if (existingActiveStatus != null)
                {
                    await HandleExistingAppInstallStatus(existingActiveStatus, applicationStatus).ConfigureAwait(false);
                }
                else
                {
                    await HandleNewAppInstallStatusAsync(applicationStatus).ConfigureAwait(false);
                }
            }
            finally
            {
                moveCompletedSemaphoreSync.Release();
            }
        }

        /// <summary>
        /// Overwrites the matched entry's fields in place on the dispatcher. When the status
        /// reports completion, the same object is then moved to history. A null status leaves the
        /// entry untouched.
        /// </summary>
        private async Task HandleExistingAppInstallStatus(ProcessedApplicationStatus original, ProcessedApplicationStatusDto applicationStatus)
        {
            if (applicationStatus != null)
            {
                // Completion is taken from either the InstallCompleted flag or Status.Completed(),
                // so either signal alone is enough.
                var isInstallCompleted = applicationStatus.InstallCompleted || applicationStatus.Status.Completed();

                await Dispatcher.SafeActionAsync(() =>
                {
                    original.Id = applicationStatus.Id;
                    original.Id2 = applicationStatus.Id2;
                    original.Name = applicationStatus.Name;
                    original.Status = applicationStatus.Status;
                    original.Progress = applicationStatus.Progress;
                    original.InstallCompleted = isInstallCompleted;
                    original.IconPath = string.IsNullOrWhiteSpace(applicationStatus.IconPath) ? nativeAppDefaultIcon : applicationStatus.IconPath;
                    original.ShowInHistory = isInstallCompleted;
                    original.ActiveInstall = !isInstallCompleted;
                    original.ApplicationId = applicationStatus.ApplicationId; // AppId (e.g: 3fea4cdd-110f-4e7a-9b49-4023bc69e539)
                    original.InstallDate = applicationStatus.InstallDate;
                    original.Size = applicationStatus.Size;
                    logger.LogInformation("Handle existing app status {App}", original.ToString());
                }).ConfigureAwait(false);

                // Move the completed app to the history
                if (isInstallCompleted)
                {
                    await UpdateCompletedInstallsAsync(original).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Builds a fresh entry from the status. If the status already reports completion, the
        /// entry goes straight to history, and is persisted, without ever appearing in the active
        /// list.
        /// </summary>
        private async Task HandleNewAppInstallStatusAsync(ProcessedApplicationStatusDto applicationStatus)
        {
            if (applicationStatus == null)
            {
                return;
            }
            var isCompleted = applicationStatus.InstallCompleted || applicationStatus.Status.Completed();

            var newAppStatus = new ProcessedApplicationStatus()
            {
                Id = applicationStatus.Id,
                Id2 = applicationStatus.Id2,
                Name = applicationStatus.Name,
                Status = applicationStatus.Status,
                Progress = applicationStatus.Progress,
                Version = applicationStatus.Version,
                InstallCompleted = isCompleted,
                IconPath = string.IsNullOrWhiteSpace(applicationStatus.IconPath) ? nativeAppDefaultIcon : applicationStatus.IconPath,
                ShowInHistory = false,
                ActiveInstall = true,
                ApplicationId = applicationStatus.ApplicationId,
                InstallDate = applicationStatus.InstallDate,
                Size = applicationStatus.Size
            };

            logger.LogInformation("Handle new app status {App}", newAppStatus.ToString());

            if (isCompleted)
            {
                await UpdateCompletedInstallsAsync(newAppStatus).ConfigureAwait(false);
            }
            else
            {
                AddOrRemoveActiveStatus(newAppStatus, true);
            }
        }

        /// <summary>
        /// Returns true when the status was taken into heldAutoApps and must not be processed
        /// further now. It returns false for null statuses, non-auto apps, when onboarding is not
        /// holding apps, or when both Id and Id2 are blank.
        /// </summary>
        private bool TryHoldAutoApp(ProcessedApplicationStatusDto applicationStatus)
        {
            if (applicationStatus == null || !applicationStatus.MdmManagedAutoDeployed || !HoldAutoAppsForOnboarding)
            {
                return false;
            }

            var appKey = !string.IsNullOrWhiteSpace(applicationStatus.Id) ? applicationStatus.Id : applicationStatus.Id2;
            if (string.IsNullOrWhiteSpace(appKey))
            {
                return false;
            }

            lock (heldAutoAppsLock)
            {
                heldAutoApps[appKey] = applicationStatus;
            }

            logger.LogInformation("Withholding auto assigned app until onboarding completes {App}", applicationStatus.ToString());
            return true;
        }

        /// <summary>
        /// Returns the statuses that were not held. Holding is a side effect of the filter, so
        /// every auto app that qualifies is stored in heldAutoApps while the list is being built.
        /// </summary>
        private List<ProcessedApplicationStatusDto> WithholdAutoApps(List<ProcessedApplicationStatusDto> processedAppList)
        {
            return processedAppList.Where(appStatus => !TryHoldAutoApp(appStatus)).ToList();
        }

        /// <summary>
        /// Does nothing while holding still applies or nothing is held. Otherwise it feeds each
        /// held status through the normal active-list path and then refreshes the count and the
        /// text.
        /// </summary>
        private async Task ReleaseHeldAutoAppsAsync()
        {
            if (HoldAutoAppsForOnboarding)
            {
                return;
            }

            List<ProcessedApplicationStatusDto> appsToRelease;
            // Copying and clearing under one lock means a status held after this point stays for a
            // later release; it is neither lost nor released twice.
            lock (heldAutoAppsLock)
            {
                if (heldAutoApps.Count == 0)
                {
                    return;
                }

                appsToRelease = heldAutoApps.Values.ToList();
                heldAutoApps.Clear();
            }

            logger.LogInformation("Releasing {Count} withheld auto assigned apps", appsToRelease.Count);

            // Each app is handled separately with its own catch, so one failing status does not
            // stop the rest from being released.
            foreach (var appStatus in appsToRelease)
            {
                try
                {
                    await HandleActiveAppInstallStatuses(appStatus).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to release withheld auto app {App}", appStatus?.ToString());
                }
            }

            await Dispatcher.SafeActionAsync(() =>
            {
                OnPropertyChanged(nameof(TotalAppCount));
                OnPropertyChanged(nameof(InstallationText));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears all three lists in one dispatched action while semaphoreSync is held, so no add
        /// or remove can slip in between the clears.
        /// </summary>
        private async Task ClearListsAsync()
        {
            // config await is false, as we do not need any synchronization context
            await semaphoreSync.WaitAsync().ConfigureAwait(false);
            try
            {
                Dispatcher.SafeAction(() =>
                {
                    CompletedAppsInstallStatus.Clear();
                    FailedAppsInstallStatus.Clear();
                    ActiveAppsInstallStatus.Clear();
                });
            }
            finally
            {
                semaphoreSync.Release();
            }
        }

        /// <summary>
        /// Fire-and-forget on the thread pool: this returns at once, and failures are logged inside
        /// LoadAppInstallDataAsync.
        /// </summary>
        public void LoadAppInstallData()
        {
            logger.LogDebug("Loading App Install Data", Array.Empty<object>());
            _ = Task.Run(async () =>
            {
                await LoadAppInstallDataAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Keeps only statuses marked for history or active install. Example: a status with both
        /// flags false is dropped and is neither shown nor published.
        /// </summary>
        internal async Task LoadAppInstallDataAsync()
        {
            await DataLoadedSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // config await is false, as we do not need any synchronization context
                var processedData = (await AppInstallMonitorService.GetProcessedAppStatusAsync().ConfigureAwait(false))?.ToList();
                var processedAppList = processedData?.Where(e => e.ShowInHistory || e.ActiveInstall)?.ToList();
                await LoadAppInstallDataAsync(processedAppList).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(LoadAppInstallDataAsync), Array.Empty<object>());
            }
            finally
            {
                DataLoadedSemaphore.Release();
            }
        }

        /// <summary>
        /// Rebuilds from scratch: clear, withhold auto apps, load history entries into completed or
        /// failed, then pass active-only entries through HandleNewAppInstallStatusAsync, which
        /// sends already-completed ones to history.
        /// </summary>
        internal async Task LoadAppInstallDataAsync(List<ProcessedApplicationStatusDto> processedAppList)
        {
            logger.LogDebug("Loading App Install Data Async", Array.Empty<object>());
            // config await is false, as we do not need any synchronization context
            await ClearListsAsync().ConfigureAwait(false);
            // The list produced here excludes held auto apps, but the final publish below uses the
            // full list passed in.
            var visibleProcessedAppList = WithholdAutoApps(processedAppList);
            // Load the installed apps
            visibleProcessedAppList.Where(e => e.ShowInHistory).ToList().ForEach(x =>
            {
                var newAppStatus = new ProcessedApplicationStatus()
                {
                    Id = x.Id,
                    Id2 = x.Id2,
                    IconPath = x.IconPath,
                    InstallCompleted = x.InstallCompleted,
                    InstallDate = x.InstallDate,
                    Message = x.Message,
                    Name = x.Name,
                    Progress = x.Progress,
                    Status = x.Status,
                    ShowInHistory = x.ShowInHistory,
                    ActiveInstall = x.ActiveInstall,
                    Version = x.Version,
                    Size = x.Size
                };
                if (IsSuccessfulTerminalStatus(newAppStatus.Status))
                {
                    AddOrRemoveCompletedStatus(newAppStatus, true);
                }
                else
                {
                    AddOrRemoveFailedStatus(newAppStatus, true);
                }
            });
            // Load the active apps

            // config await is false, as we do not need any synchronization context
            foreach (var appStatus in visibleProcessedAppList.Where(e => e.ActiveInstall && !e.ShowInHistory).ToList())
            {
                await HandleNewAppInstallStatusAsync(appStatus).ConfigureAwait(false);
            }
            // Publishes the unfiltered list, so held auto apps are still reported through
            // PublishAppInstallStatusEvent.
            SendAppStatusToGb(processedAppList);
        }

        /// <summary>
        /// Runs only in the post enrollment onboarding flow and is triggered by
        /// NotifyImageDownloadCompletedEvent. It fetches the entitlement summary, observes it on
        /// the default scheduler and copies the three counts into properties whose setters dispatch
        /// to the UI.
        /// </summary>
        private void GetPostEnrollmentDetails()
        {
            // if not in post enrollment flow, return
            if (!AppSettings.PostEnrollmentOnboardingFlow)
            {
                return;
            }

            // The subscription disposes itself on error or completion. An error therefore leaves
            // DsmEnabled, AppCount and ProfileCount at their previous values.
            postEnrollmentDispose = PostEnrollmentEntitlementService
                .GetAndReconcileAllEntitlements()
                .ToObservable()
                .ObserveOn(System.Reactive.Concurrency.Scheduler.Default)
            .Subscribe((settings) =>
            {
                DsmEnabled = settings.dsmEnabled;
                AppCount = settings.appCount;
                ProfileCount = settings.profileCount;
            }, (ex) =>
            {
                postEnrollmentDispose?.Dispose();
            }, () =>
            {
                postEnrollmentDispose?.Dispose();
            });
        }
        #endregion

        #region Event Subscription
        /// <summary>
        /// Called from the constructor. It starts the reconcile timer and registers one handler per
        /// message type. Any exception is logged, and any registrations made before it stay in
        /// place.
        /// </summary>
        public void SubscribeToEvents()
        {
            try
            {
                // Disposing the Reconcile task subscription, because we are just fire and forget the event . so it does not depend on unregister of viewmodel.
                // Added Initial delay as MDM server may have been updated with served app during post enrollment
                disposables.Add(Observable
                    .Timer(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(3), TaskPoolScheduler.Default)
                    .Subscribe(x =>
                    {
                        Messenger.Send(new ReconcileInstalledAppsEvent());
                    }));
                Messenger.TryRegister<ActivityMonitorViewModel, NotifyImageDownloadCompletedEvent>(this, (obj, evt) =>
                {
                    GetPostEnrollmentDetails();
                });
                Messenger.TryRegister<ActivityMonitorViewModel, ConditionalAppInstallStatusVisibilityEvent>(this, HandleAppInstallStatusVisibility);
                // A reconcile result and a status update both trigger a full reload, which waits
                // on DataLoadedSemaphore like incremental changes do.
                Messenger.TryRegister<ActivityMonitorViewModel, InstalledAppsReconciledEvent>(this, async (obj, @event) => await LoadAppInstallDataAsync().ConfigureAwait(false));
                Messenger.TryRegister<ActivityMonitorViewModel, ProcessedApplicationStatusChangedEvent>(this, async (obj, @event) => await ApplicationStatusChanged(@event.Value).ConfigureAwait(false));
                Messenger.TryRegister<ActivityMonitorViewModel, ProcessedApplicationStatusUpdatedEvent>(this, async (obj, @event) => await LoadAppInstallDataAsync().ConfigureAwait(false));
                Messenger.TryRegister<ActivityMonitorViewModel, ResourceStatusCommunicationEvent>(this, (recipient, message) => recipient.HandleResourceStatus(message));
                Messenger.TryRegister<ActivityMonitorViewModel, OnboardingWorkflowAssignmentEvent>(this, (recipient, message) => recipient.HandleOnboardingWorkflowAssignment(message.Value));

                logger.LogInformation("Subscribed to events", Array.Empty<object>());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SubscribeToEvents), Array.Empty<object>());
            }
        }

        /// <summary>
        /// Acts only on events tagged "GbAppCatalog" whose visibility differs from the current one.
        /// It mirrors the value and then moves finished installs into history.
        /// </summary>
        private async void HandleAppInstallStatusVisibility(object obj, ConditionalAppInstallStatusVisibilityEvent conditionalAppInstallStatusVisibilityEvent)
        {
            // Subscriber is the toaster and we need to close it, when our activity monitor shows up.
            if (conditionalAppInstallStatusVisibilityEvent.Value.Item2 == "GbAppCatalog" && conditionalAppInstallStatusVisibilityEvent.Value.Item1 != ShowAppInstall)
            {
                ShowAppInstall = conditionalAppInstallStatusVisibilityEvent.Value.Item1;
                await MoveCompleteInstalls().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Entries with an empty ApplicationId are dropped. Example: two statuses, one with
        /// ApplicationId "x" and one with null, publish a single AppInstallStatus. A non-empty
        /// input whose entries are all dropped still publishes an empty list.
        /// </summary>
        private void SendAppStatusToGb(List<ProcessedApplicationStatusDto> appStatuses)
        {
            if (appStatuses.Any())
            {
                var appInstallStatuses = new List<AppInstallStatus>();
                // remove apps whose id is null
                appStatuses.Where(x => !string.IsNullOrEmpty(x.ApplicationId)).ToList().ForEach(x => { appInstallStatuses.Add(new AppInstallStatus() { AppId = x.ApplicationId, Status = x.Status.ToGBAppInstallStatus() }); });
                Messenger.Send(new PublishAppInstallStatusEvent(appInstallStatuses));
            }
        }

        private void SendAppStatusToGb(ProcessedApplicationStatusDto applicationStatus)
        {
            SendAppStatusToGb(new List<ProcessedApplicationStatusDto>() { applicationStatus });
        }

        /// <summary>
        /// Workflow status is handled before the step status, so a message carrying both creates
        /// the workflow with its real name and status before the step is attached.
        /// </summary>
        private void HandleResourceStatus(ResourceStatusCommunicationEvent evt)
        {
            if (evt?.Payload == null)
            {
                return;
            }

            var resourceStatus = evt.Payload;

            // First deal with WorkflowStatus
            HandleWorkflowStatus(resourceStatus.WorkflowStatus);
            // Check to see if this wfstepStatus we are getting is for completion -> this should trigger forming the complete installs list
            HandleWorkflowStepStatus(resourceStatus.WorkflowStepStatus);
        }

        /// <summary>
        /// Stores the assignment flag, which feeds HoldAutoAppsForOnboarding. It then refreshes the
        /// text and queues a release, so a false value frees any apps held so far.
        /// </summary>
        private void HandleOnboardingWorkflowAssignment(bool hasOnboardingWorkflow)
        {
            logger.LogInformation("Onboarding workflow assignment resolved: {HasOnboardingWorkflow}", hasOnboardingWorkflow);
            hasOnboardingWorkflowAssignment = hasOnboardingWorkflow;

            Dispatcher.SafeAction(() =>
            {
                OnPropertyChanged(nameof(InstallationText));
                QueueReleaseOfHeldAutoApps();
            });
        }

        /// <summary>
        /// Starts the release on the thread pool so the dispatcher callback that queues it does not
        /// wait for the list updates.
        /// </summary>
        private void QueueReleaseOfHeldAutoApps()
        {
            ReleaseHeldAutoAppsTask = Task.Run(async () =>
            {
                await ReleaseHeldAutoAppsAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Accepts only the first valid workflow whose deployment mode is "ONBOARDING", compared
        /// case-insensitively. It creates or updates that workflow's entry and then queues a
        /// release, which proceeds only if the new status is completed or failed.
        /// </summary>
        private void HandleWorkflowStatus(EvviNo.Hub.Audits.Workflows.WorkflowStatus wfStatus)
        {
            if (wfStatus == null)
            {
                return;
            }

            if (!"ONBOARDING".Equals(wfStatus.DeploymentMode, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!Guid.TryParse(wfStatus.WorkflowUuid, out var workflowUuid))
            {
                logger.LogInformation("Invalid onboarding workflow uuid in HandleWorkflowStatus: {WorkflowUuid}", wfStatus.WorkflowUuid);
                return;
            }

            if (!firstOnboardingWorkflowUuid.HasValue)
            {
                firstOnboardingWorkflowUuid = workflowUuid;
            }

            // Once the first uuid is pinned, a second onboarding workflow is logged and ignored,
            // so OnboardingWorkflows holds at most one entry from this path.
            if (firstOnboardingWorkflowUuid.Value != workflowUuid)
            {
                logger.LogInformation("Ignoring additional onboarding workflow. First: {FirstWorkflowUuid}, Current: {CurrentWorkflowUuid}", firstOnboardingWorkflowUuid.Value, workflowUuid);
                return;
            }

            logger.LogInformation("Onboarding workflow found: Workflowuuid:{WorkflowUuid}", workflowUuid);

            Dispatcher.SafeAction(() =>
            {
                var existing = OnboardingWorkflows.FirstOrDefault(w => w.ResourceUuid == workflowUuid);
                if (existing == null)
                {
                    existing = new ProcessedResourceStatus
                    {
                        ResourceUuid = workflowUuid,
                        ResourceName = wfStatus.WorkflowName,
                        ResourceStatus = wfStatus.WorkflowStatus_,
                        ResourceStepsCount = wfStatus.WorkflowStepsCount,
                        Steps = new ObservableCollection<ProcessedResourceStep>()
                    };
                    OnboardingWorkflows.Add(existing);

                    OnPropertyChanged(nameof(HasOnboardingWorkflows));
                    OnPropertyChanged(nameof(CurrentWorkflow));
                    OnPropertyChanged(nameof(ShowOnboardingWorkflowDetails));
                    OnPropertyChanged(nameof(ShowEmptyStatePanel));
                    OnPropertyChanged(nameof(PreparingToInstall));
                    OnPropertyChanged(nameof(InstallationText));
                }
                else
                {
                    // Update existing workflow
                    existing.ResourceStatus = wfStatus.WorkflowStatus_;
                    existing.ResourceStepsCount = wfStatus.WorkflowStepsCount;

                    OnPropertyChanged(nameof(OnboardingWorkflows));
                    OnPropertyChanged(nameof(CurrentWorkflow));
                    OnPropertyChanged(nameof(InstallationText));
                }

                // Queued after every accepted status. ReleaseHeldAutoAppsAsync returns early while
                // HoldAutoAppsForOnboarding is still true.
                QueueReleaseOfHeldAutoApps();
            });
        }

        private void HandleWorkflowStepStatus(EvviNo.Hub.Audits.Workflows.WorkflowStepStatus wfStepStatus)
        {
            if (wfStepStatus == null)
            {
                return;
            }

            // The helper decides which workflow the step belongs to, using the pinned uuid; a step
            // it cannot resolve is dropped.
            if (!OnboardingStepStatusHelper.TryGetWorkflowUuid(wfStepStatus, firstOnboardingWorkflowUuid, logger, out var workflowUuid))
            {
                return;
            }

            Dispatcher.SafeAction(() =>
            {
                // Find or create the onboarding workflow (same logic as HandleWorkflowStatus)
                var existing = OnboardingWorkflows.FirstOrDefault(w => w.ResourceUuid == workflowUuid);
                if (existing == null)
                {
                    // A step can arrive before any workflow status. In that case a placeholder is
                    // created with an empty status and zero steps, and HandleWorkflowStatus later
                    // fills those in for the same uuid.
                    existing = new ProcessedResourceStatus
                    {
                        ResourceUuid = workflowUuid,
                        ResourceName = wfStepStatus.WorkflowName,
                        ResourceStatus = string.Empty,
                        ResourceStepsCount = 0,
                        Steps = new ObservableCollection<ProcessedResourceStep>()
                    };
                    OnboardingWorkflows.Add(existing);

                    OnPropertyChanged(nameof(HasOnboardingWorkflows));
                    OnPropertyChanged(nameof(CurrentWorkflow));
                }

                // Update or add the step
                var existingStep = existing.Steps.FirstOrDefault(s => string.Equals(s.StepName, wfStepStatus.StepName, StringComparison.OrdinalIgnoreCase));
                // Steps are matched by name, ignoring case, so a repeated step updates its status
                // instead of adding a duplicate.
                if (existingStep != null)
                {
                    existingStep.StepStatus = wfStepStatus.StepStatus;
                }
                else
                {
                    existing.Steps.Add(new ProcessedResourceStep
                    {
                        StepName = wfStepStatus.StepName,
                        StepStatus = wfStepStatus.StepStatus
                    });
                }

                // From here on, ShowOnboardingWorkflowDetails depends only on whether any workflow
                // exists.
                hasReceivedOnboardingStepStatus = true;

                OnPropertyChanged(nameof(OnboardingWorkflows));
                OnPropertyChanged(nameof(ShowOnboardingWorkflowDetails));
                OnPropertyChanged(nameof(ShowEmptyStatePanel));
                OnPropertyChanged(nameof(PreparingToInstall));
            });
        }

        #endregion
    }
}
