/*
 * Keeps a persisted queue of deployment operations (install, uninstall and detect), stored as
 * records in the "Queue" state store, and hands the next runnable one to the execution engine as
 * an execution plan. Producers call CreateOperationAsync or CreateRollbackInstallOperationsAsync.
 * These save an OperationContext, signal a machine-wide named sync event, and can start the
 * deployment queue scheduled task. The consumer calls GetNextOperation or GetNextOperationAsync,
 * which loads, sorts and filters the queue under a global mutex and then tries each context
 * through CreateExecPlanAsync until one is ready. Otherwise it waits on the quit and sync events,
 * with a timeout taken from the shortest reported wake time. Derived classes implement the plan
 * callbacks, and OperationContext objects are disposable, so each path disposes the ones it does
 * not hand back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.AppArchive;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Net;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Tasks;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.SfdAgent.LORDADEX;
using NativeDeferrals = EvviNo.Hub.HubApi.Apps;
using TaskState = Microsoft.Win32.TaskScheduler.TaskState;

namespace EvviNo.Hub.SfdAgent.Deployment;

/// <summary>
///     Base implementation for an operation queue.
///     <seealso cref="IExecutionPlanCallback" />
///     <seealso cref="IOperationQueue" />
///     <seealso cref="IDisposable" />
/// </summary>
public abstract class OperationQueue : IExecutionPlanCallback, IOperationQueue, IDisposable
{
    /// <summary>
    /// The "Global\" prefix puts the event in the machine-wide kernel namespace, so every process
    /// that opens this name shares one event. The constructor keeps a handle for waiting, while
    /// SetSyncEvent opens a short-lived handle only to signal it.
    /// </summary>
    private const string DmSyncEvent = "Global\\DMSYNCEVENT";
    /// <summary>
    /// Twenty-four hours. UpdateAndFilterOperationQueueAsync deletes an aborted operation's store
    /// record once its SuspendedTime is older than this or unset, unless the operation carries
    /// RetainAborted.
    /// </summary>
    private static readonly TimeSpan AbortedOperationCleanupAge = new(24, 0, 0);

    /// <summary>
    /// Set by IsDuplicatedOperation when an identical running operation already exists, and
    /// read-and-cleared by GetAndResetAlreadyQueuedFlag. Callers use it to tell a duplicate
    /// rejection apart from other failures, since CreateOperationAsync returns Guid.Empty in both
    /// cases.
    /// </summary>
    private bool alreadyQueued;

    /// <summary>
    /// Local manual-reset event. Once StopAsync sets it, it stays set, so every later wait in
    /// GetNextOperationAsync returns index 0 at once and the method ends with false.
    /// </summary>
    private readonly EventWaitHandle quitEvent;
    /// <summary>
    /// Handle to the shared named event, kept for the consumer's Reset and wait. It is null when
    /// opening the event threw, and GetNextOperationAsync then skips the Reset and filters it out
    /// of the wait list.
    /// </summary>
    private readonly EventWaitHandle syncEvent;
    private readonly IExecutionFactory executionFactory;

    private readonly IAccessControl accessControl;
    private readonly IWindowsIdentity windowsIdentity;
    private readonly ISys sys;
    /// <summary>
    /// Optional observer registered through Advise. When present, GetNextOperationAsync asks it
    /// through CanWait whether it may block before waiting for work.
    /// </summary>
    private IDeploymentManagerEvents eventSink;

    /// <summary>
    ///     Initializes a new instance of the <see cref="OperationQueue" /> class.
    /// </summary>
    /// <param name="executionFactory">The execution factory.</param>
    /// <param name="taskSchedulerService">The task scheduler service.</param>
    /// <param name="wS1NotificationCenter">The notification center.</param>
    /// <param name="hubUtility">The hub utility.</param>
    /// <param name="stateStore">The state store.</param>
    /// <param name="sfdFlags">The SFD flags.</param>
    /// <param name="deploymentObjectCache">The deployment object cache.</param>
    /// <param name="accessControl">Access control interface.</param>
    /// <param name="windowsIdentity">Windows identity interface.</param>
    /// <param name="sys">System interface.</param>
    protected OperationQueue(IExecutionFactory executionFactory,
        TaskSchedulerService taskSchedulerService,
        WS1NotificationCenter wS1NotificationCenter,
        HubUtility hubUtility, IStateStore stateStore, SfdFlags sfdFlags,
        IDeploymentObjectCache deploymentObjectCache, IAccessControl accessControl,
        IWindowsIdentity windowsIdentity, ISys sys)
    {
        this.executionFactory = executionFactory;
        TaskSchedulerService = taskSchedulerService;
        WS1NotificationCenter = wS1NotificationCenter;
        SfdFlags = sfdFlags;
        HubUtility = hubUtility;
        StateStore = stateStore;
        DeploymentObjectCache = deploymentObjectCache;
        this.accessControl = accessControl;
        this.windowsIdentity = windowsIdentity;
        this.sys = sys;

        // Created unsignaled; only StopAsync sets it.
        quitEvent = new ManualResetEvent(false);
        // A failure here is only logged and the instance stays usable. syncEvent is then null if
        // opening threw, or holds the opened handle if only applying its security failed.
        if (CreateSyncEvent(out syncEvent, out var created) == false)
        {
            Logger.TraceSource.Error($"CreateSyncEvent failed. Created New: {created}");
            return;
        }

        Logger.TraceSource.Information($"CreateSyncEvent - Created New: {created}");
    }

    ~OperationQueue()
    {
        // Finalizer path: Dispose(false) only marks the instance disposed and leaves the event
        // handles to their own finalization.
        Dispose(false);
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is disposed.
    /// </summary>
    /// <value>
    ///     <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
    /// </value>
    public bool IsDisposed { get; private set; }

    /// <summary>
    ///     Gets or sets the SFD flags.
    /// </summary>
    /// <value>
    ///     The SFD flags.
    /// </value>
    public SfdFlags SfdFlags { get; set; }

    /// <summary>
    ///     Gets or sets the notification center.
    /// </summary>
    /// <value>
    ///     The notification center.
    /// </value>
    public WS1NotificationCenter WS1NotificationCenter { get; set; }

    /// <summary>
    ///     Gets or sets the task scheduler service.
    /// </summary>
    /// <value>
    ///     The task scheduler service.
    /// </value>
    public TaskSchedulerService TaskSchedulerService { get; set; }

    /// <summary>
    ///     Returns whether the last created operation was already queued and resets the flag.
    /// </summary>
    /// <returns>
    ///     <c>true</c> if the operation was already queued; otherwise, <c>false</c>.
    /// </returns>
    public bool GetAndResetAlreadyQueuedFlag()
    {
        // The flag is cleared on every read, so a second call returns false until
        // IsDuplicatedOperation finds another duplicate.
        var _AlreadyQueued = alreadyQueued;
        alreadyQueued = false;
        return _AlreadyQueued;
    }

    /// <summary>
    ///     Gets the hub utility.
    /// </summary>
    /// <value>
    ///     The hub utility.
    /// </value>
    protected HubUtility HubUtility { get; set; }

    /// <summary>
    ///     Gets the state store.
    /// </summary>
    /// <value>
    ///     The state store.
    /// </value>
    protected IStateStore StateStore { get; }

    /// <summary>
    ///     Gets the deployment object cache.
    /// </summary>
    /// <value>
    ///     The deployment object cache.
    /// </value>
    protected IDeploymentObjectCache DeploymentObjectCache { get; }

    public abstract Task<bool> RunAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The abstract members here form the callback surface that derived classes implement.
    /// CreateExecPlanAsync passes this instance to every DetectionPlan or DeploymentPlan it builds.
    /// </summary>
    public abstract void OnInitializing(IExecutionPlan executionPlan);

    public abstract Task OnSyncContextAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

    public abstract bool OnQueryDeploymentServices<T>(IExecutionPlan executionPlan, out T service) where T : class;

    public abstract Task OnStartExecutingAsync(IExecutionPlan executionPlan);

    public abstract Task OnStopExecutingAsync(IExecutionPlan executionPlan);

    public abstract void OnStartRollback(IExecutionPlan executionPlan);

    public abstract void OnStopRollback(IExecutionPlan executionPlan);

    public abstract void OnAfterRollback(IExecutionPlan executionPlan);

    public abstract Task OnAfterExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

    public abstract Task OnBeforeExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

    public abstract Task OnDeploymentFinalStateAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

    public abstract bool OnExecutionDeferral(IExecutionPlan executionPlan, Guid dmId);

    public abstract bool OnRebootRequired(IExecutionPlan executionPlan, Guid dmId, bool performReboot);

    public abstract void OnFatalError(IExecutionPlan executionPlan, Guid dmId, bool isDependency, int error,
        string errorDesc);

    public abstract bool OnQueryCanDownload(IExecutionPlan executionPlan);

    public abstract bool OnDownloadFailed(IExecutionPlan executionPlan, Guid dmId, Guid cmId, uint status);

    public abstract Task<bool> OnQueryCanExecuteAsync(IExecutionPlan executionPlan, bool isDependency);

    public abstract PendingState OnQuerySuspendState(IExecutionPlan executionPlan);

    public abstract bool OnQueryAllowUserInstall(IExecutionPlan executionPlan);

    public abstract bool OnQueryIsRequiredApp(IExecutionPlan executionPlan);

    public abstract bool OnQueryHideNotifications(IExecutionPlan executionPlan);

    public abstract uint OnQueryInstallCount(IExecutionPlan executionPlan);

    public abstract uint OnQueryDependencyInstallCount(IExecutionPlan executionPlan, Guid dmId);

    public abstract bool OnQueryReferencedDependencies(IExecutionPlan executionPlan,
        out IEnumerable<Guid> dependencies);

    public abstract bool OnQueryAllowRollback(IExecutionPlan executionPlan);

    public abstract bool OnExecutionFailed(IExecutionPlan executionPlan, Guid dmId, uint retryInterval,
        uint retryCount, uint status);

    public abstract bool OnFirstDetectionFailed(IExecutionPlan executionPlan, Guid dmId);

    public abstract Task<Runtime.RefreshAppDetailsResult> OnUrlTokenExpiredAsync(IExecutionPlan executionPlan);

    public abstract bool OnFirstDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId, bool isDependency,
        bool isInstallOp);

    public abstract bool OnFinalDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId);

    public abstract bool OnAssumeManaged(IExecutionPlan executionPlan, Guid dmId);

    public abstract bool OnQueryIsInstalled(IExecutionPlan executionPlan, Guid dmId);

    public abstract bool OnQueryDependencyIsInstalled(IExecutionPlan executionPlan, Guid dmId);

    public abstract DateTime OnQueryLastDetectionTime(IExecutionPlan executionPlan, Guid dmId);

    public abstract void OnDependencyDetectionStateUpdated(IExecutionPlan executionPlan, Guid dmId,
        bool isInstalled);

    public abstract void OnDependencyDetectionCompleted(IExecutionPlan executionPlan, Guid dmId,
        bool isInstalled);

    public abstract Task<bool> OnRequiredAppDetectionFailedAsync(IExecutionPlan executionPlan, Guid dmId);

    public abstract Task OnHubCacheAppUpdateAsync(IExecutionPlan executionPlan, string appId, bool isInstalled,
        SecurityIdentifier targetSid);

    /// <summary>
    ///     Gets the stored operation contexts.
    /// </summary>
    /// <param name="readOnly">Whether the records are opened read only.</param>
    /// <returns>The operation contexts with a manifest id.</returns>
    public IEnumerable<OperationContext> GetOperationContexts(bool readOnly = false)
    {
        // The method is a lazy iterator, so the queue record stays open until enumeration finishes
        // or the enumerator is disposed. Callers therefore materialise it with ToList. Every
        // yielded context belongs to the caller, which must dispose it.
        if (GetOperationsRecord(out var record, readOnly))
        {
            // Closes the store record only after the last context has been produced or the caller
            // stops enumerating.
            using (record)
            {
                foreach (var context in record.GetRecords(readOnly).Select(OperationContext.FromRecord))
                {
                    // Entries whose manifest id is empty are not yielded, so callers only see
                    // operations that name an app.
                    if (!context.ManifestId.IsEmpty())
                    {
                        yield return context;
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Creates an operation and optionally runs the deployment queue.
    /// </summary>
    /// <param name="manifestId">The manifest id.</param>
    /// <param name="userSid">The user SID.</param>
    /// <param name="mdmAccountId">The MDM account id.</param>
    /// <param name="type">The operation type.</param>
    /// <param name="stateStore">The state store.</param>
    /// <param name="flags">The operation flags.</param>
    /// <param name="immediate">Whether to run the deployment queue right away.</param>
    /// <param name="wait">Whether to wait for the deployment queue task.</param>
    /// <returns>The operation id, or <see cref="Guid.Empty" /> on failure.</returns>
    public async Task<Guid> CreateOperationAsync(Guid manifestId, string userSid, string mdmAccountId,
        OperationType type, IStateStore stateStore, OperationFlags flags, bool immediate, bool wait)
    {
        Logger.TraceSource.Information(
            $"Called operation for {manifestId}: Type: {type}, Flags: {flags}, Immediate: {immediate}, Wait: {wait}");
        // An empty manifest id can never match an app, so the request is rejected before anything
        // is stored.
        if (manifestId.IsEmpty())
        {
            Logger.TraceSource.Error($"Invalid Args! {nameof(manifestId)}: {manifestId}");
            return Guid.Empty;
        }

        // Waiting only makes sense when the task is started now. Of the four combinations, only
        // immediate=false with wait=true is rejected.
        if (!immediate && wait)
        {
            Logger.TraceSource.Error($"Invalid Args! {nameof(immediate)}: {immediate}, {nameof(wait)}: {wait}");
            return Guid.Empty;
        }

        OperationContext operationContext = null;
        try
        {
            // A forced install first tries to revive a suspended install for the same manifest.
            // Otherwise a fresh context is generated, which comes back null for a duplicate
            // running operation or an invalid user SID.
            operationContext = TryReuseSuspendedOperationWithForceInstall(manifestId, type, flags)
                               ?? GenerateOperation(manifestId, userSid, mdmAccountId, type, stateStore, flags);
            if (operationContext == null)
            {
                Logger.TraceSource.Error("Unable to generate operation.");
                return Guid.Empty;
            }

            // Saving before signalling matters. A consumer woken by the sync event reloads the
            // queue from the store, so the record must already be there.
            operationContext.Save();
            // Wakes any GetNextOperationAsync blocked on the named event, in this or another
            // process, so it rescans the queue.
            SetSyncEvent();
            if (!immediate)
            {
                return operationContext.OperationId;
            }

            // The task's boolean result is ignored, so the operation id is returned even when the
            // scheduled task could not be found or started.
            await RunDeploymentQueueTaskAsync(wait).SuppressContextFlow();
            return operationContext.OperationId;
        }
        catch (Exception e)
        {
            Logger.TraceSource.Error($"Unable to run deployment queue task, err {e}");
            // The context is closed with true and the reference cleared, so the finally block does
            // not dispose it a second time.
            if (operationContext != null)
            {
                operationContext.Close(true);
                operationContext = null;
            }

            return Guid.Empty;
        }
        finally
        {
            // Releases the in-memory context on the success paths; the saved queue record remains
            // for the consumer.
            operationContext?.Dispose();
        }
    }

    /// <summary>
    ///     Gets the deferral status of an operation.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>The deferral status.</returns>
    public virtual async Task<NativeDeferrals.DeploymentQueryExecDeferralStatus> GetDeferralStatusAsync(
        OperationContext context)
    {
        // Patches are queried by manifest id in uppercase hyphenated "D" format; all other apps
        // are queried by operation id.
        var operationId = DeploymentObjectCache.IsPatch(context.ManifestId)
            ? context.ManifestId.ToString("D").ToUpperInvariant()
            : context.OperationId.AsString(false);
        var status = await HubUtility.GetQueryExecDeferralStatusAsync(operationId).ConfigureAwait(false);
        // When the hub reports nothing, a placeholder is returned with the default state and empty
        // schedule strings, so callers never receive null.
        if (status == null)
        {
            status = new NativeDeferrals.DeploymentQueryExecDeferralStatus
            {
                OperationId = context.OperationId.AsString(false),
                State = default,
                ScheduleExec = string.Empty,
                StateUpdated = string.Empty
            };
        }

        return status;
    }

    /// <summary>
    ///     Creates a rollback operation followed by an install operation.
    /// </summary>
    /// <param name="flags">The operation flags.</param>
    /// <param name="mdmAccountId">The MDM account id.</param>
    /// <param name="stateStore">The state store.</param>
    /// <param name="immediate">Whether to run the deployment queue right away.</param>
    /// <param name="wait">Whether to wait for the deployment queue task.</param>
    /// <param name="rollbackSetting">The rollback setting.</param>
    /// <returns>0 on success, 1 on failure.</returns>
    public async Task<int> CreateRollbackInstallOperationsAsync(OperationFlags flags, string mdmAccountId,
        IStateStore stateStore, bool immediate, bool wait, AppRollbackSetting rollbackSetting)
    {
        // Unlike CreateOperationAsync, this entry point reports failure as 1 and success as 0
        // instead of returning an id.
        if (rollbackSetting == null)
        {
            Logger.TraceSource.Error("Invalid Arg for AppRollbackSetting!");
            return 1;
        }

        Logger.TraceSource.Information(
            $"Called operation for {rollbackSetting.RollbackAppId} to rollback and {rollbackSetting.InstallAppId} to install : Flags: {flags}, Immediate: {immediate}, Wait: {wait}");
        if (rollbackSetting.RollbackAppId.IsEmpty())
        {
            Logger.TraceSource.Error(
                $"Invalid RollbackAppId! {nameof(rollbackSetting.RollbackAppId)}: {rollbackSetting.RollbackAppId}");
            return 1;
        }

        if (rollbackSetting.InstallAppId.IsEmpty())
        {
            Logger.TraceSource.Error(
                $"Invalid InstallAppId! {nameof(rollbackSetting.InstallAppId)}: {rollbackSetting.InstallAppId}");
            return 1;
        }

        // The same rule as in CreateOperationAsync: waiting requires an immediate start.
        if (!immediate && wait)
        {
            Logger.TraceSource.Error($"Invalid Args! {nameof(immediate)}: {immediate}, {nameof(wait)}: {wait}");
            return 1;
        }

        OperationContext rollbackContext = null;
        OperationContext installContext = null;
        try
        {
            // The helper creates and saves both contexts. When it fails, it has already closed
            // whichever context it made, so this method only returns 1.
            if (CreateRollbackInstallOperations(flags, mdmAccountId, stateStore, rollbackSetting,
                    out rollbackContext, out installContext) != 0)
            {
                Logger.TraceSource.Error("Failed to create rollback install operations.");
                return 1;
            }

            Logger.TraceSource.Information(
                $"Sending hub notification for app rollback, Operation Id = {rollbackContext.OperationId}, App = {rollbackContext.ManifestId}");
            // Only the rollback is announced here. The install carries
            // DelayOperationQueuedNotification, and its OperationQueued notification is sent by
            // GetNextOperationAsync when that install becomes ready.
            await WS1NotificationCenter
                .NotifyWs1EventAsync(rollbackContext, ExecutionPlanEventId.OperationQueued,
                    rollbackSetting.RollbackAppId).ConfigureAwait(false);
            // Signalled after both records are saved, so a woken consumer sees the pair together.
            SetSyncEvent();
            if (!immediate)
            {
                return 0;
            }

            // As in CreateOperationAsync, the task's result is ignored and success is reported
            // once the operations are stored.
            await RunDeploymentQueueTaskAsync(wait).SuppressContextFlow();
            return 0;
        }
        catch (Exception e)
        {
            Logger.TraceSource.Error(e);
            Console.WriteLine("Failed to do RollbackInstall " + e.Message);
            return 1;
        }
        finally
        {
            // Only the in-memory contexts are released; their store records stay queued.
            rollbackContext?.Dispose();
            installContext?.Dispose();
        }
    }

    /// <summary>
    ///     Runs the deployment queue task.
    /// </summary>
    /// <param name="wait">Whether to wait for the task.</param>
    /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
    public async Task<bool> RunAsync(bool wait)
    {
        return await RunDeploymentQueueTaskAsync(wait).SuppressContextFlow();
    }

    /// <summary>
    ///     Runs the deployment queue scheduled task unless it is already running.
    /// </summary>
    /// <param name="wait">Whether to wait for the task.</param>
    /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
    public virtual async Task<bool> RunDeploymentQueueTaskAsync(bool wait)
    {
        // Looks up the deployment queue task by its fixed path; if the task is not registered, the
        // method fails without trying to start anything.
        var task = TaskSchedulerService.GetTask(Common.SfdConstants.Tasks.DeploymentQueuePath);
        if (task == null)
        {
            Logger.TraceSource.Error($"Unable to get {Common.SfdConstants.Tasks.DeploymentQueuePath} task.");
            return false;
        }

        // A running instance is not started a second time. The sync event already signalled by
        // producers lets that instance pick up new work on its next scan.
        if (task.State == TaskState.Running)
        {
            Logger.TraceSource.Information($"{Common.SfdConstants.Tasks.DeploymentQueuePath} task is already running.");
            return true;
        }

        return await task.RunAsync(wait).SuppressContextFlow();
    }

    /// <summary>
    ///     Called when stop async.
    /// </summary>
    /// <returns>
    ///     <c>true</c> if the required state exists, <c>false</c> otherwise.
    /// </returns>
    public virtual Task<bool> StopAsync()
    {
        // Only signals the quit event and reports true right away. It does not wait for the
        // consumer loop to notice.
        quitEvent?.Set();
        return Task.FromResult(true);
    }

    /// <summary>
    ///     Gets the next operation.
    /// </summary>
    /// <param name="executionPlan">The execution plan.</param>
    /// <param name="context">The context.</param>
    /// <returns>
    ///     <c>true</c> if the required state exists, <c>false</c> otherwise.
    /// </returns>
    public bool GetNextOperation(out IExecutionPlan executionPlan, out OperationContext context)
    {
        // Sync-over-async bridge: the calling thread blocks until GetNextOperationAsync finishes,
        // and the tuple is deconstructed straight into the out parameters.
        bool found;
        (found, executionPlan, context) = GetNextOperationAsync()
            .ConfigureAwait(false)
            .GetAwaiter()
            .GetResult();
        return found;
    }

    /// <summary>
    ///     Determines whether [has suspended operation] [the specified pending state].
    /// </summary>
    /// <param name="pendingState">State of the pending.</param>
    /// <returns>
    ///     <c>true</c> if the required state exists, <c>false</c> otherwise.
    /// </returns>
    public bool HasSuspendedOperation(PendingState pendingState)
    {
        // Loaded read-only and materialised, so the queue record is closed before the checks run.
        var contexts = GetOperationContexts(true).ToList();
        foreach (var context in contexts)
        {
            // Each examined context is disposed when its iteration ends, including the matching
            // one when the method returns from inside the using block.
            using (context)
            {
                if (context.SuspendState != pendingState)
                {
                    continue;
                }

                Logger.TraceSource.Information(
                    $"Found first operation {context.OperationId} with pending state {pendingState}.");
                // On a match, only the contexts after the current one still need disposal. For [A,
                // B, C] matching B, A was disposed in its own iteration, B by the using block, and
                // C by this line.
                contexts.SkipWhile(item => !ReferenceEquals(item, context)).Skip(1).ToList()
                    .ForEach(item => item.Dispose());
                return true;
            }
        }

        Logger.TraceSource.Information($"No operation found with pending state {pendingState}.");
        return false;
    }

    /// <summary>
    ///     Determines whether [has active session].
    /// </summary>
    /// <returns>
    ///     <c>true</c> if the required state exists, <c>false</c> otherwise.
    /// </returns>
    public bool ActiveSessionExists()
    {
        // Delegates to the identity service.
        return windowsIdentity.ActiveSessionExists();
    }

    /// <summary>
    ///     Gets the next operation.
    /// </summary>
    /// <returns>IExecutionPlan.</returns>
    public async Task<(bool, IExecutionPlan, OperationContext)> GetNextOperationAsync()
    {
        Logger.TraceSource.Information(
            "Retrieving next operation.");
        OperationContext context = null;
        IExecutionPlan executionPlan = null;
        try
        {
            while (true)
            {
                // Resetting before the queue is loaded means a producer that saves and signals
                // after the load still leaves the event set, so the wait below returns immediately
                // instead of missing the new work.
                GetSyncEvent()?.Reset();
                // Disposes the context kept from the previous pass, which the cleanup at the end
                // of the pass intentionally left alive.
                context?.Dispose();
                context = null;

                // The -1 default becomes the wait timeout when no skipped operation reports a
                // positive wait time.
                var shortestWaitTimeMs = -1;
                // Holds the minimum positive wait across all operations skipped in this pass, and
                // stays null until one reports a positive wait.
                int? shortestWaitTime = null;

                // The list arrives already sorted and stripped of invalid, finished and held-back
                // entries.
                var queue = await GetOperationQueueGuardedAsync().ConfigureAwait(false);
                Logger.TraceSource.Information(
                    $"Queue loaded. Size = {queue.Count}");
                while (!queue.IsNullOrEmpty())
                {
                    context = queue.First();
                    // The result tuple is (ready, plan, wait in milliseconds, suspended with a
                    // pending wake time).
                    var result = await CreateExecPlanAsync(context); // Awaiting  Native Deferrals

                    var isPlanReady = result.Item1;
                    executionPlan = result.Item2;
                    shortestWaitTimeMs = result.Item3;
                    var suspendedOperation = result.Item4;

                    if (isPlanReady)
                    {
                        // Sent only for contexts marked by CreateRollbackInstallOperations. The
                        // flag is then cleared on the returned context, so this context does not
                        // announce itself twice.
                        if (context.OperationFlags.HasFlag(OperationFlags.DelayOperationQueuedNotification))
                        {
                            Logger.TraceSource.Information(
                                $"Sending OperationQueued notification, Operation Id = {context.OperationId}, App = {context.ManifestId}");
                            await WS1NotificationCenter
                                .NotifyWs1EventAsync(context, ExecutionPlanEventId.OperationQueued,
                                    context.ManifestId).ConfigureAwait(false);
                            context.OperationFlags &= ~OperationFlags.DelayOperationQueuedNotification;
                        }

                        // The returned context is removed from the list before the rest are
                        // disposed; the caller now owns it.
                        queue.Remove(context);
                        queue.ForEach(item => item.Dispose());
                        Logger.TraceSource.Information(
                            $"Returning next operation. Operation Id = {context.OperationId}, App = {context.ManifestId}");
                        return (true, executionPlan, context);
                    }

                    // Only positive waits count. If operations report 5000 ms, 0 ms and 2000 ms,
                    // the pass ends with a shortestWaitTime of 2000.
                    if (shortestWaitTimeMs > 0)
                    {
                        shortestWaitTime = !shortestWaitTime.HasValue
                            ? shortestWaitTimeMs
                            : Math.Min(shortestWaitTime.Value, shortestWaitTimeMs);
                    }

                    // Only ExecRetry or Reboot suspensions with more than one second left set this
                    // flag. Scanning then stops, and operations after this one are not tried in
                    // this pass.
                    if (suspendedOperation)
                    {
                        Logger.TraceSource.Information(
                            $"Wait for suspended operation {context.OperationId} to complete before processing other operations. WaitTime = {shortestWaitTimeMs} ms");
                        break;
                    }

                    Logger.TraceSource.Information(
                        $"Skip operation {context.OperationId} for app {context.ManifestId} that is currently {(context.IsSuspended ? "suspended" : "not ready to run")}.. Continue to next.  WaitTime = {shortestWaitTimeMs}");
                    // Skipped contexts are disposed, except the last one in the list. That one
                    // stays in context for CanWait and logging and is disposed at the start of the
                    // next pass. For a queue [A] that is not ready, A is removed, the count is 0,
                    // and A is kept.
                    queue.Remove(context);
                    if (queue.Count > 0)
                    {
                        context.Dispose();
                    }
                }

                // After a suspended break, this disposes every remaining entry except the context
                // that caused the break.
                queue.Where(item => !ReferenceEquals(item, context)).ToList().ForEach(item => item.Dispose());
                // For example, when nothing reported a positive wait, the timeout stays -1.
                shortestWaitTimeMs = shortestWaitTime ?? -1;
                // Don't wait for any events. Just return.
                if ((eventSink != null) &&
                    (eventSink.CanWait(context, ExecutionPlanEventId.DeploymentManagerWait, shortestWaitTimeMs) == false))
                {
                    // The sink vetoed blocking, so the method returns false together with the last
                    // examined context, which may be null for an empty queue and is not disposed
                    // here.
                    Logger.TraceSource.Information(
                        $"Returning FALSE, not waiting for {shortestWaitTimeMs}ms. App = {context?.ManifestId}");
                    executionPlan = null;
                    return (false, executionPlan, context);
                }

                Logger.TraceSource.Information(
                    $"Waiting for sync event or until {shortestWaitTimeMs}ms have elapsed. App = {context?.ManifestId}");
                // The quit event is listed first so that its index is 0. When the
                // DisableDeploymentQueue SFD flag is set, the sync event is omitted, and only quit
                // or the timeout can end the wait.
                var events = new List<EventWaitHandle>
                {
                    GetQuitEvent(),
                    SfdFlags.HasFlag(
                        "DisableDeploymentQueue")
                        ? null
                        : GetSyncEvent()
                };
                // Drops missing handles, such as a sync event that could not be opened in the
                // constructor.
                var eventsArray = events.Where(e => e != null).ToArray();
                var waitResult =
                    await eventsArray.WaitAnyAsync(shortestWaitTimeMs).ConfigureAwait(false);
                var observedEvent = waitResult == WaitHandle.WaitTimeout ? "Timed out" : $"{waitResult}";
                Logger.TraceSource.Information("WaitForMultipleObjects returned: " + observedEvent);

                // A timeout does not trigger a rescan here. The method returns false, and a new
                // call must be made to re-evaluate wake times.
                if (waitResult == WaitHandle.WaitTimeout)
                {
                    break;
                }

                // Index 0 is the quit event and ends the method. Any other index means the sync
                // event fired, so the outer loop reloads the queue.
                if (waitResult <= 0)
                {
                    break;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception from loading, planning or waiting is only logged, and the method falls
            // through to the failure return.
            Logger.TraceSource.Error(e);
        }

        // Failed or quit
        Logger.TraceSource.Error("Failed");
        // The returned context may still hold the last examined operation, undisposed.
        executionPlan = null;
        return (false, executionPlan, context);
    }

    /// <summary>
    ///     Creates the exec plan.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>IExecutionPlan.</returns>
    public async Task<(bool, IExecutionPlan, int, bool)> CreateExecPlanAsync(
        OperationContext context)
    {
        // shortestWaitTime stays 0 on every not-ready path that has no wake time.
        // GetNextOperationAsync ignores a 0, so such operations add no timer to the wait.
        IExecutionPlan executionPlan = null;
        var shortestWaitTime = 0;
        var suspended = false;

        // A null context yields not ready with no wait.
        if (context == null)
        {
            Logger.TraceSource.Error("Invalid Arg");
            return (false, executionPlan, shortestWaitTime, suspended);
        }

        Logger.TraceSource.Information($"App {context.ManifestId}, OperationId {context.OperationId}");
        // If this operation is aborted, move on.
        if (context.ExecutionState >= ExecutionPlanState.Aborted)
        {
            Logger.TraceSource.Information(
                $"App {context.ManifestId}, OperationId {context.OperationId} Plan aborted");
            return (false, executionPlan, shortestWaitTime, suspended);
        }

        // Only install, uninstall and detect operations can be planned; any other type is skipped
        // here and removed by the queue filter.
        if ((context.OperationType != OperationType.Install) &&
            (context.OperationType != OperationType.Uninstall) &&
            (context.OperationType != OperationType.Detect))
        {
            Logger.TraceSource.Information(
                $"App {context.ManifestId}, OperationId {context.OperationId} Operation type {context.OperationType} not install/uninstall/detect");
            return (false, executionPlan, shortestWaitTime, suspended);
        }

        // Each pending state has its own resume condition. Falling out of a branch without
        // returning means the operation resumes and a plan is built.
        if (context.IsSuspended)
        {
            Logger.TraceSource.Information(
                $"App {context.ManifestId}, OperationId {context.OperationId} is suspended, pendingState: {context.SuspendState}");
            var currentTime = DateTime.UtcNow;

            // ForceInstall skips both deferral states entirely, and the operation proceeds
            // straight to plan creation.
            if (IsDeferralState(context.SuspendState) &&
                context.OperationFlags.HasFlag(OperationFlags.ForceInstall))
            {
                Logger.TraceSource.Information(
                    $"App {context.ManifestId}, OperationId {context.OperationId}: ForceInstall overrides app deferral ({context.SuspendState}). Resuming without waiting.");
            }
            else if (context.SuspendState is PendingState.NetworkConnectivity)
            {
                // Without a network the operation stays suspended with no wait time, so it is
                // re-checked only on the next pass.
                if (!Network.GetIsNetworkAvailable())
                {
                    Logger.TraceSource.Information(
                        $"App {context.ManifestId}, OperationId {context.OperationId} waiting for network connectivity.");
                    return (false, executionPlan, shortestWaitTime, suspended);
                }
            }
            else if (context.SuspendState is PendingState.ExecRetry or PendingState.Reboot)
            {
                // An operation without a wake time can never become due through this branch, so it
                // is skipped on every pass.
                if (context.WakeTime.IsDefault())
                {
                    Logger.TraceSource.Error(
                        $"App {context.ManifestId}, OperationId {context.OperationId} is suspended but does not have a wake time.");
                    return (false, executionPlan, shortestWaitTime, suspended);
                }

                if (currentTime < context.WakeTime)
                {
                    var waitTime = context.WakeTime - currentTime;
                    // Waits of one second or less count as due. The value is capped at one hour: a
                    // wake time 3 hours away gives 3,600,000 ms, and one 90 seconds away gives
                    // 90,000.
                    if (waitTime.TotalSeconds > 1) // Set a minimum threshold for wait time to 1 second.
                    {
                        Logger.TraceSource.Information(
                            $"App {context.ManifestId}, OperationId {context.OperationId} is suspended and is not ready to resume.");
                        waitTime = context.WakeTime - currentTime;
                        var waitTimeMs = waitTime.TotalMilliseconds;
                        shortestWaitTime = waitTimeMs >= 3600000 ? 3600000 : (int)waitTimeMs;

                        Logger.TraceSource.Information(
                            $"App {context.ManifestId}, OperationId {context.OperationId} Wait time is {shortestWaitTime}ms");
                        // Marks the operation as blocking, so GetNextOperationAsync stops scanning
                        // behind it.
                        suspended = true;
                        return (false, executionPlan, shortestWaitTime, suspended);
                    }
                }

                Logger.TraceSource.Information(
                    $"App {context.ManifestId}, OperationId {context.OperationId} is ready to resume.");
            }
            else if (context.SuspendState is PendingState.UrlExpired) // Wait Time based on WakeTime
            {
                // The wait is computed before the comparison. Once WakeTime has passed it is zero
                // or negative, and GetNextOperationAsync ignores it; a wake time 2 minutes away
                // gives 120,000 ms.
                var waitTime =
                    context.WakeTime - currentTime; // Actual total wait time, including the refresh time.
                shortestWaitTime = (int)waitTime.TotalMilliseconds;

                if (currentTime < context.WakeTime)
                {
                    Logger.TraceSource.Information(
                        $"URL token expired. App {context.ManifestId}, OperationId {context.OperationId} Wait time is {shortestWaitTime}ms");
                    return (false, executionPlan, shortestWaitTime, suspended);
                }

                Logger.TraceSource.Information(
                    $"Suspended due to URL token expiration. App {context.ManifestId}, OperationId {context.OperationId} is now ready to resume.");
            }
            else if (context.SuspendState == PendingState.Reboot)
            {
                // The operation resumes once the machine has booted after the suspension was
                // recorded. A boot time earlier than SuspendedTime means no reboot has happened
                // yet.
                var lastReboot = sys.GetBootTime();
                if (lastReboot < context.SuspendedTime)
                {
                    Logger.TraceSource.Information(
                        $"App {context.ManifestId}, OperationId {context.OperationId} is suspended pending a reboot. Last reboot: {lastReboot}, suspend time: {context.SuspendedTime}");
                    return (false, executionPlan, shortestWaitTime, suspended);
                }

                Logger.TraceSource.Information(
                    $"App {context.ManifestId}, OperationId {context.OperationId} is ready to resume. Last reboot: {lastReboot}, suspend time: {context.SuspendedTime}");
            }
            else if (context.SuspendState == PendingState.PendingExecDeferred)
            {
                // Waits until WakeTime, with no cap. Once WakeTime has passed, the operation falls
                // through and resumes.
                if (context.WakeTime > currentTime)
                {
                    var waitDuration = context.WakeTime - currentTime;
                    var delayMs = waitDuration.TotalMilliseconds;
                    shortestWaitTime = (int)delayMs;
                    Logger.TraceSource.Information(
                        $"App {context.ManifestId}, OperationId {context.OperationId} is suspended due to app deferral policy. Wait duration is {shortestWaitTime}ms");
                    return (false, executionPlan, shortestWaitTime, suspended);
                }
            }
            else if (context.SuspendState == PendingState.ExecDeferred)
            {
                // Asks the hub for the live deferral state and the scheduled execution time of
                // this operation.
                var result = await GetDeferralStatusAsync(context).ConfigureAwait(false);
                var scheduledExecUTC = result.GetScheduleExecTimeUtc();

                // Guard: ScheduledStart (2) is a transitional state where scheduleexectime is
                // derived from DeploymentScheduleTime which can be a past value set when
                // CalculateDeploymentScheduleTime finds no deferrals remain. Treat a past
                // scheduleexectime in this state the same as DateTime.MinValue (no scheduled time).
                if (result.State == NativeDeferrals.QueryExecDeferralState.Defer && scheduledExecUTC != DateTime.MinValue && scheduledExecUTC < currentTime)
                {
                    Logger.TraceSource.Information(
                        $"{context.ManifestId}: scheduledExecUTC {scheduledExecUTC:O} is in the past (state={result.State}), treating as no scheduled time");
                    scheduledExecUTC = DateTime.MinValue;
                }

                // The operation stays deferred only when all of these hold: WakeTime is in the
                // future; there is no scheduled time or it is still ahead; and either the deferral
                // count is within the limit or the hub reports the final grace deferral. Any
                // failing condition resumes it.
                if (context.WakeTime > currentTime &&
                    (scheduledExecUTC == DateTime.MinValue || scheduledExecUTC > currentTime) &&
                    ((context.DeferralLimit >= context.DeferralCurrentCount) ||
                     result.IsFinalGraceDeferral(currentTime)))
                {
                    // Even with those conditions met, the operation resumes once now is past
                    // DeferralDeadline plus the final grace period.
                    var graceDeadline = context.DeferralDeadline.Add(Common.SfdConstants.Deployment.AppDeferralFinalGracePeriodTimespan);

                    if (graceDeadline > currentTime)
                    {
                        // In final grace period: respect WakeTime (the grace deadline sentinel).
                        // Do NOT use the scheduled exec time — the deadline has passed.
                        var deltaGrace = context.WakeTime - currentTime;
                        var delayMs = deltaGrace.TotalMilliseconds;
                        // The wait has a floor of one minute: a WakeTime 10 seconds away gives
                        // 60,000 ms, and one 5 minutes away gives 300,000 ms.
                        shortestWaitTime = (int)(delayMs < 60000 ? 60000 : delayMs);
                        Logger.TraceSource.Information(
                            $"App {context.ManifestId}, OperationId {context.OperationId} is suspended due to PendingExecDeferred app deferral policy. Wait duration is {shortestWaitTime}ms");
                        return (false, executionPlan, shortestWaitTime, suspended);
                    }
                }
            }
            else if (context.SuspendState == PendingState.InstallScheduled &&
                     !IsOperationAllowed(context, ActionKind.INSTALL, currentTime))
            {
                Logger.TraceSource.Information(
                    $"App {context.ManifestId}, OperationId {context.OperationId} installation is blocked because the scheduled install window is closed.");
                return (false, executionPlan, shortestWaitTime, suspended);
            }
        }

        SecurityIdentifier sid = null;
        SafeAccessTokenHandle h = null;
        // Resolves the SID and an access token for the operation's user, falling back to the
        // process identity. Failure skips the operation.
        if (!windowsIdentity.GetUserOrProcessSid(context.UserSid, out sid, out h))
        {
            Logger.TraceSource.Error(
                $"OperationId {context.OperationId} Unable to GetUserOrProcessSid({context.UserSid}).");
            return (false, executionPlan, shortestWaitTime, suspended);
        }

        // The deployment services are created with the resolved token before the plan is built.
        context.CreateDeploymentServices(h);

        AppPlan plan;
        // Detect operations get a DetectionPlan; install and uninstall operations get a
        // DeploymentPlan. Both receive this queue as their callback and share the same execution
        // factory.
        if (context.OperationType == OperationType.Detect)
        {
            plan = new DetectionPlan(context.ManifestId, context.OperationType, context, this,
                DeploymentObjectCache)
            {
                ExecutionFactory = executionFactory
            };
        }
        else
        {
            plan = new DeploymentPlan(context.ManifestId, context.OperationType, context, this,
                DeploymentObjectCache)
            {
                ExecutionFactory = executionFactory
            };
        }

        // A saved plan means the operation was interrupted midway, so its state is restored
        // instead of starting fresh.
        if (context.GetSerializedPlan(out var data))
        {
            Logger.TraceSource.Information(
                $"{context.ManifestId} Existing deployment or detection plan");
            if (!plan.Deserialize(data))
            {
                Logger.TraceSource.Error($"{context.ManifestId} Deserialize failed.");
                return (false, executionPlan, shortestWaitTime, suspended);
            }

            // paranoia
            if (plan.IsAborted() || plan.IsCompleted())
            {
                Logger.TraceSource.Error(
                    $"{context.ManifestId} ExecutionState {context.ExecutionState} not in sync with OperationContext {plan.GetState()}.");
                context.ExecutionState = plan.GetState();
                context.Save();
                return (false, executionPlan, shortestWaitTime, suspended);
            }
        }
        else
        {
            Logger.TraceSource.Information(
                $"{context.ManifestId} - type: {context.OperationType} Initialize new deployment plan");
            // New deployment or Detection
        }

        Logger.TraceSource.Information(
            $"App {context.ManifestId}, OperationId {context.OperationId} Creating DeploymentServices.");
        // Attaches the plan to the context before the context is returned to
        // GetNextOperationAsync.
        context.SetExecutionPlan(plan);

        executionPlan = plan;

        // Clear the pending state.
        context.SuspendState = PendingState.None;
        // The suspension is cleared for the operation and all of its dependencies, with both times
        // set to DateTime.MaxValue. The save persists this, so a restart does not suspend the
        // operation again.
        context.SuspendedTime = DateTime.MaxValue;
        context.WakeTime = DateTime.MaxValue;
        foreach (var dependency in context.Dependencies)
        {
            dependency.SuspendState = PendingState.None;
        }

        context.Save();
        return (true, executionPlan, shortestWaitTime, suspended);
    }

    /// <summary>
    ///     Returns if an operation can proceed based on the defined scheduling policy.
    ///     Returns true when the action window is open (or no schedule exists), false when closed.
    /// </summary>
    /// <param name="context">The operation context.</param>
    /// <param name="actionKind">The action kind.</param>
    /// <param name="nowInUtc">Current time in UTC.</param>
    /// <returns><c>true</c> if the required state exists, <c>false</c> otherwise.</returns>
    public bool IsOperationAllowed(
        OperationContext context,
        ActionKind actionKind,
        DateTime nowInUtc)
    {
        // ForceInstall flag requested by the user — schedules are not applicable here.
        if (actionKind == ActionKind.INSTALL && context.OperationFlags.HasFlag(OperationFlags.ForceInstall))
        {
            Logger.TraceSource.Information(
                $"App {context.ManifestId}, OperationId {context.OperationId}, Action {actionKind}: ForceInstall flag set. Bypassing schedule check.");
            return true;
        }

        // The schedule policy is read from the state store under the operation's manifest id.
        var policy = new SchedulePolicy(context.ManifestId, StateStore);

        // The absence of a schedule counts as an open window.
        if (!policy.HasSchedule)
        {
            Logger.TraceSource.Information(
                $"No Schedules policy found for resource {context.ManifestId}. Allowing execution (no schedule).");
            return true;
        }

        // Only the schedules defined for this action kind are evaluated, against the given UTC
        // time.
        var operationAllowed = SchedulePolicy.IsWindowOpen(policy.GetSchedulesForAction(actionKind), nowInUtc);
        if (!operationAllowed)
        {
            Logger.TraceSource.Information(
                $"Schedule check: window is CLOSED for resource {context.ManifestId}. Blocking execution.");
            return false;
        }

        Logger.TraceSource.Information(
            $"Schedule check: window is OPEN for resource {context.ManifestId}. Allowing execution.");
        return true;
    }

    /// <summary>
    ///     Called when download progress.
    /// </summary>
    /// <param name="executionPlan">The execution plan.</param>
    /// <param name="contentId">The content id.</param>
    /// <param name="bytesTransferred">The bytes transferred.</param>
    /// <param name="bytesTotal">The bytes total.</param>
    /// <param name="sourceType">The source type of the download.</param>
    /// <param name="sourceUrl">The URL source of the download.</param>
    public virtual void OnDownloadProgress(IExecutionPlan executionPlan, Guid contentId, ulong bytesTransferred,
        ulong bytesTotal, NativeDeferrals.SourceType sourceType, string sourceUrl)
    {
    }

    /// <summary>
    ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        // Suppressing finalization means the finalizer will not run Dispose(false) after a full
        // dispose.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
    ///     unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls do nothing. On the finalizer path only the flag is set.
        if (!IsDisposed)
        {
            if (disposing)
            {
                quitEvent?.Dispose();
                syncEvent?.Dispose();
            }

            IsDisposed = true;
        }
    }

    /// <summary>
    ///     Gets the quit event.
    /// </summary>
    /// <returns>EventWaitHandle.</returns>
    protected EventWaitHandle GetQuitEvent()
    {
        return quitEvent;
    }

    /// <summary>
    ///     Gets the synchronize event.
    /// </summary>
    /// <returns>Returns the Synchronize event.</returns>
    protected EventWaitHandle GetSyncEvent()
    {
        return syncEvent;
    }

    /// <summary>
    ///     Gets the event sink.
    /// </summary>
    /// <param name="eventSink">The event sink.</param>
    /// <returns>bool.</returns>
    protected bool GetEventSink(out IDeploymentManagerEvents eventSink)
    {
        // Returns false while no sink has been registered through Advise.
        eventSink = this.eventSink;
        return eventSink != null;
    }

    /// <summary>
    ///     Advises the specified events callback.
    /// </summary>
    /// <param name="eventsCallback">
    ///     deployment manager events to be called at deployment lifetime events and/or or when the
    ///     download is progressing.
    /// </param>
    protected void Advise(IDeploymentManagerEvents eventsCallback)
    {
        // Replacing an existing sink is allowed but logged. A null argument clears the sink.
        if (eventSink != null)
        {
            Logger.TraceSource.Warning(
                $"_eventSink already set! Current: {eventSink?.GetHashCode()}, New: {eventsCallback?.GetHashCode()}");
        }

        eventSink = eventsCallback;
    }

    /// <summary>
    /// Both states count as app deferrals, for the ForceInstall override in CreateExecPlanAsync and
    /// for the reuse check in TryReuseSuspendedOperationWithForceInstall.
    /// </summary>
    private static bool IsDeferralState(PendingState pendingState) =>
        pendingState is PendingState.ExecDeferred or PendingState.PendingExecDeferred;

    /// <summary>
    ///     Opens the queue store.
    /// </summary>
    /// <param name="record">The queue record.</param>
    /// <param name="readOnly">Whether the store is opened read only.</param>
    /// <returns><c>true</c> if the queue record exists, <c>false</c> otherwise.</returns>
    private bool GetOperationsRecord(out IStateRecord record, bool readOnly = false)
    {
        // Returns true only when the store opened and the record exists. Callers use the record
        // only in that case.
        if (StateStore.OpenStore("Queue", readOnly, true, out record))
        {
            return record.Exists();
        }

        record = null;
        Logger.TraceSource.Error("Unable to open Queue entries.");
        return false;
    }

    /// <summary>
    ///     Creates or opens the global sync event.
    /// </summary>
    /// <param name="eventWaitHandle">The event handle.</param>
    /// <param name="created">Whether the event was newly created.</param>
    /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
    private bool CreateSyncEvent(out EventWaitHandle eventWaitHandle, out bool created)
    {
        try
        {
            // A manual-reset event stays set until GetNextOperationAsync resets it, so a signal is
            // not lost when no consumer is waiting at that moment. created reports whether this
            // call made the event.
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, DmSyncEvent, out created);
            // When applying security fails, the method returns false but the out parameter still
            // holds the opened handle.
            if (!accessControl.SetEventSecurity(eventWaitHandle))
            {
                Logger.TraceSource.Error($"SetEventSecurity failed! Created: {created}");
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            Logger.TraceSource.Error(e);
            eventWaitHandle = null;
            created = false;
            return false;
        }
    }

    /// <summary>
    ///     Signals the global sync event.
    /// </summary>
    private void SetSyncEvent()
    {
        // Opens its own handle to the named event rather than using the field, so it can signal
        // even when the constructor failed to keep one.
        EventWaitHandle eventWaitHandle = null;
        try
        {
            if (CreateSyncEvent(out eventWaitHandle, out _))
            {
                using (eventWaitHandle)
                {
                    // Set returning false is only logged; the caller still treats the operation as
                    // created.
                    if (!eventWaitHandle.Set())
                    {
                        Logger.TraceSource.Error("SetEvent for syncEvent failed.");
                    }

                    return;
                }
            }

            Logger.TraceSource.Error("CreateSyncEvent failed.");
        }
        finally
        {
            eventWaitHandle?.Close();
        }
    }

    /// <summary>
    ///     Removes invalid, replaced and finished operations from the queue.
    /// </summary>
    /// <param name="queue">The queue.</param>
    private async Task UpdateAndFilterOperationQueueAsync(List<OperationContext> queue)
    {
        // Every removal restarts the scan over a fresh copy of the list, because the list is
        // modified during the pass. The loop ends after one full pass with no removal. For
        // example, [X invalid, Y valid] removes X in the first pass, and the second pass finds
        // nothing.
        var changed = true;
        while (changed && queue.Count > 0)
        {
            Logger.TraceSource.Information($"Queue size is: {queue.Count}");
            foreach (var context in queue.ToArray())
            {
                changed = false;
                // Operations of other types are dropped from the list, though their store records
                // are not deleted.
                if ((context.OperationType != OperationType.Install) &&
                    (context.OperationType != OperationType.Uninstall) &&
                    (context.OperationType != OperationType.Detect))
                {
                    Logger.TraceSource.Warning(
                        $"Removing queued item due to invalid operation type. OperationId: {context.OperationId}, type: {context.OperationType}");
                    queue.Remove(context);
                    context.Dispose();
                    changed = true;
                    break;
                }

                // While the paired rollback record is still in the Queue store, the install is
                // dropped only from this in-memory list and stays stored. It becomes runnable once
                // the rollback record is gone.
                if (context.RollbackOperationId != Guid.Empty &&
                    StateStore.OpenRecord("Queue", context.RollbackOperationId.AsString(false), true,
                        out var rollbackRecord))
                {
                    rollbackRecord.Dispose();
                    Logger.TraceSource.Information(
                        $"Rollback operation {context.RollbackOperationId} in the queue, removing install operation {context.OperationId}.");
                    queue.Remove(context);
                    context.Dispose();
                    changed = true;
                    break;
                }

                // Finished operations leave the in-memory queue. Only aborted ones may also have
                // their store records deleted below.
                if (context.ExecutionState == ExecutionPlanState.Aborted ||
                    context.ExecutionState == ExecutionPlanState.Completed)
                {
                    if (context.ExecutionState == ExecutionPlanState.Aborted)
                    {
                        var deleted = false;
                        // Operations without a user SID are looked up in the system SID's store.
                        var sid = string.IsNullOrEmpty(context.UserSid) ? Sids.GetSystemSid() : context.UserSid;
                        if (StateStore.OpenRecord(sid, context.ManifestId.AsString(false), false, true,
                                out var appRecord))
                        {
                            using (appRecord)
                            {
                                // The default limit is 3. Once failed uninstall attempts reach it,
                                // the app status is reported to the hub, the app version is
                                // archived, and the queue record is deleted.
                                var maxAttempts =
                                    StateStore.GetCommonStoreValue<int>("MaxUninstallAttemptsBeforeArchive", 3);
                                if (appRecord.GetValue<int>("FailedUninstallAttempts", 0) >= maxAttempts)
                                {
                                    appRecord.GetValue<string>("Name", out var name);
                                    var productCode = context.ManifestId.ToString("B");
                                    var status = new NativeDeferrals.ExAppStatus
                                    {
                                        ExecutionState = default,
                                        ApplicationName = string.IsNullOrEmpty(name) ? productCode : name,
                                        ProductCode = productCode,
                                        DeploymentType = $"{context.OperationType}",
                                        DeploymentStatus =
                                            HubUtility.UpdateDeploymentStatusFromStatus(context.OperationStatus, false),
                                        Timestamp = DateTime.UtcNow.ToString("o"),
                                        ReasonCode = context.ExReasonCode,
                                        Description =
                                            "The application failed to uninstall multiple times due to an incorrect or missing uninstall command or incorrect detection criteria and has reached the maximum number of allowed attempts. To prevent further failed attempts, we are transitioning the application to unmanaged state."
                                    };
                                    await HubUtility.SendExAppStatusAsync(status).ConfigureAwait(false);
                                    Logger.TraceSource.Information(
                                        $"Max uninstall attempts reached for app {context.ManifestId}, start archiving..");
                                    StateStore.ArchiveAppVersion(context.ManifestId.AsString(false), HubUtility);
                                    deleted = StateStore.DeleteRecord("Queue", context.OperationId.AsString(false));
                                    Logger.TraceSource.Information(
                                        $"Delete aborted record {context.OperationId} result: {deleted}");
                                }
                            }
                        }

                        // Otherwise, an aborted record is deleted when its SuspendedTime is unset
                        // or more than 24 hours old, unless RetainAborted is set. A record
                        // suspended 30 hours ago is deleted; one suspended 2 hours ago stays
                        // stored but is still dropped from this list.
                        if (!deleted && !context.OperationFlags.HasFlag(OperationFlags.RetainAborted))
                        {
                            if (context.SuspendedTime.IsDefault() ||
                                DateTime.UtcNow - context.SuspendedTime > AbortedOperationCleanupAge)
                            {
                                var result = StateStore.DeleteRecord("Queue", context.OperationId.AsString(false));
                                Logger.TraceSource.Information(
                                    $"Delete aborted record {context.OperationId} result: {result}");
                            }
                        }
                    }

                    Logger.TraceSource.Information(
                        $"Removing queued item due to completed state. OperationId: {context.OperationId}, state: {context.ExecutionState}");
                    queue.Remove(context);
                    context.Dispose();
                    changed = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    ///     Reads the app deferral settings of the policy into the context.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns><c>true</c> if deferral settings were found, <c>false</c> otherwise.</returns>
    private bool PopulateInstallDeferralSettings(OperationContext context)
    {
        // Deferral settings are read from the app's "Policy" record, keyed by manifest id.
        if (!StateStore.OpenRecord("Policy", context.ManifestId.AsString(false), true, out var record))
        {
            Logger.TraceSource.Information($"Could not find deferral options for {context.ManifestId}");
            return false;
        }

        using (record)
        {
            // With UEM deferral, the count starts at 0 and the limit defaults to int.MaxValue,
            // with 0 also mapped to int.MaxValue. The deadline is now plus the configured days, so
            // 0 days puts the deadline at the moment of creation.
            context.UseUemDeferral = record.GetValue<bool>("AppDeferrals.UseUemDeferral", false);
            if (context.UseUemDeferral)
            {
                Logger.TraceSource.Information(
                    $"Populating Native UEM App Deferral parameters for {context.ManifestId}");
                context.DeferralLimit = record.GetValue<uint>("AppDeferrals.MaxDeferralCount", int.MaxValue);
                if (context.DeferralLimit <= 0)
                {
                    context.DeferralLimit = int.MaxValue;
                }

                context.DeferralCurrentCount = 0;
                context.DeferralDeadline =
                    DateTime.UtcNow.AddDays(record.GetValue<uint>("AppDeferrals.MaxDeferralDurationInDays", 0));
                context.DeferralHeader = record.GetValue<string>("AppDeferrals.DeferralHeader", null);
                context.DeferralMessage = record.GetValue<string>("AppDeferrals.DeferralMessage", null);
                return true;
            }

            // Otherwise, the exit-code-based path applies when the ExitCodes string is longer than
            // two characters. The limit defaults to 0 and an interval is read.
            if (record.GetValue<string>("AppDeferrals.ExitCodes", out var exitCodes) && exitCodes?.Length > 2)
            {
                Logger.TraceSource.Information(
                    $"Populating PSADT App Deferral parameters for {context.ManifestId}");
                context.DeferralCurrentCount = 0;
                context.DeferralLimit = record.GetValue<uint>("AppDeferrals.MaxDeferralCount", 0);
                context.DeferralInterval = record.GetValue<uint>("AppDeferrals.Interval", 0);
                return true;
            }
        }

        Logger.TraceSource.Information($"App Deferral parameters not found for {context.ManifestId}");
        return false;
    }

    /// <summary>
    ///     Creates a new operation context unless an equal operation is already queued.
    /// </summary>
    /// <returns>The new context, or <c>null</c>.</returns>
    private OperationContext GenerateOperation(Guid manifestId, string userSid, string mdmAccountId,
        OperationType type, IStateStore stateStore, OperationFlags flags, uint delayInMs = 0)
    {
        Logger.TraceSource.Information($"Called operation for {manifestId}: Type: {type}, Flags: {flags}");
        // A duplicate running operation yields null, and alreadyQueued is set.
        if (IsDuplicatedOperation(manifestId, type, flags))
        {
            Logger.TraceSource.Error("Found duplicated operation.");
            return null;
        }

        // delayInMs is passed to the context unchanged; CreateRollbackInstallOperations uses it
        // for the install half.
        var context = new OperationContext(manifestId, type, stateStore, flags, delayInMs);
        // Missing deferral settings are not fatal; the context is created with whatever defaults
        // it has.
        if (!PopulateInstallDeferralSettings(context))
        {
            Logger.TraceSource.Warning($"PopulateInstallDeferralSettings({context.OperationId}) failed.");
        }

        if (!string.IsNullOrEmpty(mdmAccountId))
        {
            context.MdmAccountId = mdmAccountId;
        }

        if (!string.IsNullOrEmpty(userSid))
        {
            // An invalid SID closes the new context and rejects the whole request. An empty SID
            // leaves UserSid unset, so the operation later runs as the process identity.
            if (!Sids.IsValid(userSid))
            {
                Logger.TraceSource.Error(
                    $"{manifestId}: Type: {type}, Flags: {flags}. Failed to convert user SID.");
                context.Close(true);
                return null;
            }

            context.UserSid = userSid;
        }

        return context;
    }

    /// <summary>
    ///     Reuses a suspended scheduled install operation when a forced install is requested.
    /// </summary>
    /// <returns>The reused context, or <c>null</c>.</returns>
    private OperationContext TryReuseSuspendedOperationWithForceInstall(Guid manifestId, OperationType type,
        OperationFlags flags)
    {
        // Reuse applies only to install requests that carry ForceInstall.
        if (type != OperationType.Install || !flags.HasFlag(OperationFlags.ForceInstall))
        {
            return null;
        }

        var contexts = GetOperationContexts(false).ToList();
        // A reuse candidate must be a running install for the same manifest, suspended either for
        // a schedule window or for a deferral.
        var suspendedContext = contexts.FirstOrDefault(item =>
            item.ManifestId == manifestId &&
            item.OperationType == type &&
            item.ExecutionState == ExecutionPlanState.Running &&
            (item.SuspendState == PendingState.InstallScheduled || IsDeferralState(item.SuspendState)));

        // Every loaded context except the one being reused is released.
        foreach (var context in contexts)
        {
            if (!ReferenceEquals(context, suspendedContext))
            {
                context.Dispose();
            }
        }

        if (suspendedContext != null)
        {
            Logger.TraceSource.Information(
                $"Reusing suspended scheduled install operation {suspendedContext.OperationId} for manifest id {manifestId}. Flags: {flags}");
            // The requested flags are merged in, so the reused context now has ForceInstall.
            // CreateExecPlanAsync then skips the deferral wait and the schedule check, and the
            // caller saves the context.
            suspendedContext.OperationFlags |= flags;
            return suspendedContext;
        }

        return null;
    }

    /// <summary>
    ///     Determines whether an equal operation is already queued.
    /// </summary>
    /// <returns><c>true</c> if a duplicate exists, <c>false</c> otherwise.</returns>
    private bool IsDuplicatedOperation(Guid manifestId, OperationType type, OperationFlags flags)
    {
        // Loaded read-only, since the method only inspects the queue.
        var contexts = GetOperationContexts(true).ToList();
        if (contexts.Count > 0)
        {
            Logger.TraceSource.Information($"New operation for {manifestId}: Type: {type}, Flags: {flags}");
            foreach (var context in contexts)
            {
                if (context.ManifestId == manifestId)
                {
                    Logger.TraceSource.Information(
                        $"Existing operation same manifestId: {manifestId}, Type: {context.OperationType}, Flags: {context.OperationFlags}, State: {context.ExecutionState}");
                    // A duplicate needs the same manifest, the same type and exactly the same
                    // flags; differing flags let a second operation be queued.
                    if (context.OperationType == type && context.OperationFlags == flags)
                    {
                        if (context.ExecutionState == ExecutionPlanState.Running ||
                            context.ExecutionState == ExecutionPlanState.Running ||
                            context.ExecutionState == ExecutionPlanState.Running)
                        {
                            Logger.TraceSource.Information(
                                $"operation is already queued for manifest id {manifestId}");
                            alreadyQueued = true;
                            // Disposes the match and every context after it. Earlier contexts were
                            // already disposed as the loop passed them.
                            contexts.SkipWhile(item => !ReferenceEquals(item, context)).ToList()
                                .ForEach(item => item.Dispose());
                            return true;
                        }
                    }
                }

                // Non-matching contexts are released as the scan moves past them.
                context.Dispose();
            }
        }
        else
        {
            Logger.TraceSource.Information(
                $"New operation for {manifestId}: Type: {type}, Flags: {flags}. Queue empty");
        }

        return false;
    }

    /// <summary>
    ///     Creates and saves the rollback and install operations.
    /// </summary>
    /// <returns>0 on success, 1 on failure.</returns>
    private int CreateRollbackInstallOperations(OperationFlags flags, string mdmAccountId, IStateStore stateStore,
        AppRollbackSetting rollbackSetting, out OperationContext rollbackContext,
        out OperationContext installContext)
    {
        var failed = false;
        rollbackContext = null;
        installContext = null;
        try
        {
            // The rollback half is an uninstall of RollbackAppId under RollbackUserSid, subject to
            // the same duplicate and SID checks.
            rollbackContext = GenerateOperation(rollbackSetting.RollbackAppId, rollbackSetting.RollbackUserSid,
                mdmAccountId, OperationType.Uninstall, stateStore, flags);
            if (rollbackContext == null)
            {
                Logger.TraceSource.Error("Unable to generate rollback operation.");
                return 1;
            }

            // The install half gets a delay of 10, passed as delayInMs.
            installContext = GenerateOperation(rollbackSetting.InstallAppId, rollbackSetting.InstallUserSid,
                mdmAccountId, OperationType.Install, stateStore, flags, 10);
            if (installContext == null)
            {
                Logger.TraceSource.Error("Unable to generate install operation.");
                // The already-created rollback context is closed so that an incomplete pair is not
                // kept.
                rollbackContext.Close(true);
                return 1;
            }

            Logger.TraceSource.Information(
                $"Successfully created app rollback operations, Rollback Operation Id = {rollbackContext.OperationId}, Rollback App Id = {rollbackContext.ManifestId}, Install Operation Id = {installContext.OperationId}, Install App Id = {installContext.ManifestId}");
            // The install is announced only when it becomes ready. Linking it to the rollback id
            // lets the queue filter hold it back while the rollback record still exists.
            installContext.OperationFlags |= OperationFlags.DelayOperationQueuedNotification;
            installContext.RollbackOperationId = rollbackContext.OperationId;
            // The rollback record is saved first, so it is already present whenever the linked
            // install record is.
            rollbackContext.Save();
            installContext.Save();
            return 0;
        }
        catch (Exception e)
        {
            failed = true;
            Logger.TraceSource.Error(e);
            Console.WriteLine("Failed to do RollbackInstall " + e.Message);
            return 1;
        }
        finally
        {
            // failed is set only in the catch block; the null-return paths above close their
            // contexts themselves.
            if (failed)
            {
                rollbackContext?.Close(true);
                installContext?.Close(true);
                rollbackContext = null;
                installContext = null;
            }
        }
    }

    /// <summary>
    ///     Gets the operation queue guarded.
    /// </summary>
    /// <returns>System.Collections.Generic.List&lt;OperationContext&gt;.</returns>
    private async Task<List<OperationContext>> GetOperationQueueGuardedAsync()
    {
        // A machine-wide named mutex serialises loading and filtering across processes, because
        // filtering can delete and archive store records. The mutex is released when the method
        // returns, through await using.
        await using var mutex = new AsyncMutex("Global\\SfdOperationQueueMutex");
        await mutex.AcquireAsync().ConfigureAwait(false);
        var queue = GetOperationContexts(false).ToList();
        if (!queue.IsNullOrEmpty())
        {
            // The queue is sorted before filtering, so GetNextOperationAsync tries the contexts in
            // the comparer's order.
            queue.Sort(new OperationContextComparer());
            await UpdateAndFilterOperationQueueAsync(queue).ConfigureAwait(false);
        }

        return queue;
    }
}
