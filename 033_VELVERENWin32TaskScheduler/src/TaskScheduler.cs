/*
 * Runs the agent's Windows service lifecycle: OnStart hands off to a background setup chain that
 * resolves services from the DI container, migrates and initializes the database, enrolls the
 * device and then starts the business loops, while OnStop cancels and drains that work. Services
 * listed in autoLoadServices are created lazily by UpdateAgentContextAsync when a matching
 * Win32AgentEvent is raised. Each raised event is also pushed to AgentContext subscribers and to
 * every OnWin32AgentEvent handler. AgentEnrolledEvent links enrollment to business start:
 * whichever path enrolls the device sets it, and a waiting task then runs OnAgentEnrolledAsync.
 * Two token sources split shutdown: cancellation stops work at once, and serviceCancellation fires
 * only after pending stop work has drained.
 */
using LanvaRen.UEM.Logging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.NortaRia.LocalEnforcement;
using VELVEREN.Win32.TaskScheduler.ActionQueue;
using VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler.Interfaces;
using VELVEREN.Win32.TaskScheduler.ExternalApps;
using VELVEREN.Win32.TaskScheduler.Interfaces;
using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.SFD;
using VELVEREN.Win32.TaskScheduler.Onboarding;
using VELVEREN.Win32.TaskScheduler.Orchestrator;
using VELVEREN.Win32.TaskScheduler.ProfileMigrationScheduler;
using VELVEREN.Win32.TaskScheduler.UserMigrationScheduler;
using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
using VELVEREN.Win32.Unified.GoogleEv;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.EventManager;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Helper;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using VELVEREN.Win32.Utilities.ProxyHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.RegistryMonitor;
using VELVEREN.Win32.Utilities.SecurityManager;
using VELVEREN.Win32.Utilities.SetFlagsOnTsStartup;
using VELVEREN.Win32.Utilities.Time;
using VELVEREN.Win32.Utilities.UserInterface;
using VELVEREN.Win32.Utilities.Wrapper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.WorkflowEngine;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.TaskScheduler.AgentSettingsChanged;
using VELVEREN.Win32.Unified.MultiUser;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.DeviceManagementResources;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.UpdateManager;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;
using EvviNo.Hub.Win32Agent.ClientApi;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Win32Agent.DSM.Deem;
using EvviNo.Hub.Win32Agent.DSM.Migration;
using EvviNo.Hub.Win32Agent.DSM.StatusFlusher;
using EvviNo.Hub.Win32Agent.Enrollment.Business;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience;
using EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh;
using EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration;
using EvviNo.Hub.Win32Agent.Reassignment;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.TimeWindow;
using EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces;
using EvviNo.WUA.DorriVel.BitsAdminProxy;
using EvviNo.WUA.DorriVel.Clients;
using EvviNo.WUA.DorriVel.HubInitialization;
using EvviNo.WUA.DorriVel.LogsMigration;
using EvviNo.WUA.DorriVel.PostDeviceReassignment;
using EvviNo.WUA.DorriVel.ProductProvisioning;
using EvviNo.WUA.DorriVel.SampleScheduler;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using EvviNo.WUA.DorriVel.SfdMigrationAndCleanupService;
using EvviNo.WUA.DeviceSensor.Business;

namespace VELVEREN.Win32.TaskScheduler
{
    [ExcludeFromCodeCoverage]
    public partial class TaskScheduler : IWin32TaskScheduler, IProcessCancellationProvider, IServiceWrapper
    {
        /// <summary>
        /// Cancels only the delayed protection tasks and the command loop, so business threads can
        /// restart without stopping the service. StartBusinessThreadsAsync cancels it and then
        /// replaces it with a fresh source, because a cancelled source cannot be reset.
        /// </summary>
        private CancellationTokenSource businsessCancellation = new CancellationTokenSource();
        /// <summary>
        /// These start as already-completed tasks, so the IsCompleted checks in
        /// StartBusinessThreadsAsync and the Task.WhenAll in OnStop work before any real work has
        /// been assigned to them.
        /// </summary>
        private Task delayedStartTask = Task.CompletedTask;
        private Task triggerQueuedJobs = Task.CompletedTask;
        /// <summary>
        /// Holds the single task that waits on AgentEnrolledEvent. PerformEnrollmentBusinessAsync
        /// starts a new waiter only when this one has finished, so repeated calls never stack
        /// waiters.
        /// </summary>
        private Task agentBusinessInitializationTask = Task.CompletedTask;
        private readonly IEventManager eventManager;
        private readonly ILogger<TaskScheduler> logger;
        private readonly IServiceProvider serviceProvider;

        private ITimerTask timerTask;
        private RegistryMonitor watcher;
        private IHandleCommunication handleCommunication;
        private IReassignmentResilienceHandler deviceReassignmentResilienceHandler;
        private IDatabaseInitializationHandler databaseInitializationHandler;
        private IArgumentHelper argumentHelper;
        private IInitializeUserInterface uiInitializationHandler;
        private IEnrollmentStatusManager enrollmentStatusManager;
        private IHmacAutoRecoveryHandler hmacAutoRecoveryHandler;
        private IFileSystemAccessController fileSystemAccessController;
        private ProductProvisioningScheduler productProvisioningScheduler;
        private IHandleGoogleEvIntegration googleEvIntegration;
        private IWorkflowEventTriggerManager workflowEventTriggerManager;
        private IIpcSecureMessageProvider ipcSecureMessageProvider;
        private IPcRefresh pcRefresh;
        private readonly IInstallHelper installHelper;
        private readonly ISetFlagsOnTsStartup setFlagsOnTsStartup;
        private LocalEnforcementHandler localEnforcementHandler;
        private IHubAgentStatus hubAgentStatus;
        private IOfflineDomainJoinHelper offlineDomainJoinHelper;
        private IDeferredEnrollmentHelper deferredEnrollmentHelper;
        private IEncryptHelper encryptHelper;
        /// <summary>
        /// Returns Unknown until enrollmentStatusManager has been resolved from the container. Any
        /// behaviour check made before then, such as in OnNetworkAddressChanged or
        /// UpdateAgentContextAsync, therefore sees Unknown instead of a real behaviour.
        /// </summary>
        private async Task<AgentBehaviourType> AgentBehaviourAsync() => enrollmentStatusManager is not null
            ? await enrollmentStatusManager.GetAgentBehaviourAsync().ConfigureAwait(false)
            : AgentBehaviourType.Unknown;
        public IUnifiedHelper UnifiedHelper { get; set; }
        private IHelper Helper { get; set; }
        private IFileSystemWrapper FileSystemWrapper { get; set; }
        private IRegistryManager RegistryManager { get; set; }
        private IRegistryHelper RegistryHelper { get; set; }
        private IUnifiedHandler UnifiedHandler { get; set; }
        private IIpcHelper IpcHelper { get; set; }
        private IAgentSettingBusiness AgentSettingBusiness { get; set; }
        private IProxyHelper ProxyHandler { get; set; }
        private IHandleReassignment HandleReassignment { get; set; }
        private IEnrollmentResilienceBusiness EnrollmentResilienceBusiness { get; set; }
        private IEnrollmentResilienceScheduler EnrollmentResilienceScheduler { get; set; }
        private INetworkHelper NetworkHelper { get; set; }
        private IOverrideConfig ConfigRegistryOverride { get; set; }
        private IThirdPartyRemoteManagementRegistrationHandler ThirdPartyRemoteManagementRegistrationHandler { get; set; }
        private IEvaluateReboot EvaluateReboot { get; set; }
        private IFeatureHelper FeatureHelper { get; set; }
        private IHandleEnrollment EnrollmentHandler { get; set; }

        /// <summary>
        /// Cancelled near the start of OnStop, before pending stop work is awaited. Loops such as
        /// CheckForCommandsAsync and EnrollmentResilienceAsync watch this token to end promptly.
        /// </summary>
        public CancellationToken Cancellation
        {
            get { return cancellation.Token; }
        }

        /// <summary>
        /// Cancelled only at the very end of OnStop's background wait, after the stop event,
        /// delayed start and queued-job tasks have all finished. Code that must outlive the
        /// business shutdown should watch this token instead of Cancellation.
        /// </summary>
        public CancellationToken ServiceCancellation
        {
            get { return serviceCancellation.Token; }
        }

        /// <summary>
        /// Gets manual reset event object that controls the continuation in enrolled status 
        /// </summary>
        public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);

        #region Auto Load Services
        /// <summary>
        /// Each entry pairs a service type with the event that triggers it and a flag showing
        /// whether it has been created yet. UpdateAgentContextAsync walks the list in order and
        /// sets the flag once the type is resolved, so each entry is instantiated at most once.
        /// </summary>
        private readonly List<(Type, Win32AgentEvent, bool IsLoaded)> autoLoadServices = [];
        /// <summary>
        /// Every subscriber must return a Task. UpdateAgentContextAsync invokes all subscribers in
        /// parallel through DynamicInvoke and awaits them together, logging each handler's failure
        /// on its own.
        /// </summary>
        public event Func<Win32AgentContext, Task> OnWin32AgentEvent;
        /// <summary>
        /// Raised only after a successful reassignment. ResetBusinessThreadsAsync runs the handlers
        /// in parallel and skips static delegates, because it reads handler.Target to name each one
        /// in the log.
        /// </summary>
        public event Func<Task> ResetBusinessThreads;
        /// <summary>
        /// Each context is published on a thread-pool task inside UpdateAgentContextAsync, so
        /// subscribers run concurrently with the OnWin32AgentEvent handlers.
        /// </summary>
        private readonly Subject<Win32AgentContext> agentContextSubject = new Subject<Win32AgentContext>();
        #endregion Auto Load Services
        /// <summary>
        /// Created once and never replaced, so after OnStop cancels it every later check in this
        /// instance sees cancellation.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly CancellationTokenSource serviceCancellation = new CancellationTokenSource();
        /// <summary>
        /// Starts unset. It is set by PerformEnrollmentBusinessAsync after a successful enrollment
        /// check or by the resilience loop, and the waiter started in
        /// PerformEnrollmentBusinessAsync then runs the enrolled start-up.
        /// </summary>
        public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(false);

        /// <summary>
        /// Constructor for TaskScheduler
        /// </summary>
        public TaskScheduler(
            IServiceProvider serviceProvider,
            IRegistryHelper registryHelper,
            IEventManager eventManager,
            IInstallHelper installHelper,
            ISetFlagsOnTsStartup setFlagsOnTsStartup,
            ILogger<TaskScheduler> logger,
            IOfflineDomainJoinHelper offlineDomainJoinHelper)
        {
            // Only these dependencies are injected and checked up front. Every other collaborator
            // is resolved later from serviceProvider during the setup phases, so those fields stay
            // null until AgentSetupAsync reaches the matching step.
            serviceProvider.NotNull(nameof(serviceProvider));
            registryHelper.NotNull(nameof(registryHelper));
            eventManager.NotNull(nameof(eventManager));
            installHelper.NotNull(nameof(installHelper));
            setFlagsOnTsStartup.NotNull(nameof(setFlagsOnTsStartup));
            logger.NotNull(nameof(logger));
            offlineDomainJoinHelper.NotNull(nameof(offlineDomainJoinHelper));

            this.serviceProvider = serviceProvider;
            RegistryHelper = registryHelper;
            this.eventManager = eventManager;
            this.installHelper = installHelper;
            this.setFlagsOnTsStartup = setFlagsOnTsStartup;
            this.logger = logger;
            this.offlineDomainJoinHelper = offlineDomainJoinHelper;
        }

        /// <summary>
        /// Exposes the subject as a read-only stream: callers can subscribe but cannot push
        /// contexts.
        /// </summary>
        public IObservable<Win32AgentContext> AgentContext => agentContextSubject;

        /// <summary>
        /// Gets or sets a exit code.
        /// </summary>
        public int ExitCode { get; private set; } = default;

        #region Service Handlers
        /// <summary>
        /// Service Start handler.
        /// </summary>
        /// <param name="args">Argument for Service Start</param>
        public void OnStart(string[] args)
        {
            // The install directory is the parent of the binaries folder. For example, a base
            // directory of C:\App\bin\ becomes C:\App\bin\.\.. after Path.Combine, and GetFullPath
            // resolves that to C:\App, which is written to the registry before any setup runs.
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var installDir = Path.GetFullPath(Path.Combine(baseDirectory, @".\.."));
            RegistryHelper.UpdateInstallDirRegistry(installDir);
            logger.LogInformation("Running agent from directory {directory}", baseDirectory);
            logger.LogInformation("Argument count: {count}", args?.Length);

            // Setup runs on the thread pool and is not awaited, so OnStart returns at once. Errors
            // surface only in AgentSetupAsync's own catch.
            Task.Run(() => AgentSetupAsync(args)).Forget();
        }

        /// <summary>
        /// Session change handler for connect and disconnect event
        /// </summary>
        /// <param name="changeDescription">Session change argument</param>
        public async void OnSessionChange(SessionChangeDescription changeDescription)
        {
            // Because this handler is async void, nothing can observe its exceptions. The
            // try/catch is the only place failures from resolving or calling IpcHelper are logged.
            try
            {
                Win32Diagnostic.HandlingCondition(new List<Type> { typeof(IIpcHelper) });
                logger.LogInformation("OnSessionChange Reason {reason} ", changeDescription.Reason);
                // The IPC check is started and not awaited, so the session event is raised without
                // waiting for IPC to come up.
                IpcHelper.CheckAndStartIpcAsync().Forget();
                HandleWin32ContextForSessionChange(changeDescription.Reason);
                // The local policy compliance check runs only on logon, after the session event
                // has been raised; other session reasons stop here.
                if (changeDescription.Reason == SessionChangeReason.SessionLogon)
                {
                    localEnforcementHandler.RunLocalPolicyComplianceCheckAsync().Forget();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(OnSessionChange));
            }
        }

        /// <summary>
        /// Service Stop handler.
        /// </summary>
        public void OnStop()
        {
            Task stopEventTask;
            try
            {
                // Stop runs in this order: handlers are detached and provisioning is aborted, the
                // Service_Stopping event is started, the main token is cancelled, provisioning and
                // the registry watcher are drained synchronously, and the remaining tasks are
                // awaited on a background task so that OnStop itself returns quickly.
                hubAgentStatus?.SetStatus(HubAgentStatusType.ServiceStopStarted);
                logger.LogInformation("Processing Service Stop Request.");
                NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;

                logger.LogInformation("Aborting productProvisioningScheduler.");
                productProvisioningScheduler?.Abort();

                // The Service_Stopping context is started before the token is cancelled. Handlers
                // therefore receive the stopping event while the service is still running, and the
                // task is kept so the background wait can await it.
                stopEventTask = UpdateAgentContextAsync(Win32AgentEvent.Service_Stopping);
                logger.LogInformation("Setting TaskScheduler cancelation token.");
                // Cancelling here ends the command loop, the resilience loop, the delayed start
                // wait and the queued-job listener, which were all started with this token.
                cancellation.Cancel();

                logger.LogInformation("Waiting productProvisioningScheduler to complete.");
                productProvisioningScheduler?.WaitForComplete();

                logger.LogInformation("Waiting watcher to complete.");
                watcher?.Stop();

                logger.LogInformation("Starting OnStop tasks..");
                // This task is not awaited, so OnStop returns before the stop work finishes.
                // serviceCancellation is cancelled only after all three tracked tasks complete.
                Task.Run(async () =>
                {
                    var allTasks = Task.WhenAll(stopEventTask, delayedStartTask, triggerQueuedJobs);
                    while (true)
                    {
                        // Waits at most one second per pass, then logs which of the three tasks is
                        // still running. A task that never completes keeps this loop logging once
                        // a second indefinitely.
                        await Task.WhenAny(allTasks, Task.Delay(1000)).ConfigureAwait(false);
                        if (allTasks.IsCompleted)
                        {
                            break;
                        }
                        if (!delayedStartTask.IsCompleted)
                        {
                            logger.LogInformation("Still waiting for delayedStartTask");
                        }
                        if (!stopEventTask.IsCompleted)
                        {
                            logger.LogInformation("Still waiting for stopEventTask");
                        }
                        if (!triggerQueuedJobs.IsCompleted)
                        {
                            logger.LogInformation("Still waiting for triggerQueuedJobs");
                        }
                    }
                    // Only reached once stopEventTask, delayedStartTask and triggerQueuedJobs have
                    // all completed, so holders of ServiceCancellation are told last.
                    serviceCancellation.Cancel();
                    logger.LogInformation("Completed Service Stop Request.");
                    hubAgentStatus?.SetStatus(HubAgentStatusType.Unknown);
                });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(OnStop));
            }
            finally
            {
                hubAgentStatus?.SetStatus(HubAgentStatusType.Unknown);
            }
        }

        /// <summary>
        /// Service Shutdown handler.
        /// </summary>
        public void OnShutdown()
        {
            try
            {
                logger.LogInformation("Service Shutdown");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(OnShutdown));
            }
        }
        #endregion

        #region PC Refresh
        /// <summary>
        /// Pc Refresh Pre-configuration Completed
        /// </summary>
        public void OnPcRefreshSuccessEvent()
        {
            logger.LogInformation("PcRefresh Success. Clearing baselines and restart agent");

            // Clearing baselines is started on the thread pool and not awaited. OnStop is called
            // straight after, and it cancels the same token that was passed to Task.Run.
            Task.Run(async () => await ClearBaselinesAsync().ConfigureAwait(false), cancellation.Token).Forget();
            // The exit code of -1 is set before stopping, so the stop path sees a non-zero
            // ExitCode. The reinitialize handler below does the same without clearing baselines.
            ExitCode = -1;
            OnStop();
        }

        /// <summary>
        /// Pc Refresh Re-initialize required for post-configuration
        /// </summary>
        public void OnPcRefreshReinitializeEvent()
        {
            logger.LogInformation("PcRefresh reinitialize. Restart agent");
            ExitCode = -1;
            OnStop();
        }
        #endregion

        #region  Public methods
        /// <summary>
        /// Setting up permission to agent directory.
        /// </summary>
        /// <returns><see Task/></returns>
        public Task<bool> RestrictFileSystemPermissionsAsync(IServiceProvider servicePrvd, IPathHelper pathHelper, IFileSystemAccessController fileSysAccessCtrl) =>
        Task.Run(() =>
        {
            try
            {
                // If Data Encryption feature is enabled, it implies we do not want SQLite db stored in open base directory, 
                // which will have probably root directory permissions, to avoid exposing contect to all users.
                // Hence setup a controlled access, which will be the case once IpcHelper has setup db.
                // Note that once installer is set to setup app data base directory and db folder in secure directory,
                // with all necessary access permissions, we can remove this step.
                var protectedDataWrapper = servicePrvd.GetService<IProtectedDataWrapper>();
                if (!protectedDataWrapper.ProtectedDataDisabled)
                {
                    fileSysAccessCtrl.RestrictAccessPermission(pathHelper.InstallPath);
                }
                // Path.Combine with a single argument returns that path unchanged. The data and
                // log folders are restricted whether or not data protection is enabled, while the
                // install path is restricted only when it is enabled.
                fileSysAccessCtrl.RestrictAccessPermission(Path.Combine(pathHelper.AgentCommonDataPath));
                fileSysAccessCtrl.RestrictAccessPermission(Path.Combine(pathHelper.AgentLogsPath));
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error restricting file system access");
                // Any failure, including a null IProtectedDataWrapper from the container, ends
                // here and returns false; the method never throws to its caller.
                return false;
            }
            return true;
        });

        /// <summary>
        /// Deletes the directories C:\Windows\System32\%PROGRAMDATA%\Lanvaren and C:\Windows\SysWOW64\%PROGRAMDATA%\Lanvaren
        /// If these paths exist, that is a result of a bug, and we must clean these paths.
        /// </summary>
        public void CleanBadLoggingFolders(IFileSystemWrapper fileSystemWrapper)
        {
            // Each listed folder is deleted only when it exists, together with everything inside
            // it. A failure on one folder is logged as a warning and does not stop the other
            // folder from being checked.
            logger.LogInformation("Checking for an cleaning bad log folders");

            // bad dirs from a bug
            var folders = new[]
            {
                Path.Combine(Environment.SystemDirectory, @"%PROGRAMDATA%\Lanvaren").Replace("system32", "Sysnative"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"SysWOW64\%PROGRAMDATA%\Lanvaren")
            };

            // The first path rewrites system32 to Sysnative, which lets a 32-bit process reach the
            // real 64-bit system folder past WOW64 redirection. String.Replace is case-sensitive,
            // so only a lowercase system32 segment is rewritten.
            foreach (var badDir in folders.Where(badDir => fileSystemWrapper.IsDirectoryExists(badDir)))
            {
                logger.LogInformation("Bad log folder exists. Will delete: {badDir}", badDir);
                try
                {
                    fileSystemWrapper.DeleteDirectory(badDir, true);

                    // The parent is the literal %PROGRAMDATA% folder. It is removed, without the
                    // recursive flag, only when it has no subdirectories left after the bad folder
                    // is deleted.
                    var parentDir = Path.GetDirectoryName(badDir);
                    if (fileSystemWrapper.GetDirectories(parentDir).Length == 0)
                    {
                        fileSystemWrapper.DeleteDirectory(parentDir);
                    }
                }
                catch (Exception e)
                {
                    logger.LogWarning(e, "Exception while attempting to delete bad logging folder: {badDir}", badDir);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Setup steps run in a fixed order, because later steps use fields that earlier ones
        /// resolve. Any exception aborts the remaining steps, including the tray start, and is
        /// logged together with its inner exception.
        /// </summary>
        private async Task AgentSetupAsync(string[] args)
        {
            IWebProxyAsync proxyAsync = null;
            try
            {
                Win32Diagnostic.HandlingCondition(new List<Type> { typeof(IArgumentHelper), typeof(IEnrollmentStatusManager) });

                // Phase 1 must come first: argument processing below uses argumentHelper,
                // FeatureHelper and RegistryManager, all of which are resolved here.
                InstantiateCoreServiceObjectsPhase1();

                await ProcessStartupArgumentAsync(args).ConfigureAwait(false);

                logger.LogInformation("TaskScheduler - running from account: {WindowsIdentity}", WindowsIdentity.GetCurrent()?.Name);

                // The auto-load list is filled before any context event is raised, because
                // UpdateAgentContextAsync reads it to decide which services to create.
                PopulateAutoLoadServices();

                SetupCertificateValidationForDsm();

                proxyAsync = serviceProvider.GetService<IWebProxyAsync>();
                // When no IWebProxyAsync is registered, a completed task is awaited instead, so a
                // missing proxy does not block setup.
                await (proxyAsync?.InitializeAsync() ?? Task.CompletedTask).ConfigureAwait(false);

                InstantiateDatabaseObjects();

                InitializeHubWebProxy(proxyAsync);

                var isMigrationSuccess = await ExecuteMigration().ConfigureAwait(false);

                ExecuteReSyncTime();

                UpdateHubAgentStatus();

                InstantiateCoreServiceObjectsPhase2();

                // Database initialization runs on the thread pool while ExecuteInitializationTasks
                // runs on this thread. It is awaited before enrollment, which needs the database.
                var databaseInitializationTask = Task.Run(async () => await InitializeDatabaseAsync(), cancellation.Token);

                ExecuteInitializationTasks();

                await databaseInitializationTask.ConfigureAwait(false);

                await PerformEnrollmentBusinessAsync().ConfigureAwait(false);

                ExecuteBusinessHandlers();
                // The protection-only steps run only when migration succeeded and the enrollment
                // status manager reports Win32Protection; otherwise setup goes straight to the
                // tray start.
                if (isMigrationSuccess && await AgentBehaviourAsync().ConfigureAwait(false) == AgentBehaviourType.Win32Protection)
                {
                    ClearBiosPasswordStatus();

                    await Helper.MoveBadIdentityRegistryKeyAsync().ConfigureAwait(false);

                    WaitForEnrollmentOrTimeout(600000);

                    InitializeServices();
                }
                // Runs on both branches above: its five-second delay and proxy refresh are the
                // last step of setup.
                await StartTrayAppAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "GetWorkProcess");
                // Only the first level of inner exception is logged; deeper nested exceptions are
                // not written separately.
                if (ex.InnerException != null) logger.LogError(ex.InnerException, "GetWorkProcess.InnerException");
            }
            finally
            {
                (proxyAsync as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when the migration handler reports success. A false result, an
        /// exception or a handler missing from the container all return false.
        /// </summary>
        private async Task<bool> MigrateDatAsync()
        {
            try
            {
                var migrationHandler = serviceProvider.GetService<EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.IMigrateDataHandler>();
                logger.LogInformation("Trying migration");
                if (!await migrationHandler.MigrateAsync().ConfigureAwait(false))
                {
                    logger.LogError("Failed to migrate DB.");
                    return false;
                }
                logger.LogInformation("Migration completed.");
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to migrate DB.");
            }
            return false;
        }

        private async Task PerformEnrollmentBusinessAsync()
        {
            bool isAgentInitialized;
            // Whether to defer is decided once, before any enrollment check, and the same value
            // drives both the resilience watcher and the early return below.
            var shouldDefer = await deferredEnrollmentHelper.ShouldDeferEnrollAsync(true).ConfigureAwait(false);

            if (!await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false))
            {
                logger.LogInformation("Not already enrolled/registered.");
                // The resilience watcher starts only for a device that is not yet initialized and
                // either uses External enrollment or defers. It is not awaited and keeps polling
                // in the background.
                if (await EnrollmentHandler.GetEnrollmentTypeAsync().ConfigureAwait(false) == EnrollmentType.External || shouldDefer)
                {
                    logger.LogInformation("Resilience - Watcher started for Enrollment.");
                    EnrollmentResilienceAsync(shouldDefer).Forget();
                }               
            }
            else
            {
                // If we're already initialized, update the shortcut as we didn't update the enrollment flag on this upgrade.
                Helper.ReplaceNativeEnrollmentShortcut();
            }
            
            // The waiter is started whether or not the device is enrolled, so a later Set from any
            // path, including the resilience loop, triggers OnAgentEnrolledAsync exactly once for
            // this waiter.
            if (agentBusinessInitializationTask.IsCompleted)
            {
                agentBusinessInitializationTask = Task.Run(async () =>
                {
                    try
                    {
                        logger.LogInformation("Waiting for Agent Initialization.");
                        // The wait ends either when the event is set, returning true, or when the
                        // service token is cancelled. Only a true result runs the enrolled
                        // start-up.
                        var result = await AgentEnrolledEvent.WaitOneAsync(cancellation.Token).ConfigureAwait(false);
                        if (result)
                        {
                            logger.LogInformation("Agent Initialized/Enrolled.");
                            await OnAgentEnrolledAsync().ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error calling OnAgentEnrolledAsync or waiting for agent enrolled.");
                    }
                });
            }

            // When deferring, no fresh enrollment is attempted here. The event is then set only by
            // the resilience loop once the device becomes initialized.
            if (shouldDefer)
            {
                logger.LogInformation("Defer Enrollment Feature is enabled. Skipping Enrollment.");
                return;
            }

            // Initialization is read again because it may have changed since the first check. For
            // example, when it is still false and HandleFreshEnrollmentAsync returns true, the
            // event is set and the waiter above runs the enrolled start-up.
            isAgentInitialized = await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false);
            if (!isAgentInitialized)
            {
                isAgentInitialized = await EnrollmentHandler.HandleFreshEnrollmentAsync().ConfigureAwait(false);
            }
            if (isAgentInitialized)
            {
                logger.LogInformation("AgentEnrolledEvent set.");
                AgentEnrolledEvent.Set();
            }
        }

        /// <summary>
        /// Sets up the callback method called on network address changes.
        /// </summary>
        private void RegisterForNetworkChanged()
        {
            // Each handler is detached before being attached, so calling this method more than
            // once leaves a single subscription per event. Removing a handler that was never
            // attached is a no-op for C# events.
            try
            {
                NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
            }
            catch (Exception)
            {
                // ignored, static void
            }

            try
            {
                pcRefresh.PcRefreshSuccessEvent -= OnPcRefreshSuccessEvent;
                pcRefresh.PcRefreshReinitializeEvent -= OnPcRefreshReinitializeEvent;
                pcRefresh.PcRefreshReinitializeEvent -= OnPcRefreshReinitializeEvent;
            }
            catch (Exception)
            {
                // ignored, static void
            }

            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
            pcRefresh.PcRefreshSuccessEvent += OnPcRefreshSuccessEvent;
            pcRefresh.PcRefreshReinitializeEvent += OnPcRefreshReinitializeEvent;
        }

        private void PopulateAutoLoadServices()
        {
            // List order is instantiation order within a single event, because
            // UpdateAgentContextAsync walks it by index. Entries that depend on others, such as
            // the IPC providers, must follow what they depend on.
            autoLoadServices.Add(typeof(IBaselineScheduler));

            autoLoadServices.Add(typeof(IProfileStatusMigrationScheduler));

            autoLoadServices.Add(typeof(ExternalAppsScheduler), Win32AgentEvent.Initialize_EnrolledStartup);

            autoLoadServices.Add(typeof(OnboardingSampleReportingScheduler), Win32AgentEvent.Initialize_EnrolledStartup);

            autoLoadServices.Add(typeof(UserStatusMigrationScheduler));

            autoLoadServices.Add(typeof(IDsmOrchestrator), Win32AgentEvent.Initialize_EnrolledStartup);

            //EventLog Publisher
            autoLoadServices.Add(typeof(IEventLogPublisher));

            // IpcHelper is dependent on HostCommunicationHandler which IpcMessageHandler is dependent on
            autoLoadServices.Add(typeof(IHostCommunicationHandler), Win32AgentEvent.Initialize_Setup);
            autoLoadServices.Add(typeof(IIpcMessageProvider), Win32AgentEvent.Initialize_Setup);
            autoLoadServices.Add(typeof(IIpcSecureMessageProvider), Win32AgentEvent.Initialize_Setup);

            autoLoadServices.Add(typeof(ISampleSchedulerBusiness));

            autoLoadServices.Add(typeof(ISyncMessageRequestObserver));

            autoLoadServices.Add(typeof(DeploymentStatusFlusher));

            autoLoadServices.Add(typeof(DeemHealthMonitorStartup));

            autoLoadServices.Add(typeof(OverrideCreationAsyncObserver));

            autoLoadServices.Add(typeof(IBiosPasswordFacade));

            autoLoadServices.Add(typeof(IDeviceSensorFacade));

            autoLoadServices.Add(typeof(EncryptHelperStartup));
            
            autoLoadServices.Add(typeof(IHandleReassignment));
            
            autoLoadServices.Add(typeof(BitsAdminProxyConfigurationStartup), Win32AgentEvent.Initialize_Setup);

            autoLoadServices.Add(typeof(DeviceSensorFacadeStartup));
            autoLoadServices.Add(typeof(BiosPasswordFacadeStartup));
            autoLoadServices.Add(typeof(LocalEnforcementHandlerStartup));
            autoLoadServices.Add(typeof(SampleSchedulerBusinessStartup));
            autoLoadServices.Add(typeof(UpdateManagerStartup));
            autoLoadServices.Add(typeof(ReassignmentHandlerStartup), Win32AgentEvent.Initialize_EnrolledStartup);

            autoLoadServices.Add(typeof(IReassignmentResilienceHandler), Win32AgentEvent.Initialize_EnrolledStartup);
            autoLoadServices.Add(typeof(PostDeviceReassignmentActions), Win32AgentEvent.EnrollmentStateSuccessReassignment);
            autoLoadServices.Add(typeof(AutoStepUpEnrollmentStartup));
            autoLoadServices.Add(typeof(EnrollmentResilienceBusinessStartup));

            autoLoadServices.Add(typeof(EvaluateRebootStartup));
            autoLoadServices.Add(typeof(ClientCommunicationHandlerStartup), Win32AgentEvent.Initialize_SetupComplete);

            autoLoadServices.Add(typeof(ResourceMigrationOperations), Win32AgentEvent.Initialize_Setup);
            autoLoadServices.Add(typeof(PendingAgentSettingsMonitor));

            // SFD migration and cleanup service
            autoLoadServices.Add(typeof(SfdMigrationAndCleanupServiceStartUp));

            autoLoadServices.Add(typeof(LogsMigrationStartUp));

            //Sfd app status sample boardcast for Win32 agent
            autoLoadServices.Add(typeof(SfdAgentSampleReportingScheduler), Win32AgentEvent.Initialize_EnrolledStartup);

            // With the HeadlessUi flag set, the method returns before the UI handler is added, so
            // that entry must stay last to be the only one skipped.
            if (FeatureHelper.GetFeatureKeyValue("HeadlessUi", defaultValue: false))
            {
                logger.LogInformation("Headless UI mode is enabled. Preventing UI setup.");
                return;
            }

            autoLoadServices.Add(typeof(UiInitializationHandlerStartup), Win32AgentEvent.UiHostChanged);
        }

        private async Task ProcessStartupArgumentAsync(string[] args)
        {
            // A null or empty argument array skips all parsing and only logs.
            if (args?.Length > 0)
            {
                // Windows have security check to avoid tempering registry from service command line startup using quotes. That all
                // data following quote is ignored as suspicious parameter. For example LanvaRen MDM luid will be ignored. As quote is
                // missing at the beginning of registry key from where OEM services are set and retrieved.
                // Hence registry key's data looks like %ProgramFiles%\LanvaRen\AwlServiceAgent.exe "encrypted_string" 
                // To circumvent it, all arguments are encrypted and base64 encoded before setting up in registry key.
                //Hence decryption is required to extract arguments.
                var startUpArgument = argumentHelper.DecryptServiceArguments(args[0]);

                // Only the first argument is decrypted and parsed; any further arguments are
                // ignored.
                var commandLineArguments = argumentHelper.ProcessCommandLineArguments(startUpArgument);

                UpdateRegistryForDeferEnrollment(commandLineArguments);

                // Check for the service argument IsUpgrade. If present, stamp it on the database. 
                // Will be read by management console state machine.
                if (commandLineArguments.TryGetValue("isupgrade", out var isUpgradeString))
                {
                    // When parsing fails, isUpgrade keeps the enum's default value. Execution
                    // still continues to the comparison below, which then logs it as an unknown
                    // startup type unless that default is Upgrade or Installation.
                    if (!Enum.TryParse(isUpgradeString, out ServiceStartupType isUpgrade))
                    {
                        logger.LogWarning("Failed to parse IsUpgrade service parameter: {isUpgradeString}", isUpgradeString);
                    }

                    // Arguments are persisted only for Upgrade or Installation starts; any other
                    // parsed value is logged and not saved.
                    if (isUpgrade == ServiceStartupType.Upgrade || isUpgrade == ServiceStartupType.Installation)
                    {
                        logger.LogInformation("Save arguments for {serviceStartup}", isUpgrade.ToString());
                        await argumentHelper.SaveArgumentToDatabaseAsync(commandLineArguments).ConfigureAwait(false);
                    }
                    else
                    {
                        logger.LogInformation("Unknown startup type: {serviceStartup}", isUpgrade);
                    }
                }
                else
                {
                    logger.LogWarning("IsUpgrade service start parameter not found");
                }
            }
            else
            {
                // If in the worst emergency, agent fails to connect to LanvaRen, and no UEM agent (i.e. No MDM luid available),
                // user can manually run the Service with startup argument, cid=groupId, username=gid,password=agentPassword,targetservicedomain=yourDomain and serviceUrl=lanvaRenDomain. 
                // Null check supports that scenario. Note this will be acceptable when the enrollment hasn't been started. 
                // DRANERIO service startup will always include arguments. 
                logger.LogInformation("No startup arguments.");
            }
        }

        private void UpdateRegistryForDeferEnrollment(Dictionary<string, string> commandLineArguments)
        {
            if (commandLineArguments.TryGetValue("deferenrollment", out var deferEnrollmentValue))
            {
                // Convert.ToString on a bool yields True or False, so lowercasing stores the flag
                // as true or false. For example, a value that IsSet treats as set becomes the
                // string true.
                var parameterValue = Convert.ToString(deferEnrollmentValue.IsSet()).ToLowerInvariant();
                FeatureHelper.SetFeatureKeyValue("DeferEnrollmentFeatureFlag", parameterValue);

                // The opened subkey is disposed by the using block, and the named value is deleted
                // through RegistryManager whenever the defer argument is present.
                using (RegistryManager.OpenSubKey(@"SOFTWARE\LANVAREN", true))
                {
                    RegistryManager.DeleteValue(@"SOFTWARE\LANVAREN", "awmdm", false);
                }
            }
        }

        private void InstantiateCoreServiceObjectsPhase1()
        {
            // Every field in this phase uses a null check or ??=, so running the phase again keeps
            // the instances already resolved rather than replacing them.
            if (hubAgentStatus is null)
            {
                hubAgentStatus = serviceProvider.GetService<IHubAgentStatus>();
            }

            // The starting status is set before any other service is resolved, so status readers
            // see ServiceStarting during the rest of setup.
            hubAgentStatus.SetStatus(HubAgentStatusType.ServiceStarting);

            RegistryManager ??= serviceProvider.GetService<IRegistryManager>();
            logger.LogInformation("{RegistryManager} initialized.", nameof(RegistryManager));

            FileSystemWrapper ??= serviceProvider.GetService<IFileSystemWrapper>();
            logger.LogInformation("{FileSystemWrapper} initialized.", nameof(FileSystemWrapper));

            fileSystemAccessController ??= serviceProvider.GetService<IFileSystemAccessController>();
            logger.LogInformation("{fileSystemAccessController} initialized.", nameof(fileSystemAccessController));

            FeatureHelper ??= serviceProvider.GetService<IFeatureHelper>();
            logger.LogInformation("{FeatureHelper} initialized.", nameof(FeatureHelper));

            UnifiedHelper ??= serviceProvider.GetService<IUnifiedHelper>();
            logger.LogInformation("{UnifiedHelper} initialized.", nameof(UnifiedHelper));

            databaseInitializationHandler ??= serviceProvider.GetService<IDatabaseInitializationHandler>();
            logger.LogInformation("{databaseInitializationHandler} initialized.", nameof(databaseInitializationHandler));

            Helper ??= serviceProvider.GetService<IHelper>();
            logger.LogInformation("{Helper} initialized.", nameof(Helper));

            UnifiedHandler ??= serviceProvider.GetService<IUnifiedHandler>();
            logger.LogInformation("{UnifiedHandler} initialized.", nameof(UnifiedHandler));

            pcRefresh ??= serviceProvider.GetService<IPcRefresh>();
            logger.LogInformation("{className} initialized.", nameof(pcRefresh));

            argumentHelper ??= serviceProvider.GetService<IArgumentHelper>();
            logger.LogInformation("{argumentHelper} initialized.", nameof(argumentHelper));
        }

        /// <summary>
        /// Both fields are normally already set by phase 1, so here they are resolved again only if
        /// phase 1 left them null.
        /// </summary>
        private void InstantiateDatabaseObjects()
        {
            databaseInitializationHandler ??= serviceProvider.GetService<IDatabaseInitializationHandler>();
            logger.LogInformation("{databaseInitializationHandler} initialized.", nameof(databaseInitializationHandler));

            argumentHelper ??= serviceProvider.GetService<IArgumentHelper>();
            logger.LogInformation("{argumentHelper} initialized.", nameof(argumentHelper));
        }

        private void InstantiateCoreServiceObjectsPhase2()
        {
            timerTask ??= serviceProvider.GetService<ITimerTask>();

            IpcHelper ??= serviceProvider.GetService<IIpcHelper>();

            NetworkHelper ??= serviceProvider.GetService<INetworkHelper>();

            AgentSettingBusiness ??= serviceProvider.GetService<IAgentSettingBusiness>();

            // The secure IPC handler is attached only when the provider is first resolved, so the
            // stop-service handler is never subscribed twice.
            if (ipcSecureMessageProvider == null)
            {
                ipcSecureMessageProvider = serviceProvider.GetService<IIpcSecureMessageProvider>();
                ipcSecureMessageProvider.OnMessageAsync += OnSecureIpcMessageAsync;
            }
            // Unlike the other fields, pcRefresh is resolved again without a null check, so it
            // replaces the instance from phase 1. RegisterForNetworkChanged subscribes to
            // whichever instance is held when it runs.
            pcRefresh = serviceProvider.GetService<IPcRefresh>();
        }

        private Task<IpcResponse> OnSecureIpcMessageAsync(IpcEntity inputEntity, CancellationToken cancellation)
        {
            // Only a StopService message whose request object renders as the text StopService is
            // handled. Every other message gets a null response from this handler.
            if (inputEntity.IpcTypes == IpcTypes.StopService &&
                inputEntity.RequestObject?.ToString()?.Equals("StopService") == true)
            {
                logger.LogInformation("Handling Stop Service Command message.");
                // OnStop is queued on the thread pool so the Success response can be returned
                // before shutdown starts. If the given token is already cancelled, Task.Run does
                // not run OnStop.
                Task.Run(OnStop, cancellation).Forget();
                return Task.FromResult(new IpcResponse { Response = "Success" });
            }
            return Task.FromResult((IpcResponse)null);
        }

        private void InstantiateBusinessServiceObjects()
        {
            // The communication handler is started outside the try below, and
            // InitializeCommunicationHandler catches its own errors.
            InitializeCommunicationHandler();

            try
            {
                setFlagsOnTsStartup.SetGDPRFlagForCurrentUserAfterUpgradeAsync();

                // The completion handlers are attached only on first resolution, so calling this
                // method again does not double-subscribe them.
                if (HandleReassignment == null)
                {
                    HandleReassignment = serviceProvider.GetService<IHandleReassignment>();
                    HandleReassignment.ReassignmentComplete += OnReassignmentComplete;
                }

                if (deviceReassignmentResilienceHandler == null)
                {
                    deviceReassignmentResilienceHandler = serviceProvider.GetService<IReassignmentResilienceHandler>();
                    deviceReassignmentResilienceHandler.OnComplete += OnDeviceReassignmentComplete;
                }

                ConfigRegistryOverride ??= serviceProvider.GetService<IOverrideConfig>();

                ProxyHandler ??= serviceProvider.GetService<IProxyHelper>();

                // uiInitializationHandler is resolved on every call, unlike the ??= fields around
                // it, so each call replaces the held instance.
                uiInitializationHandler = serviceProvider.GetService<IInitializeUserInterface>();

                EnrollmentHandler ??= serviceProvider.GetService<IHandleEnrollment>();

                EnrollmentResilienceBusiness ??= serviceProvider.GetService<IEnrollmentResilienceBusiness>();

                ThirdPartyRemoteManagementRegistrationHandler ??= serviceProvider.GetService<IThirdPartyRemoteManagementRegistrationHandler>();

                EvaluateReboot ??= serviceProvider.GetService<IEvaluateReboot>();

                googleEvIntegration ??= serviceProvider.GetService<IHandleGoogleEvIntegration>();

                hmacAutoRecoveryHandler ??= serviceProvider.GetService<IHmacAutoRecoveryHandler>();

                enrollmentStatusManager ??= serviceProvider.GetService<IEnrollmentStatusManager>();

                localEnforcementHandler ??= serviceProvider.GetService<LocalEnforcementHandler>();

                productProvisioningScheduler ??= serviceProvider.GetService<ProductProvisioningScheduler>();

                deferredEnrollmentHelper ??= serviceProvider.GetService<IDeferredEnrollmentHelper>();

                encryptHelper ??= serviceProvider.GetService<IEncryptHelper>();


            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error instantiating business service objects.");
            }
            // These run after the catch, so a failure partway through resolving the services above
            // still registers the setting handlers and workflow components. Any fields not yet
            // resolved stay null.
            RegisterAgentSettingChangeHandlers();
            InitializeWorkflowComponents();
        }

        /// <summary>
        /// Instantiates and initializes workflow-related components.
        /// </summary>
        private void InitializeWorkflowComponents()
        {
            try
            {
                workflowEventTriggerManager = serviceProvider.GetService<IWorkflowEventTriggerManager>();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error initializing workflow components.");
            }
        }

        /// <summary>
        /// Registers agent setting change handlers
        /// </summary>
        private void RegisterAgentSettingChangeHandlers()
        {
            // Handlers are added to a shared singleton observer, and two of them are resolved from
            // the container by a name key. A failure to resolve or add any of them is logged and
            // skips the remaining additions.
            try
            {
                var awServerPreferenceChangedHandler = new AwServerVersionChangedHandler(Helper, FeatureHelper, serviceProvider.GetRequiredService<ILogger<AwServerVersionChangedHandler>>());
                AgentSettingChangedObserver.Instance.AddAgentSettingChangedHandler(awServerPreferenceChangedHandler);
                AgentSettingChangedObserver.Instance.AddAgentSettingChangedHandler(serviceProvider.GetService<IAgentSettingsChangedHandler>(nameof(WorkflowStepStatusScheduleChangedHandler)));
                AgentSettingChangedObserver.Instance.AddAgentSettingChangedHandler(serviceProvider.GetService<IAgentSettingsChangedHandler>(nameof(DsmSyncScheduleChangedHandler)));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error registering agent setting change handlers.");
            }
        }

        private void InitializeCommunicationHandler()
        {
            try
            {
                // The handler is resolved once; StartAsync is not awaited and is tied to the
                // service token.
                handleCommunication ??= serviceProvider.GetService<IHandleCommunication>();
                handleCommunication.StartAsync(cancellation.Token).Forget();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error initializing communication handler.");
            }
        }

        /// <summary>
        /// Async void event handler: a failed reassignment does nothing, and a successful one first
        /// resets the business services and then restarts them with reassignment set. Errors in
        /// either step are logged here because nothing else can observe them.
        /// </summary>
        private async void OnReassignmentComplete(bool success)
        {
            if (success)
            {
                try
                {
                    await ResetBusinessThreadsAsync().ConfigureAwait(false);
                    await StartBusinessThreadsAsync(reassignment: true).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Exception starting business threads.");
                }
            }
        }

        /// <summary>
        /// The device reassignment resilience path always counts as a success and reuses the same
        /// reset and restart sequence.
        /// </summary>
        private void OnDeviceReassignmentComplete()
        {
            OnReassignmentComplete(true);
        }

        /// <summary>
        /// The device time is resynchronized only when the ReSyncTime feature is enabled. Any
        /// failure is logged and swallowed.
        /// </summary>
        private async Task ReSyncTimeAsync()
        {
            try
            {
                if (await FeatureHelper.IsFeatureEnabledAsync("ReSyncTime").ConfigureAwait(false))
                {
                    logger.LogInformation("Syncing Device Time");
                    var dateHandler = serviceProvider.GetService<IHandleDateTime>();
                    await dateHandler.ReSyncDeviceTimeAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                logger.LogError("{Method} {Exception}", nameof(ReSyncTimeAsync), e);
            }
        }

        /// <summary>
        ///     Agent Enrolled Async: the enrolled start-up and the modules (the update manager starts on it) come before
        ///     the business threads, which the services they load wait for.
        /// </summary>
        private async Task OnAgentEnrolledAsync()
        {
            await UpdateAgentContextAsync(Win32AgentEvent.Initialize_EnrolledStartup).ConfigureAwait(false);
            await UpdateAgentContextAsync(Win32AgentEvent.ModuleRegistered).ConfigureAwait(false);
            await StartBusinessThreadsAsync(reassignment: false).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts the business threads at service start.
        /// </summary>
        private async Task StartBusinessThreadsAsync(bool reassignment)
        {
            try
            {
                // Restart sequence: provisioning is aborted, any running delayed start is
                // cancelled and awaited, provisioning is restarted, the queued-job listener is
                // started if idle, the StartBusinessThreads event is started, and finally new
                // delayed protection tasks are launched when this is a fresh start or a
                // Win32Protection device.
                logger.LogInformation("StartBusinessThreads({name}: {reassignment}", nameof(reassignment), reassignment);

                var tasks = new List<Task>();
                productProvisioningScheduler.Abort();

                // A delayed start still in progress is cancelled through businsessCancellation and
                // awaited, so the old and new delayed tasks never run together.
                if (!delayedStartTask.IsCompleted)
                {
                    businsessCancellation.Cancel();
                    await delayedStartTask.ConfigureAwait(false);
                    if (cancellation.IsCancellationRequested)
                    {
                        return; // Agent was link to a new group.
                    }

                    // The replacement source is created only after the old delayed task has
                    // finished, so that task never sees the new token.
                    businsessCancellation = new CancellationTokenSource();
                }

                if (reassignment)
                {
                    // On reassignment, the user is marked as identified and non-service agent
                    // processes are stopped before provisioning restarts.
                    await UnifiedHelper.SetIsEnrollmentUserIdentifiedAsync(true).ConfigureAwait(false);
                    await serviceProvider.GetService<IStopAgentHelper>().StopAgentNonServicesAsync(false).ConfigureAwait(false);
                }

                productProvisioningScheduler.Start(cancellation.Token);

                // The queued-job listener is started only on a fresh start and only when no
                // listener is already running, because it lives until the service token is
                // cancelled.
                if (!reassignment && triggerQueuedJobs.IsCompleted)
                {
                    var queueActionHelper = serviceProvider.GetService<IQueueActionHelper>();
                    logger.LogInformation("Starting queued action jobs.");
                    triggerQueuedJobs = queueActionHelper.StartJobQueueListenerAsync(cancellation.Token);
                }

                tasks.Add(UpdateAgentContextAsync(Win32AgentEvent.Initialize_StartBusinessThreads, reassignment));

                // A fresh start always launches the delayed tasks. On reassignment they launch
                // only when the agent behaviour is Win32Protection; for example, a reassigned
                // laptop device skips them.
                var isAdminMode = !reassignment;
                if (!isAdminMode)
                {
                    isAdminMode = await UnifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.Win32Protection;
                }
                if (isAdminMode)
                {
                    // Start delayed protection agent tasks
                    delayedStartTask = ExecuteDelayedProtectionAgentTasksAsync(reassignment);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error re-starting business threads.");
            }
        }

        private async Task EnrollmentResilienceAsync(bool shouldDeferEnroll)
        {
            try
            {
                EnrollmentResilienceScheduler ??= serviceProvider.GetService<IEnrollmentResilienceScheduler>();
                // Seeding and scheduling the resilience queue action happen only when enrollment
                // is not deferred; a deferred run goes straight to polling.
                if (!shouldDeferEnroll)
                {
                    await EnrollmentResilienceBusiness.SeedEnrollmentResilienceDeviceQueueActionAsync().ConfigureAwait(false);
                    EnrollmentResilienceScheduler ??= serviceProvider.GetService<IEnrollmentResilienceScheduler>();
                    if (await EnrollmentResilienceBusiness.CheckEnrollmentResilienceDeviceQueueActionExistsAsync().ConfigureAwait(false))
                    {
                        Log.Logger.LogInformation("Found Device Action Queue for Enrollment Resilience");
                        await EnrollmentResilienceScheduler.ScheduleEnrollmentResilienceAsync(EventType.EnrollmentResilienceResync).ConfigureAwait(false);
                    }
                }
                while (!cancellation.IsCancellationRequested)
                {
                    // Picks the first resilience job whose execution time is already in the past,
                    // by DateTime.Compare returning a value below zero.
                    var jobEvent = eventManager.GetAllJobFromEventManger().FirstOrDefault(list => list.JobType == JobType.EnrollmentResilience && DateTime.Compare(list.ExecutionTime, DateTime.Now) < 0);
                    // A due job is run, without awaiting it, only while the device is still not
                    // initialized.
                    if (jobEvent is not null && !await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false))
                    {
                        EnrollmentResilienceScheduler.ExecuteEnrollmentResilienceAsync(jobEvent.EventType).Forget();
                    }
                    // Once initialized, the loop sets AgentEnrolledEvent and exits, which releases
                    // the waiter started in PerformEnrollmentBusinessAsync.
                    if (await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false))
                    {
                        Log.Logger.LogInformation("Agent is Initialized. Stopping enrollment resilience. setting AgentEnrolledEvent.");
                        AgentEnrolledEvent.Set();
                        break;
                    }
                    // Polls every 10000 ms (10 s). Cancelling the service token makes this delay
                    // throw, which leaves the loop through the catch below and is logged.
                    await Task.Delay(10000, cancellation.Token).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "EnrollmentResilience task exception.");
            }
        }

        /// <summary>
        /// Any failure, including a baseline business missing from the container, is logged and not
        /// rethrown, since callers do not await this task.
        /// </summary>
        private async Task ClearBaselinesAsync()
        {
            try
            {
                await serviceProvider.GetService<IBaselineSchedulerBusiness>().ClearBaselinesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(ClearBaselinesAsync));
            }
        }

        /// <summary>
        /// Gives back a task that is complete when any of the argument tokens is cancelled.
        /// </summary>
        private Task WaitUntilCancelledAsync(params CancellationToken[] cancellationTokens)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var token in cancellationTokens)
                {
                    // A delay of -1 never elapses on its own, so each task completes only when its
                    // token is cancelled. A token that is already cancelled yields an
                    // already-cancelled task.
                    tasks.Add(Task.Delay(-1, token));
                }

                // WhenAny completes successfully as soon as one task ends, even a cancelled one,
                // so awaiting the result does not throw on cancellation.
                return Task.WhenAny(tasks);
            }
            catch (Exception e)
            {
                logger.LogInformation(e, "Cancellation triggered");
            }

            // An empty token list makes Task.WhenAny throw, and any failure lands here and returns
            // a completed task, so callers continue at once.
            return Task.CompletedTask;
        }

        private async Task ExecuteDelayedProtectionAgentTasksAsync(bool reassignment)
        {
            try
            {
                var tasks = new List<Task>();
                // The same delay is held in milliseconds for the timer and in seconds for the log:
                // 20000 ms is 20 s.
                var (delay, delaySeconds) = (20000, 20);
                logger.LogInformation("Delayed business tasks started. Delaying for {DelaySeconds} seconds.", delaySeconds);
                using (var delayTaskCancellation = new CancellationTokenSource(delay))
                {
                    // Waits until the 20-second timer fires, the service stops or the business
                    // threads are restarted, whichever comes first.
                    await WaitUntilCancelledAsync(delayTaskCancellation.Token, cancellation.Token, businsessCancellation.Token).ConfigureAwait(false);

                    // An unset timer token means the wait ended through the service or business
                    // token, so the tasks are skipped.
                    if (delayTaskCancellation.IsCancellationRequested == false)
                    {
                        logger.LogInformation("Business tasks canceled before started.");
                        return;
                    }

                    logger.LogInformation("Resuming.");
                    // The StartupDelayed event and the command loop run together; the command loop
                    // runs until a token is cancelled, so this await lasts as long as the loop.
                    tasks.Add(UpdateAgentContextAsync(Win32AgentEvent.Initialize_StartupDelayed, reassignment: reassignment));
                    tasks.Add(CheckForCommandsAsync());
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
            }
            catch (AggregateException ex)
            {
                foreach (var inner in ex.InnerExceptions)
                {
                    logger.LogError(inner, "Exception executing tasks.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception executing tasks.");
            }
        }

        private async Task UpdateAgentContextAsync(Win32AgentEvent agentEvent, bool reassignment = false)
        {
            // The behaviour is read when the event is raised; the Enrolled flag is filled in by
            // the overload below.
            var context = new Win32AgentContext
            {
                Event = agentEvent,
                AgentBehaviour = await AgentBehaviourAsync().ConfigureAwait(false),
                Reassignment = reassignment,
            };

            await UpdateAgentContextAsync(context);
        }

        private async Task UpdateAgentContextAsync(Win32AgentContext newContext)
        {
            try
            {
                logger.LogInformation("Handling: {Event}", newContext.Event);
                // Enrolled is recomputed for every event, so a context built before enrollment
                // still carries the current state when it is handled.
                newContext.Enrolled = await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false);

                for (var i = 0; i < autoLoadServices.Count; i++)
                {
                    (var type, var triggerEvent, var isLoaded) = autoLoadServices[i];
                    // Events ordered at or before Initialize_StartBusinessThreads create only the
                    // services registered for exactly that event. Any later event creates every
                    // service not yet loaded. For example, Initialize_Setup loads the IPC
                    // providers, while a session logon loads everything still pending.
                    if (newContext.Event <= Win32AgentEvent.Initialize_StartBusinessThreads && newContext.Event != triggerEvent)
                    {
                        continue;
                    }

                    if (isLoaded)
                    {
                        continue;
                    }

                    logger.LogInformation("Context Event: {Event}, Instantiating service: {Name}", newContext.Event, type.Name);
                    // The entry is marked loaded before GetService is called, so a failed resolve
                    // is not retried by later events. Replacing the entry at the same index keeps
                    // the loop counter valid.
                    autoLoadServices.RemoveAt(i);
                    autoLoadServices.Insert(i, new(type, triggerEvent, true));
                    try
                    {
                        serviceProvider.GetService(type);
                    }
                    catch (TypeLoadException e)
                    {
                        // Mono loads a class's field types here: a service whose fields name an assembly that isn't there is left out.
                        logger.LogError(e, "Context Event: {Event}, Could not instantiate service: {Name}", newContext.Event, type.Name);
                    }
                }

                var tasks = new List<Task>();

                // Subscribers to AgentContext and every OnWin32AgentEvent handler run at the same
                // time on the thread pool. This method completes only when all of them have
                // finished.
                tasks.Add(Task.Run(() => agentContextSubject.OnNext(newContext)));
                // GetInvocationList throws when no handler is subscribed, and the outer catch then
                // logs it, after services have already been loaded and the subject task has been
                // started.
                foreach (var handler in OnWin32AgentEvent.GetInvocationList())
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            await ((Task)handler.DynamicInvoke(newContext)).ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Exception handling: {event} by handler: {name}", newContext.Event, handler.GetType().Name);
                        }
                    }));
                }

                logger.LogInformation("Waiting for tasks to complete for: {Event}", newContext.Event);
                await Task.WhenAll(tasks).ConfigureAwait(false);
                logger.LogInformation("Tasks completed for: {Event}", newContext.Event);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception handling: {Event}", newContext.Event);
            }
        }
        
        private async Task ResetBusinessThreadsAsync()
        {
            try
            {
                var resetTasks = new List<Task>();
                // Static delegates have a null Target and are filtered out, because each task
                // reads the target's type name for logging.
                foreach (var handler in ResetBusinessThreads.GetInvocationList().Where(h => h.Target != null))
                {
                    resetTasks.Add(Task.Run(async () =>
                    {
                        string handlerInstance = null;
                        try
                        {
                            handlerInstance = handler.Target.GetType().Name;
                            logger.LogInformation("Invoking business reset event for {handler}", handlerInstance);
                            // Each handler must return a Task; the failure of one handler is
                            // logged and does not stop the others.
                            await ((Task)handler.DynamicInvoke()).ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Exception while handling business reset event by {handler}", handlerInstance);
                        }
                    }));
                }

                logger.LogInformation("Waiting for business services to reset.");
                await Task.WhenAll(resetTasks).ConfigureAwait(false);
                logger.LogInformation("Business services reset successful.");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while resetting business services.");
            }
        }

        private async Task CheckForCommandsAsync()
        {
            try
            {
                await AgentSettingBusiness.GetSettingsAsync("Win32DataSampleInterval").ConfigureAwait(false);
                // Reads Win32DataSampleInterval with a default of 360. A zero or negative value is
                // replaced by 360, so the interval is always positive.
                var commandInterval = await AgentSettingBusiness.GetSettingAsync("Win32DataSampleInterval", 360).ConfigureAwait(false);
                commandInterval = commandInterval > 0 ? commandInterval : 360;
                // The behaviour is read once before the loop, so a change during the loop is seen
                // only after the business threads restart.
                var agentBehaviour = await AgentBehaviourAsync().ConfigureAwait(false);
                logger.LogInformation("Check for Commands. Agent behavior - {agentBehaviour} Command Interval {commandInterval}", agentBehaviour, commandInterval);
                // Each pass runs the behaviour-dependent refreshes, starts the command processor,
                // resets the service recovery settings and checks IPC, then waits one interval.
                // Cancelling either the service or the business token ends the loop after the
                // current wait.
                while (!cancellation.IsCancellationRequested && !businsessCancellation.IsCancellationRequested)
                {
                    if (agentBehaviour.IsWindows10Behavior())
                    {
                        await ProxyHandler.RefreshRegistryProxyAsync().ConfigureAwait(false);
                    }

                    // Laptop devices skip the resource-id sync; every other behaviour runs it on
                    // each pass.
                    if (agentBehaviour != AgentBehaviourType.WindowsLaptopDevice)
                    {
                        await googleEvIntegration.SyncGoogleEvResourceIdsAsync(false).ConfigureAwait(false);
                    }

                    // start dranerio process
                    Helper.StartProcessHidden(Helper.GetCommandProcesserPath());
                    DRANERIOClient.Run();
                    SetServiceProperties();
                    await IpcHelper.CheckAndStartIpcAsync().ConfigureAwait(false);

                    // The interval is in minutes: 60000 times the default 360 gives 21,600,000 ms,
                    // which is six hours. The product fits in an int only for intervals up to
                    // 35791 minutes.
                    using (var delayTaskCancellation = new CancellationTokenSource(60000 * commandInterval))
                    {
                        await WaitUntilCancelledAsync(delayTaskCancellation.Token, cancellation.Token, businsessCancellation.Token).ConfigureAwait(false);
                        // The compliance check runs only when the full interval elapsed and the
                        // service is not stopping. A business-token cancellation skips it and then
                        // ends the loop.
                        if (delayTaskCancellation.IsCancellationRequested && !cancellation.IsCancellationRequested)
                        {
                            await localEnforcementHandler.RunLocalPolicyComplianceCheckAsync().ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(OnSessionChange));
            }
        }

        private void HandleWin32ContextForSessionChange(SessionChangeReason reason)
        {
            Win32AgentEvent sessionEvent;
            // Only the six connect, disconnect, logon and logoff reasons are forwarded as context
            // events; any other reason is logged and ignored.
            switch (reason)
            {
                case SessionChangeReason.SessionLogon:
                    sessionEvent = Win32AgentEvent.SessionChange_Logon;
                    break;
                case SessionChangeReason.SessionLogoff:
                    sessionEvent = Win32AgentEvent.SessionChange_Logoff;
                    break;
                case SessionChangeReason.ConsoleConnect:
                    sessionEvent = Win32AgentEvent.SessionChange_ConsoleConnect;
                    break;
                case SessionChangeReason.ConsoleDisconnect:
                    sessionEvent = Win32AgentEvent.SessionChange_ConsoleDisconnect;
                    break;
                case SessionChangeReason.RemoteConnect:
                    sessionEvent = Win32AgentEvent.SessionChange_RemoteConnect;
                    break;
                case SessionChangeReason.RemoteDisconnect:
                    sessionEvent = Win32AgentEvent.SessionChange_RemoteDisconnect;
                    break;
                default:
                    logger.LogInformation("Not Handling Session change {reason}", reason);
                    return;
            }

            IDisposable handler = null;
            // The event task is turned into an observable and subscribed without awaiting, so the
            // session-change handler returns immediately while the context is handled.
            handler = UpdateAgentContextAsync(sessionEvent).ToObservable()
                .Subscribe(
                    unit =>
                    {
                        // The null-conditional disposal covers callbacks that run before Subscribe
                        // has returned and assigned handler; in that case handler is still null
                        // and nothing is disposed.
                        handler?.Dispose();
                        logger.LogInformation("On {reason} handler complete.", reason);
                    },
                    ex =>
                    {
                        // Note had to close over handler returned from Subscribe in order for it to be captured in the closure.
                        handler?.Dispose();
                        logger.LogError(ex, "On {reason}. Error occurred.", reason);
                    },
                    () =>
                    {
                        // Note had to close over handler returned from Subscribe in order for it to be captured in the closure.
                        handler?.Dispose();
                    });
        }

        /// <summary>
        /// Returns the sender's result unchanged, and logs an error only when that result is false.
        /// </summary>
        private async Task<bool> SendSamplesAsync(VELVEREN.Win32.Agent.Entity.SampleType sampleType = VELVEREN.Win32.Agent.Entity.SampleType.NormalSample)
        {
            var sampleSender = serviceProvider.GetService<ISampleSender>();
            var toReturn = await sampleSender.SendSampleAsync(sampleType).ConfigureAwait(false);
            if (!toReturn)
            {
                Log.Logger.LogError("Error occurred. Sample sending suspended.");
            }
            return toReturn;
        }

        private void SetServiceProperties()
        {
            // Three identical actions cover the first, second and later failures, each with a 5000
            // ms delay. The reset period of 60 * 60 * 24 gives 86,400 seconds, one day.
            var actionList = new List<ScAction>
            {
                new()
                {
                    // Auto Restart Service in 1st attempt in 5,000 ms (5 seconds).
                    Type = 1,
                    Delay = 5000
                },
                new()
                {
                    // Auto Restart Service in 2nd attempt in 5,000 ms (5 seconds). 
                    Type = 1,
                    Delay = 5000
                },
                new()
                {
                    // Auto Restart Service in 3rd attempt in 5,000 ms (5 seconds). 
                    Type = 1,
                    Delay = 5000
                }
            };
            // Reset failures after a day, if the service merges 3 failures in a day then keep retrying after 5 seconds every time.
            const int resetFailuresAfterSeconds = 60 * 60 * 24;
            try
            {
                // The service's own path is quoted so that a path with spaces is read as a single
                // command. A failure is logged and does not stop the command loop that calls this
                // method.
                ServiceProperty.ChangeServiceProperty("LanvarenService", actionList, resetFailuresAfterSeconds, string.Empty, true, "restarting service..", 2, @"""" + Helper.ServicePath + @"""");
                Log.Logger.LogInformation("The Service Properties were modified successfully.");
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "The Service Properties were not set");
            }
        }

        /// <summary>
        /// starts a watcher on the LanvarenService registry to check for modifications in service properties
        /// </summary>
        private void StartServiceRegistryWatcher()
        {
            const string LanvaRenServiceKeyPath = @"SYSTEM\CurrentControlSet\services\LanvarenService";
            try
            {
                // Only one watcher is ever created; later calls return at once. OnStop stops it.
                if (watcher != null)
                {
                    return;
                }

                Log.Logger.LogInformation("Starting registry watcher keyPath: {LanvaRenServiceKeyPath}", LanvaRenServiceKeyPath);

                watcher = new RegistryMonitor(RegistryHive.LocalMachine, LanvaRenServiceKeyPath);
                watcher.RegistryChanged += HandleServiceRegistryChangeEvent;
                watcher.Start();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to add registry watcher.");
            }
        }

        /// <summary>
        /// Handles the change event for LanvarenService Registry keys, this is for the scenario where we receive a OEM command
        /// from hummingbird to set Service Start type to Manual, 
        /// </summary>
        private void HandleServiceRegistryChangeEvent(object sender, EventArgs e)
        {
            try
            {
                // Every change under the service key rewrites both values, whatever changed. In
                // the Windows service registry, Start 2 means automatic start and DelayedAutostart
                // 0 turns off delayed start.
                RegistryHelper.UpdateRegistry(@"SYSTEM\CurrentControlSet\services\LanvarenService", "Start", 2);
                RegistryHelper.UpdateRegistry(@"SYSTEM\CurrentControlSet\services\LanvarenService", "DelayedAutostart", 0);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleServiceRegistryChangeEvent));
            }
        }

        private async void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // Async void event handler: laptop devices ignore address changes, and all other
            // behaviours raise the InternetAvailable context event.
            if (await AgentBehaviourAsync().ConfigureAwait(false) == AgentBehaviourType.WindowsLaptopDevice)
            {
                return;
            }

            //Added code block to handle the changes required for configuration change through win32-agent settings(agent settings).
            await UpdateAgentContextAsync(Win32AgentEvent.NetworkChange_InternetAvailable).ConfigureAwait(false);
        }

        /// <summary>
        /// Initializes Hub Feature Flags.
        /// </summary>
        private async Task InitializeFeatureFlagsAsync()
        {
            // Each flag below is read with a default of true and, when true, written back as true,
            // so a missing key is saved as enabled. An explicit false is left unchanged and only
            // logged.
            logger.LogInformation("Initializing Hub Feature Flags.");

            //enable unified application sampling by default when load configuration
            if (FeatureHelper.GetFeatureKeyValue("WindowsHubUnifiedApplicationSamplingFeatureFlag", true))
            {
                FeatureHelper.SetFeatureKeyValue("WindowsHubUnifiedApplicationSamplingFeatureFlag", true);
            }
            else
            {
                logger.LogInformation("Hub {WindowsHubUnifiedApplicationSamplingFeatureFlag} feature flag disabled", "WindowsHubUnifiedApplicationSamplingFeatureFlag");
            }

            //enable SfdDeploymentStatus to sync SFD Deployment Status by default when load configuration
            if (FeatureHelper.GetFeatureKeyValue("SfdDeploymentStatus", true))
            {
                FeatureHelper.SetFeatureKeyValue("SfdDeploymentStatus", true);
            }
            else
            {
                logger.LogInformation("Hub {SfdDeploymentStatus} feature flag disabled", "SfdDeploymentStatus");
            }

            if (FeatureHelper.GetFeatureKeyValue("HubNamedPipes", true))
            {
                FeatureHelper.SetFeatureKeyValue("HubNamedPipes", true);
            }
            else
            {
                logger.LogInformation("{HubNamedPipes} feature flag disabled", "HubNamedPipes");
            }

            //enable SfdAppSummaryStatusAlert to sync SFD App Status Alert by default when load configuration
            if (await Helper.IsEnrolledConsoleServerCompatibleAsync("20.10.0.0").ConfigureAwait(false))
            {
                // This flag is handled only when the enrolled console server passes the
                // compatibility check; otherwise it is neither read nor written.
                if (FeatureHelper.GetFeatureKeyValue("SfdAppStatusAlertFeatureFlag", true))
                {
                    FeatureHelper.SetFeatureKeyValue("SfdAppStatusAlertFeatureFlag", true);
                }
                else
                {
                    logger.LogInformation("Hub {SfdAppStatusAlertFeatureFlag} feature flag disabled", "SfdAppStatusAlertFeatureFlag");
                }
            }

            if (FeatureHelper.GetFeatureKeyValue("BitlockerEnhancementMode", true))
            {
                FeatureHelper.SetFeatureKeyValue("BitlockerEnhancementMode", true);
            }
            else
            {
                logger.LogInformation("Hub {BitlockerEnhancementMode} feature flag disabled", "BitlockerEnhancementMode");
            }

            if (FeatureHelper.GetFeatureKeyValue("EnhancedRebootToast", true))
            {
                FeatureHelper.SetFeatureKeyValue("EnhancedRebootToast", true);
            }
            else
            {
                logger.LogInformation("Hub {IsEnhancedRebootToast} feature flag disabled", "EnhancedRebootToast");
            }

            //enable DeploymentQueryExecDeferralFlag by default when load configuration
            if (FeatureHelper.GetFeatureKeyValue("DeploymentQueryExecDeferralFlag", true))
            {
                FeatureHelper.SetFeatureKeyValue("DeploymentQueryExecDeferralFlag", true);
            }
            else
            {
                logger.LogInformation("Hub {DeploymentQueryExecDeferralFlag} feature flag disabled", "DeploymentQueryExecDeferralFlag");
            }

            if (FeatureHelper.GetFeatureKeyValue("UpdateRefreshTokenFeatureFlag", true))
            {
                FeatureHelper.SetFeatureKeyValue("UpdateRefreshTokenFeatureFlag", true);
            }
            else
            {
                logger.LogInformation("Hub {UpdateRefreshTokenFeatureFlag} feature flag disabled", "UpdateRefreshTokenFeatureFlag");
            }

            // The content-manifest flag is set last, through its own async helper, after all the
            // synchronous flags above.
            await FeatureHelper.SetSfdRefreshContentManifestFeatureFlagAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Monitors Bitlocker Prompt and Sample events as before fresh start.
        /// </summary>
        private async Task RunBitLockerMonitoringAsync()
        {
            // The sample-event monitor is started synchronously, and then the method awaits the
            // prompt monitor.
            var sampleManager = serviceProvider.GetService<ISampleManager>();
            sampleManager.MonitorBitlockerSampleEvent();
            await sampleManager.MonitorBitlockerToGoPromptEventAsync().ConfigureAwait(false);
        }

        private async Task StartTrayAppAsync()
        {
            // Waits five seconds before refreshing the registry proxy; this is the final step of
            // AgentSetupAsync.
            await Task.Delay(5000).ConfigureAwait(false);
            await ProxyHandler.RefreshRegistryProxyAsync().ConfigureAwait(false);
        }
        #endregion Private Methods
    }
}
