/*
 * Tracks the install state of native applications against two in-memory caches of stored records:
 * entitlements keyed by PackageFamilyName or VersionHash, and missing entitlements for apps
 * reported without a matching entitlement, keyed by FamilyNameId or FullNameId2. Messenger events
 * trigger loading, refreshing, reconciliation and single status changes. Each incoming status goes
 * to either the waiting queue (entitlement found) or the missing queue, and each queue is drained
 * one item at a time by a background task started in the constructor. Processed results are
 * written through the database services and published as ProcessedApplicationStatusChangedEvent.
 * Per-status sequence ids drop stale messages, and Dispose stops both loops and unregisters the
 * handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Services;

/// <summary>
/// AppInstallMonitorService Implementation.
/// </summary>
public class AppInstallMonitorService : EvviNo.IntelligentHub.App.Logic.Interfaces.IAppInstallMonitorService, System.IDisposable
{
    /// <summary>
    /// One of three family names that IsValidApplicationStatus rejects, compared
    /// case-insensitively; statuses carrying it are not reconciled or queued through
    /// AddApplicationStatus.
    /// </summary>
    private const string Ws1Pfn = "LanvaRenLLC.EvteToEvviNo_htcwkw4rx2gx4";

    private readonly ILogger<AppInstallMonitorService> logger;
    private readonly IMessenger messenger;
    private readonly IEntitlementDbService entitlementsService;
    private readonly IMissingEntitlementDbService missingEntitlementsService;
    private readonly IApplicationInstallationService applicationInstallationService;
    private readonly IEntitlementMonitor entitlementMonitor;

    /// <summary>
    /// Set to true after LoadEntitlementsAsync finds entitlements, and by EntitlementDataRefreshed
    /// even when that refresh yields none. ReconcileInstalledAppsAsync reloads from the database
    /// only while this is false and the cache is empty.
    /// </summary>
    private bool EntitlementsLoaded { get; set; }

    private System.Threading.Tasks.Task WaitingQueueProcessingTask { get; set; }

    private System.Threading.Tasks.Task MissingEntitlementProcessingTask { get; set; }

    /// <summary>
    /// Count of one, so only one UpdateEntitlementAsync call at a time reads, changes and writes an
    /// entitlement.
    /// </summary>
    private System.Threading.SemaphoreSlim NativeEntitlementsSemaphore { get; } = new(1);

    /// <summary>
    /// Count of one, so HandleMissingApplicationStatus calls run one at a time and never interleave
    /// their read, write and cache steps for missing entitlements.
    /// </summary>
    private System.Threading.SemaphoreSlim DsmEntitlementsSemaphore { get; } = new(1);

    /// <summary>
    /// Maps a status's GetHashCode value to the SequenceId of the last status processed with that
    /// hash. IsOldStatus compares against it and RecordLatestStatusTimeStamp writes it; Dispose
    /// clears it.
    /// </summary>
    internal System.Collections.Concurrent.ConcurrentDictionary<int, string> LatestReceivedStatusList { get; set; } = new();

    /// <summary>
    /// Replaced as a whole by the database loaders and by EntitlementDataRefreshed rather than
    /// cleared in place. Entries are changed in place through AddOrUpdate callbacks, so the objects
    /// held here are the ones later passed to UpdateEntitlementAsync for persistence.
    /// </summary>
    internal System.Collections.Concurrent.ConcurrentDictionary<string, EvviNo.IntelligentHub.Storage.Contract.Models.Entitlement> NativeEntitlements { get; set; } = new();

    /// <summary>
    /// Holds records for apps that reported a status but had no entitlement.
    /// ReconcileMissingEntitlements moves an entry into NativeEntitlements and deletes it here and
    /// in the database once a matching entitlement appears.
    /// </summary>
    internal System.Collections.Concurrent.ConcurrentDictionary<string, EvviNo.IntelligentHub.Storage.Contract.Models.MissingEntitlement> MissingNativeEntitlements { get; set; } = new();

    /// <summary>
    /// Statuses that matched an entitlement when they were queued. Its items are taken in the order
    /// added by StartWaitingQueueProcessing.
    /// </summary>
    internal System.Collections.Concurrent.BlockingCollection<ApplicationInstallationStatus> WaitingQueue { get; } = new();

    /// <summary>
    /// Cancelling this token makes the blocking TryTake in StartWaitingQueueProcessing throw
    /// OperationCanceledException, which ends that background task.
    /// </summary>
    internal System.Threading.CancellationTokenSource WaitingQueueCancellationTokenSource { get; } = new();

    /// <summary>
    /// Cancelling this token ends the missing-queue loop in the same way as the waiting-queue
    /// token.
    /// </summary>
    internal System.Threading.CancellationTokenSource MissingQueueCancellationTokenSource { get; } = new();

    /// <summary>
    /// Statuses with no usable entitlement, drained by StartProcessingMissingQueueAsync into
    /// HandleMissingApplicationStatus.
    /// </summary>
    internal System.Collections.Concurrent.BlockingCollection<ApplicationInstallationStatus> MissingEntitlementQueue { get; } = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="AppInstallMonitorService"/> class.
    /// </summary>
    /// <param name="logger">The Logger.</param>
    /// <param name="messenger">the messenger</param>
    /// <param name="applicationInstallationService">The Application Installation status service.</param>
    /// <param name="entitlementMonitor">The Entitlement monitor.</param>
    /// <param name="entitlementsService">The entitlement service.</param>
    /// <param name="missingEntitlementsService">The missing entitlement service.</param>
    public AppInstallMonitorService(
        ILogger<AppInstallMonitorService> logger,
        IMessenger messenger,
        IApplicationInstallationService applicationInstallationService,
        IEntitlementMonitor entitlementMonitor,
        IEntitlementDbService entitlementsService, IMissingEntitlementDbService missingEntitlementsService)
    {
        // Validates parameter and throws if invalid value is submitted
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(messenger, nameof(messenger));
        Validator.ValidateObject(applicationInstallationService, nameof(applicationInstallationService));
        Validator.ValidateObject(entitlementMonitor, nameof(entitlementMonitor));
        Validator.ValidateObject(entitlementsService, nameof(entitlementsService));
        Validator.ValidateObject(missingEntitlementsService, nameof(missingEntitlementsService));

        // Constructor assignments
        this.logger = logger;
        this.messenger = messenger;
        this.applicationInstallationService = applicationInstallationService;
        this.entitlementMonitor = entitlementMonitor;
        this.entitlementsService = entitlementsService;
        this.missingEntitlementsService = missingEntitlementsService;

        // Register To the messenger
        messenger.TryRegister<AppInstallMonitorService, ApplicationStatusCommunicationEvent>(
            this,
            async (obj, @event) =>
            {
                // A single status report starts here and goes through the entitlement check and
                // the queue routing in ApplicationStatusChanged.
                await ApplicationStatusChanged(@event.Value);
            });

        messenger.TryRegister<AppInstallMonitorService, EntitlementDataRefreshedEvent>(
            this,
            async (obj, @event) =>
            {
                // A completed entitlement refresh rebuilds the entitlement cache from the database
                // and then reconciles it.
                await EntitlementDataRefreshed();
            });

        messenger.TryRegister<AppInstallMonitorService, LoadEntitlementsEvent>(
            this,
            async (obj, @event) =>
            {
                // The event value is the forceRefresh flag handed to the entitlement monitor.
                await LoadEntitlementsAsync(@event.Value);
            });

        messenger.TryRegister<AppInstallMonitorService, ReconcileInstalledAppsEvent>(
            this,
            async (obj, @event) =>
            {
                // This is the only call in this file that passes notifyListeners as true. Loads
                // and refreshes reconcile without raising InstalledAppsReconciledEvent.
                await ReconcileInstalledAppsAsync(true);
            });

        // Handle Application Status Changes.
        this.WaitingQueueProcessingTask = this.RetrieveWaitingQueueProcessingTask();
        // Both consumers start on the thread pool during construction, so queued statuses are
        // processed from then on, even before any entitlements are loaded.
        this.MissingEntitlementProcessingTask = this.RetrievMissingQueueProcessingTask();
    }

    /// <summary>
    /// Asks the monitor to refresh, then replaces both caches from the database. If no entitlement
    /// is cached and the request was not forced, it asks again with a forced refresh. If the cache
    /// is still empty, it returns with EntitlementsLoaded unchanged and runs no reconcile.
    /// Otherwise it marks the entitlements as loaded and reconciles without notifying listeners.
    /// </summary>
    internal async System.Threading.Tasks.Task LoadEntitlementsAsync(bool forceRefresh)
    {
        try
        {
            await this.entitlementMonitor.RefreshEntitlementsAsync(forceRefresh).ConfigureAwait(false);
            this.LoadEntitlementsFromDatabase();
            this.LoadMissingEntitlementsFromDatabase();
            if (this.NativeEntitlements.IsEmpty)
            {
                if (!forceRefresh)
                {
                    await this.entitlementMonitor.RefreshEntitlementsAsync(true).ConfigureAwait(false);
                }
                // No database reload happens between the forced refresh and this check, so the
                // check reads NativeEntitlements as it stands when the refresh call returns.
                if (this.NativeEntitlements.IsEmpty)
                {
                    return;
                }
            }

            this.EntitlementsLoaded = true;
            await this.ReconcileInstalledAppsAsync().ConfigureAwait(false);
        }
        catch (System.Exception e)
        {
            // Any failure from the monitor, the database or the reconcile is logged and swallowed,
            // so the messenger handler does not see it.
            this.logger.LogError(e, nameof(this.LoadEntitlementsAsync));
        }
    }

    /// <summary>
    /// Runs three passes over the statuses from the installation service in a fixed order. First,
    /// statuses update matching missing entries. Next, missing entries that now have a real
    /// entitlement are merged into it. Last, statuses update the real entitlements. The merge runs
    /// before the final pass so that freshly updated missing data reaches the entitlement before
    /// the status is compared with it.
    /// </summary>
    internal virtual async System.Threading.Tasks.Task ReconcileInstalledAppsAsync(bool notifyListeners = false)
    {
        // The cache is reloaded from the database only when nothing has been loaded yet and it is
        // empty. A cache that was loaded but came back empty is not reloaded here.
        if (!this.EntitlementsLoaded && !this.NativeEntitlements.Any())
        {
            this.LoadEntitlementsFromDatabase();
        }

        var applicationStatuses = new System.Collections.Generic.List<ApplicationInstallationStatus>();
        // The statuses are copied into a list because HandleWin32AppWithHubCache searches the
        // whole set for siblings with the same UpgradeCode.
        applicationStatuses.AddRange(await this.applicationInstallationService.GetAll().ConfigureAwait(false));
        await this.ReconcileMissingEntitlementsWithHubCache(applicationStatuses).ConfigureAwait(false);
        var updatedMissing = await this.ReconcileMissingEntitlements().ConfigureAwait(false);
        var updatedReconcile = await this.ReconcileEntitlementsWithHubCache(applicationStatuses).ConfigureAwait(false);
        // Changes made only by the first pass return no flag, so they alone do not raise
        // InstalledAppsReconciledEvent.
        var updated = updatedMissing || updatedReconcile;
        if (updated && notifyListeners)
        {
            this.logger.LogDebug("Raised InstalledAppsReconciledEvent.");
            this.messenger.Send(new InstalledAppsReconciledEvent());
        }
    }

    /// <summary>
    /// A status with a cached entitlement is forwarded only when it carries new information: a
    /// different Status, a download progress change, or a first report for an entitlement whose
    /// InstallDate was never set. A status that repeats the stored state is dropped. A status
    /// without a usable entitlement goes straight to the missing queue and skips the Unknown and
    /// excluded-name checks in AddApplicationStatus.
    /// </summary>
    internal async System.Threading.Tasks.Task ApplicationStatusChanged(ApplicationInstallationStatus applicationInstallationStatus)
    {
        this.logger.LogInformation("ApplicationStatusChanged:: {Status}", applicationInstallationStatus);

        if (this.TryGetEntitlement(applicationInstallationStatus, out var entitlement))
        {
            this.logger.LogInformation("Entitlement:: {Ent}", entitlement);

            // For example, an entitlement stored as Downloading at 40 percent and a report of
            // Downloading at 55 percent have equal Status, but the progress check passes, so the
            // report is queued.
            if (entitlement.Status != applicationInstallationStatus.Status ||
                this.IsDownloadProgressStatusChange(applicationInstallationStatus, entitlement) ||
                this.IsFirstStatusFromSfd(entitlement))
            {
                this.AddApplicationStatus(applicationInstallationStatus);
            }
        }
        else
        {
            _ = this.TryAddToMissingQueue(applicationInstallationStatus);
        }
    }

    /// <summary>
    /// Builds a new entitlement map from the database that keeps only records whose Type is
    /// "NATIVE" and whose SubType is not "THINAPP". This is narrower than
    /// LoadEntitlementsFromDatabase, which keeps every record that has a key. The new map is then
    /// swapped in and reconciled.
    /// </summary>
    internal async System.Threading.Tasks.Task EntitlementDataRefreshed()
    {
        this.logger.LogInformation("~!~ EntitlementDataRefreshed starting");
        try
        {
            var entitlements = this.entitlementsService.GetAllEntitlements().Where(e => e?.Type == "NATIVE" && e.SubType != "THINAPP").ToList();
            var nativeEntitlements = new System.Collections.Concurrent.ConcurrentDictionary<string, EvviNo.IntelligentHub.Storage.Contract.Models.Entitlement>();
            this.logger.LogInformation("~!~ Entitlements from LORDADEX DB - {Count}", entitlements.Count);
            var i = 0;
            foreach (var e in entitlements)
            {
                this.logger.LogInformation("~!~ {i} - {ent}", ++i, e?.ToString() ?? "It was null!");
                // Records with neither PackageFamilyName nor VersionHash cannot be keyed and are
                // logged and skipped.
                if (e?.PackageFamilyName == null && e?.VersionHash == null)
                {
                    this.logger.LogError("This entitlement has bad data. {Ent}", e);
                    continue;
                }
                // TryAdd keeps the first record for a key, so a later record with the same family
                // name or hash is dropped silently.
                nativeEntitlements.TryAdd(string.IsNullOrWhiteSpace(e.PackageFamilyName) ? e.VersionHash : e.PackageFamilyName, e);
            }

            // The swap happens before reconciling, so the reconcile passes work against the
            // filtered set. EntitlementsLoaded becomes true even when the set is empty.
            this.NativeEntitlements = nativeEntitlements;
            this.EntitlementsLoaded = true;
            await this.ReconcileInstalledAppsAsync();
            // A non-empty cache lets listeners re-read the processed status list. An empty cache
            // with statuses waiting triggers one forced refresh after a one-second pause.
            if (!this.NativeEntitlements.IsEmpty)
            {
                this.logger.LogDebug("Raised ProcessedApplicationStatusUpdatedEvent.");
                this.messenger.Send(new ProcessedApplicationStatusUpdatedEvent());
            }
            else
            {
                this.logger.LogInformation("~!~ this.WaitingQueue.Count > 0 is next.");
                if (this.WaitingQueue.Count > 0)
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    this.logger.LogInformation("~!~ Didn't get any entitlements so I want to reload them if I can.");
                    await this.entitlementMonitor.RefreshEntitlementsAsync(true).ConfigureAwait(false);
                }
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.EntitlementDataRefreshed));
        }
    }

    /// <summary>
    /// Returns a snapshot built from both caches, mapping each record to a DTO whose Id is the same
    /// key the caches use. The work is synchronous and is wrapped in a completed task. Each cache
    /// is reloaded from the database first if it is empty. A null cache gives a null Count, the
    /// comparison with zero is then false, and no reload takes place.
    /// </summary>
    public System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ProcessedApplicationStatusDto>> GetProcessedAppStatusAsync()
    {
        if (this.NativeEntitlements?.Count <= 0)
        {
            this.LoadEntitlementsFromDatabase();
        }

        if (this.MissingNativeEntitlements?.Count <= 0)
        {
            this.LoadMissingEntitlementsFromDatabase();
        }

        System.Collections.Generic.IEnumerable<ProcessedApplicationStatusDto> entitlementProcessedApplicationStatusList =
            this.NativeEntitlements?.Values.Select(e => new ProcessedApplicationStatusDto()
            {
                Id = !string.IsNullOrWhiteSpace(e.PackageFamilyName) ? e.PackageFamilyName : e.VersionHash,
                Id2 = e.VersionHash,
                IconPath = e.IconPath,
                InstallCompleted = e.Completed(),
                InstallDate = e.InstallDate,
                Status = e.MdmManagedAutoDeployed && e.Status == ApplicationInstallStatus.Unknown ? ApplicationInstallStatus.InstallScheduled : e.Status,
                Version = e.Version,
                ActiveInstall = e.MdmManagedAutoDeployed && e.Status == ApplicationInstallStatus.Unknown ? true : e.ActiveInstall,
                MdmManagedAutoDeployed = e.MdmManagedAutoDeployed,
                Source = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.InstallStatusSource.Dsm,
                ShowInHistory = e.ShowInHistory,
                Name = e.Name,
                ApplicationId = e.AppId,
                Progress = e.DownloadProgress,
                HideNotification = e.HideNotification,
                Size = e.Size
            });

        // Missing records have no AppId or icon, so ApplicationId is filled with the record's Name
        // and IconPath stays unset.
        System.Collections.Generic.IEnumerable<ProcessedApplicationStatusDto> missingEntitlementProcessedApplicationStatus =
            this.MissingNativeEntitlements?.Values.Select(
                e => new ProcessedApplicationStatusDto()
                {
                    Id = !string.IsNullOrWhiteSpace(e.FamilyNameId) ? e.FamilyNameId : e.FullNameId2,
                    Id2 = e.FullNameId2,
                    InstallCompleted = e.Completed(),
                    InstallDate = e.InstallDate,
                    Status = e.Status,
                    Version = e.Version,
                    ActiveInstall = e.ActiveInstall,
                    MdmManagedAutoDeployed = e.MdmManagedAutoDeployed,
                    Source = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.InstallStatusSource.Dsm,
                    ShowInHistory = e.ShowInHistory,
                    Name = e.Name,
                    ApplicationId = e.Name,
                    Progress = e.DownloadProgress,
                    HideNotification = e.HideNotification,
                    Size = e.Size
                });

        // Union drops duplicates according to the DTO's equality. If NativeEntitlements is null,
        // the whole result is null.
        var processedApplicationStatusList = entitlementProcessedApplicationStatusList?.Union(missingEntitlementProcessedApplicationStatus);

        return System.Threading.Tasks.Task.FromResult(processedApplicationStatusList);
    }

    /// <summary>
    /// Hides an app from the active and history views by clearing ActiveInstall and ShowInHistory.
    /// It looks in the entitlement cache first and returns there if the Id is found, so a missing
    /// entry with the same key is left alone. The Id must be the cache key exposed as Id by
    /// GetProcessedAppStatusAsync. A null appStatus makes the lookup throw on the null key, and
    /// that exception is logged and swallowed.
    /// </summary>
    public async System.Threading.Tasks.Task RemoveProcessedApplicationStatusAsync(ProcessedApplicationStatus appStatus)
    {
        try
        {
            if (this.NativeEntitlements.TryGetValue(appStatus?.Id, out var entitlement))
            {
                // The key already exists, so AddOrUpdate runs the update callback, which changes
                // the cached object in place. That same object is then persisted.
                this.NativeEntitlements.AddOrUpdate(
                    appStatus?.Id,
                    entitlement,
                    (key, oldValue) =>
                    {
                        oldValue.ActiveInstall = false;
                        oldValue.ShowInHistory = false;
                        return oldValue;
                    });
                await this.entitlementsService.UpdateEntitlementAsync(entitlement).ConfigureAwait(false);
                return;
            }

            if (this.MissingNativeEntitlements.TryGetValue(appStatus?.Id, out var missingEntitlement))
            {
                this.MissingNativeEntitlements.AddOrUpdate(
                    appStatus?.Id,
                    missingEntitlement,
                    (key, oldValue) =>
                    {
                        oldValue.ActiveInstall = false;
                        oldValue.ShowInHistory = false;
                        return oldValue;
                    });
                await this.missingEntitlementsService.UpdateEntitlementAsync(missingEntitlement).ConfigureAwait(false);
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.RemoveProcessedApplicationStatusAsync));
        }
    }

    /// <summary>
    /// Copies ActiveInstall, ShowInHistory and InstallDate from the caller into the cached record
    /// and persists it. Lookup order and failure handling match
    /// RemoveProcessedApplicationStatusAsync.
    /// </summary>
    public async System.Threading.Tasks.Task UpdateProcessedApplicationStatusAsync(ProcessedApplicationStatus appStatus)
    {
        try
        {
            if (this.NativeEntitlements.TryGetValue(appStatus?.Id, out var entitlement))
            {
                this.NativeEntitlements.AddOrUpdate(
                    appStatus?.Id,
                    entitlement,
                    (key, oldValue) =>
                    {
                        oldValue.ActiveInstall = appStatus.ActiveInstall;
                        oldValue.ShowInHistory = appStatus.ShowInHistory;
                        oldValue.InstallDate = appStatus.InstallDate;
                        return oldValue;
                    });
                await this.entitlementsService.UpdateEntitlementAsync(entitlement).ConfigureAwait(false);
                return;
            }

            if (this.MissingNativeEntitlements.TryGetValue(appStatus?.Id, out var missingEntitlement))
            {
                this.MissingNativeEntitlements.AddOrUpdate(
                    appStatus?.Id,
                    missingEntitlement,
                    (key, oldValue) =>
                    {
                        oldValue.ActiveInstall = appStatus.ActiveInstall;
                        oldValue.ShowInHistory = appStatus.ShowInHistory;
                        oldValue.InstallDate = appStatus.InstallDate;
                        return oldValue;
                    });
                await this.missingEntitlementsService.UpdateEntitlementAsync(missingEntitlement).ConfigureAwait(false);
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.UpdateProcessedApplicationStatusAsync));
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        this.Dispose(disposing: true);
    }

    /// <summary>
    /// For each status that matches a missing entry by FamilyNameOrId, or else by FullNameOrId2, it
    /// copies the status into that entry and persists it. This happens only when Status or Version
    /// differs, the app counts as managed (not user-installed, or AssumeManaged), and the app is
    /// not a dependency. Unlike the entitlement pass, an Unknown status is not excluded here.
    /// </summary>
    internal async System.Threading.Tasks.Task ReconcileMissingEntitlementsWithHubCache(System.Collections.Generic.List<ApplicationInstallationStatus> applicationStatuses)
    {
        foreach (var applicationStatus in applicationStatuses)
        {
            this.logger.LogInformation("~!~ Reconcile Data : {AppStatus}", applicationStatus.ToString());
            // Null ids are replaced with an empty string because ConcurrentDictionary throws on a
            // null key.
            if (this.MissingNativeEntitlements.TryGetValue(applicationStatus.FamilyNameOrId ?? string.Empty, out var ent) ||
                this.MissingNativeEntitlements.TryGetValue(applicationStatus.FullNameOrId2 ?? string.Empty, out ent))
            {
                this.logger.LogInformation("~!~ Missing entitlement Data : {ent}", ent?.ToString() ?? "It was null!");
                if (ent != null)
                {
                    if (applicationStatus.Status != ent.Status ||
                        applicationStatus.Version != ent.Version)
                    {
                        // A user-installed app that is not assumed managed leaves the missing
                        // record untouched.
                        if (!applicationStatus.UserInstalled || applicationStatus.AssumeManaged)
                        {
                            if (this.IsDependencyApp(applicationStatus))
                            {
                                continue;
                            }
                            // A scheduled state such as DownloadPending gives ActiveInstall false
                            // and ShowInHistory true. Any other state gives the reverse.
                            var isScheduled = IsScheduledStatus(applicationStatus.Status);
                            this.MissingNativeEntitlements.AddOrUpdate(
                                !string.IsNullOrWhiteSpace(ent.FamilyNameId) ? ent.FamilyNameId : ent.FullNameId2,
                                ent,
                                (key, oldValue) =>
                                {
                                    oldValue.Status = applicationStatus.Status;
                                    oldValue.InstallDate = applicationStatus.InstallDate;
                                    oldValue.Version = applicationStatus.Version;
                                    oldValue.ActiveInstall = !isScheduled;
                                    oldValue.ShowInHistory = isScheduled;
                                    oldValue.DownloadProgress = (int)applicationStatus.Progress;
                                    oldValue.HideNotification = applicationStatus.HideNotification;
                                    oldValue.UserInstalled = applicationStatus.UserInstalled;
                                    oldValue.AssumeManaged = applicationStatus.AssumeManaged;
                                    return oldValue;
                                });

                            this.logger.LogInformation("~!~ Update DB Missing Entitlement Data : {ent}", ent?.ToString() ?? "It was null!");
                            await this.missingEntitlementsService.UpdateEntitlementAsync(ent).ConfigureAwait(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves every missing entry that now matches a cached entitlement into that entitlement. The
    /// merged entitlement is persisted, the missing record is deleted from the database, and the
    /// entry is removed from the cache. Returns true if at least one entry was merged. The values
    /// are copied to a list first so entries can be removed while looping.
    /// </summary>
    internal async System.Threading.Tasks.Task<bool> ReconcileMissingEntitlements()
    {
        var updated = false;
        var missingEntitlements = this.MissingNativeEntitlements.Values.ToList();
        foreach (var missingEnt in missingEntitlements)
        {
            this.logger.LogInformation("~!~ Reconcile missing entitlement Data : {ent}", missingEnt?.ToString() ?? "It was null!");
            if (this.NativeEntitlements.TryGetValue(missingEnt.FamilyNameId ?? string.Empty, out var ent) ||
                this.NativeEntitlements.TryGetValue(missingEnt.FullNameId2 ?? string.Empty, out ent))
            {
                _ = this.NativeEntitlements.AddOrUpdate(
                    string.IsNullOrWhiteSpace(ent.PackageFamilyName) ? ent.VersionHash : ent.PackageFamilyName,
                    ent,
                    (key, oldValue) =>
                    {
                        // Status only moves to the greater enum value. For example, a stored value
                        // that compares greater than the missing one is kept, while all the other
                        // fields are taken from the missing record.
                        oldValue.Status = oldValue.Status < missingEnt.Status ? missingEnt.Status : oldValue.Status;
                        oldValue.InstallDate = missingEnt.InstallDate;
                        oldValue.Version = missingEnt.Version;
                        oldValue.ActiveInstall = missingEnt.ActiveInstall;
                        oldValue.ShowInHistory = missingEnt.ShowInHistory;
                        oldValue.DownloadProgress = missingEnt.DownloadProgress;
                        oldValue.HideNotification = missingEnt.HideNotification;
                        oldValue.UserInstalled = missingEnt.UserInstalled;
                        oldValue.AssumeManaged = missingEnt.AssumeManaged;
                        return oldValue;
                    });

                this.logger.LogInformation("~!~ Update DB Entitlement Data : {ent}", ent?.ToString() ?? "It was null!");
                await this.entitlementsService.UpdateEntitlementAsync(ent).ConfigureAwait(false);
                _ = await this.missingEntitlementsService.DeleteEntitlementAsync(missingEnt).ConfigureAwait(false);
                // The removal tries FamilyNameId and then FullNameId2, mirroring the two lookups,
                // because the entry was keyed by whichever was present.
                var removed = this.MissingNativeEntitlements.TryRemove(missingEnt.FamilyNameId ?? string.Empty, out var value) ||
                              this.MissingNativeEntitlements.TryRemove(missingEnt.FullNameId2 ?? string.Empty, out value);
                this.logger.LogInformation("~!~ Removed from MissingNativeEntitlements:{Missing} Value:{Value}", removed, value?.ToString() ?? "value is null");
                updated = true;
            }
        }

        return updated;
    }

    /// <summary>
    /// Skips statuses with excluded family names. A status that matches a cached entitlement goes
    /// through UpdateEntitlementsWithHubCache. A status with no match goes through the Win32
    /// handling, which may queue it.
    /// </summary>
    internal async System.Threading.Tasks.Task<bool> ReconcileEntitlementsWithHubCache(System.Collections.Generic.List<ApplicationInstallationStatus> applicationStatuses)
    {
        var updated = false;
        foreach (var applicationStatus in applicationStatuses)
        {
            this.logger.LogInformation("~!~ Reconcile Data : {status}", applicationStatus?.ToString());
            if (!this.IsValidApplicationStatus(applicationStatus))
            {
                continue;
            }

            if (this.NativeEntitlements.TryGetValue(applicationStatus.FamilyNameOrId ?? string.Empty, out var ent) ||
                this.NativeEntitlements.TryGetValue(applicationStatus.FullNameOrId2 ?? string.Empty, out ent))
            {
                // The non-short-circuit | makes sure the update is awaited for every match. With
                // || the call would be skipped once updated became true.
                updated = updated | await this.UpdateEntitlementsWithHubCache(applicationStatus, ent);
                continue;
            }

            this.HandleWin32AppWithHubCache(applicationStatuses, applicationStatus);
        }

        return updated;
    }

    /// <summary>
    /// The four states treated as scheduled rather than actively installing. They decide
    /// ActiveInstall and ShowInHistory throughout the class.
    /// </summary>
    private static bool IsScheduledStatus(ApplicationInstallStatus status)
    {
        return status == ApplicationInstallStatus.DownloadScheduled ||
               status == ApplicationInstallStatus.DownloadPending ||
               status == ApplicationInstallStatus.ActionScheduled ||
               status == ApplicationInstallStatus.CommandPending;
    }

    /// <summary>
    /// Copies a status into a cached entitlement and persists it when Status or Version differs.
    /// The copy happens only if the entitlement is already an active install or the app counts as
    /// managed, and only if the app is not a dependency. Unlike the missing-entitlement pass, an
    /// active install is updated even for a user-installed app. Returns true only when a write took
    /// place.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> UpdateEntitlementsWithHubCache(ApplicationInstallationStatus applicationStatus, Entitlement ent)
    {
        // An Unknown status never overwrites a stored entitlement here.
        if (applicationStatus.Status != ApplicationInstallStatus.Unknown &&
            (applicationStatus.Status != ent.Status ||
            applicationStatus.Version != ent.Version))
        {
            if (ent.ActiveInstall || !applicationStatus.UserInstalled || applicationStatus.AssumeManaged)
            {
                if (this.IsDependencyApp(applicationStatus))
                {
                    return false;
                }
                var isScheduled = IsScheduledStatus(applicationStatus.Status);
                this.NativeEntitlements.AddOrUpdate(
                    string.IsNullOrWhiteSpace(ent.PackageFamilyName) ? ent.VersionHash : ent.PackageFamilyName,
                    ent,
                    (key, oldValue) =>
                    {
                        oldValue.Status = applicationStatus.Status;
                        oldValue.InstallDate = applicationStatus.InstallDate;
                        oldValue.Version = applicationStatus.Version;
                        oldValue.ActiveInstall = !isScheduled;
                        oldValue.ShowInHistory = isScheduled;
                        oldValue.DownloadProgress = (int)applicationStatus.Progress;
                        oldValue.HideNotification = applicationStatus.HideNotification;
                        oldValue.UserInstalled = applicationStatus.UserInstalled;
                        oldValue.AssumeManaged = applicationStatus.AssumeManaged;
                        return oldValue;
                    });
                this.logger.LogInformation("~!~ Update DB Entitlement Data : {ent}", ent?.ToString());
                await this.entitlementsService.UpdateEntitlementAsync(ent).ConfigureAwait(false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Queues a Win32 status that has no entitlement. Non-Win32 apps and dependency apps are
    /// ignored. Among statuses sharing the same non-empty UpgradeCode, the one with the highest
    /// Version is chosen. That status is queued if it has the same ids and Status as the current
    /// one; otherwise the current status is queued. If the current UpgradeCode is empty, no sibling
    /// matches and the current status is queued.
    /// </summary>
    private void HandleWin32AppWithHubCache(System.Collections.Generic.List<ApplicationInstallationStatus> applicationStatuses, ApplicationInstallationStatus applicationStatus)
    {
        if (this.IsDependencyApp(applicationStatus))
        {
            return;
        }
        else if (applicationStatus.ApplicationType == EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.ApplicationType.Win32)
        {
            this.logger.LogInformation("GB/IH is missing an entitlement that SFD has: {FamilyNameOrId} or {FullNameOrId2}.", applicationStatus.FamilyNameOrId, applicationStatus.FullNameOrId2);
            var win32Apps = applicationStatuses.Where(x => !string.IsNullOrEmpty(x.UpgradeCode) && x.UpgradeCode == applicationStatus.UpgradeCode);
            var latestWin32App = win32Apps.OrderByDescending(x => x.Version).FirstOrDefault();

            if (latestWin32App != null && this.AreAppStatusesSame(applicationStatus, latestWin32App))
            {
                // The status usually ends up in the missing queue, because AddApplicationStatus
                // finds no entitlement for it.
                this.AddApplicationStatus(latestWin32App);
                return;
            }

            this.AddApplicationStatus(applicationStatus);
        }
    }

    /// <summary>
    /// Drops null statuses, Unknown statuses and excluded family names. It then sends the status to
    /// the waiting queue when TryGetEntitlement succeeds, or to the missing queue otherwise. An
    /// entitlement that exists but has an empty AppId counts as not found, so its statuses also go
    /// to the missing queue.
    /// </summary>
    internal void AddApplicationStatus(ApplicationInstallationStatus applicationInstallationStatus)
    {
        this.logger.LogInformation("~!~ ApplicationStatusChanged : {status}", applicationInstallationStatus?.ToString());
        if (applicationInstallationStatus == null ||
            applicationInstallationStatus.Status == ApplicationInstallStatus.Unknown ||
            !this.IsValidApplicationStatus(applicationInstallationStatus))
        {
            return;
        }

        if (this.TryGetEntitlement(applicationInstallationStatus, out _))
        {
            this.AddToWaitingQueue(applicationInstallationStatus);
        }
        else
        {
            _ = this.TryAddToMissingQueue(applicationInstallationStatus);
        }
    }

    /// <summary>
    /// Called from the waiting-queue loop after the status has passed the age, dependency and
    /// source checks. A managed status on an entitlement that is not an active install first
    /// updates that entitlement's Status, progress and flags, and the change is persisted. In every
    /// case it then builds and publishes the DTO. Failures are logged, and the loop carries on.
    /// </summary>
    internal async System.Threading.Tasks.Task HandleApplicationStatus(ApplicationInstallationStatus applicationStatus, Entitlement entitlement)
    {
        this.logger.LogInformation("ReceivedApplicationStatus {status}.", applicationStatus?.ToString() ?? "applicationStatus must have been null");

        try
        {
            var isScheduled = IsScheduledStatus(applicationStatus.Status);

            if (!entitlement.ActiveInstall && (!applicationStatus.UserInstalled || applicationStatus.AssumeManaged))
            {

                // AddOrUpdate returns the stored value, so entitlement keeps pointing at the
                // cached instance that SendApplicationStatus and UpdateEntitlementAsync then use.
                entitlement = this.NativeEntitlements.AddOrUpdate(
                    !string.IsNullOrWhiteSpace(entitlement.PackageFamilyName) ? entitlement.PackageFamilyName : entitlement.VersionHash,
                    entitlement,
                    (key, oldValue) =>
                    {
                        oldValue.Status = applicationStatus.Status;
                        oldValue.DownloadProgress = (int)applicationStatus.Progress;
                        oldValue.HideNotification = applicationStatus.HideNotification;
                        oldValue.ActiveInstall = !isScheduled;
                        oldValue.ShowInHistory = isScheduled;
                        return oldValue;
                    });

                await this.entitlementsService.UpdateEntitlementAsync(entitlement);
            }

            await this.SendApplicationStatus(applicationStatus, entitlement).ConfigureAwait(false);
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.HandleApplicationStatus));
        }
    }

    /// <summary>
    /// Builds the DTO from the entitlement's identity and the status's progress data, publishes it,
    /// and passes the status to UpdateEntitlementAsync. Scheduled states count as completed and
    /// never as active. The callback runs before UpdateEntitlementAsync, so an ActiveInstall reset
    /// from an inconsistent user-installed flag is held on the object that UpdateEntitlementAsync
    /// may write.
    /// </summary>
    private async System.Threading.Tasks.Task SendApplicationStatus(ApplicationInstallationStatus applicationStatus, Entitlement entitlement)
    {
        var isScheduled = IsScheduledStatus(applicationStatus.Status);

        var appStatus = new ProcessedApplicationStatusDto()
        {
            Id = !string.IsNullOrWhiteSpace(entitlement.PackageFamilyName) ? entitlement.PackageFamilyName : entitlement.VersionHash,
            Id2 = entitlement.VersionHash,
            IconPath = entitlement.IconPath,
            Name = entitlement.Name ?? applicationStatus.Name,
            Status = applicationStatus.Status,
            Progress = (int)applicationStatus.Progress,
            Version = applicationStatus.Version,
            MdmManagedAutoDeployed = entitlement.MdmManagedAutoDeployed,
            InstallCompleted = (applicationStatus.Completed || isScheduled),
            Source = applicationStatus.Source,
            TimeStamp = applicationStatus.TimeStamp,
            InstallDate = applicationStatus.InstallDate,
            ActiveInstall = !isScheduled && entitlement.ActiveInstall,
            HideNotification = applicationStatus.HideNotification,
            ApplicationId = entitlement.AppId,
            Size = entitlement.Size,
            ShowInHistory = isScheduled
        };

        // The callback runs only on the user-installed branch of PublishProcessedStatus. It clears
        // ActiveInstall once the status counts as completed.
        this.PublishProcessedStatus(
            applicationStatus,
            appStatus,
            () =>
            {
                entitlement.ActiveInstall = !applicationStatus.Status.Completed();
            });
        await this.UpdateEntitlementAsync(applicationStatus, entitlement).ConfigureAwait(false);
    }

    /// <summary>
    /// Creates or updates the missing record for a status, puts it in the cache under
    /// FamilyNameOrId or else FullNameOrId2, and publishes it. The semaphore is taken synchronously
    /// inside the try and released in the finally, including when an exception is logged and
    /// swallowed.
    /// </summary>
    internal async System.Threading.Tasks.Task HandleMissingApplicationStatus(ApplicationInstallationStatus applicationStatus)
    {
        try
        {
            this.logger.LogInformation("Received missing ApplicationStatus {status}.", applicationStatus?.ToString() ?? "applicationStatus must have been null");
            this.DsmEntitlementsSemaphore.Wait();
            var isScheduled = IsScheduledStatus(applicationStatus.Status);
            if (this.TryGetMissingEntitlement(applicationStatus, out var missingEnt))
            {
                this.logger.LogInformation("Missing Entitlement {Entitlement}", missingEnt.ToString());
                missingEnt.Name = applicationStatus.Name;
                missingEnt.Version = applicationStatus.Version;
                missingEnt.Status = applicationStatus.Status;
                missingEnt.InstallDate = applicationStatus.InstallDate;
                missingEnt.AssumeManaged = applicationStatus.AssumeManaged;
                missingEnt.DownloadProgress = (int)applicationStatus.Progress;
                missingEnt.HideNotification = applicationStatus.HideNotification;
                missingEnt.MdmManagedAutoDeployed = applicationStatus.MdmManagedAutoDeploy;
                missingEnt.UserInstalled = applicationStatus.UserInstalled;

                // For an existing record, the flags change only for scheduled states, and the
                // database write happens before the cache callback below recomputes ActiveInstall.
                if (isScheduled)
                {
                    missingEnt.ActiveInstall = false;
                    missingEnt.ShowInHistory = true;
                }

                await this.missingEntitlementsService.UpdateEntitlementAsync(missingEnt).ConfigureAwait(false);
            }
            else
            {
                // A new record is active only when it is neither scheduled nor completed. For
                // example, a completed status is created with ActiveInstall false and
                // ShowInHistory false.
                missingEnt = new MissingEntitlement()
                {
                    FamilyNameId = applicationStatus.FamilyNameOrId,
                    FullNameId2 = applicationStatus.FullNameOrId2,
                    Name = applicationStatus.Name,
                    Version = applicationStatus.Version,
                    ActiveInstall = !isScheduled && !applicationStatus.Completed,
                    ShowInHistory = isScheduled,
                    AssumeManaged = applicationStatus.AssumeManaged,
                    DownloadProgress = (int)applicationStatus.Progress,
                    HideNotification = applicationStatus.HideNotification,
                    MdmManagedAutoDeployed = applicationStatus.MdmManagedAutoDeploy,
                    UserInstalled = applicationStatus.UserInstalled,
                    InstallDate = applicationStatus.InstallDate,
                    Status = applicationStatus.Status
                };
                this.logger.LogInformation("Add Missing Entitlement {Entitlement}", missingEnt.ToString());
                await this.missingEntitlementsService.AddEntitlementAsync(missingEnt).ConfigureAwait(false);
            }

            // For a new key the built record is inserted as it is. For an existing key the
            // callback overwrites Status, progress and both flags on the cached object.
            this.MissingNativeEntitlements.AddOrUpdate(
                !string.IsNullOrWhiteSpace(applicationStatus.FamilyNameOrId) ? applicationStatus.FamilyNameOrId : applicationStatus.FullNameOrId2,
                missingEnt,
                (key, oldValue) =>
                {
                    oldValue.Status = applicationStatus.Status;
                    oldValue.DownloadProgress = (int)applicationStatus.Progress;
                    oldValue.HideNotification = applicationStatus.HideNotification;
                    oldValue.ActiveInstall = !isScheduled && !applicationStatus.Completed;
                    oldValue.ShowInHistory = isScheduled;
                    return oldValue;
                });

            this.SendMissingApplicationStatus(applicationStatus, missingEnt);
            return;
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.HandleMissingApplicationStatus));
        }
        finally
        {
            this.DsmEntitlementsSemaphore.Release();
        }
    }

    /// <summary>
    /// Mirrors SendApplicationStatus for missing records. Name stands in for ApplicationId, no icon
    /// is set, and no callback or further write follows publishing.
    /// </summary>
    private void SendMissingApplicationStatus(ApplicationInstallationStatus applicationStatus, MissingEntitlement missingEnt)
    {
        var isScheduled = IsScheduledStatus(applicationStatus.Status);
        var appStatus = new ProcessedApplicationStatusDto()
        {
            Id = !string.IsNullOrWhiteSpace(missingEnt.FamilyNameId) ? missingEnt.FamilyNameId : missingEnt.FullNameId2,
            Id2 = missingEnt.FullNameId2,
            Name = missingEnt.Name ?? applicationStatus.Name,
            Status = applicationStatus.Status,
            Progress = (int)applicationStatus.Progress,
            Version = applicationStatus.Version,
            MdmManagedAutoDeployed = missingEnt.MdmManagedAutoDeployed,
            InstallCompleted = (applicationStatus.Completed || isScheduled),
            Source = applicationStatus.Source,
            TimeStamp = applicationStatus.TimeStamp,
            InstallDate = applicationStatus.InstallDate,
            ActiveInstall = !isScheduled && missingEnt.ActiveInstall,
            HideNotification = applicationStatus.HideNotification,
            ApplicationId = missingEnt.Name,
            Size = missingEnt.Size,
            ShowInHistory = isScheduled
        };

        this.PublishProcessedStatus(applicationStatus, appStatus);
    }

    /// <summary>
    /// A managed status is always published. A user-installed status is published only when the DTO
    /// still claims an active install, and the callback then lets the caller clear that flag. A
    /// user-installed status that is not active publishes nothing. For example, UserInstalled true,
    /// AssumeManaged false and ActiveInstall true takes the second branch.
    /// </summary>
    private void PublishProcessedStatus(ApplicationInstallationStatus applicationStatus, ProcessedApplicationStatusDto appStatus, System.Action onInconsistentUserInstalled = null)
    {
        if (!applicationStatus.UserInstalled || applicationStatus.AssumeManaged)
        {
            this.logger.LogInformation(
                    "Publish notification for app install status change {Id} {Name} {Status} at {TimeOfDay}",
                    applicationStatus.FamilyNameOrId ?? applicationStatus.FullNameOrId2,
                    applicationStatus.Name,
                    applicationStatus.Status.ToString(),
                    DateTimeOffset.Now.TimeOfDay);

            this.messenger.Send(new ProcessedApplicationStatusChangedEvent(appStatus));
        }
        else if (applicationStatus.UserInstalled && appStatus.ActiveInstall)
        {
            this.logger.LogInformation(
                "Publish notification to remove ActiveInstall due to inconsistent UserInstalled flags : {Id} {Name} {Status} at {TimeOfDay}",
                applicationStatus.FamilyNameOrId ?? applicationStatus.FullNameOrId2,
                applicationStatus.Name,
                applicationStatus.Status.ToString(),
                DateTimeOffset.Now.TimeOfDay);

            this.messenger.Send(new ProcessedApplicationStatusChangedEvent(appStatus));
            onInconsistentUserInstalled?.Invoke();
        }
    }

    /// <summary>
    /// Writes the status into the cached entitlement and persists it, but only when Status differs,
    /// download progress changed, or the status is completed. The flags change only for scheduled
    /// states. When the branch in HandleApplicationStatus already copied the Status, that part of
    /// the check finds no difference.
    /// </summary>
    internal async System.Threading.Tasks.Task UpdateEntitlementAsync(ApplicationInstallationStatus applicationStatus, Entitlement entitlement)
    {
        try
        {
            this.NativeEntitlementsSemaphore.Wait();
            var isScheduled = IsScheduledStatus(applicationStatus.Status);
            bool downloadPercentChange = this.IsDownloadProgressStatusChange(applicationStatus, entitlement);
            if (entitlement.Status != applicationStatus.Status || downloadPercentChange || applicationStatus.Completed)
            {
                this.NativeEntitlements.AddOrUpdate(
                    !string.IsNullOrWhiteSpace(entitlement.PackageFamilyName) ? entitlement.PackageFamilyName : entitlement.VersionHash,
                    entitlement,
                    (key, oldValue) =>
                    {
                        oldValue.DownloadProgress = (int)applicationStatus.Progress;
                        oldValue.HideNotification = applicationStatus.HideNotification;
                        oldValue.Status = applicationStatus.Status;
                        oldValue.InstallDate = applicationStatus.InstallDate;
                        if (isScheduled)
                        {
                            oldValue.ActiveInstall = false;
                            oldValue.ShowInHistory = true;
                        }

                        return oldValue;
                    });
                await this.entitlementsService.UpdateEntitlementAsync(entitlement).ConfigureAwait(false);
            }
        }
        finally
        {
            this.NativeEntitlementsSemaphore.Release();
        }
    }

    /// <summary>
    /// Two statuses count as the same here when both ids and Status match; Version is not compared.
    /// </summary>
    private bool AreAppStatusesSame(ApplicationInstallationStatus applicationStatus, ApplicationInstallationStatus latestApplicationInstallStatus)
    {
        return applicationStatus.FamilyNameOrId == latestApplicationInstallStatus.FamilyNameOrId &&
               applicationStatus.FullNameOrId2 == latestApplicationInstallStatus.FullNameOrId2 &&
               applicationStatus.Status == latestApplicationInstallStatus.Status;
    }

    /// <summary>
    /// Rebuilds the entitlement cache from every database record that has a family name or a
    /// version hash, with no Type filter. It keys each record like the rest of the class, keeps the
    /// first record on duplicate keys, and swaps the new map in whole.
    /// </summary>
    private void LoadEntitlementsFromDatabase()
    {
        var entList = this.entitlementsService.GetAllEntitlements();
        var nativeEntitlements = new System.Collections.Concurrent.ConcurrentDictionary<string, EvviNo.IntelligentHub.Storage.Contract.Models.Entitlement>();

        foreach (var ent in entList)
        {
            if (!string.IsNullOrWhiteSpace(ent.VersionHash) || !string.IsNullOrWhiteSpace(ent.PackageFamilyName))
            {
                _ = nativeEntitlements.TryAdd(!string.IsNullOrWhiteSpace(ent.PackageFamilyName) ? ent.PackageFamilyName : ent.VersionHash, ent);
            }
        }

        this.NativeEntitlements = nativeEntitlements;
    }

    /// <summary>
    /// Rebuilds the missing cache from the database, keyed by FamilyNameId unless it is blank, with
    /// the first record kept on duplicates.
    /// </summary>
    private void LoadMissingEntitlementsFromDatabase()
    {
        var missingEntitlements = this.missingEntitlementsService.GetAllEntitlements();
        var missingNativeEntitlements = new System.Collections.Concurrent.ConcurrentDictionary<string, EvviNo.IntelligentHub.Storage.Contract.Models.MissingEntitlement>();

        foreach (var item in missingEntitlements)
        {
            _ = missingNativeEntitlements.TryAdd(!string.IsNullOrWhiteSpace(item.FamilyNameId) ? item.FamilyNameId : item.FullNameId2, item);
        }

        this.MissingNativeEntitlements = missingNativeEntitlements;
    }

    private System.Threading.Tasks.Task RetrieveWaitingQueueProcessingTask()
    {
        return System.Threading.Tasks.Task.Run(() => this.StartWaitingQueueProcessing());
    }

    /// <summary>
    /// TryTake with an infinite timeout blocks a thread-pool thread until an item arrives or the
    /// token is cancelled. Each item is awaited before the next is taken, so waiting-queue statuses
    /// are handled strictly one after another.
    /// </summary>
    private async System.Threading.Tasks.Task StartWaitingQueueProcessing()
    {
        while (this.WaitingQueue.TryTake(out var status, Timeout.Infinite, this.WaitingQueueCancellationTokenSource.Token))
        {
            await this.StartWaitingQueueProcessingInternal(status);
        }
    }

    /// <summary>
    /// The entitlement is looked up again at processing time, because the cache may have been
    /// replaced since the status was queued. If it is gone, the status moves to the missing queue.
    /// The sequence id is recorded only after a status that passed every filter has been handled.
    /// </summary>
    internal async System.Threading.Tasks.Task StartWaitingQueueProcessingInternal(ApplicationInstallationStatus status)
    {
        try
        {
            if (this.TryGetEntitlement(status, out var entitlement))
            {
                // IsValidStatus rejects a status whose source ranks it below the entitlement's
                // current state, so an older report cannot roll the state back.
                if (status != null && !this.IsOldStatus(status) && !this.IsDependencyApp(status) && this.IsValidStatus(status, entitlement))
                {
                    await this.HandleApplicationStatus(status, entitlement);
                    this.RecordLatestStatusTimeStamp(status);
                }
            }
            else
            {
                _ = this.TryAddToMissingQueue(status);
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.StartWaitingQueueProcessingInternal));
        }
    }

    private System.Threading.Tasks.Task RetrievMissingQueueProcessingTask()
    {
        return System.Threading.Tasks.Task.Run(() => this.StartProcessingMissingQueueAsync());
    }

    /// <summary>
    /// Drains the missing queue the same way, one awaited item at a time, until its token is
    /// cancelled.
    /// </summary>
    private async System.Threading.Tasks.Task StartProcessingMissingQueueAsync()
    {
        while (this.MissingEntitlementQueue.TryTake(out var status, Timeout.Infinite, this.MissingQueueCancellationTokenSource.Token))
        {
            await this.StartProcessingMissingQueueInternal(status).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Skips null, stale and dependency statuses. It also skips a status whose missing record
    /// already holds the same Status, so a progress-only change for an app without an entitlement
    /// is not processed. For example, Downloading at 30 then at 60 percent is handled only once.
    /// </summary>
    internal async System.Threading.Tasks.Task StartProcessingMissingQueueInternal(ApplicationInstallationStatus appStatus)
    {
        if (appStatus == null ||
            this.IsOldStatus(appStatus) ||
            this.IsDependencyApp(appStatus) ||
            (this.TryGetMissingEntitlement(appStatus, out var entitlement) && appStatus.Status == entitlement.Status))
        {
            return;
        }
        await this.HandleMissingApplicationStatus(appStatus).ConfigureAwait(false);
        this.RecordLatestStatusTimeStamp(appStatus);
    }

    /// <summary>
    /// Stores the incoming SequenceId for the status's hash code, overwriting any previous value.
    /// Callers reach this only after IsOldStatus passed, so the stored value does not go backwards
    /// along that path.
    /// </summary>
    private void RecordLatestStatusTimeStamp(ApplicationInstallationStatus status)
    {
        var itemHashCode = status.GetHashCode();

        if (!this.LatestReceivedStatusList.ContainsKey(itemHashCode))
        {
            _ = this.LatestReceivedStatusList.TryAdd(itemHashCode, status.SequenceId);
        }

        this.LatestReceivedStatusList[itemHashCode] = status.SequenceId;

        this.logger.LogInformation("Latest install status sequenceid is updated.");
    }

    /// <summary>
    /// Stale statuses are rejected before queueing and checked again when the loop takes them,
    /// because a newer status may be recorded in between.
    /// </summary>
    private void AddToWaitingQueue(ApplicationInstallationStatus status)
    {
        // Check if received old message and skip if so
        if (this.IsOldStatus(status))
        {
            return;
        }

        if (this.WaitingQueue.TryAdd(status))
        {
            this.logger.LogInformation("Added to waiting queue.");
        }
    }

    /// <summary>
    /// Returns false for stale or dependency statuses and true once the status has been handed to
    /// the queue. Every caller in this file discards the result.
    /// </summary>
    internal bool TryAddToMissingQueue(ApplicationInstallationStatus status)
    {
        if (this.IsOldStatus(status) || this.IsDependencyApp(status))
        {
            return false;
        }

        this.logger.LogInformation("Adding to missing queue {Status}", status);
        this.MissingEntitlementQueue.TryAdd(status);
        return true;
    }

    /// <summary>
    /// Statuses from other sources are always accepted. For example, a Dsm status whose enum value
    /// is lower than the entitlement's stored Status is rejected, while an equal or higher one
    /// passes.
    /// </summary>
    private bool IsValidStatus(ApplicationInstallationStatus status, Entitlement entitlement)
    {
        // If the DSM status is worse than the system status, then ignore it.
        var validStatus = status.Source != EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.InstallStatusSource.Dsm ||
                          !((int)status.Status < (int)entitlement.Status);
        this.logger.LogInformation("Dsm and Entitlement Status {Result} {Source} {Status} {EntitlementStatus}", validStatus.ToString(), status.Source, status.Status, entitlement.Status);
        return validStatus;
    }

    /// <summary>
    /// Sorts the stored and incoming sequence ids as strings with the default comparer and takes
    /// the larger one. The status is old when that larger id is not the incoming one. For example,
    /// with "7" stored, an incoming "5" sorts as ["5","7"] and is old. An incoming "9" or "7" is
    /// not old, so equal ids are processed again. A hash with no stored id is never old.
    /// </summary>
    private bool IsOldStatus(ApplicationInstallationStatus status)
    {
        var itemHashCode = status.GetHashCode();
        bool result = this.LatestReceivedStatusList.ContainsKey(itemHashCode) &&
                           new[] { this.LatestReceivedStatusList[itemHashCode], status.SequenceId }.OrderBy(x => x).ToArray()[1] != status.SequenceId;

        if (result)
        {
            this.logger.LogInformation("The sequence id {SequenceId} is older. So skipped.", status.SequenceId);
        }

        return result;
    }

    /// <summary>
    /// An app with a non-blank LastParentId counts as a dependency and is excluded from queueing
    /// and reconciliation. A null status gives false.
    /// </summary>
    private bool IsDependencyApp(ApplicationInstallationStatus status)
    {
        return !string.IsNullOrWhiteSpace(status?.LastParentId);
    }

    /// <summary>
    /// True only while Downloading with a positive progress that differs from the stored one. For
    /// example, stored 40 and reported 55 gives true, and reported 0 gives false.
    /// </summary>
    private bool IsDownloadProgressStatusChange(ApplicationInstallationStatus applicationInstallationStatus, Entitlement ent)
    {
        return ApplicationInstallStatus.Downloading == applicationInstallationStatus.Status &&
               ent.DownloadProgress != applicationInstallationStatus.Progress &&
               applicationInstallationStatus.Progress > 0;
    }

    /// <summary>
    /// An entitlement whose InstallDate still equals DateTimeOffset.MinValue has not yet received
    /// any status, so its first report is forwarded even when Status is unchanged.
    /// </summary>
    private bool IsFirstStatusFromSfd(Entitlement ent)
    {
        return ent.InstallDate == DateTimeOffset.MinValue;
    }

    /// <summary>
    /// Returns false for the three family names listed here, ignoring case. A null FamilyNameOrId
    /// never equals them, so that status is valid.
    /// </summary>
    private bool IsValidApplicationStatus(ApplicationInstallationStatus applicationStatus)
    {
        if (string.Equals(applicationStatus.FamilyNameOrId, Ws1Pfn, System.StringComparison.OrdinalIgnoreCase) ||
            string.Equals(applicationStatus.FamilyNameOrId, "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4", System.StringComparison.OrdinalIgnoreCase) ||
            string.Equals(applicationStatus.FamilyNameOrId, "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4", System.StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Looks up by FamilyNameOrId and then FullNameOrId2, and succeeds only for an entitlement with
    /// a non-empty AppId. Any exception during the lookup is logged and reported as not found.
    /// </summary>
    internal bool TryGetEntitlement(ApplicationInstallationStatus status, out Entitlement entitlement)
    {
        entitlement = null;
        try
        {
            if (this.NativeEntitlements.TryGetValue(status?.FamilyNameOrId ?? string.Empty, out var ent) ||
                this.NativeEntitlements.TryGetValue(status?.FullNameOrId2 ?? string.Empty, out ent))
            {
                if (ent != null && !string.IsNullOrEmpty(ent.AppId))
                {
                    entitlement = ent;
                    return true;
                }
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.TryGetEntitlement));
        }

        return false;
    }

    /// <summary>
    /// Same two-key lookup against the missing cache, without the AppId requirement.
    /// </summary>
    private bool TryGetMissingEntitlement(ApplicationInstallationStatus status, out MissingEntitlement entitlement)
    {
        entitlement = null;
        try
        {
            if (this.MissingNativeEntitlements.TryGetValue(status?.FamilyNameOrId ?? string.Empty, out var ent) ||
                this.MissingNativeEntitlements.TryGetValue(status?.FullNameOrId2 ?? string.Empty, out ent))
            {
                if (ent != null)
                {
                    entitlement = ent;
                    return true;
                }
            }
        }
        catch (System.Exception e)
        {
            this.logger.LogError(e, nameof(this.TryGetMissingEntitlement));
        }

        return false;
    }
    #region IDisposable Support
    /// <summary>
    /// Keeps repeated Dispose calls from cancelling and unregistering a second time.
    /// </summary>
    private bool disposedValue = false;

    /// <summary>
    /// Cancels both queue loops, clears the sequence-id map and unregisters all four messenger
    /// handlers, so no new statuses arrive afterwards.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposedValue)
        {
            if (disposing)
            {
                this.WaitingQueueCancellationTokenSource.Cancel();
                this.MissingQueueCancellationTokenSource.Cancel();

                this.LatestReceivedStatusList?.Clear();

                this.messenger.Unregister<ApplicationStatusCommunicationEvent>(this);
                this.messenger.Unregister<EntitlementDataRefreshedEvent>(this);
                this.messenger.Unregister<LoadEntitlementsEvent>(this);
                this.messenger.Unregister<ReconcileInstalledAppsEvent>(this);
            }

            this.disposedValue = true;
        }
    }
    #endregion IDisposable Support
}
