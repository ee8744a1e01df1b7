using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using EvviNo.Hub.Sdk.Navigation;
using System.Linq;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.Hub.Audits.Workflows;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.HubApi.Apps;
using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Helpers;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    public class PostEnrollmentOnboardingPageViewModel : ObservableObject, INavigationAware, IDisposable
    {
        private const string WorkflowCompletedStatus = "Completed";
        private const string WorkflowFailedStatus = "Failed";
        private const string WinRTFocusedEnrollmentFeatureFlagName = "WinRTFocusedEnrollmentFeatureFlag";
        private const bool WinRTFocusedEnrollmentFeatureFlagDefaultValue = true;

        private bool isProgressRingVisible;
        private bool isActivityMonitorComplete;
        private bool disposedValue;

        /// <summary>
        /// True once the user has entered the focused-mode PIN and clicked Get Started.
        /// </summary>
        private bool userCompletedPinFlow;

        /// <summary>
        /// Cached snapshot of <see cref="IsFocusedEnrollmentActive"/>. Refreshed each time the
        /// PEO settings are applied (see <see cref="InitialisePeoView"/>).
        /// </summary>
        private bool isFocusedEnrollmentActiveCached;

        /// <summary>
        /// True once we have received (or definitively defaulted) the PEO settings push from the agent.
        /// Used to gate the <see cref="GetStartedButtonEnabled"/> reveal.
        /// </summary>
        private bool peoSettingsResolved;

        /// <summary>
        /// Workflow UUID of the first onboarding-mode reference observed by the PEO page. The
        /// on-screen status list intentionally surfaces a single workflow; once the first one is
        /// captured here, all subsequent references are dropped at the event-handler level.
        /// </summary>
        private Guid? firstOnboardingWorkflowUuid;

        /// <summary>
        /// True once <see cref="RestoreOnboardingStatusSnapshotAsync"/> has returned snapshot entries,
        /// or once the first onboarding-mode WorkflowStatus event has triggered a restore.
        /// </summary>
        private bool onboardingSnapshotRestoredAfterWorkflowRegistered;

        /// <summary>
        /// Subscription to the <c>PostEnrollmentSettings</c> query. Disposed on completion, on error
        /// and when the view model is disposed.
        /// </summary>
        private IDisposable postEnrollmentSubscription;

        private readonly IFeatureFlagHelper _featureFlagHelper;
        private readonly IKeyInterceptionService _keyInterceptionService;
        private readonly IHubClientPlatformCommunicationOperations _hubClientPlatformCommunicationOperations;
        private readonly IFocusedEnrollmentLockdownService _focusedEnrollmentLockdownService;

        internal readonly SemaphoreSlim HardwareLockdownGate = new SemaphoreSlim(1, 1);

        internal TimeSpan HardwareLockdownDisposeTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public PostEnrollmentOnboardingPageViewModel(
            ILogger<PostEnrollmentOnboardingPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IAppSettings appSettings,
            IDeviceStatusService deviceStatusService,
            IResourceLoader resourceLoader,
            IMessenger messenger,
            IPostEnrollmentSettingsService postEnrollmentSettingsService,
            IFeatureFlagHelper featureFlagHelper,
            IKeyInterceptionService keyInterceptionService,
            IFocusedEnrollmentLockdownService focusedEnrollmentLockdownService = null,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations = null)
        {
            this.logger = logger;
            UiDispatcher = uiDispatcher;
            AppSettings = appSettings;
            DeviceStatusService = deviceStatusService;
            ResourceLoader = resourceLoader;
            Messenger = messenger;
            PostEnrollmentSettingsService = postEnrollmentSettingsService;
            _featureFlagHelper = featureFlagHelper;
            _keyInterceptionService = keyInterceptionService;
            _focusedEnrollmentLockdownService = focusedEnrollmentLockdownService;
            _hubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;

            GetStarted = new RelayCommand(OnGetStarted);

            Messenger.Register<PostEnrollmentOnboardingPageViewModel, Modules.Infra.Contract.Events.NotifyPeoCompletedEvent>(
                this, (recipient, message) => EntitlementsCompleted());
            Messenger.TryRegister<PostEnrollmentOnboardingPageViewModel, Modules.Infra.Contract.Events.ResourceStatusCommunicationEvent>(
                this, (recipient, message) => recipient.HandleResourceStatus(message));

            // Seeds the welcome texts and a non-focused state. markSettingsResolved is false so
            // that GET STARTED stays disabled until the real settings arrive or the fetch fails.
            InitialisePeoView(new PostEnrollmentSettings(), markSettingsResolved: false);
        }

        private void EntitlementsCompleted()
        {
            IsActivityMonitorComplete = true;
        }

        public RelayCommand GetStarted { get; }

        public ILogger<PostEnrollmentOnboardingPageViewModel> logger { get; }

        public IUIDispatcher UiDispatcher { get; }

        private IAppSettings AppSettings { get; }

        private IDeviceStatusService DeviceStatusService { get; }

        private IResourceLoader ResourceLoader { get; }

        private IMessenger Messenger { get; }

        private IPostEnrollmentSettingsService PostEnrollmentSettingsService { get; }

        internal Task LastHardwareLockdownTask { get; private set; }

        public event EventHandler PageLoaded;

        public event EventHandler FocusedEnrollmentComboDetected;

        private void OnComboDetectedByHook()
        {
            // The hook may still fire after the PIN was entered or onboarding finished. The event
            // is suppressed in those states.
            if (!ShouldAllowFocusedEnrollmentExit) return;

            FocusedEnrollmentComboDetected?.Invoke(this, EventArgs.Empty);
        }

        #region Properties

        private string welcomeHeaderText = string.Empty;
        public string WelcomeHeaderText
        {
            get => welcomeHeaderText;
            set => UiDispatcher.SafeAction(() => SetProperty(ref welcomeHeaderText, value));
        }
        private bool allOnboardingStepsComplete = false;
        public bool AllOnboardingStepsComplete
        {
            get => allOnboardingStepsComplete;
            set => UiDispatcher.SafeAction(() => SetProperty(ref allOnboardingStepsComplete, value));
        }
        private string welcomeSubHeaderText = string.Empty;
        public string WelcomeSubHeaderText
        {
            get => welcomeSubHeaderText;
            set => UiDispatcher.SafeAction(() => SetProperty(ref welcomeSubHeaderText, value));
        }
        private string bodyText = string.Empty;

        public string BodyText
        {
            get => bodyText;
            set
            {
                bodyText = value;
                // Raised on every assignment, including the initial defaults. The field is set
                // without the dispatcher or change notification, unlike the other text properties.
                if (PageLoaded != null)
                    PageLoaded(this, new EventArgs());
            }
        }

        public bool HasOnboardingWorkflows => OnboardingWorkflows.Any();

        public ObservableCollection<ProcessedResourceStatus> OnboardingWorkflows { get; } = new();

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isProgressRingVisible, value));
        }

        public bool IsActivityMonitorComplete
        {
            get => isActivityMonitorComplete;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isActivityMonitorComplete, value));
        }

        private double onboardingProgress = 0;
        public double OnboardingProgress
        {
            get => onboardingProgress;
            set => UiDispatcher.SafeAction(() => SetProperty(ref onboardingProgress, value));
        }

        private string onboardingStepText = string.Empty;
        public string OnboardingStepText
        {
            get => onboardingStepText;
            set => UiDispatcher.SafeAction(() => SetProperty(ref onboardingStepText, value));
        }

        /// <summary>
        /// Focused-mode enrollment PIN and customer-exit keystroke, as delivered with the PEO settings.
        /// </summary>
        private string focusedModeEnrollmentPin = string.Empty;
        private string focusedEnrollmentExitKeyStroke = string.Empty;

        /// <summary>
        /// Changes only when InitialisePeoView recomputes the cached value.
        /// </summary>
        public bool IsFocusedEnrollmentActive => isFocusedEnrollmentActiveCached;

        /// <summary>
        /// Returns true only when the keystroke block is still active for this page lifetime
        /// — i.e. focused-mode enrollment is active AND the user has neither finished onboarding
        /// nor entered the focused-mode PIN through the confirm dialog.
        /// </summary>
        public bool ShouldAllowFocusedEnrollmentExit =>
            IsFocusedEnrollmentActive && !AllOnboardingStepsComplete && !userCompletedPinFlow;

        /// <summary>
        /// Controls the enabled state of the GET STARTED button. The button requires the progress
        /// ring to be hidden and the PEO settings to be resolved; in focused-mode enrollment it
        /// additionally requires every onboarding step to have completed.
        /// </summary>
        public bool GetStartedButtonEnabled =>
            !IsProgressRingVisible
            && peoSettingsResolved
            && (!IsFocusedEnrollmentActive || AllOnboardingStepsComplete);

        /// <summary>
        /// Tooltip text that explains why <see cref="GetStartedButtonEnabled"/> is currently false.
        /// Returns the focused-enrollment message for the state (focused mode + all
        /// onboarding steps complete + a PIN was configured + the user has not entered it yet)
        /// and the generic onboarding-in-progress message while onboarding is incomplete. Returns
        /// null when the button is enabled (no tooltip needed).
        /// </summary>
        public string GetStartedButtonToolTip
        {
            get
            {
                // This check comes before the enabled check on purpose. The PIN tooltip is
                // returned even though the button is enabled once all steps are complete.
                if (IsFocusedEnrollmentActive
                    && AllOnboardingStepsComplete
                    && !userCompletedPinFlow
                    && !string.IsNullOrWhiteSpace(focusedModeEnrollmentPin))
                {
                    return ResourceLoader.GetString("GetStartedDisabledFocusedModeToolTip");
                }

                if (GetStartedButtonEnabled) return null;

                if (!AllOnboardingStepsComplete)
                {
                    return ResourceLoader.GetString("OnboardingInProgress");
                }

                return null;
            }
        }

        public string FocusedModeEnrollmentPin => focusedModeEnrollmentPin;
        public string FocusedEnrollmentExitKeyStroke => focusedEnrollmentExitKeyStroke;

        #endregion

        /// <summary>
        /// Switches the keyboard hook into numeric-only mode so the focused-enrollment PIN dialog
        /// can receive digit presses, while still swallowing every non-digit key.
        /// </summary>
        public void SuspendKeyBlockForPinDialog()
        {
            logger.LogInformation("[PEO] PIN dialog opening — switching to numeric-only keyboard mode so user can enter PIN.");
            // The hardware lockdown is left as it is; only the keyboard mode changes.
            _keyInterceptionService.EnableNumericOnlyInput();
        }

        /// <summary>
        /// Restores the full key-block with the customer-exit keystroke as the only allowed
        /// combo when the PIN flow closes. No-op once <c>AllOnboardingStepsComplete</c>,
        /// when focused mode is not active, or when <c>userCompletedPinFlow</c> is true.
        /// </summary>
        public void ResumeKeyBlockAfterPinDialogClosed()
        {
            // Re-engaging the block here does not re-engage the hardware lockdown. The PIN dialog
            // only changed the keyboard mode.
            if (!userCompletedPinFlow && IsFocusedEnrollmentActive && !AllOnboardingStepsComplete)
            {
                logger.LogInformation(
                    "[PEO] PIN dialog cancelled — restoring keyboard block for exit keystroke '{ExitKeystroke}'.",
                    focusedEnrollmentExitKeyStroke);
                _keyInterceptionService.SetAllowedComboCallback(OnComboDetectedByHook);
                _keyInterceptionService.EnableBlockInput(focusedEnrollmentExitKeyStroke);
            }
            else
            {
                logger.LogInformation(
                    "[PEO] PIN dialog closed — keyboard block remains disabled (verified={Verified}, stepsComplete={StepsComplete}).",
                    userCompletedPinFlow, AllOnboardingStepsComplete);
            }
        }

        /// <summary>
        /// Safety fallback that disables both the global keyboard block and the agent-side
        /// hardware lockdown so the device comes back usable.
        /// </summary>
        public void DisableKeyBlock()
        {
            logger.LogInformation("[PEO] Disabling keyboard block and restoring hardware lockdown (safety fallback).");
            _keyInterceptionService.DisableBlockInput();
            UpdateHardwareLockdown(enableLockdown: false);
        }

        /// <summary>
        /// Engages or releases the agent-side focused-enrollment hardware lockdown. The call is not
        /// awaited so the UI thread is never blocked; requests are serialised through
        /// <see cref="HardwareLockdownGate"/> and the latest one is kept in <see cref="LastHardwareLockdownTask"/>.
        /// </summary>
        private void UpdateHardwareLockdown(bool enableLockdown)
        {
            var lockdownService = _focusedEnrollmentLockdownService;
            // The lockdown service is an optional constructor argument. Without it, only the
            // keyboard hook is managed.
            if (lockdownService == null) return;

            logger.LogInformation(
                "[PEO] {Action} touch input and Task Manager lockdown via agent.",
                enableLockdown ? "Enabling" : "Disabling");

            // Only the most recent request is kept. Dispose waits on this task alone, so a
            // still-running earlier request is not awaited there.
            LastHardwareLockdownTask = RunHardwareLockdownAsync(lockdownService, enableLockdown);
        }

        private async Task RunHardwareLockdownAsync(IFocusedEnrollmentLockdownService service, bool enableLockdown)
        {
            // Serialises enable and disable requests so two agent calls never overlap. Each
            // request still runs in the order it takes the gate. Continuing off the captured
            // context keeps the UI thread free while waiting.
            await HardwareLockdownGate.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!await service.SetLockdownAsync(enableLockdown).ConfigureAwait(false))
                {
                    logger.LogWarning(
                        "[PEO] Agent reported failure when attempting to {Action} hardware lockdown.",
                        enableLockdown ? "enable" : "disable");
                }
            }
            catch (Exception e)
            {
                logger.LogError(e,
                    "[PEO] Failed to {Action} hardware lockdown.",
                    enableLockdown ? "enable" : "disable");
            }
            finally
            {
                // Always released, even when SetLockdownAsync throws, so the next request can
                // proceed. The catch above means the returned task never faults because of the
                // agent call.
                HardwareLockdownGate.Release();
            }
        }

        /// <summary>
        /// Updates the progress bar and status text to reflect the current onboarding progress.
        /// Called whenever a workflow or step status event arrives by the ResourceStatus listener.
        /// </summary>
        /// <param name="stepsCompleted">Number of onboarding steps completed so far.</param>
        /// <param name="totalSteps">Total number of onboarding steps of the tracked onboarding workflow.</param>
        /// <param name="workflowExecutionComplete">True when the onboarding workflow execution status is Completed or Failed.</param>
        /// <param name="totalIsTrusted">
        /// True when <paramref name="totalSteps"/> comes from the workflow's reported step count.
        /// False when it was derived from the step entries observed so far; in that case only
        /// <paramref name="workflowExecutionComplete"/> marks the onboarding as complete.
        /// </param>
        private void UpdateOnboardingProgress(int stepsCompleted, int totalSteps, bool workflowExecutionComplete = false, bool totalIsTrusted = true)
        {
            logger.LogDebug("UpdateOnboardingProgress - StepsCompleted: {StepsCompleted}, TotalSteps: {TotalSteps}, WorkflowExecutionComplete: {WorkflowExecutionComplete}", stepsCompleted, totalSteps, workflowExecutionComplete);

            // No total and no terminal status. This covers a step event that arrived before any
            // workflow status, or a workflow that reports zero steps.
            if (totalSteps <= 0 && !workflowExecutionComplete)
            {
                logger.LogDebug("totalSteps less than or equal to 0");
                OnboardingProgress = 0;
                OnboardingStepText =
                    $"{ResourceLoader.GetString("OnboardingCompletedSteps")}{Environment.NewLine}0/0";
                AllOnboardingStepsComplete = false;
                // Resync the hardware-block in case this branch fired before the PEO settings push
                // arrived and the focused-enrollment block was never engaged.
                ApplyFocusedEnrollmentBlocking();
                OnPropertyChanged(nameof(ShouldAllowFocusedEnrollmentExit));
                OnPropertyChanged(nameof(GetStartedButtonEnabled));
                OnPropertyChanged(nameof(GetStartedButtonToolTip));
                return;
            }

            var completedLabel = ResourceLoader.GetString("OnboardingCompletedSteps");
            if (totalSteps > 0)
            {
                // Capped at 100 because completed steps can exceed the reported total. For
                // example, 7/5 would otherwise show 140%.
                OnboardingProgress = Math.Min(100, (double)stepsCompleted / totalSteps * 100);
                OnboardingStepText = $"{completedLabel}{Environment.NewLine}{stepsCompleted}/{totalSteps}";
            }
            else
            {
                OnboardingProgress = 100;
                var completedCount = Math.Max(stepsCompleted, 0);
                OnboardingStepText = $"{completedLabel}{Environment.NewLine}{completedCount}/{completedCount}";
            }

            // Example: 3 of 5 steps reported, with the workflow still running, is not complete. 5
            // of 5 is complete when the total came from the agent. If the total was only inferred
            // from 3 observed steps, all 3 being done does not count; only a Completed or Failed
            // workflow status does.
            AllOnboardingStepsComplete = workflowExecutionComplete || (totalIsTrusted && stepsCompleted >= totalSteps);

            // Engage or release the focused-enrollment block for the new onboarding state.
            ApplyFocusedEnrollmentBlocking();

            OnPropertyChanged(nameof(ShouldAllowFocusedEnrollmentExit));
            OnPropertyChanged(nameof(GetStartedButtonEnabled));
            OnPropertyChanged(nameof(GetStartedButtonToolTip));
        }

        /// <summary>
        /// Called when the user has entered the focused-mode PIN and clicked Get Started. Marks the
        /// PIN flow as complete and continues with <see cref="OnGetStarted"/>, which lifts the
        /// keyboard block and the hardware lockdown before navigating away.
        /// </summary>
        public void OnFocusedEnrollmentPinVerified()
        {
            userCompletedPinFlow = true;

            OnPropertyChanged(nameof(ShouldAllowFocusedEnrollmentExit));
            OnPropertyChanged(nameof(GetStartedButtonEnabled));
            OnPropertyChanged(nameof(GetStartedButtonToolTip));

            // The order matters: userCompletedPinFlow is set first, so the property notifications
            // already reflect that the exit combo is no longer honoured.
            OnGetStarted();
        }

        private void OnGetStarted()
        {
            logger.LogDebug("User clicked on Get Started. Navigating");

            // Showing the ring disables GET STARTED, which blocks double clicks while
            // configuration starts.
            IsProgressRingVisible = true;
            OnPropertyChanged(nameof(GetStartedButtonEnabled));
            OnPropertyChanged(nameof(GetStartedButtonToolTip));

            // The keyboard hook and the hardware lockdown must come down before navigating away.
            _keyInterceptionService.DisableBlockInput();
            UpdateHardwareLockdown(enableLockdown: false);

            AppSettings.PeoAlreadyViewed = true;
            //This code will be executed in the background thread
            Task.Run(() => DeviceStatusService.ConfigureDevice().ConfigureAwait(false));
        }

        /// <summary>
        /// Pulls the PEO welcome settings and the focused-mode keystroke-block settings from the agent
        /// and applies them. Falls back to the default view when the query fails.
        /// </summary>
        private void GetPostEnrollmentSettings()
        {
            // Results are observed on the default scheduler rather than the UI thread. For that
            // reason, the UI-facing work in InitialisePeoView is marshalled through UiDispatcher.
            postEnrollmentSubscription = PostEnrollmentSettingsService.GetPostEnrollmentSettings()
                .ToObservable()
                .ObserveOn(System.Reactive.Concurrency.Scheduler.Default)
                .Subscribe(
                    settings => InitialisePeoView(settings),
                    ex =>
                    {
                        logger.LogError(ex, "GetPostEnrollmentSettings");
                        DefaultPeoView();
                        // The field may still be null if the sequence finishes synchronously
                        // before Subscribe returns. The null check covers that case.
                        postEnrollmentSubscription?.Dispose();
                    },
                    () =>
                    {
                        postEnrollmentSubscription?.Dispose();
                    });
        }

        /// <summary>
        /// Applies a PEO response to the page: welcome text bindings, focused-mode PIN/exit keystroke
        /// configuration, and the focused-enrollment keystroke block activation. Focused mode is
        /// active only when the feature flag is on, Get Started is not enabled by the settings, the
        /// exit keystroke parses and a PIN other than "0" is configured.
        /// </summary>
        internal void InitialisePeoView(PostEnrollmentSettings settings, bool markSettingsResolved = true)
        {
            logger.LogDebug(
                "Initializing Peo View: HasHeader={HasHeader}, HasSubHeader={HasSubHeader}, HasBody={HasBody}",
                !string.IsNullOrWhiteSpace(settings?.WelcomeHeader),
                !string.IsNullOrWhiteSpace(settings?.WelcomeSubheader),
                !string.IsNullOrWhiteSpace(settings?.WelcomeBodyText));

            UiDispatcher.SafeAction(() =>
            {
                WelcomeHeaderText = !string.IsNullOrWhiteSpace(settings?.WelcomeHeader)
                    ? settings.WelcomeHeader
                    : ResourceLoader.GetString("WelcomePageGreeting");
                WelcomeSubHeaderText = !string.IsNullOrWhiteSpace(settings?.WelcomeSubheader)
                    ? settings.WelcomeSubheader
                    : ResourceLoader.GetString("WelcomeCompany");
                BodyText = !string.IsNullOrWhiteSpace(settings?.WelcomeBodyText)
                    ? settings.WelcomeBodyText
                    : ResourceLoader.GetString("AMInProgress");
            });

            focusedModeEnrollmentPin = GetPostEnrollmentSettingString(settings, "WinRtFocusedModeEnrollmentPin");
            focusedEnrollmentExitKeyStroke = GetPostEnrollmentSettingString(settings, "WinRtFocusedEnrollmentExitKeystroke");
            if (string.IsNullOrWhiteSpace(focusedEnrollmentExitKeyStroke))
            {
                // Accept the alternate capitalisation of the property name too.
                focusedEnrollmentExitKeyStroke = GetPostEnrollmentSettingString(settings, "WinRTFocusedEnrollmentExitKeyStroke");
            }

            logger.LogDebug(
                "[PEO] Raw proto values received from agent — WinRtFocusedEnrollmentGetStartedEnabled={RawGetStartedEnabled}, WinRtFocusedModeEnrollmentPin={RawPinConfigured}, WinRtFocusedEnrollmentExitKeyStroke='{RawExitKeystroke}'",
                GetPostEnrollmentSettingBool(settings, "WinRtFocusedEnrollmentGetStartedEnabled") ?? false,
                !string.IsNullOrWhiteSpace(focusedModeEnrollmentPin),
                focusedEnrollmentExitKeyStroke);

            var getStartedEnabled = GetPostEnrollmentSettingBool(settings, "WinRtFocusedEnrollmentGetStartedEnabled") ?? true;
            var focusedModeEnabledForBinaryFamily = _featureFlagHelper.GetFeatureFlag(
                WinRTFocusedEnrollmentFeatureFlagName,
                WinRTFocusedEnrollmentFeatureFlagDefaultValue);

            // All six conditions must hold. A missing GetStartedEnabled field counts as enabled
            // (see the `?? true` above), which keeps focused mode off. A PIN of "0", even with
            // surrounding spaces, also disables it.
            isFocusedEnrollmentActiveCached = focusedModeEnabledForBinaryFamily &&
                                              !getStartedEnabled
                                              && !string.IsNullOrWhiteSpace(focusedEnrollmentExitKeyStroke)
                                              && FocusedEnrollmentKeyStrokeHelper.TryParse(focusedEnrollmentExitKeyStroke, out _)
                                              && !string.IsNullOrWhiteSpace(focusedModeEnrollmentPin)
                                              && !string.Equals(focusedModeEnrollmentPin.Trim(), "0", StringComparison.Ordinal);

            UiDispatcher.SafeAction(() =>
            {
                if (markSettingsResolved)
                {
                    peoSettingsResolved = true;
                }
                OnPropertyChanged(nameof(IsFocusedEnrollmentActive));
                OnPropertyChanged(nameof(ShouldAllowFocusedEnrollmentExit));
                OnPropertyChanged(nameof(GetStartedButtonEnabled));
                OnPropertyChanged(nameof(GetStartedButtonToolTip));
            });
            logger.LogDebug(
                "[PEO] Focused enrollment settings applied: GetStartedEnabled={GetStartedEnabled}, IsFocusedEnrollmentActive={FocusedEnrollmentActive}, HasPin={HasPin}, ExitKeystroke='{ExitKeystroke}'",
                getStartedEnabled,
                IsFocusedEnrollmentActive,
                !string.IsNullOrWhiteSpace(focusedModeEnrollmentPin),
                focusedEnrollmentExitKeyStroke);

            UiDispatcher.SafeAction(() =>
            {
                ApplyFocusedEnrollmentBlocking();
            });

            // Only a real settings response publishes the onboarding workflow assignment; the
            // initial default view does not.
            if (markSettingsResolved)
            {
                // Tells listeners whether an onboarding workflow is expected. A null settings
                // object or an unset flag means a workflow is expected.
                Messenger.Send(new OnboardingWorkflowAssignmentEvent(!(settings?.NoOnboardingWorkflow ?? false)));
            }
        }

        /// <summary>
        /// Enforces the focused-mode lockdown (keyboard interception with the exit keystroke as the
        /// only allowed combo, plus the agent-side hardware lockdown) while focused enrollment is
        /// active and an onboarding workflow is still in progress; releases it otherwise.
        /// </summary>
        private void ApplyFocusedEnrollmentBlocking()
        {
            // The lock engages only after at least one onboarding workflow entry exists. Before
            // any status event, the device stays unlocked even when focused mode is active.
            if (IsFocusedEnrollmentActive
                && HasOnboardingWorkflows
                && !AllOnboardingStepsComplete
                && !string.IsNullOrWhiteSpace(focusedEnrollmentExitKeyStroke))
            {
                logger.LogInformation(
                    "[PEO] Enforcing focused-enrollment input block for exit keystroke '{ExitKeystroke}' (onboarding workflow in progress).",
                    focusedEnrollmentExitKeyStroke);
                _keyInterceptionService.SetAllowedComboCallback(OnComboDetectedByHook);
                _keyInterceptionService.EnableBlockInput(focusedEnrollmentExitKeyStroke);
                UpdateHardwareLockdown(enableLockdown: true);
                return;
            }

            // Every path that does not satisfy the condition above actively releases the lock.
            // Calling this repeatedly is therefore the way both to engage and to lift it.
            logger.LogInformation("[PEO] Releasing focused-enrollment input block (no active blocking scenario).");
            _keyInterceptionService.SetAllowedComboCallback(null);
            _keyInterceptionService.DisableBlockInput();
            UpdateHardwareLockdown(enableLockdown: false);
        }

        /// <summary>
        /// Reflection-based accessor for a string property on the
        /// <see cref="PostEnrollmentSettings"/> class, looked up by name. Returns
        /// <c>string.Empty</c> when the field is absent or empty.
        /// </summary>
        private static string GetPostEnrollmentSettingString(PostEnrollmentSettings settings, string propertyName)
        {
            if (settings is null) return string.Empty;
            try
            {
                var property = typeof(PostEnrollmentSettings).GetProperty(
                    propertyName,
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (property is not null && property.PropertyType == typeof(string))
                {
                    // Used for both the PIN and the exit keystroke. The property name is matched
                    // without regard to case.
                    return property.GetValue(settings) as string ?? string.Empty;
                }
            }
            catch
            {
                // Treated as "field not present" downstream, which is the safe default.
            }
            return string.Empty;
        }

        private static bool? GetPostEnrollmentSettingBool(PostEnrollmentSettings settings, string propertyName)
        {
            if (settings is null) return null;
            try
            {
                var property = typeof(PostEnrollmentSettings).GetProperty(
                    propertyName,
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (property is not null && property.PropertyType == typeof(bool))
                {
                    // A property typed bool cannot return null, so the fallback to false never
                    // changes the result. A missing property or a type mismatch yields null.
                    return (bool)(property.GetValue(settings) ?? false);
                }
            }
            catch
            {
                // Treated as "field not present".
            }
            return null;
        }

        private static bool IsWorkflowExecutionComplete(string workflowStatus)
        {
            if (string.IsNullOrWhiteSpace(workflowStatus)) return false;
            return workflowStatus.Equals(WorkflowCompletedStatus, StringComparison.OrdinalIgnoreCase)
                || workflowStatus.Equals(WorkflowFailedStatus, StringComparison.OrdinalIgnoreCase);
        }

        internal void DefaultPeoView()
        {
            logger.LogInformation("Defaulting Peo View due to exception");
            UiDispatcher.SafeAction(() =>
            {

                // The same fallback texts that InitialisePeoView uses when a field is blank.
                WelcomeHeaderText = ResourceLoader.GetString("WelcomePageGreeting");
                WelcomeSubHeaderText = ResourceLoader.GetString("WelcomeCompany");
                BodyText = ResourceLoader.GetString("AMInProgress");
            });

            logger.LogWarning("[PEO] DefaultPeoView: releasing keyboard block and hardware lockdown after settings fetch failure.");
            UiDispatcher.SafeAction(() =>
            {
                _keyInterceptionService.SetAllowedComboCallback(null);
                _keyInterceptionService.DisableBlockInput();
                UpdateHardwareLockdown(enableLockdown: false);
            });

            // The button can become usable even after a failed fetch. Focused mode keeps its last
            // cached value, which is false when no settings ever arrived.
            MarkPeoSettingsResolved();
        }

        public void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            //self navigation case
            IsProgressRingVisible = false;
            OnPropertyChanged(nameof(GetStartedButtonEnabled));
            OnPropertyChanged(nameof(GetStartedButtonToolTip));

            if (PageLoaded != null)
                PageLoaded(this, new EventArgs());

            // Each navigation starts a new query. The field keeps only the newest subscription.
            GetPostEnrollmentSettings();

            // Not awaited. The method catches and logs its own exceptions.
            RestoreOnboardingStatusSnapshotAsync();
        }

        /// <summary>
        /// Requests the onboarding status snapshot from the agent and replays every entry through
        /// the <see cref="ResourceStatusCommunicationEvent"/> message, so the onboarding status
        /// list isn't empty when the page paints.
        /// </summary>
        internal async Task RestoreOnboardingStatusSnapshotAsync()
        {
            if (_hubClientPlatformCommunicationOperations is null)
            {
                logger.LogInformation("[PEO] Skipping onboarding status snapshot restore; communication operations unavailable.");
                return;
            }

            try
            {
                var auditSnapshot = await _hubClientPlatformCommunicationOperations.SendMessageAsync<List<HubAudit>>().ConfigureAwait(false);
                // An empty snapshot leaves the restore flag unset. The first onboarding workflow
                // status then triggers another attempt.
                if (auditSnapshot is null || auditSnapshot.Count == 0)
                {
                    logger.LogInformation("[PEO] No onboarding status snapshot entries returned.");
                    return;
                }

                // Set before the replay so that the events sent below do not trigger a second
                // restore through HandleWorkflowStatus.
                onboardingSnapshotRestoredAfterWorkflowRegistered = true;
                logger.LogInformation("[PEO] Restoring onboarding status from snapshot with {Count} entries.", auditSnapshot.Count);
                foreach (var audit in auditSnapshot)
                {
                    if (audit is null) continue;
                    // Replayed entries go through the same handler as live events. Latching and
                    // step deduplication therefore apply to them too.
                    Messenger.Send(new ResourceStatusCommunicationEvent(audit));
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "RestoreOnboardingStatusSnapshotAsync");
            }
        }

        /// <summary>
        /// Flips <see cref="peoSettingsResolved"/> so the GET STARTED button can follow its
        /// visibility rules even when the settings could not be fetched.
        /// </summary>
        internal void MarkPeoSettingsResolved()
        {
            UiDispatcher.SafeAction(() =>
            {
                peoSettingsResolved = true;
                OnPropertyChanged(nameof(GetStartedButtonEnabled));
                OnPropertyChanged(nameof(GetStartedButtonToolTip));
            });
        }

        public void HandleNavigatingFrom(NavigatingFromEventArgs e)
        {
            // Leaving the page always drops the hook callback and both locks, whatever the
            // onboarding state.
            _keyInterceptionService.SetAllowedComboCallback(null);
            _keyInterceptionService.DisableBlockInput();
            UpdateHardwareLockdown(enableLockdown: false);
        }

        private void HandleResourceStatus(Modules.Infra.Contract.Events.ResourceStatusCommunicationEvent evt)
        {
            if (evt?.Payload is null) return;

            var hubAudit = evt.Payload;

            HandleWorkflowStatus(hubAudit.WorkflowStatus);
            HandleWorkflowStepStatus(hubAudit.WorkflowStepStatus);
        }

        private void HandleWorkflowStatus(WorkflowStatus wfStatus)
        {
            if (wfStatus is null)
            {
                return;
            }

            // PEO only tracks onboarding-mode workflows.
            if (!"ONBOARDING".Equals(wfStatus.DeploymentMode, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!Guid.TryParse(wfStatus.WorkflowUuid, out var workflowUuid))
            {
                logger.LogWarning(
                    "Invalid onboarding workflow uuid in HandleWorkflowStatus: {WorkflowUuid}",
                    wfStatus.WorkflowUuid);
                return;
            }

            // Latch the first onboarding-mode workflow UUID we observe and ignore any subsequent
            // ones, so the page shows a single predictable progress indicator.
            if (!firstOnboardingWorkflowUuid.HasValue)
            {
                firstOnboardingWorkflowUuid = workflowUuid;
            }

            // Once a UUID is latched it never changes for the life of this view model, even across
            // navigations.
            if (firstOnboardingWorkflowUuid.Value != workflowUuid)
            {
                logger.LogInformation(
                    "Ignoring additional onboarding workflow in PEO page. First: {FirstWorkflowUuid}, Current: {CurrentWorkflowUuid}",
                    firstOnboardingWorkflowUuid.Value, workflowUuid);
                return;
            }

            UiDispatcher.SafeAction(() =>
            {
                var existingWorkflow = OnboardingWorkflows.FirstOrDefault(w => w.ResourceUuid == workflowUuid);

                if (existingWorkflow is null)
                {
                    existingWorkflow = new ProcessedResourceStatus
                    {
                        ResourceUuid = workflowUuid,
                        ResourceName = wfStatus.WorkflowName,
                        ResourceStatus = wfStatus.WorkflowStatus_,
                        ResourceStepsCount = wfStatus.WorkflowStepsCount,
                        Steps = new ObservableCollection<ProcessedResourceStep>()
                    };
                    OnboardingWorkflows.Add(existingWorkflow);
                    OnPropertyChanged(nameof(HasOnboardingWorkflows));
                }
                else
                {
                    existingWorkflow.ResourceStatus = wfStatus.WorkflowStatus_;
                    // Keep count monotonic across updates (idempotent
                    // re-sends with the same count just overwrite).
                    existingWorkflow.ResourceStepsCount = Math.Max(existingWorkflow.ResourceStepsCount, wfStatus.WorkflowStepsCount);
                    OnPropertyChanged(nameof(OnboardingWorkflows));
                }

                RefreshOnboardingProgress(existingWorkflow);
            });

            // Restore the status snapshot once the first onboarding workflow status has arrived.
            if (!onboardingSnapshotRestoredAfterWorkflowRegistered)
            {
                // Set before starting, so only one restore is launched even if more status events
                // arrive while it runs.
                onboardingSnapshotRestoredAfterWorkflowRegistered = true;
                logger.LogInformation(
                    "[PEO] First onboarding workflow status received; restoring consolidated step snapshot. WorkflowUuid: {WorkflowUuid}",
                    workflowUuid);
                _ = RestoreOnboardingStatusSnapshotAsync();
            }
        }

        /// <summary>
        /// Recomputes <see cref="OnboardingProgress"/> and <see cref="OnboardingStepText"/>
        /// from the existing snapshot of <see cref="OnboardingWorkflows"/>. Must be called
        /// from a UI-thread boundary (or wrapped in <c>UiDispatcher.SafeAction</c>); the
        /// bound controls drive off the resulting property change notifications.
        /// </summary>
        private void RefreshOnboardingProgress(ProcessedResourceStatus workflow)
        {
            if (workflow is null)
            {
                return;
            }

            // Both "Completed" and "Success" count as done, ignoring case. Failed steps are not
            // counted.
            var completedSteps = workflow.Steps.Count(s =>
                string.Equals(s.StepStatus, WorkflowCompletedStatus, StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.StepStatus, "Success", StringComparison.OrdinalIgnoreCase));

            // Trust ResourceStepsCount whenever the agent reported it; fall back to the
            // observed-step list size otherwise.
            var total = workflow.ResourceStepsCount > 0
                ? workflow.ResourceStepsCount
                : workflow.Steps.Count;
            var isWorkflowComplete = IsWorkflowExecutionComplete(workflow.ResourceStatus);
            // Only a reported step count may mark the onboarding complete by step count alone.
            var totalIsTrusted = workflow.ResourceStepsCount > 0;

            UpdateOnboardingProgress(completedSteps, total, workflowExecutionComplete: isWorkflowComplete, totalIsTrusted: totalIsTrusted);
        }

        private void HandleWorkflowStepStatus(WorkflowStepStatus wfStepStatus)
        {
            if (wfStepStatus is null)
            {
                return;
            }

            // Drop step updates that belong to onboarding workflow references other than the
            // one latched as PEO's focused tracker. See the matching guard in HandleWorkflowStatus.
            if (!OnboardingStepStatusHelper.TryGetWorkflowUuid(wfStepStatus, firstOnboardingWorkflowUuid, logger, out var wfStepStatusWorkflowUuid))
            {
                return;
            }

            UiDispatcher.SafeAction(() =>
            {
                var workflow = OnboardingWorkflows.FirstOrDefault(w => w.ResourceUuid == wfStepStatusWorkflowUuid);

                if (workflow is null)
                {
                    // A placeholder entry with no status and zero total. A later workflow status
                    // fills these in.
                    workflow = new ProcessedResourceStatus
                    {
                        ResourceUuid = wfStepStatusWorkflowUuid,
                        ResourceName = wfStepStatus.WorkflowName,
                        ResourceStatus = string.Empty,
                        ResourceStepsCount = 0,
                        Steps = new ObservableCollection<ProcessedResourceStep>()
                    };
                    OnboardingWorkflows.Add(workflow);
                    OnPropertyChanged(nameof(HasOnboardingWorkflows));
                }

                // Steps are keyed by name without regard to case. A repeated name updates the
                // existing step instead of adding a duplicate.
                var existingStep = workflow.Steps.FirstOrDefault(s =>
                    string.Equals(s.StepName, wfStepStatus.StepName, StringComparison.OrdinalIgnoreCase));

                if (existingStep is not null)
                {
                    existingStep.StepStatus = wfStepStatus.StepStatus;
                }
                else
                {
                    workflow.Steps.Add(new ProcessedResourceStep
                    {
                        StepName = wfStepStatus.StepName,
                        StepStatus = wfStepStatus.StepStatus
                    });
                }

                OnPropertyChanged(nameof(OnboardingWorkflows));

                RefreshOnboardingProgress(workflow);
            });

        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);

        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Messenger.Unregister<Modules.Infra.Contract.Events.NotifyPeoCompletedEvent>(this);
                    Messenger.Unregister<Modules.Infra.Contract.Events.ResourceStatusCommunicationEvent>(this);
                    postEnrollmentSubscription?.Dispose();

                    // Release the hardware lockdown and wait a bounded time for it before disposing
                    // the gate; on timeout the gate is left undisposed so the pending operation can
                    // still release it.
                    try
                    {
                        UpdateHardwareLockdown(enableLockdown: false);
                        // Waits at most HardwareLockdownDisposeTimeout (5 seconds by default) for
                        // the last release request. A null task means no lockdown service, so the
                        // gate can be disposed at once. Wait rethrows a faulted task as
                        // AggregateException, which the catch below handles.
                        if (LastHardwareLockdownTask?.Wait(HardwareLockdownDisposeTimeout) ?? true)
                        {
                            HardwareLockdownGate.Dispose();
                        }
                        else
                        {
                            logger.LogWarning(
                                "[PEO] Hardware lockdown restore during Dispose timed out after {Timeout}; leaving HardwareLockdownGate undisposed to avoid a use-after-dispose race.",
                                HardwareLockdownDisposeTimeout);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogWarning(e, "[PEO] Hardware lockdown restore during Dispose completed with an error.");
                        // Reached when the wait throws. The gate is disposed here anyway, unlike
                        // the timeout branch.
                        HardwareLockdownGate?.Dispose();
                    }
                }

                disposedValue = true;
            }
        }
    }
}
